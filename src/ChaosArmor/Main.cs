/*
 * Registers a three-piece armor set with the game through Jotunn when the plugin loads. Awake
 * first loads an embedded asset bundle and builds three stat-changing status effects, storing each
 * in a property. It then loads each armor prefab from the bundle, gives it forge recipe and repair
 * settings, attaches one of those status effects as its equip effect and registers it. Finally it
 * registers the display names and descriptions as localization tokens. The status effects must
 * exist before the items are built, because each item reads its effect from the shared properties.
 */
using BepInEx;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace ChaosArmor
{
    /// <summary>
    /// Jotunn and the BlacksmithTools plugin are hard dependencies, so BepInEx loads them before
    /// this plugin and refuses to load it if either is absent.
    /// </summary>
    [BepInDependency(Jotunn.Main.ModGuid)]
    [BepInDependency("GoldenJude_BlacksmithTools")]
    [NetworkCompatibility(CompatibilityLevel.VersionCheckOnly, VersionStrictness.Minor)]
    [BepInPlugin("RalteVex4902761.ChaosArmor", "ChaosArmor", "2.2.2")]
    public class Main : BaseUnityPlugin
    { 

        /// <summary>
        /// Set once in Awake and read by all three item builders, so it must be loaded before any
        /// of them runs.
        /// </summary>
        public AssetBundle assetBundle;

        /// <summary>
        /// The three effect properties are written only by the StatusEffect methods and read by the
        /// item builders when they attach equip effects.
        /// </summary>
        public CustomStatusEffect SE_Head { get; private set; }
        public CustomStatusEffect SE_Legs { get; private set; }
        public CustomStatusEffect SE_Chest { get; private set; }

        private void Awake()
        {
            // Reads the bundle named chaosarmor that is embedded as a resource in this assembly;
            // every prefab name used below must exist in it.
            assetBundle = AssetUtils.LoadAssetBundleFromResources("chaosarmor", typeof(Main).Assembly);



            // The effects are built first because AddChest, AddLegs and AddHelmet dereference
            // SE_Chest, SE_Legs and SE_Head, which would still be null if the order were swapped.
            StatusEffectChest();
            StatusEffectHelmet();
            StatusEffectLegs();

            AddChest();
            AddLegs();
            AddHelmet();
            AddSpookyLore();
            // Called once, after all three items have been registered.
            BoneReorder.ApplyOnEquipmentChanged();
        }

        private void AddChest()
        {
            GameObject asset_ChestArmor = assetBundle.LoadAsset<GameObject>("ChaosPlateArmorBody");
            // fixReference true lets Jotunn resolve mock references in the prefab to real game
            // assets, and Name is a localization key that AddSpookyLore later fills in.
            var customItemChestArmor = new CustomItem(asset_ChestArmor, fixReference: true, new ItemConfig
            {
                Amount = 1,
                Name = "$item_armor_pchaosbodytwo",
                Enabled = true,
                CraftingStation = "forge",
                RepairStation = "forge",
                Requirements = new RequirementConfig[]
                {
                    new RequirementConfig { Item = "Flametal", Amount = 20 },
                    new RequirementConfig { Item = "TrophyFenring", Amount = 1 },
                    new RequirementConfig { Item = "TrophySGolem", Amount = 1, AmountPerLevel = 1 },
                    new RequirementConfig { Item = "LeatherScraps", Amount = 9 }

                }
            });
            var itemDropChestArmor = customItemChestArmor.ItemDrop;
            // Setting the equip effect on the shared item data makes the game apply HazeEffect
            // while the piece is worn and remove it when the piece is taken off.
            itemDropChestArmor.m_itemData.m_shared.m_equipStatusEffect = SE_Chest.StatusEffect;
            // Registration hands the item to Jotunn, which adds it and its recipe to the game's
            // object database when that is available.
            ItemManager.Instance.AddItem(customItemChestArmor);
        }

        private void AddLegs()
        {
            GameObject asset_LegArmor = assetBundle.LoadAsset<GameObject>("ChaosPlateLegs");
            // Crafting needs the base amounts; upgrades use AmountPerLevel, so the YmirRemains
            // line costs 5 to craft and 2 more per level, while Flametal and LeatherScraps have no
            // per-level cost and are not needed for upgrades.
            var customItemLegArmor = new CustomItem(asset_LegArmor, fixReference: true, new ItemConfig
            {
                Amount = 1,
                Name = "$item_legs_pchaoslegs",
                Enabled = true,
                CraftingStation = "forge",
                RepairStation = "forge",
                Requirements = new RequirementConfig[]
                {
                    new RequirementConfig { Item = "Flametal", Amount = 10 },
                    new RequirementConfig { Item = "LeatherScraps", Amount = 4 },
                    new RequirementConfig { Item = "YmirRemains", Amount = 5, AmountPerLevel = 2 }
                }
            });

            var itemDropLegArmor = customItemLegArmor.ItemDrop;
            // Relies on StatusEffectLegs having run first so that SE_Legs is set.
            itemDropLegArmor.m_itemData.m_shared.m_equipStatusEffect = SE_Legs.StatusEffect;
            ItemManager.Instance.AddItem(customItemLegArmor);
        }

        private void AddHelmet()
        {
            GameObject asset_HeadArmor = assetBundle.LoadAsset<GameObject>("ChaosPlateHelm");
            // Two wraith and draugr trophy lines carry per-level costs, so each upgrade level of
            // the helm asks for one more of each.
            var customItemHeadArmor = new CustomItem(asset_HeadArmor, fixReference: true, new ItemConfig
            {
                Amount = 1,
                Name = "$item_helmet_pchaosplate",
                Enabled = true,
                CraftingStation = "forge",
                RepairStation = "forge",
                Requirements = new RequirementConfig[]
                {
                    new RequirementConfig { Item = "Flametal", Amount = 8 },
                    new RequirementConfig { Item = "TrophySerpent", Amount = 1 },
                    new RequirementConfig { Item = "TrophyDraugrElite", Amount = 2, AmountPerLevel = 1 },
                    new RequirementConfig { Item = "TrophyWraith", Amount = 1, AmountPerLevel = 1 }
                }
            });

            var itemDropHeadArmor = customItemHeadArmor.ItemDrop;
            // Relies on StatusEffectHelmet having run first so that SE_Head is set.
            itemDropHeadArmor.m_itemData.m_shared.m_equipStatusEffect = SE_Head.StatusEffect;
            ItemManager.Instance.AddItem(customItemHeadArmor);
        }

        private void AddSpookyLore()
        {
            // Each key here must match exactly the Name given in the matching ItemConfig, or the
            // item shows the raw key instead of its name.
            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodytwo", "Uncanny plate harness", true);

            var descriptionChestArmor = "A hollow suit of fully enclosing armor. The thick plate is pitted and scarred, but remains incredibly sturdy. The eight-spoked star clasped over the breastplate evokes a hazy, blood-addled nostalgia.";
            LocalizationManager.Instance.AddToken("$item_armor_pchaosbodydescriptiontwo", descriptionChestArmor, true);

            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplate", "Uncanny plate helm", true);

            var descriptionHeadArmor = "A vicious-looking casque. The alloy plate that encloses it seems corroded and stained, even though the structure yet holds steady. An uncanny air of familiarity echoes within its confines.";
            LocalizationManager.Instance.AddToken("$item_helmet_pchaosplatedescription", descriptionHeadArmor, true);

            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegs", "Uncanny plate leggings", true);

            var descriptionLegArmor = "Thick leather leggings reinforced with metal. The armor plates are heavy, anchoring the boots to the earth with stains and scars that cannot be erased. And yet, they do little to burden the wearer.";
            LocalizationManager.Instance.AddToken("$item_legs_pchaoslegsdescription", descriptionLegArmor, true);


        }

        // Create and add custom status effect to Chaos Plate Chestpiece
        private void StatusEffectChest()
        {
            // Create and customize a new status effect
            var customStatusEffect = ScriptableObject.CreateInstance<SE_Stats>();

            // name is the internal identifier that the game hashes to look the effect up, so it
            // must be unique; m_name is the label the player sees.
            customStatusEffect.name = "HazeEffect";
            customStatusEffect.m_name = "Hazy Nostalgia";
            customStatusEffect.m_tooltip = "0.5 Stamina Regen, -0.5 Jump and Run Stamina Use";
            customStatusEffect.m_startMessage = "The eight-spoked star clasped over the breastplate evokes a hazy, blood-addled nostalgia";
            customStatusEffect.m_startMessageType = MessageHud.MessageType.Center;
            // The regen multiplier is relative to the base rate, so 1.05 regenerates stamina 5%
            // faster; the use modifiers are fractions added to the cost, so -0.05 cuts costs by 5%
            // and a jump costing 10 stamina costs 9.5.
            customStatusEffect.m_staminaRegenMultiplier = 1.05f;
            customStatusEffect.m_jumpStaminaUseModifier = -0.05f;
            customStatusEffect.m_runStaminaDrainModifier = -0.05f;

            // Create the status effect using fixReference as true
            this.SE_Chest = new CustomStatusEffect(customStatusEffect, fixReference: true);

            // Add the status effect to item manager (simple way)
            ItemManager.Instance.AddStatusEffect(SE_Chest);
        }

        // Create and add custom status effect to the Chaos Plate headpiece
        private void StatusEffectHelmet()
        {
            // Create and customize a new status effect
            var customStatusEffect = ScriptableObject.CreateInstance<SE_Stats>();

            // The effects are separate Unity objects, each with a distinct internal name, so one
            // can be looked up without colliding with another.
            customStatusEffect.name = "EchoEffect";
            customStatusEffect.m_name = "Uncanny Familiarity";
            customStatusEffect.m_tooltip = "+10% Health Regen";
            customStatusEffect.m_startMessage = "An uncanny air of familiarity echoes within the helm's confines";
            customStatusEffect.m_startMessageType = MessageHud.MessageType.Center;
            // A multiplier of 1.1 gives 10% more health regeneration, so a tick that would restore
            // 10 health restores 11.
            customStatusEffect.m_healthRegenMultiplier = 1.1f;

            // Create the status effect using fixReference as false
            this.SE_Head = new CustomStatusEffect(customStatusEffect, fixReference: false);

            // Add the status effect to item manager (simple way)
            ItemManager.Instance.AddStatusEffect(SE_Head);
        }

        // Create and add custom status effect to the Chaos Plate leggings
        private void StatusEffectLegs()
        {
            // Create and customize a new status effect
            var customStatusEffect = ScriptableObject.CreateInstance<SE_Stats>();

            customStatusEffect.name = "WeightlessEffect";
            customStatusEffect.m_name = "Burdenless Weight";
            customStatusEffect.m_tooltip = "Negates weight and speed penalties of Uncanny Plate armor set";
            customStatusEffect.m_startMessage = "The weight of scarred armor plate eases off your shoulders";
            customStatusEffect.m_startMessageType = MessageHud.MessageType.Center;
            // A fraction added to the wearer's speed, so it moves 17% faster while the leggings are worn.
            customStatusEffect.m_speedModifier = 0.17f;
            // Adds a flat amount to the wearer's carry limit while the leggings are worn, so a
            // limit of 300 becomes 332.
            customStatusEffect.m_addMaxCarryWeight = 32f;

            // Create the status effect using fixReference as false
            this.SE_Legs = new CustomStatusEffect(customStatusEffect, fixReference: false);

            // Add the status effect to item manager (simple way)
            ItemManager.Instance.AddStatusEffect(SE_Legs);
        }
    }
}
