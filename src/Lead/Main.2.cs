using BepInEx;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace Lead
{
    /// <summary>
    /// Plugin entry point; BepInEx calls Awake once when the plugin loads, so all items, names and
    /// recipes are registered here a single time.
    /// </summary>
    [BepInPlugin("WellaNix.ChaosArmor", "ChaosArmor", "1.0.0")]
    public class Main : BaseUnityPlugin
    {
        private void Awake()
        {
            // Bundle path is relative to the plugin folder; the asset paths below must match the
            // names stored inside this bundle.
            AssetBundle embeddedResourceBundle = AssetUtils.LoadAssetBundle("ChaosArmor/chaosarmor");

            GameObject prefabone = embeddedResourceBundle.LoadAsset<GameObject>("Assets/ChaosPlateArmorBody.prefab");
            GameObject prefabtwo = embeddedResourceBundle.LoadAsset<GameObject>("Assets/ChaosPlateHelm.prefab");
            GameObject prefabthree = embeddedResourceBundle.LoadAsset<GameObject>("Assets/ChaosPlateLegs.prefab");

            // The true flag marks each prefab as fixing its own references; the prefab names must
            // match the Item strings used in the recipes.
            CustomItem armorone = new(prefabone, true);
            CustomItem armortwo = new(prefabtwo, true);
            CustomItem armorthree = new(prefabthree, true);

            ItemManager.Instance.AddItem(armorone);
            ItemManager.Instance.AddItem(armortwo);
            ItemManager.Instance.AddItem(armorthree);

            // Tokens are added before the recipes that name them, so the recipe names resolve to
            // display text.
            AddSpookyLore();

            AddRecipes();

            // Runs after the items are registered so it can act on equipment changes for the
            // pieces added above.
            BoneReorder.ApplyOnEquipmentChanged();
        }

        /// <summary>
        /// Each recipe names its prefab by string, so renaming a prefab without updating Item here
        /// leaves its recipe without an item.
        /// </summary>
        private void AddRecipes()
        {
            RecipeConfig recipeConfigone = new();
            recipeConfigone.Item = "ChaosPlateArmorBody";
            recipeConfigone.CraftingStation = "forge";
            recipeConfigone.RepairStation = "forge";
            recipeConfigone.Name = "$item_armor_pchaosbodytwo";
            RequirementConfig[] require1 = new RequirementConfig[]
            {
                new RequirementConfig()
                {
                    // Each upgrade level adds AmountPerLevel to the cost, e.g. chest level 2 needs
                    // 30 + 2 = 32 Flametal.
                    Item = "Flametal",
                    Amount = 30,
                    AmountPerLevel = 2
                }
            };
            recipeConfigone.Requirements = require1;

            RecipeConfig recipeConfigtwo = new();
            recipeConfigtwo.Item = "ChaosPlateLegs";
            recipeConfigtwo.CraftingStation = "forge";
            recipeConfigtwo.RepairStation = "forge";
            recipeConfigtwo.Name = "$item_legs_pchaoslegs";
            RequirementConfig[] require2 = new RequirementConfig[]
            {
                new RequirementConfig()
                {
                    Item = "Flametal",
                    Amount = 30,
                    AmountPerLevel = 2
                }
            };
            recipeConfigtwo.Requirements = require2;

            RecipeConfig recipeConfigthree = new();
            recipeConfigthree.Item = "ChaosPlateHelm";
            recipeConfigthree.CraftingStation = "forge";
            recipeConfigthree.RepairStation = "forge";
            recipeConfigthree.Name = "$item_helmet_pchaosplate";
            RequirementConfig[] require3 = new RequirementConfig[]
            {
                new RequirementConfig()
                {
                    // The helmet costs half the chest and legs, 15 against 30, with the same
                    // per-level step.
                    Item = "Flametal",
                    Amount = 15,
                    AmountPerLevel = 2
                }
            };
            recipeConfigthree.Requirements = require3;

            CustomRecipe recipeone = new CustomRecipe(recipeConfigone);
            CustomRecipe recipetwo = new CustomRecipe(recipeConfigtwo);
            CustomRecipe recipethree = new CustomRecipe(recipeConfigthree);

            ItemManager.Instance.AddRecipe(recipeone);
            ItemManager.Instance.AddRecipe(recipetwo);
            ItemManager.Instance.AddRecipe(recipethree);
        }

        private void AddSpookyLore()
        {
            // Every key must match a token used by the recipes or prefabs, or the raw token text
            // is shown in game.
            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodytwo", "Uncanny Plate Harness", true);

            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodydescriptiontwo", "A hollow suit of fully enclosing armor. The thick plate is pitted and scarred, but remains incredibly sturdy. The eight-spoked star clasped over the belt evokes a hazy, blood-addled nostalgia.", true);

            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplate", "Uncanny Plate Helm", true);

            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplatedescription", "A vicious-looking casque. The alloy plate that encloses it seems corroded and stained, even though the structure yet holds steady. An uncanny air of familiarity echoes within its confines.", true);

            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegs", "Uncanny Plate Leggings", true);

            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegsdescription", "Thick leather leggings reinforced with metal. The armor plates are heavy, anchoring the boots to the earth with stains and scars that cannot be erased. And yet, they do little to burden the wearer.", true);
        }
    }
}
