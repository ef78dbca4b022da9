// Stand-in for the Unity player loop: what the engine does between the game's scripts. A host program
// drives it: it registers a scene builder (there are no scene files), loads a scene and steps frames.
// Not a Unity API; the game's own code never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Action> later = new List<Action>();
        // The components the engine's own passes visit (physics and rendering), in the order they came.
        static readonly List<Component> physical = new List<Component>();
        static int pendingScene = -1, counter;
        internal static int prefabScope;
        internal static bool building;
        internal static int activeScene;

        /// <summary>Builds the root objects of a build index; the stand-in for a scene file.</summary>
        public static Action<int> SceneBuilder;
        /// <summary>Every exception a script threw (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Every line the game logged.</summary>
        public static readonly List<string> Log = new List<string>();
        public static bool Echo = true;
        /// <summary>The project's layer names (project data the host sets; Unity's own layers are given).</summary>
        public static readonly string[] LayerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        /// <summary>Empties the scene and every engine setting, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (!go.isDestroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); physical.Clear(); live.Clear(); later.Clear(); pendingStart.Clear(); destroyQueue.Clear(); delayedDestroy.Clear();
            Exceptions.Clear(); Log.Clear(); pendingScene = -1; activeScene = 0;
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reload();
            Application.Reset(); Screen.Reset(); QualitySettings.Reset(); SystemInfo.Reset();
            Physics.Reset(); Random.InitState(1);
        }

        /// <summary>Creates a prefab asset: a detached object that runs only as an Instantiate clone.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            prefabScope++;
            try
            {
                var go = new GameObject(name);
                foreach (var t in components) go.AddComponent(t);
                return go;
            }
            finally { prefabScope--; }
        }
        internal static T InPrefabScope<T>(Func<T> f) { prefabScope++; try { return f(); } finally { prefabScope--; } }

        public static void LoadScene(int index)
        {
            pendingScene = -1;
            foreach (var go in objects.ToArray())
                if (!go.isDestroyed && go.transform.parent == null && !go.keepOnLoad && go.InScene) DestroyNow(go);
            objects.RemoveAll(o => o.isDestroyed);
            activeScene = index;
            int first = counter;
            building = true;
            try { SceneBuilder?.Invoke(index); }
            finally { building = false; }
            foreach (var go in objects.ToArray())
                if (go.order >= first && go.transform.parent == null && go.InScene && go.activeInHierarchy) Activate(go);
        }
        internal static void RequestScene(int index) => pendingScene = index;

        /// <summary>For the plug-in stand-ins: runs an outside service's answer at the start of the next frame.</summary>
        public static void Later(Action answer) => later.Add(answer);

        /// <summary>Runs one frame of the given real duration.</summary>
        public static void Step(float realDelta = 1f / 30f)
        {
            Time.Advance(realDelta);
            foreach (var a in later.ToArray()) { later.Remove(a); try { a(); } catch (Exception e) { Report(e); } }
            RunStarts();
            Time.fixedAccumulator += Time.deltaTime;
            // Nothing bounds the number of fixed steps: a 0.5 s frame with the default 0.02 s step
            // runs FixedUpdate and Physics.Simulate about 25 times, where Unity stops once
            // Time.maximumDeltaTime is used up.
            while (Time.fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.inFixed = false; }
            }
            Broadcast("Update");
            RunInvokes();
            RunCoroutines(1);
            Broadcast("LateUpdate");
            RunCoroutines(2);
            Render();
            // Objects destroyed this frame go away only after Render, unlike Unity, which removes
            // them before rendering, so a renderer destroyed during Update can still get
            // OnBecameVisible or OnBecameInvisible.
            FlushDestroys();
            Input.EndFrame();
            if (pendingScene >= 0) LoadScene(pendingScene);
        }

        /// <summary>Runs frames for the given real seconds.</summary>
        public static void Run(float seconds, float realDelta = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += realDelta) Step(realDelta);
        }

        public static void SendApplicationPause(bool paused) => BroadcastAll("OnApplicationPause", paused);
        public static void SendApplicationFocus(bool focus) => BroadcastAll("OnApplicationFocus", focus);
        public static void Quit() { BroadcastAll("OnApplicationQuit", null); PlayerPrefs.Save(); }

        // Nothing is drawn: the frame's rendering only tells each renderer whether the main camera
        // sees it, with OnBecameVisible and OnBecameInvisible when that changes.
        static void Render()
        {
            var camera = Camera.main;
            foreach (var r in Active<Renderer>())
            {
                // Only the main camera counts, unlike Unity, where a renderer seen by any camera
                // is visible.
                bool seen = camera != null && r.enabled && camera.Sees(r.transform.position);
                if (seen == r.isVisible || r.isDestroyed) continue;
                r.isVisible = seen;
                SendToObject(r.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            go.order = counter++;
            if (!go.isPrefab) objects.Add(go);
        }
        internal static void Track(Component c)
        {
            if (c is Collider || c is Rigidbody || c is Joint || c is Renderer) physical.Add(c);
        }
        /// <summary>The tracked components of a kind on active objects of the scene.</summary>
        internal static List<T> Active<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var c in physical) if (c is T t && !c.isDestroyed && c.owner.activeInHierarchy) list.Add(t);
            return list;
        }
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in objects.ToArray()) if (!go.isDestroyed && go.InScene) yield return go;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            methods[(type, name)] = m;
            return m;
        }
        internal static void Call(Behaviour b, string name, object arg = null)
        {
            if (!(b is MonoBehaviour mb)) return;
            var m = FindMethod(b.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }
        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            if (Echo) Console.Error.WriteLine("Exception: " + e);
        }
        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.isDestroyed && b.isActiveAndEnabled) Call(b, name, arg);
        }
        static void Broadcast(string name)
        {
            foreach (var b in live.ToArray())
                if (b.started && !b.isDestroyed && b.isActiveAndEnabled && b.owner.InScene) Call(b, name);
        }
        static void BroadcastAll(string name, object arg)
        {
            foreach (var b in live.ToArray())
                if (!b.isDestroyed && b.isActiveAndEnabled) Call(b, name, arg);
        }
        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in batch)
                {
                    if (b.started || b.isDestroyed || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }
        static void RunInvokes()
        {
            foreach (var b in live.ToArray())
            {
                if (b.isDestroyed || b.invokes.Count == 0) continue;
                foreach (var inv in b.invokes.ToArray())
                {
                    if (Time.time < inv.Value) continue;
                    b.invokes.Remove(inv);
                    if (b.owner.activeInHierarchy) Call(b, inv.Key);
                }
            }
        }
        static void RunCoroutines(int phase)
        {
            foreach (var b in live.ToArray())
            {
                if (b.coroutines.Count == 0) continue;
                foreach (var c in b.coroutines.ToArray())
                    if (!c.done && c.Ready(phase)) c.Step();
                b.coroutines.RemoveAll(c => c.done);
            }
        }

        // ---- activation ----
        internal static void Awaken(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            if (b is MonoBehaviour mb) live.Add(mb);
            Call(b, "Awake");
            if (b.enabled && !b.isDestroyed && b.owner.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            if (b.onEnabled) return;
            b.onEnabled = true;
            Call(b, "OnEnable");
            if (!b.started) pendingStart.Add(b);
        }
        internal static void Disable(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Call(b, "OnDisable");
        }
        internal static void Activate(GameObject go)
        {
            if (go.isDestroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.isDestroyed || !go.activeInHierarchy) continue;
                if (!b.awoken) Awaken(b); else if (b.enabled) Enable(b);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.owner.activeSelfFlag) Activate(child.owner);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.owner.activeSelfFlag) Deactivate(child.owner);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void DelayDestroy(Object o, float t) => delayedDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        static void FlushDestroys()
        {
            foreach (var d in delayedDestroy.ToArray())
                if (Time.time >= d.Value) { delayedDestroy.Remove(d); QueueDestroy(d.Key); }
            var batch = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in batch) if (!o.isDestroyed) DestroyNow(o);
            objects.RemoveAll(o => o.isDestroyed);
            physical.RemoveAll(c => c.isDestroyed);
        }
        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                if (go.InScene && go.activeInHierarchy) Deactivate(go);
                Kill(go);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (o is Component c)
            {
                // Destroying a Transform takes its whole GameObject with it, unlike Unity, which
                // refuses and logs an error.
                if (c is Transform) { DestroyNow(c.owner); return; }
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b.awoken) Call(b, "OnDestroy");
                    if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); live.Remove(mb); }
                }
                c.isDestroyed = true;
                c.owner?.components.Remove(c);
            }
            else o.isDestroyed = true;
        }
        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
                if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); live.Remove(mb); }
                c.isDestroyed = true;
            }
            foreach (var child in go.transform.children.ToArray()) Kill(child.owner);
            go.isDestroyed = true;
        }
    }
}
