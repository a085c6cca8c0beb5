/*
 * Registers three armour pieces (body, helm and legs) from an asset bundle with Jotunn, then adds
 * their English text and a forge recipe for each. Awake does the work in a fixed order: load the
 * bundle, wrap each prefab in a CustomItem and add it, add the localization tokens, add the
 * recipes, and finally call BoneReorder.ApplyOnEquipmentChanged. The recipes name items by strings
 * that match the prefab file names loaded in Awake. Each recipe's Name reuses the exact key of a
 * name token added in AddSpookyLore, so a key renamed in one method must be renamed in the other.
 */
using BepInEx;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace Lead
{
    [BepInPlugin("WellaNix.ChaosArmor", "ChaosArmor", "1.0.0")]
    public class Main : BaseUnityPlugin
    {
        private void Awake()
        {
            // The path is resolved by Jotunn's AssetUtils, so the bundle file must ship in a
            // ChaosArmor folder beside the plugin.
            AssetBundle bundle = AssetUtils.LoadAssetBundle("ChaosArmor/chaosarmor");

            // Asset paths must match the names stored inside the bundle exactly, including the
            // Assets/ prefix and the .prefab extension.
            GameObject bodyPrefab = bundle.LoadAsset<GameObject>("Assets/ChaosPlateArmorBody.prefab");
            GameObject helmPrefab = bundle.LoadAsset<GameObject>("Assets/ChaosPlateHelm.prefab");
            GameObject legsPrefab = bundle.LoadAsset<GameObject>("Assets/ChaosPlateLegs.prefab");

            // Passing true asks Jotunn to fix up references in the prefab so they point at the
            // game's own assets.
            CustomItem bodyItem = new(bodyPrefab, true);
            CustomItem helmItem = new(helmPrefab, true);
            CustomItem legsItem = new(legsPrefab, true);

            ItemManager.Instance.AddItem(bodyItem);
            ItemManager.Instance.AddItem(helmItem);
            ItemManager.Instance.AddItem(legsItem);

            AddSpookyLore();

            AddRecipes();

            // This runs only after every item, token and recipe has been registered.
            BoneReorder.ApplyOnEquipmentChanged();
        }

        private void AddRecipes()
        {
            RecipeConfig bodyRecipeConfig = new();
            bodyRecipeConfig.Item = "ChaosPlateArmorBody";
            bodyRecipeConfig.CraftingStation = "forge";
            bodyRecipeConfig.RepairStation = "forge";
            // This is the same string as the body's name token in AddSpookyLore.
            bodyRecipeConfig.Name = "$item_armor_pchaosbodytwo";
            bodyRecipeConfig.Requirements = new RequirementConfig[]
            {
                new RequirementConfig()
                {
                    // In Valheim, quality 1 costs Amount and higher qualities cost AmountPerLevel
                    // times (quality minus one). So crafting takes 30 Flametal, and upgrading to
                    // quality 3 takes 4.
                    Item = "Flametal",
                    Amount = 30,
                    AmountPerLevel = 2
                }
            };

            RecipeConfig legsRecipeConfig = new();
            legsRecipeConfig.Item = "ChaosPlateLegs";
            legsRecipeConfig.CraftingStation = "forge";
            legsRecipeConfig.RepairStation = "forge";
            legsRecipeConfig.Name = "$item_legs_pchaoslegs";
            legsRecipeConfig.Requirements = new RequirementConfig[]
            {
                new RequirementConfig()
                {
                    Item = "Flametal",
                    Amount = 30,
                    AmountPerLevel = 2
                }
            };

            RecipeConfig helmRecipeConfig = new();
            helmRecipeConfig.Item = "ChaosPlateHelm";
            helmRecipeConfig.CraftingStation = "forge";
            helmRecipeConfig.RepairStation = "forge";
            helmRecipeConfig.Name = "$item_helmet_pchaosplate";
            helmRecipeConfig.Requirements = new RequirementConfig[]
            {
                new RequirementConfig()
                {
                    // The helm costs half of what the body and legs cost when first crafted, but
                    // it has the same upgrade cost per level.
                    Item = "Flametal",
                    Amount = 15,
                    AmountPerLevel = 2
                }
            };

            CustomRecipe bodyRecipe = new CustomRecipe(bodyRecipeConfig);
            CustomRecipe legsRecipe = new CustomRecipe(legsRecipeConfig);
            CustomRecipe helmRecipe = new CustomRecipe(helmRecipeConfig);

            // Recipes are added after the items in Awake, so the item names they refer to are
            // already registered.
            ItemManager.Instance.AddRecipe(bodyRecipe);
            ItemManager.Instance.AddRecipe(legsRecipe);
            ItemManager.Instance.AddRecipe(helmRecipe);
        }

        private void AddSpookyLore()
        {
            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodytwo", "Uncanny Plate Harness", true);

            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodydescriptiontwo", "A hollow suit of fully enclosing armor. The thick plate is pitted and scarred, but remains incredibly sturdy. The eight-spoked star clasped over the belt evokes a hazy, blood-addled nostalgia.", true);

            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplate", "Uncanny Plate Helm", true);

            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplatedescription", "A vicious-looking casque. The alloy plate that encloses it seems corroded and stained, even though the structure yet holds steady. An uncanny air of familiarity echoes within its confines.", true);

            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegs", "Uncanny Plate Leggings", true);

            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegsdescription", "Thick leather leggings reinforced with metal. The armor plates are heavy, anchoring the boots to the earth with stains and scars that cannot be erased. And yet, they do little to burden the wearer.", true);
        }
    }
}
