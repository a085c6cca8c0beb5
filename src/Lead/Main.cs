/*
 * Registers three armour items with the game through Jotunn, all driven from Awake. Awake loads an
 * asset bundle embedded in this assembly and takes three prefabs out of it by asset path. It wraps
 * each prefab in a CustomItem and hands it to the ItemManager, then adds display tokens, then
 * forge recipes, and finally calls BoneReorder.ApplyOnEquipmentChanged. The pieces are linked only
 * by strings: each recipe names its item by prefab name and its display name by a token key that
 * AddSpookyLore registers. Renaming any of these means changing every place that uses the same
 * string.
 */
using BepInEx;
using BepInEx.Bootstrap;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace Lead
{
    /// <summary>
    ///     Main BepInEx plugin class that registers custom items, recipes, 
    ///     and spooky lore strings into Valheim using Jötunn.
    /// </summary>
    [BepInPlugin(ModGuid, ModName, ModVer)] // Define BepInEx mod ID, name, and version
    [BepInDependency(Jotunn.Main.ModGuid)]   // Require Jötunn framework dependency
    [BepInDependency("GoldenJude_BlacksmithTools")]
    // Required: ensures armor renders correctly with custom skinned meshes
    public class Main : BaseUnityPlugin
    {
        /// <summary>
        /// BepInEx identifies the plugin by this value, so changing it makes the loader treat this
        /// as a different plugin; because it is public, other plugins can also name it in their own
        /// dependency attributes.
        /// </summary>
        public const string ModGuid = "WellaNix.ChaosArmor";
        /// <summary>
        /// ModName and ModVer are private and are read only by the BepInPlugin attribute above.
        /// </summary>
        private const string ModName = "ChaosArmor";
        /// <summary>
        /// BepInEx parses this as a version number, so it must stay in dotted numeric form such as
        /// 1.0.1.
        /// </summary>
        private const string ModVer = "1.0.0";

        // Awake runs before other mods are fully loaded. 
        // Ideal for registering custom content like items and recipes.
        private void Awake()
        {
            // =================================================================
            // LOAD ASSET BUNDLE AND PREFABS
            // =================================================================

            // Load the asset bundle containing our custom armor models, textures, and materials
            // "chaosarmor" matches the asset bundle name from Unity, typically in an embedded resource
            AssetBundle bundle = AssetUtils.LoadAssetBundleFromResources("chaosarmor", typeof(Main).Assembly);

            // Retrieve prefabs from the loaded asset bundle
            // We directly load the prefabs from the bundle
            GameObject bodyPrefab = bundle.LoadAsset<GameObject>("Assets/ChaosPlateArmorBody.prefab");
            // Each path must match the asset's path inside the bundle exactly; a path that is not
            // in the bundle makes LoadAsset return null, and that null is then passed to the
            // CustomItem wrap below.
            GameObject helmPrefab = bundle.LoadAsset<GameObject>("Assets/ChaosPlateHelm.prefab");
            GameObject legsPrefab = bundle.LoadAsset<GameObject>("Assets/ChaosPlateLegs.prefab");

            // =================================================================
            // REGISTER CUSTOM ITEMS
            // =================================================================

            // Wrap our prefabs in Jotunn's CustomItem class. 
            // The 'fixReferences = true' flag automatically tells Jotunn to fix 
            // any shaders, particles, or VFX that might have broken in the bundle.
            CustomItem bodyItem = new CustomItem(bodyPrefab, true);
            // All three pieces pass the same true flag, so a new piece added here should pass true
            // as well to be handled the same way.
            CustomItem helmItem = new CustomItem(helmPrefab, true);
            CustomItem legsItem = new CustomItem(legsPrefab, true);

            // Register the items with Jotunn's ItemManager. 
            // This is done during Awake() to ensure the game recognizes them on startup.
            ItemManager.Instance.AddItem(bodyItem);
            // Items are added before any recipe is built; the recipes refer to them only by the
            // Item strings in AddRecipes, so the prefab names in the bundle must equal those
            // strings.
            ItemManager.Instance.AddItem(helmItem);
            ItemManager.Instance.AddItem(legsItem);

            // =================================================================
            // ADD LOCALIZATION TOKENS
            // =================================================================
            AddSpookyLore();

            // =================================================================
            // ADD RECIPES
            // =================================================================
            AddRecipes();

            // =================================================================
            // APPLY EQUIPMENT BONE REORDER PATCH
            // =================================================================
            // Applies the bone reorder patch whenever equipment changes,
            // which resolves mesh rendering issues for skinned armor.
            BoneReorder.ApplyOnEquipmentChanged();
        }

        /// <summary>
        ///     Configures custom crafting recipes for Chaos Armor and registers them with the game.
        ///     In this configuration, the Ashlands Blacksmith Parts are NOT required inside the recipe, 
        ///     so you can craft the lore armor directly at the forge with standard Flametal.
        /// </summary>
        private void AddRecipes()
        {
            // -----------------------------------------------------------------
            // CHAOS ARMOR TROUSERS RECIPE (NO BLACKSMITH PARTS)
            // -----------------------------------------------------------------
            RecipeConfig legsRecipeConfig = new RecipeConfig
            {
                Item = "ChaosPlateLegs", // The prefab name of the custom legs item
                CraftingStation = "forge", // Buildable at the Blacksmith Forge
                RepairStation = "forge", // Repairable at the Blacksmith Forge
                Name = "$item_legs_pchaoslegs",
                Requirements = new RequirementConfig[]
                {
                    // Flametal only (30 base, 2 per quality upgrade)
                    new RequirementConfig { Item = "Flametal", Amount = 30, AmountPerLevel = 2 }
                }
            };

            // -----------------------------------------------------------------
            // CHAOS ARMOR BODY RECIPE (NO BLACKSMITH PARTS)
            // -----------------------------------------------------------------
            RecipeConfig bodyRecipeConfig = new RecipeConfig
            {
                Item = "ChaosPlateArmorBody",
                CraftingStation = "forge",
                RepairStation = "forge",
                Name = "$item_armor_pchaosbodytwo",
                Requirements = new RequirementConfig[]
                {
                    new RequirementConfig { Item = "Flametal", Amount = 30, AmountPerLevel = 2 }
                }
            };

            // -----------------------------------------------------------------
            // CHAOS HELM RECIPE (NO BLACKSMITH PARTS)
            // -----------------------------------------------------------------
            RecipeConfig helmRecipeConfig = new RecipeConfig
            {
                Item = "ChaosPlateHelm",
                CraftingStation = "forge",
                RepairStation = "forge",
                Name = "$item_helmet_pchaosplate",
                Requirements = new RequirementConfig[]
                {
                    new RequirementConfig { Item = "Flametal", Amount = 15, AmountPerLevel = 2 }
                }
            };

            // =================================================================
            // WRAP RECIPES AND COMMIT
            // =================================================================
            CustomRecipe legsRec = new CustomRecipe(legsRecipeConfig);
            // Building a CustomRecipe only wraps its config; a recipe reaches the ItemManager only
            // through the AddRecipe calls that follow.
            CustomRecipe bodyRec = new CustomRecipe(bodyRecipeConfig);
            CustomRecipe helmRec = new CustomRecipe(helmRecipeConfig);

            // Recipes are added in a different order from the one they were built in; each call
            // adds one independent recipe, so every piece is registered exactly once per Awake.
            ItemManager.Instance.AddRecipe(bodyRec);
            ItemManager.Instance.AddRecipe(legsRec);
            ItemManager.Instance.AddRecipe(helmRec);
        }

        /// <summary>
        ///     Sets up gritty, profound descriptions and names for the spooky plate armor gear.
        /// </summary>
        private void AddSpookyLore()
        {
            // --- Spooky Plate Body ---
            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodytwo", "Uncanny Plate Harness", true);
            // The third AddToken argument forces replacement, so if this key is already defined
            // elsewhere, the text given here overwrites it.
            string bodyDesc = "A hollow suit of fully enclosing armor. The thick plate is pitted and scarred, but remains incredibly sturdy. The eight-spoked star clasped over the belt evokes a hazy, blood-addled nostalgia.";
            // No recipe uses a description key, and nothing in this file reads them, so this text
            // shows only if the item's own data names exactly this key.
            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodydescriptiontwo", bodyDesc, true);

            // --- Spooky Plate Helm ---
            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplate", "Uncanny Plate Helm", true);
            // The helm name key has no two suffix, unlike the body key; each key is matched
            // exactly as written, so it must stay identical to helmRecipeConfig.Name.
            string helmDesc = "A vicious-looking casque. The alloy plate that encloses it seems corroded and stained, even though the structure yet holds steady. An uncanny air of familiarity echoes within its confines.";
            // Key patterns differ per piece: here description follows the whole name key, whereas
            // the body key puts description before the trailing two.
            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplatedescription", helmDesc, true);

            // --- Spooky Plate Legs ---
            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegs", "Uncanny Plate Leggings", true);
            // This key must match legsRecipeConfig.Name character for character; changing one
            // without the other breaks the link between the recipe and its display text.
            string legsDesc = "Thick leather leggings reinforced with metal. The armor plates are heavy, anchoring the boots to the earth with stains and scars that cannot be erased. And yet, they do little to burden the wearer.";
            // The legs description key follows the helm pattern, with description appended to the
            // full name key.
            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegsdescription", legsDesc, true);
        }
    }
}
