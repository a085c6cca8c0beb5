/*
 * Fixes skinned armour whose mesh was made with its bones in another order than the character's.
 * When equipment changes, the game attaches each skinned part of the worn item to the character and
 * hands its renderers the character's bone array as it stands, so such a mesh is drawn bound to the
 * wrong bones. A Harmony postfix on that attach step gives each attached renderer the character's
 * own bones, matched by name, in the order of the bones of the same renderer in the item's prefab.
 * In the global namespace and compiled into each plugin, so that both reach it.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

public static class BoneReorder
{
    /// <summary>Patches VisEquipment.AttachArmor, which the chest and leg setters call when the piece changes.</summary>
    public static void ApplyOnEquipmentChanged()
    {
        new Harmony("BoneReorder." + typeof(BoneReorder).Assembly.GetName().Name).Patch(
            AccessTools.Method(typeof(VisEquipment), "AttachArmor"),
            postfix: new HarmonyMethod(typeof(BoneReorder), nameof(ReorderBones)));
    }

    private static void ReorderBones(VisEquipment __instance, int itemHash, List<GameObject> __result)
    {
        var prefabRenderers = ObjectDB.instance.GetItemPrefab(itemHash).GetComponentsInChildren<SkinnedMeshRenderer>();
        var bodyBones = __instance.m_bodyModel.bones.ToDictionary(bone => bone.name);
        foreach (var renderer in __result.SelectMany(instance => instance.GetComponentsInChildren<SkinnedMeshRenderer>()))
        {
            // Instantiate names the copy of the attached part "<name>(Clone)".
            var original = prefabRenderers.First(prefabRenderer => prefabRenderer.name == renderer.name.Replace("(Clone)", ""));
            renderer.bones = original.bones.Select(bone => bodyBones[bone.name]).ToArray();
        }
    }
}
