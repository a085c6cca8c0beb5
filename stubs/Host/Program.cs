/*
 * Stand-in for the game starting with the BepInEx loader: loads the plugin assemblies named on the
 * command line through the Chainloader, in order, wakes the game's ObjectDB, and prints what the
 * plugins added to the game. What was logged is printed as it happens.
 *   dotnet run --project stubs/Host -- Jotunn BlacksmithTools ChaosArmor
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;

Chainloader.Start(args.Select(name => Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, name + ".dll"))));
var objectDB = new GameObject("_GameMain").AddComponent<ObjectDB>();
var localization = Localization.instance;

foreach (var effect in objectDB.m_StatusEffects)
    Console.WriteLine($"status effect {effect.name} \"{effect.m_name}\": {effect.m_tooltip}");
foreach (var item in objectDB.m_items.Where(item => !ObjectDB.GameItems.Contains(item.name)))
{
    var shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
    Console.WriteLine($"item {item.name} \"{localization.Localize(shared.m_name)}\", equip effect {shared.m_equipStatusEffect?.name ?? "none"}");
}
foreach (var recipe in objectDB.m_recipes)
    Console.WriteLine($"recipe \"{localization.Localize(recipe.name)}\": {recipe.m_amount} {recipe.m_item.name}"
        + $"{(recipe.m_enabled ? "" : " (disabled)")} at {recipe.m_craftingStation?.name}, repaired at {recipe.m_repairStation?.name}; needs "
        + string.Join(", ", recipe.m_resources.Select(requirement => $"{requirement.m_amount} {requirement.m_resItem.name} (+{requirement.m_amountPerLevel} a level)")));
