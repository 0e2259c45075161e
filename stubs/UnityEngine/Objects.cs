// Stand-in for the Unity engine: objects, game objects, components, behaviours, resources and
// the engine's serialization of fields (used by AddComponent and Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

// Namespaces the scripts import without using a type of them; a namespace of a referenced
// assembly exists only through a type in it.
namespace UnityEngine.SceneManagement { static class Namespace { } }
namespace UnityEngine.Audio { static class Namespace { } }
namespace UnityEngine.Rendering { static class Namespace { } }
namespace UnityEngine.UIElements { static class Namespace { } }
namespace Unity.VisualScripting { static class Namespace { } }

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class Object
    {
        internal bool destroyed;
        string m_Name = "";

        public string name
        {
            get { return this is Component c ? c.gameObject.name : m_Name; }
            set
            {
                if (this is Component c) c.gameObject.name = value;
                else m_Name = value;
            }
        }

        internal virtual bool Alive => !destroyed;

        public static implicit operator bool(Object exists) => exists is not null && exists.Alive;

        public static bool operator ==(Object x, Object y)
        {
            if (x is null || y is null) return !x && !y;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().Name + ")";

        // Assets are copied field by field; Material and the scene objects override this.
        internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Engine.Clone(original, null, null, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Clone(original, position, rotation, null);

        public static void Destroy(Object obj)
        {
            if (obj) Engine.doomed.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool m_Active = true;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;

        internal bool activeInHierarchy =>
            m_Active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => !destroyed && !transform.root.gameObject.isPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.m_GameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

        internal Component AddComponent(Type type, bool wake)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            Serialization.Defaults(c, 0);
            components.Add(c);
            if (wake) Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            if (value) Engine.Wake(this);
        }

        /// <summary>
        /// The name is compared whole, so a slash is just a character here, unlike Unity, where a
        /// "/" in the name walks a path of parent and child objects.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.Scene().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.Scene().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        internal override bool Alive => !destroyed && m_GameObject is not null && !m_GameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => LoadAll<T>(path, false).FirstOrDefault();

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll<T>(path, true).ToArray();

        static IEnumerable<T> LoadAll<T>(string path, bool folder) where T : Object
        {
            foreach (var (key, asset) in Engine.assets)
            {
                bool match = string.Equals(key, path, StringComparison.OrdinalIgnoreCase) ||
                             folder && key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase);
                if (!match) continue;
                if (asset is T t) yield return t;
                else if (asset is GameObject g && g.GetComponent<T>() is T c) yield return c;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");

        /// <summary>
        /// Nothing is drawn here, unlike Unity, which shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    // The engine's serialization: public and [SerializeField] fields of serializable types.
    static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                      BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(Declared).Where(f => !f.IsInitOnly && !f.IsNotSerialized &&
                    (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType, false)));
            return cache[type] = list.ToArray();
        }

        static Type Element(Type t) =>
            t.IsArray ? t.GetElementType() :
            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t, bool inCollection)
        {
            var element = Element(t);
            if (element != null) return !inCollection && (!t.IsArray || t.GetArrayRank() == 1) && Serializable(element, true);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
                   t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Plain(Type t) =>
            !typeof(Object).IsAssignableFrom(t) && Element(t) == null && t != typeof(string) && !t.IsValueType;

        // A new component's lists, arrays, strings and serializable classes are empty, not null.
        internal static void Defaults(object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (Element(t) != null) f.SetValue(target, Activator.CreateInstance(t));
                else if (Plain(t) && depth < 7)
                {
                    var inner = Activator.CreateInstance(t, true);
                    Defaults(inner, depth + 1);
                    f.SetValue(target, inner);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    // A null stays null in the copy, unlike Unity, whose serializer gives a null
                    // field of a plain serializable class a new default instance.
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Copy(item, map, depth));
                    return list;
            }

            if (value.GetType().IsValueType || depth >= 7) return value;
            // The copy keeps the value's runtime type, unlike Unity's serializer, which without
            // [SerializeReference] stores a plain class by the field's declared type and drops a
            // derived type's extra fields.
            var copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
