// Stand-in for the Unity engine: the player loop (Start, FixedUpdate and physics, Update, coroutines,
// Invoke, LateUpdate, end-of-frame destroys and scene loads) and the registry of objects and scenes.
// The host and the tests drive it: RegisterScene, Boot, Step, CreateAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public const float FrameTime = 1f / 60f;

        class SceneEntry { public int index; public string name; public Action build; }
        class Invocation { public MonoBehaviour owner; public string method; public float at; }

        static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        static List<GameObject> objects = new List<GameObject>();
        static List<Component> pendingStart = new List<Component>();
        static List<Component> deferred;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Invocation> invokes = new List<Invocation>();
        static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static SceneEntry activeScene, pendingLoad;
        static long counter;
        static float fixedAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static int SceneCount { get { return scenes.Count(s => s.index >= 0); } }
        internal static (string, int) ActiveScene { get { return activeScene == null ? ("", -1) : (activeScene.name, activeScene.index); } }

        // A build scene has index 0 and up; -1 registers a scene outside the build list, which only
        // Boot can start (as the editor plays an open scene).
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add(new SceneEntry { index = buildIndex, name = name, build = build });
        }

        // Starts the engine afresh on a scene by index or name: every object is destroyed, as at a
        // scene load, and the engine's statics (time, input, physics) are reset; the game's own
        // statics stay.
        public static void Boot(string scene)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects = new List<GameObject>();
            pendingStart = new List<Component>();
            coroutines = new List<Coroutine>();
            invokes = new List<Invocation>();
            destroyQueue = new List<KeyValuePair<Object, float>>();
            deferred = null; pendingLoad = null; activeScene = null; fixedAccumulator = 0f;
            Time.Reset(); Input.Reset(); Physics2D.Reset();
            var entry = Lookup(scene, true);
            if (entry == null) throw new ArgumentException("No scene named " + scene);
            Load(entry);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        // A GameObject that belongs to no scene, as a prefab asset: Find does not see it and it gets
        // no messages; Instantiate of it gives an active scene object.
        public static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        static SceneEntry Lookup(string scene, bool anyScene)
        {
            return scenes.FirstOrDefault(s => (s.name == scene || (s.index >= 0 && s.index.ToString() == scene)) && (anyScene || s.index >= 0));
        }

        internal static void RequestLoad(int index)
        {
            var entry = scenes.FirstOrDefault(s => s.index == index && index >= 0);
            if (entry == null) Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
            else pendingLoad = entry;
        }
        internal static void RequestLoad(string name)
        {
            var entry = scenes.FirstOrDefault(s => s.name == name && s.index >= 0);
            if (entry == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            else pendingLoad = entry;
        }

        static void Load(SceneEntry entry)
        {
            foreach (var go in SceneObjects().Where(g => !g.dontDestroy && g.transform.parent == null).ToList()) DestroyNow(go);
            destroyQueue.RemoveAll(p => p.Key.destroyed);
            activeScene = entry;
            deferred = new List<Component>();
            try { entry.build(); }
            finally
            {
                var list = deferred;
                deferred = null;
                foreach (var c in list) Wake(c);
            }
        }

        static void Frame()
        {
            Input.BeginFrame();
            // Each frame hands Time the constant FrameTime of 1/60 s, where Unity measures the
            // time that really passed.
            Time.BeginFrame(FrameTime);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            CallAll("Update");
            ResumeCoroutines(false);
            RunInvokes();
            CallAll("LateUpdate");
            ResumeCoroutines(true);
            foreach (var p in destroyQueue.ToList())
                if (Time.time >= p.Value) { destroyQueue.Remove(p); if (!p.Key.destroyed) DestroyNow(p.Key); }
            if (pendingLoad != null) { var entry = pendingLoad; pendingLoad = null; Load(entry); }
        }

        static void RunStarts()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (var c in pendingStart.ToList())
                {
                    if (c.destroyed) { pendingStart.Remove(c); continue; }
                    if (!(c is Behaviour b) || !b.isActiveAndEnabled || !c.awoken) continue;
                    pendingStart.Remove(c);
                    c.started = true;
                    Call(c, "Start", null);
                    progress = true;
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (var go in SceneObjects().ToList())
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour mb && mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message, null);
        }

        internal static void Call(Component c, string message, object arg)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Update and Awake included; Unity does this only for Start and event messages
                // such as collisions, and logs an error for an Update written as a coroutine.
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // --- objects ---

        internal static void Register(GameObject go) { go.order = counter++; objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.dontDestroy && !g.isAsset && !g.destroyed)
                .Concat(objects.Where(g => g.dontDestroy && !g.isAsset && !g.destroyed));
        }

        internal static IEnumerable<T> FindAll<T>() where T : Object
        {
            foreach (var go in SceneObjects().ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) yield return g;
                foreach (var c in go.components) if (c is T t && !c.destroyed) yield return t;
            }
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var g in Hierarchy(child.gameObject)) yield return g;
        }

        internal static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent")) return true;
            return false;
        }
        internal static bool IsGraphic(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.UI" && t.Name == "Graphic") return true;
            return false;
        }

        // As Unity's serializer does, null serialized UnityEvents, Lists and arrays become empty ones.
        internal static void InitSerialized(Component comp)
        {
            for (Type type = comp.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.GetValue(comp) != null) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    // Only arrays, List<T> and UnityEvent types are filled below; Unity's
                    // serializer also gives null fields of [Serializable] class types new
                    // instances.
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(comp, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (IsUnityEvent(ft) || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(comp, Activator.CreateInstance(ft));
                }
        }

        internal static void Added(Component c)
        {
            if (deferred != null) deferred.Add(c); else Wake(c);
        }

        // Awake and OnEnable for a component whose object is active; Start waits for the next frame.
        static void Wake(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (c is MonoBehaviour && !pendingStart.Contains(c) && !c.started) pendingStart.Add(c);
            if (!c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake", null); }
            if (c is Behaviour b && b.enabled && !c.enabledCalled && !c.destroyed) { c.enabledCalled = true; Call(c, "OnEnable", null); }
        }

        internal static void Awaken(GameObject root)
        {
            var all = Hierarchy(root).SelectMany(g => g.components).ToList();
            if (deferred != null) deferred.AddRange(all); else foreach (var c in all) Wake(c);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var g in Hierarchy(go).ToList())
            {
                if (g.isAsset || active && !g.activeInHierarchy) continue;
                if (!active && g != go && !g.activeSelf) continue;
                foreach (var c in g.components.ToList())
                {
                    if (active) { if (deferred == null) Wake(c); }
                    else Disable(c, true);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (value) Wake(b); else Disable(b, false);
        }

        static void Disable(Component c, bool stopRoutines)
        {
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable", null); }
            if (stopRoutines && c is MonoBehaviour mb) StopCoroutines(mb, null);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var g in Hierarchy(go).ToList())
                    foreach (var c in g.components.ToList()) DestroyComponent(c);
                foreach (var g in Hierarchy(go).ToList()) g.destroyed = true;
                go.transform.parentT?.children.Remove(go.transform);
                objects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component comp) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Disable(c, false);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, null); CancelInvoke(mb); }
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
        }

        // --- coroutines and Invoke ---

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner && (routine == null || co.root == routine)) co.done = true;
        }


        static void Advance(Coroutine co)
        {
            co.stepFrame = Time.frameCount;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                co.waitingOn = y;
                if (y is IEnumerator nested) { co.stack.Push(nested); co.waitingOn = null; continue; }
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.waitingOn;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.stepFrame >= Time.frameCount) return false;
            if (y is WaitForSeconds) return Time.time >= co.resumeAt;
            if (y is Coroutine other) return other.done;
            return true;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time });
        }
        internal static void CancelInvoke(MonoBehaviour owner)
        {
            invokes.RemoveAll(i => i.owner == (object)owner);
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (Time.time < inv.at) continue;
                invokes.Remove(inv);
                Call(inv.owner, inv.method, null);
            }
        }
    }
}
