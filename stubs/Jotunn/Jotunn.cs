/*
 * Small working replacement for the Jotunn modding library, which cannot be had here, written from
 * what the plugins call. The plugins hand their status effects, items and recipes to the ItemManager,
 * which holds them until the game's ObjectDB wakes (a Harmony postfix applied by this library's own
 * plugin class) and then puts them into it, resolving item, station and requirement names against
 * the game; what does not resolve is logged and left out. Tokens go into the game's localization.
 * The placeholder bundle carries no mock references, so the fixReference flags have nothing to fix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using UnityEngine;

namespace Jotunn
{
    [BepInPlugin(ModGuid, "Jotunn", "2.0.0")]
    public class Main : BaseUnityPlugin
    {
        public const string ModGuid = "com.jotunn.jotunn";

        private void Awake() =>
            new Harmony(ModGuid).Patch(AccessTools.Method(typeof(ObjectDB), "Awake"),
                postfix: new HarmonyMethod(typeof(ItemManager), nameof(ItemManager.RegisterInObjectDB)));
    }
}

namespace Jotunn.Configs
{
    public class RequirementConfig
    {
        public string Item { get; set; }
        public int Amount { get; set; }
        public int AmountPerLevel { get; set; }
    }

    public class RecipeConfig
    {
        public string Name { get; set; }
        public string Item { get; set; }
        public int Amount { get; set; } = 1;
        public bool Enabled { get; set; } = true;
        public string CraftingStation { get; set; }
        public string RepairStation { get; set; }
        public RequirementConfig[] Requirements { get; set; } = new RequirementConfig[0];
    }

    /// <summary>An item's name token and the recipe that crafts and repairs it.</summary>
    public class ItemConfig
    {
        public string Name { get; set; }
        public int Amount { get; set; } = 1;
        public bool Enabled { get; set; } = true;
        public string CraftingStation { get; set; }
        public string RepairStation { get; set; }
        public RequirementConfig[] Requirements { get; set; } = new RequirementConfig[0];

        internal RecipeConfig GetRecipeConfig(string item) => new RecipeConfig
        {
            Item = item, Amount = Amount, Enabled = Enabled, CraftingStation = CraftingStation,
            RepairStation = RepairStation, Requirements = Requirements
        };
    }
}

namespace Jotunn.Entities
{
    public class CustomStatusEffect
    {
        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference) => StatusEffect = statusEffect;

        public StatusEffect StatusEffect { get; }
    }

    public class CustomItem
    {
        public CustomItem(GameObject itemPrefab, bool fixReference)
        {
            ItemPrefab = itemPrefab;
            ItemDrop = itemPrefab?.GetComponent<ItemDrop>();
        }

        public CustomItem(GameObject itemPrefab, bool fixReference, ItemConfig itemConfig) : this(itemPrefab, fixReference)
        {
            ItemDrop.m_itemData.m_shared.m_name = itemConfig.Name;
            Recipe = new CustomRecipe(itemConfig.GetRecipeConfig(itemPrefab.name));
        }

        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }
        public CustomRecipe Recipe { get; }
    }

    public class CustomRecipe
    {
        public CustomRecipe(RecipeConfig recipeConfig) => Config = recipeConfig;

        public RecipeConfig Config { get; }

        /// <summary>The game's recipe for this config, or null, logged, when the game lacks a name it uses.</summary>
        internal Recipe Resolve(ObjectDB objectDB)
        {
            var missing = new List<string>();
            T Find<T>(string wanted, T found) where T : class
            {
                if (wanted != null && found == null) missing.Add(wanted);
                return found;
            }
            CraftingStation Station(string name) => Find(name, CraftingStation.m_allStations.Find(station => station.name == name));

            var recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = Config.Name ?? "Recipe_" + Config.Item;
            recipe.m_item = Find(Config.Item, objectDB.GetItemDrop(Config.Item));
            recipe.m_amount = Config.Amount;
            recipe.m_enabled = Config.Enabled;
            recipe.m_craftingStation = Station(Config.CraftingStation);
            recipe.m_repairStation = Station(Config.RepairStation);
            recipe.m_resources = Config.Requirements.Select(requirement => new Piece.Requirement
            {
                m_resItem = Find(requirement.Item, objectDB.GetItemDrop(requirement.Item)),
                m_amount = requirement.Amount,
                m_amountPerLevel = requirement.AmountPerLevel
            }).ToArray();
            if (missing.Count == 0) return recipe;
            Debug.LogError($"Recipe {recipe.name} is left out: the game has no {string.Join(", ", missing)}");
            return null;
        }
    }
}

namespace Jotunn.Extensions
{
    public static class ObjectDBExtensions
    {
        public static ItemDrop GetItemDrop(this ObjectDB objectDB, string name) =>
            objectDB.GetItemPrefab(name)?.GetComponent<ItemDrop>();
    }
}

namespace Jotunn.Managers
{
    public class ItemManager
    {
        private readonly List<CustomStatusEffect> statusEffects = new List<CustomStatusEffect>();
        private readonly List<CustomItem> items = new List<CustomItem>();
        private readonly List<CustomRecipe> recipes = new List<CustomRecipe>();

        public static ItemManager Instance { get; } = new ItemManager();

        public void AddStatusEffect(CustomStatusEffect customStatusEffect) => statusEffects.Add(customStatusEffect);

        public void AddItem(CustomItem customItem)
        {
            items.Add(customItem);
            if (customItem.Recipe != null) recipes.Add(customItem.Recipe);
        }

        public void AddRecipe(CustomRecipe customRecipe) => recipes.Add(customRecipe);

        /// <summary>Postfix of ObjectDB.Awake: the game's database exists, so what the plugins added goes in.</summary>
        internal static void RegisterInObjectDB(ObjectDB __instance)
        {
            __instance.m_StatusEffects.AddRange(Instance.statusEffects.Select(effect => effect.StatusEffect));
            foreach (var item in Instance.items)
            {
                if (item.ItemDrop != null) __instance.m_items.Add(item.ItemPrefab);
                else Debug.LogError($"Item {item.ItemPrefab?.name ?? "without a prefab"} has no ItemDrop and is left out");
            }
            __instance.m_recipes.AddRange(Instance.recipes.Select(recipe => recipe.Resolve(__instance)).Where(recipe => recipe != null));
        }
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        /// <summary>Puts the token into the game's localization; one it already has stays unless forceReplace.</summary>
        public void AddToken(string token, string value, bool forceReplace)
        {
            var translations = Localization.instance.m_translations;
            if (forceReplace || !translations.ContainsKey(token)) translations[token] = value;
        }
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        VersionCheckOnly
    }

    public enum VersionStrictness
    {
        Minor
    }

    /// <summary>Declares how strictly a plugin's version must match across the network; nothing here connects.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : System.Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
        }
    }

    public static class AssetUtils
    {
        /// <summary>Loads the embedded resource whose name ends with the bundle's name; null, logged, when there is none.</summary>
        public static AssetBundle LoadAssetBundleFromResources(string bundleName, Assembly resourceAssembly)
        {
            var resourceName = resourceAssembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(bundleName));
            if (resourceName == null)
            {
                Debug.LogError($"AssetBundle {bundleName} not found in the resources of {resourceAssembly.GetName().Name}");
                return null;
            }
            using (var stream = resourceAssembly.GetManifestResourceStream(resourceName))
                return AssetBundle.LoadFromStream(stream);
        }
    }
}
