/*
 * Stand-in for the Unity engine, which cannot be had here: only the members that the plugins,
 * BoneReorder, the Jotunn replacement and the host call. Objects live in plain .NET memory;
 * AddComponent runs the component's Awake as Unity does, and an AssetBundle is read from the
 * placeholder bundle, a text file with one line an asset: its path, then the components it carries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Copies the object with its components and children, as Unity names the copy.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent) =>
            Copy(original, original.name + "(Clone)", parent);

        private static GameObject Copy(GameObject original, string name, Transform parent)
        {
            var copy = new GameObject(name);
            // Each component is cloned memberwise, so reference fields such as a renderer's bones
            // still point at whatever the original points at. Unity's Instantiate instead repoints
            // references to objects inside the copied hierarchy at their copies.
            foreach (var component in original.GetComponents<Component>().Where(c => !(c is Transform)))
                copy.Add(component.Copy());
            copy.transform.parent = parent;
            foreach (Transform child in original.transform)
                Copy(child.gameObject, child.name, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = Add((Component)Activator.CreateInstance(componentType));
            componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
            return component;
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal IEnumerable<T> GetComponents<T>() => components.OfType<T>();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.Cast<Transform>()
                .SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T));
    }

    public class SkinnedMeshRenderer : Component
    {
        public Transform[] bones { get; set; }
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream))
            {
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0) continue;
                    var prefab = new GameObject(Path.GetFileNameWithoutExtension(words[0]));
                    foreach (var componentName in words.Skip(1))
                        prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies()
                            .Select(assembly => assembly.GetType(componentName)).First(type => type != null));
                    bundle.assets[words[0]] = prefab;
                }
            }
            return bundle;
        }

        /// <summary>Finds an asset by its full path or its bare name; null when the bundle lacks it.</summary>
        public T LoadAsset<T>(string name) where T : Object =>
            assets.FirstOrDefault(asset => asset.Key == name || Path.GetFileNameWithoutExtension(asset.Key) == name).Value as T;
    }

    public static class Debug
    {
        /// <summary>
        /// This writes to standard output with an "[Error] " prefix, which the host tests search
        /// for. Unity instead sends the message to its own log.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }
}
