// Stand-in for the UnityEngine engine: the host side (stand-in only). Keeps the scene's objects, runs the frame
// loop, destroys objects, loads scenes and feeds simulated input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static bool inFrame;
        static string resourcesPath, dataPath;

        internal static string activeScene = "";

        /// <summary>Receives Debug.Log lines and the stand-in renderer's text lines.</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Unscaled seconds per frame.</summary>
        public static float FrameTime = 0.02f;

        /// <summary>Folder read by Resources.Load.</summary>
        public static string ResourcesPath
        {
            get { return resourcesPath ?? (resourcesPath = Environment.GetEnvironmentVariable("MAZE_RESOURCES") ?? FindResources()); }
            set { resourcesPath = value; Resources.ClearCache(); }
        }
        static string FindResources()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        /// <summary>Writable folder (Application.persistentDataPath; PlayerPrefs keep prefs.json there).</summary>
        public static string DataPath
        {
            get
            {
                var p = dataPath ?? Environment.GetEnvironmentVariable("MAZE_DATA") ?? Path.Combine(Path.GetTempPath(), "mazegame-data");
                Directory.CreateDirectory(p);
                return p;
            }
            set { dataPath = value; }
        }

        /// <summary>The address Network.player answers; null (default) looks up this host's own. A test gives each
        /// in-process LANSClient its own loopback address with it.</summary>
        public static string IpAddress { get; set; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Loads a scene at once: destroys what is not kept across loads, then runs the scene's builder.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            var old = objects.Where(g => !g.destroyed && g.tf.par == null && !g.keep).ToArray();
            // as the engine unloads a scene: every script is disabled before any object of it is destroyed
            foreach (var g in old) DisableTree(g);
            foreach (var g in old) DestroyNow(g);
            activeScene = name;
            build();
        }

        internal static void RequestScene(string name)
        {
            if (!inFrame) LoadScene(name);
            else pendingScene = name;
        }

        // ---- simulated input ----
        /// <summary>Sets the single touch (mirrored to mouse button 0) from the next frame on. After a frame,
        /// Began/Moved become Stationary and Ended/Canceled touches are gone.</summary>
        public static void SetTouch(TouchPhase phase, Vector2 position) { Input.Set(phase, position); }
        public static void ClearTouch() { Input.hasTouch = false; }
        /// <summary>GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        // ---- frame loop ----
        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>One frame: Start, FixedUpdate and triggers, Update, coroutines, animators, LateUpdate,
        /// end-of-frame coroutines, destroys, scene load.</summary>
        public static void Step()
        {
            inFrame = true;
            try
            {
                Input.BeginFrame();
                Time.Advance(FrameTime);
                RunStarts();
                while (Time.timeScale > 0 && Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
                {
                    Time.fixedTimeD += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    foreach (var b in behaviours.ToArray()) if (b.isOn && b.started) Messages.Call(b, "FixedUpdate");
                    Time.inFixed = false;
                    Physics.CheckTriggers();
                }
                foreach (var b in behaviours.ToArray()) if (b.isOn && b.started) Messages.Call(b, "Update");
                foreach (var c in coroutines.ToArray()) if (c.Ready()) c.Advance();
                foreach (var a in animators.ToArray()) if (a.enabled && !a.destroyed && a.gameObject.activeInHierarchy) a.Update(Time.unscaledDeltaTime);
                foreach (var b in behaviours.ToArray()) if (b.isOn && b.started) Messages.Call(b, "LateUpdate");
                foreach (var c in coroutines.ToArray())
                    if (!c.done && c.wait is WaitForEndOfFrame) { c.wait = null; c.Advance(); }
                foreach (var d in toDestroy.ToArray()) { toDestroy.Remove(d); DestroyNow(d); }
                if (pendingScene != null) LoadScene(pendingScene);
                Input.EndFrame();
                Compact();
            }
            finally { inFrame = false; }
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var todo = behaviours.Where(b => b.isOn && !b.started).ToArray();
                if (todo.Length == 0) return;
                foreach (var b in todo)
                    if (b.isOn && !b.started) { b.started = true; Messages.Call(b, "Start"); }
            }
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed);
            animators.RemoveAll(o => o.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>For tests: destroys every object, clears coroutines, input, pending loads, time, random and IpAddress.
        /// Scene registrations and PlayerPrefs stay.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.tf.par == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); colliders.Clear(); animators.Clear();
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear(); toDestroy.Clear();
            pendingScene = null; activeScene = ""; IpAddress = null;
            Input.Clear(); Time.Clear(); Random.Reset(); Physics.Clear(); Resources.ClearCache();
        }

        // ---- registry ----
        internal static void Track(GameObject g) { objects.Add(g); }
        internal static void Track(Component c)
        {
            if (c is MonoBehaviour m) behaviours.Add(m);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Animator a) animators.Add(a);
        }

        /// <summary>Puts a built tree (an Instantiate copy) into the scene and runs Awake/OnEnable top-down.</summary>
        internal static void AddToScene(GameObject root)
        {
            var all = root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
            foreach (var g in all) { g.inScene = true; Track(g); foreach (var c in g.comps) Track(c); }
            Refresh(root);
        }

        /// <summary>Brings Awake/OnEnable/OnDisable up to date for an object and its children.</summary>
        internal static void Refresh(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) (c as Behaviour)?.Sync();
            foreach (var k in g.tf.kids.ToArray()) Refresh(k.gameObject);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.comps.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && (match == null || match(c))) c.done = true;
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o) { toDestroy.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g) DestroyTree(g);
            else if (o is Component c)
            {
                if (c is Behaviour b) Shutdown(b);
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Shutdown(Behaviour b)
        {
            if (b.isOn) { b.isOn = false; Messages.Call(b, "OnDisable"); }
            if (b is MonoBehaviour m) { StopCoroutines(m, null); if (b.awoken) Messages.Call(b, "OnDestroy"); }
        }

        static void DisableTree(GameObject root)
        {
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
                foreach (var b in t.gameObject.comps.OfType<Behaviour>().ToArray())
                    if (b.isOn) { b.isOn = false; Messages.Call(b, "OnDisable"); }
        }

        static void DestroyTree(GameObject root)
        {
            var all = root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
            DisableTree(root);
            foreach (var g in all)
                foreach (var b in g.comps.OfType<Behaviour>().ToArray()) Shutdown(b);
            root.tf.par?.kids.Remove(root.tf);
            root.tf.par = null;
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
        }

        static readonly object emitLock = new object();
        /// <summary>Debug.Log may be called from any thread (the local-network threads log), so lines go out one at a time.</summary>
        internal static void Emit(string line) { lock (emitLock) Output?.Invoke(line); }
    }
}
