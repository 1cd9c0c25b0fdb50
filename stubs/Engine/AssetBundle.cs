// Stand-in for Unity's AssetBundle and Instantiate. A bundle file is JSON: named assets that are
// GameObject trees (name, active, components by full type name with their serialized fields,
// references by path inside the tree, children) or ScriptableObjects (type and fields). Art is a
// blank placeholder: an AudioClip field is {"silence": seconds}, a Sprite is {}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly JObject _assets;
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        private AssetBundle(JObject assets) => _assets = assets;

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle(JObject.Parse(File.ReadAllText(path))) : null;

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!_loaded.TryGetValue(name, out Object asset) && _assets[name] is JObject json)
            {
                asset = json["type"] != null ? (Object)ReadScriptableObject(name, json) : ReadPrefab(json);
                _loaded[name] = asset;
            }

            return asset as T;
        }

        private static ScriptableObject ReadScriptableObject(string name, JObject json)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(Serialized.FindType((string)json["type"]), true);
            asset.name = name;
            Serialized.Populate(asset, (JObject)json["fields"], null);
            return asset;
        }

        // A prefab is an object tree outside every scene: no messages reach it until it is instantiated.
        private static GameObject ReadPrefab(JObject json)
        {
            var references = new List<Action<GameObject>>();
            GameObject root = ReadNode(json, references);
            references.ForEach(resolve => resolve(root));
            foreach (GameObject gameObject in root.SelfAndDescendants())
            {
                GameObject.All.Remove(gameObject);
            }

            return root;
        }

        private static GameObject ReadNode(JObject json, List<Action<GameObject>> references)
        {
            var gameObject = new GameObject((string)json["name"] ?? "GameObject");
            gameObject.SetActiveInternal((bool?)json["active"] ?? true);
            foreach (JObject entry in json["components"] ?? new JArray())
            {
                var component = (Component)Activator.CreateInstance(Serialized.FindType((string)entry["type"]), true);
                gameObject.Attach(component);
                if (entry["fields"] is JObject fields)
                {
                    references.Add(root => Serialized.Populate(component, fields, root));
                }
            }

            foreach (JObject child in json["children"] ?? new JArray())
            {
                ReadNode(child, references).transform.SetParentInternal(gameObject.transform);
            }

            return gameObject;
        }
    }

    /// <summary>
    /// Unity's serialization rule: public fields and [SerializeField] ones (a property's backing
    /// field with [field: SerializeField]), not static, readonly or [NonSerialized].
    /// </summary>
    internal static class Serialized
    {
        private static readonly Type[] s_EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        public static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(name)).FirstOrDefault(type => type != null)
                ?? throw new TypeLoadException("No type " + name);
        }

        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && !s_EngineBases.Contains(type); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        yield return field;
                    }
                }
            }
        }

        public static void Populate(object target, JObject fields, GameObject root)
        {
            foreach (var property in fields.Properties())
            {
                FieldInfo field = Fields(target.GetType()).FirstOrDefault(candidate => candidate.Name == property.Name || candidate.Name == $"<{property.Name}>k__BackingField")
                    ?? throw new MissingFieldException(target.GetType().FullName, property.Name);
                field.SetValue(target, Read(property.Value, field.FieldType, root));
            }
        }

        private static object Read(JToken token, Type type, GameObject root)
        {
            if (type == typeof(AudioClip))
            {
                return AudioClip.Create("blank", (int)((float)token["silence"] * 22050), 1, 22050, false);
            }

            if (type == typeof(Sprite))
            {
                return new Sprite();
            }

            if (typeof(Object).IsAssignableFrom(type))
            {
                Transform found = root.transform.Find((string)token["ref"] ?? "") ?? root.transform;
                return type == typeof(GameObject) ? found.gameObject : (object)found.gameObject.GetComponent(type);
            }

            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), token.Count());
                int index = 0;
                foreach (JToken element in token)
                {
                    array.SetValue(Read(element, type.GetElementType(), root), index++);
                }

                return array;
            }

            if (type.IsClass && type != typeof(string) && type.IsSerializable)
            {
                object value = Activator.CreateInstance(type, true);
                Populate(value, (JObject)token, root);
                return value;
            }

            return token.ToObject(type);
        }
    }

    public partial class Object
    {
        /// <summary>
        /// Clones the object's GameObject tree, re-points the references inside the copy, then
        /// sends Awake and OnEnable to its active behaviours.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject or a Component can be cloned here; any other Object, such as a
            // ScriptableObject, fails this cast, where Unity's Instantiate copies it.
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (Component component in map.Values.OfType<Component>())
            {
                foreach (FieldInfo field in Serialized.Fields(component.GetType()))
                {
                    if (field.GetValue(component) is Object value && map.TryGetValue(value, out Object mapped))
                    {
                        field.SetValue(component, mapped);
                    }
                }
            }

            foreach (GameObject gameObject in copy.SelfAndDescendants().Where(gameObject => gameObject.activeInHierarchy).ToList())
            {
                gameObject.ForEachBehaviour(behaviour => behaviour.Activate());
            }

            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, where Unity's Instantiate adds a (Clone) suffix.
            var copy = new GameObject(source.name);
            copy.SetActiveInternal(source.activeSelf);
            map[source] = copy;
            foreach (Component component in source.Components)
            {
                Component clone = component is Transform && !(component is RectTransform) ? copy.transform : (Component)Activator.CreateInstance(component.GetType(), true);
                if (clone != copy.transform)
                {
                    copy.Attach(clone);
                }

                foreach (FieldInfo field in Serialized.Fields(component.GetType()))
                {
                    // Field values are copied as they are, so arrays and serializable class
                    // instances are shared between original and copy; Unity copies them through
                    // serialization, giving the copy its own.
                    field.SetValue(clone, field.GetValue(component));
                }

                if (component is Behaviour behaviour)
                {
                    ((Behaviour)clone).enabled = behaviour.enabled;
                }

                map[component] = clone;
            }

            copy.transform.SetLocalPositionAndRotation(source.transform.localPosition, source.transform.rotation);
            foreach (Transform child in source.transform.Children)
            {
                CloneTree(child.gameObject, map).transform.SetParentInternal(copy.transform);
            }

            return copy;
        }
    }
}
