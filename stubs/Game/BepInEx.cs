/*
 * Stand-in for the BepInEx mod loader, which cannot be had here: the plugin attributes, the plugin
 * base class, and the Chainloader's part of loading, which takes the plugin types from the
 * assemblies it is given, in order, refuses with a logged line a plugin whose dependencies are not
 * loaded, and adds each other one to the manager GameObject, which runs its Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID) => this.DependencyGUID = DependencyGUID;

        public string DependencyGUID { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        private static readonly HashSet<string> loaded = new HashSet<string>();
        private static GameObject managerObject;

        public static void Start(IEnumerable<Assembly> assemblies)
        {
            managerObject = managerObject ?? new GameObject("BepInEx_Manager");
            foreach (var type in assemblies.SelectMany(assembly => assembly.GetTypes()))
            {
                var plugin = type.GetCustomAttribute<BepInPlugin>();
                if (plugin == null || !typeof(BaseUnityPlugin).IsAssignableFrom(type)) continue;
                var missing = type.GetCustomAttributes<BepInDependency>()
                    .Select(dependency => dependency.DependencyGUID).Where(guid => !loaded.Contains(guid)).ToList();
                if (missing.Count > 0)
                    Debug.LogError($"Could not load [{plugin.Name} {plugin.Version}] because it has missing dependencies: {string.Join(", ", missing)}");
                else
                {
                    managerObject.AddComponent(type);
                    loaded.Add(plugin.GUID);
                }
            }
        }
    }
}
