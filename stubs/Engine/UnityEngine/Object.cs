// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): fake null for destroyed objects, serialized-field defaults, Instantiate with
// references remapped inside the copied hierarchy, prefabs kept out of the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        internal bool destroyed;
        public virtual string name { get; set; }

        public int GetInstanceID() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        /// <summary>
        /// Gives only the name, unlike Unity, which adds the type in brackets after it.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.CloneGameObject(go);
            if (original is Component c)
            {
                var clone = Cloner.CloneGameObject(c.gameObject);
                int index = c.gameObject.components.IndexOf(c);
                return (T)(Object)clone.components[index];
            }
            // Any Object that is neither a GameObject nor a Component throws here, such as a
            // ScriptableObject, a Material or a Texture; Unity copies those as well.
            throw new NotSupportedException("Instantiate of " + original.GetType());
        }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var go = Instantiate(original);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go;
        }

        public static void Destroy(Object obj) => EngineHost.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Components on a child mark the whole root here; Unity only keeps root objects and
            // gives a warning for a child.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isPrefab;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            EngineHost.Register(this);
        }

        /// <summary>A GameObject kept out of the scene, as a prefab asset is: Instantiate gives live copies.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            EngineHost.RefreshActive(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Serialization.FillDefaults(c);
            c.Attach(this);
            components.Add(c);
            EngineHost.ComponentAdded(c);
            return c;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        internal bool awoken, started, live;
        internal int order;
        internal void Attach(GameObject go) { owner = go; order = EngineHost.NextOrder(); }
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
        public T GetComponent<T>() => owner.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject.activeInHierarchy && awoken) EngineHost.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledValue && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public void StopAllCoroutines() => Coroutines.StopAll(this);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable runs here, and the serialized fields get no defaults, unlike
        /// Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>Unity's serializer rules, as the game relies on them: which fields are serialized,
    /// the empty values it leaves in null ones, and copies per clone.</summary>
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            // Nested collections such as List<List<int>> or int[][] count as serialized here,
            // though Unity's serializer leaves them out.
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainClass(t) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        internal static bool IsPlainClass(Type t) =>
            (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t != typeof(string);

        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || f.FieldType.IsValueType) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsPlainClass(t) && t != target.GetType() && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var value = Activator.CreateInstance(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }
    }

    internal static class Cloner
    {
        internal static GameObject CloneGameObject(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            EngineHost.BeginBatch();
            var root = CopyTree(original, null, map, pairs);
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            EngineHost.EndBatch();
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // A name that already ends in "(Clone)" gets no second suffix here, while Unity
            // cloning a clone gives "(Clone)(Clone)".
            var go = new GameObject(src.name.EndsWith("(Clone)") || parent != null ? src.name : src.name + "(Clone)");
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                EngineHost.ComponentAdded(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children.ToList()) CopyTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialization.SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(CopyValue(item, map));
                    return list;
            }
            var t = value.GetType();
            if (t.IsClass && Serialization.IsPlainClass(t))
            {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
