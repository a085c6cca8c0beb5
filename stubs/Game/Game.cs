/*
 * Stand-in for the game's own types (global namespace, as the game has them), which cannot be had
 * here: only the members that the plugins, BoneReorder, the Jotunn replacement and the host call.
 * Its data is the game's own items and forge that the plugins' recipes name, as plain named prefabs.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public string m_name = "";
            public StatusEffect m_equipStatusEffect;
        }
    }
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public string m_startMessage = "";
    public MessageHud.MessageType m_startMessageType;
}

public class SE_Stats : StatusEffect
{
    public float m_healthRegenMultiplier = 1f;
    public float m_staminaRegenMultiplier = 1f;
    public float m_jumpStaminaUseModifier;
    public float m_runStaminaDrainModifier;
    public float m_addMaxCarryWeight;
    public float m_speedModifier;
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType
    {
        Center = 2
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    /// <summary>The game's own items that the plugins' recipes ask for.</summary>
    public static readonly string[] GameItems =
    {
        "Flametal", "LeatherScraps", "YmirRemains", "TrophyFenring", "TrophySGolem", "TrophySerpent",
        "TrophyDraugrElite", "TrophyWraith"
    };

    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    private void Awake()
    {
        instance = this;
        foreach (var itemName in GameItems)
        {
            var item = new GameObject(itemName);
            item.AddComponent<ItemDrop>();
            m_items.Add(item);
        }
        new GameObject("forge").AddComponent<CraftingStation>();
    }

    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);

    public GameObject GetItemPrefab(int hash) => m_items.Find(item => item.name.GetHashCode() == hash);
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount;
    public bool m_enabled;
    public CraftingStation m_craftingStation;
    public CraftingStation m_repairStation;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class Piece : MonoBehaviour
{
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public int m_amountPerLevel;
    }
}

public class CraftingStation : MonoBehaviour
{
    public static readonly List<CraftingStation> m_allStations = new List<CraftingStation>();

    private void Awake() => m_allStations.Add(this);
}

public class Localization
{
    public static Localization instance { get; } = new Localization();

    public Dictionary<string, string> m_translations = new Dictionary<string, string>();

    public string Localize(string text) => m_translations.TryGetValue(text, out var translated) ? translated : text;
}

public class VisEquipment : MonoBehaviour
{
    public SkinnedMeshRenderer m_bodyModel;
    public List<GameObject> m_chestItemInstances;
    private int m_currentChestItemHash;

    public void SetChestEquipped(int hash)
    {
        if (m_currentChestItemHash == hash) return;
        m_currentChestItemHash = hash;
        m_chestItemInstances = hash == 0 ? null : AttachArmor(hash);
    }

    /// <summary>
    /// Puts a copy of each attach_skin part of the item's prefab on the body and gives its skinned
    /// meshes the body's bone array as it stands. Not inlined, so that a Harmony patch reaches it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<GameObject> AttachArmor(int itemHash)
    {
        var instances = new List<GameObject>();
        foreach (Transform part in ObjectDB.instance.GetItemPrefab(itemHash).transform)
        {
            if (!part.name.StartsWith("attach_skin")) continue;
            var instance = Object.Instantiate(part.gameObject, m_bodyModel.transform.parent);
            foreach (var renderer in instance.GetComponentsInChildren<SkinnedMeshRenderer>())
                renderer.bones = m_bodyModel.bones;
            instances.Add(instance);
        }
        return instances;
    }
}
