/*
 * Checks the plugins end to end against the stubbed game, loader and Jotunn. ChaosArmorTests load
 * three plugin assemblies through the Chainloader and wake one ObjectDB in this process. They then
 * read the effects, items, recipes and tokens back from the game's own lists, and equip a
 * hand-built skinned piece to see its bones reordered. HostTests start the Host program as a child
 * process with a list of plugin assemblies and search what it prints, so plugins that add the same
 * item names never share this process's static state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;
using Xunit;

/// <summary>
/// ChaosArmor loaded by the Chainloader and the ObjectDB woken in this process, once, as the game
/// does; the Lead plugin adds the same item names, so it runs in the host's own process below.
/// </summary>
public class ChaosArmorTests
{
    /// <summary>
    /// This is a static initializer, so it runs once for the class. The Chainloader, the
    /// ItemManager and the localization are static as well, and xUnit builds a new instance for
    /// each test, so loading in an instance field would start the plugins again.
    /// </summary>
    private static readonly ObjectDB objectDB = Start();

    private static ObjectDB Start()
    {
        // Jotunn comes first because its GUID must already be loaded when a later plugin's
        // dependencies are checked. Its Awake also patches ObjectDB.Awake, and that patch must be
        // in place before the next line wakes the database, or the held items and recipes never go
        // in.
        Chainloader.Start(new[] { typeof(Jotunn.Main).Assembly, typeof(BlacksmithTools.Main).Assembly, typeof(ChaosArmor.Main).Assembly });
        return new GameObject("_GameMain").AddComponent<ObjectDB>();
    }

    /// <summary>
    /// The cast fails unless the effect is an SE_Stats, and Single throws unless exactly one effect
    /// has this name.
    /// </summary>
    private static SE_Stats Effect(string name) => (SE_Stats)objectDB.m_StatusEffects.Single(effect => effect.name == name);

    private static string Item(string name)
    {
        var shared = objectDB.GetItemPrefab(name).GetComponent<ItemDrop>().m_itemData.m_shared;
        // Localize returns the token itself when it has no translation, so a missing token shows
        // up in a failed assertion as raw token text.
        return Localization.instance.Localize(shared.m_name) + " / " + shared.m_equipStatusEffect.name;
    }

    private static string Recipe(string item)
    {
        // Single fails when the item's recipe was left out as unresolved or was added more than
        // once.
        var recipe = objectDB.m_recipes.Single(r => r.m_item.name == item);
        return $"{recipe.m_amount} {recipe.m_enabled} {recipe.m_craftingStation.name} {recipe.m_repairStation.name}: "
            + string.Join(", ", recipe.m_resources.Select(r => $"{r.m_resItem.name} {r.m_amount}+{r.m_amountPerLevel}"));
    }

    [Fact]
    public void AwakeAddsTheEffectsTheItemsTheirForgeRecipesAndTheTokens()
    {
        var haze = Effect("HazeEffect");
        Assert.Equal(("Hazy Nostalgia", MessageHud.MessageType.Center, 1.05f, -0.05f, -0.05f),
            (haze.m_name, haze.m_startMessageType, haze.m_staminaRegenMultiplier, haze.m_jumpStaminaUseModifier, haze.m_runStaminaDrainModifier));
        Assert.Equal(("Uncanny Familiarity", 1.1f), (Effect("EchoEffect").m_name, Effect("EchoEffect").m_healthRegenMultiplier));
        var weightless = Effect("WeightlessEffect");
        Assert.Equal(("Burdenless Weight", 32f, 0.17f), (weightless.m_name, weightless.m_addMaxCarryWeight, weightless.m_speedModifier));

        Assert.Equal("Uncanny plate harness / HazeEffect", Item("ChaosPlateArmorBody"));
        Assert.Equal("Uncanny plate leggings / WeightlessEffect", Item("ChaosPlateLegs"));
        Assert.Equal("Uncanny plate helm / EchoEffect", Item("ChaosPlateHelm"));

        // Each requirement reads as item, amount, then plus the per-level step: Flametal 20+0 is
        // 20 Flametal with no extra cost for each upgrade.
        Assert.Equal("1 True forge forge: Flametal 20+0, TrophyFenring 1+0, TrophySGolem 1+1, LeatherScraps 9+0", Recipe("ChaosPlateArmorBody"));
        Assert.Equal("1 True forge forge: Flametal 10+0, LeatherScraps 4+0, YmirRemains 5+2", Recipe("ChaosPlateLegs"));
        Assert.Equal("1 True forge forge: Flametal 8+0, TrophySerpent 1+0, TrophyDraugrElite 2+1, TrophyWraith 1+1", Recipe("ChaosPlateHelm"));

        Assert.StartsWith("A hollow suit", Localization.instance.Localize("$item_armor_pchaosbodydescriptiontwo"));
        Assert.StartsWith("A vicious-looking casque", Localization.instance.Localize("$item_helmet_pchaosplatedescription"));
        Assert.StartsWith("Thick leather leggings", Localization.instance.Localize("$item_legs_pchaoslegsdescription"));
    }

    [Fact]
    public void EquippingASkinnedPieceGivesItTheBodysOwnBonesInTheMeshOrder()
    {
        Transform Bone(string name) => new GameObject(name).transform;
        var body = new GameObject("Body").AddComponent<SkinnedMeshRenderer>();
        // The body's bone order is Hips, Spine, Head. The skin below lists separate transforms
        // with the same names in the order Head, Hips, Spine.
        body.bones = new[] { Bone("Hips"), Bone("Spine"), Bone("Head") };
        var prefab = new GameObject("SkewedPlate");
        prefab.AddComponent<ItemDrop>();
        var skin = new GameObject("attach_skin");
        skin.transform.parent = prefab.transform;
        skin.AddComponent<SkinnedMeshRenderer>().bones = new[] { Bone("Head"), Bone("Hips"), Bone("Spine") };
        objectDB.m_items.Add(prefab);
        var visEquipment = new GameObject("Player").AddComponent<VisEquipment>();
        visEquipment.m_bodyModel = body;

        // GetItemPrefab(int) matches on name.GetHashCode(), which only holds within one process,
        // so the hash is taken here from the same name.
        visEquipment.SetChestEquipped("SkewedPlate".GetHashCode());

        var attached = visEquipment.m_chestItemInstances.Single().GetComponent<SkinnedMeshRenderer>();
        // The bones are compared by reference because the skin's own bones carry the same names.
        // Head, Hips and Spine must resolve to body indices 2, 0 and 1. Without the BoneReorder
        // postfix, AttachArmor would leave the body's array in Hips, Spine, Head order.
        Assert.Equal<object>(new[] { body.bones[2], body.bones[0], body.bones[1] }, attached.bones, ReferenceEqualityComparer.Instance);
    }
}

/// <summary>The plugins started in the host, as its README command starts them.</summary>
public class HostTests
{
    private static string RunHost(params string[] assemblies)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        foreach (var assembly in assemblies) start.ArgumentList.Add(assembly);
        using var host = Process.Start(start);
        // The output is read to its end before WaitForExit, so a full output pipe cannot leave the
        // child blocked while this waits for it.
        var output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        return output;
    }

    [Fact]
    public void LeadAddsItsItemsAndItsFlametalForgeRecipesNamedByToken()
    {
        var output = RunHost("Jotunn", "BlacksmithTools", "Lead");

        foreach (var item in new[] { "ChaosPlateArmorBody", "ChaosPlateHelm", "ChaosPlateLegs" })
            Assert.Contains($"item {item} ", output);
        Assert.Contains("recipe \"Uncanny Plate Harness\": 1 ChaosPlateArmorBody at forge, repaired at forge; needs 30 Flametal (+2 a level)", output);
        Assert.Contains("recipe \"Uncanny Plate Leggings\": 1 ChaosPlateLegs at forge, repaired at forge; needs 30 Flametal (+2 a level)", output);
        Assert.Contains("recipe \"Uncanny Plate Helm\": 1 ChaosPlateHelm at forge, repaired at forge; needs 15 Flametal (+2 a level)", output);
        // "[Error]" would appear if a recipe were left out over an unresolved name or a plugin
        // were refused.
        Assert.DoesNotContain("[Error]", output);
    }

    [Fact]
    public void APluginWithoutBlacksmithToolsIsRefusedWithALoggedLine()
    {
        var output = RunHost("Jotunn", "Lead");

        // The bracketed name and version come from the refused plugin's BepInPlugin attribute.
        Assert.Contains("[Error] Could not load [ChaosArmor 1.0.0] because it has missing dependencies: GoldenJude_BlacksmithTools", output);
        // A refused plugin never wakes, so none of its items reach ObjectDB and the host prints no
        // item lines.
        Assert.DoesNotContain("item ", output);
    }
}
