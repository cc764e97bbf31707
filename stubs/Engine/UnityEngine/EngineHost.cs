// Stand-in for the part of Unity's player that runs a game: the lifecycle (Awake, OnEnable,
// Start, Update, OnDisable, OnDestroy, by reflection, most derived declaration), frames and game
// time, Invoke timers, scene loading with DontDestroyOnLoad, and destroying objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Component> suspended = new List<Component>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int order, batchDepth;
        static int? pendingScene;

        /// <summary>Runs before the frame's Start and Update calls (Photon delivers its messages here).</summary>
        public static event Action BeforeFrame;
        /// <summary>Runs after Update and the coroutines (physics, tweens, walkers).</summary>
        public static event Action AfterUpdate;

        public static int frameCount { get; private set; }
        public static int sceneIndex { get; private set; } = -1;
        public static IReadOnlyList<GameObject> Objects => objects;

        class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; }

        internal static int NextOrder() => ++order;
        public static bool IsPrefab(GameObject go) => go.transform.root.gameObject.isPrefab;

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            components.Add(c);
            if (batchDepth > 0) suspended.Add(c);
            else Sync(c);
        }

        internal static void BeginBatch() => batchDepth++;
        internal static void EndBatch()
        {
            if (--batchDepth > 0) return;
            var batch = suspended.OrderBy(c => c.order).ToList();
            suspended.Clear();
            foreach (var c in batch) Sync(c);
        }

        internal static void RefreshActive(GameObject go)
        {
            if (batchDepth > 0) return;
            foreach (var c in go.components.ToList()) Sync(c);
            foreach (var child in go.transform.children.ToList()) RefreshActive(child.gameObject);
        }

        /// <summary>Brings a component's lifecycle in line with its object's state.</summary>
        internal static void Sync(Component c)
        {
            var go = c.gameObject;
            if (c.destroyed || IsPrefab(go)) return;
            bool active = go.activeInHierarchy;
            if (!(c is MonoBehaviour mb)) { c.awoken = active || c.awoken; return; }
            if (active && !c.awoken)
            {
                c.awoken = true;
                Call(mb, "Awake");
                if (c.destroyed) return;
            }
            bool live = active && mb.enabled;
            if (live && !mb.live) { mb.live = true; Call(mb, "OnEnable"); }
            else if (!live && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
            if (!active) Coroutines.StopAll(mb);
        }

        public static void Call(Component target, string method)
        {
            var m = FindMethod(target.GetType(), method);
            if (m == null) return;
            // A callback declared as IEnumerator, such as IEnumerator Start, is invoked, but the
            // enumerator it returns is dropped, so its body never runs. Unity runs such a Start as
            // a coroutine.
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogError(method + " of " + target.name + ": " + e.InnerException); }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time, repeat = repeat });
        internal static void CancelInvokes(MonoBehaviour target) => invokes.RemoveAll(i => i.target == (object)target);

        public static void RegisterScene(int index, Action builder) => scenes[index] = builder;

        internal static void RequestScene(int index) => pendingScene = index;

        /// <summary>Unloads the scene (all root objects not kept by DontDestroyOnLoad) and builds scene index.</summary>
        public static void LoadSceneNow(int index)
        {
            pendingScene = null;
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.isPrefab) DestroyNow(go);
            sceneIndex = index;
            BeginBatch();
            try { scenes[index](); }
            finally { EndBatch(); }
        }

        /// <summary>One frame: messages, Start, Update, coroutines, Invoke timers, physics and tweens,
        /// then the objects destroyed during it and a requested scene load.</summary>
        public static void Tick(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Networking.UnityWebRequest.WaitForPending();
            BeforeFrame?.Invoke();
            for (int pass = 0; pass < 10; pass++)
            {
                var starting = components.OfType<MonoBehaviour>().Where(c => c.live && !c.started).ToList();
                if (starting.Count == 0) break;
                foreach (var c in starting)
                    if (c.live && !c.started) { c.started = true; Call(c, "Start"); }
            }
            // Only Update is called each frame. Unity also calls FixedUpdate and LateUpdate, which
            // nothing here calls.
            foreach (var c in components.OfType<MonoBehaviour>().Where(c => c.live && c.started).ToList())
                if (c.live) Call(c, "Update");
            Coroutines.Step();
            foreach (var entry in invokes.ToList())
            {
                if (entry.target == null) { invokes.Remove(entry); continue; }
                if (Time.time + 1e-5f < entry.at) continue;
                if (entry.repeat > 0) entry.at += entry.repeat; else invokes.Remove(entry);
                if (!entry.target.gameObject.activeInHierarchy) continue;
                var m = FindMethod(entry.target.GetType(), entry.method);
                if (m == null) { Debug.LogError("Invoke: no method " + entry.method); continue; }
                try { m.Invoke(entry.target, null); }
                catch (TargetInvocationException e) { Debug.LogError(entry.method + ": " + e.InnerException); }
            }
            AfterUpdate?.Invoke();
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingScene.HasValue) LoadSceneNow(pendingScene.Value);
        }

        internal static void DestroyLater(Object obj) { if (obj != null) destroyQueue.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.SetParentRaw(null);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole game object here. Unity refuses to
                // destroy a Transform and logs an error.
                if (c is Transform) DestroyNow(c.gameObject);
                else { DestroyComponent(c); c.gameObject.components.Remove(c); }
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
                Coroutines.StopAll(mb);
                CancelInvokes(mb);
            }
            c.destroyed = true;
            components.Remove(c);
        }

        /// <summary>Finds an active object by its name or by the end of its path ("playerUI1/finishTurn").</summary>
        public static GameObject Find(string path, Func<GameObject, bool> filter = null)
        {
            foreach (var go in objects)
            {
                if (go.destroyed || go.isPrefab || !go.activeInHierarchy || (filter != null && !filter(go))) continue;
                if (PathOf(go) == path || PathOf(go).EndsWith("/" + path)) return go;
            }
            return null;
        }

        public static string PathOf(GameObject go) =>
            go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>Forgets every object, timer and scene (each test starts from nothing).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); components.Clear(); suspended.Clear(); destroyQueue.Clear(); invokes.Clear();
            scenes.Clear(); pendingScene = null; batchDepth = 0; sceneIndex = -1;
            Coroutines.Clear();
            Time.time = 0;
        }
    }
}
