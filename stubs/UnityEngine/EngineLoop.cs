// Stand-in for the engine's player loop: object registry, life cycle messages, frame stepping, destruction, reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds every GameObject, script and ScriptableObject in static lists and drives them one
    /// frame per Step. Each Step advances the clock, calls Start on scripts that have awoken, then
    /// FixedUpdate and Update, invokes, the first coroutine pass, LateUpdate, the end-of-frame
    /// coroutine pass and the destroys that are due. Adding, activating, deactivating and
    /// destroying objects send Awake, OnEnable, OnDisable and OnDestroy as they happen. Reset
    /// destroys everything and clears the static state so the next run starts fresh.
    /// </summary>
    public static class EngineLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        // Seconds each Step advances the clock by.
        public static float FrameTime = 1f / 30f;
        // Exceptions thrown by scripts during messages, coroutines and invokes (the engine logs them and goes on).
        public static readonly List<Exception> Errors = new List<Exception>();
        // Raised at the end of Reset, for stand-ins that keep static state of their own.
        public static event Action OnReset;
        // Raised at the start of each frame, before Start/Update (finished web requests complete here).
        internal static event Action BeforeFrame;
        internal static bool InFrame { get; private set; }

        public static void SetFolders(string dataPath, string persistentDataPath, string resourcesPath)
        {
            if (dataPath != null) Application.dataPathValue = dataPath;
            if (persistentDataPath != null) { Application.persistentDataPathValue = persistentDataPath; PlayerPrefs.Unload(); }
            if (resourcesPath != null) Resources.Folder = resourcesPath;
        }

        public static void Step()
        {
            InFrame = true;
            try
            {
                Time.Advance(FrameTime);
                BeforeFrame?.Invoke();
                SceneManager.ProcessPending();
                foreach (var b in behaviours.ToArray())
                    if (!b.started && b.awoken && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        if (CallMessage(b, "Start") is System.Collections.IEnumerator e && b.isActiveAndEnabled) b.StartCoroutine(e);
                    }
                // FixedUpdate runs exactly once per Step in this stub, unlike Unity, which runs it
                // zero or more times per frame to keep a fixed timestep.
                foreach (var b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) CallMessage(b, "FixedUpdate");
                foreach (var b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) CallMessage(b, "Update");
                Invokes.Tick();
                Coroutines.Tick(false);
                foreach (var b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");
                Coroutines.Tick(true);
                foreach (var d in destroyQueue.ToArray())
                    if (d.at <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
                Input.EndFrame();
            }
            finally { InFrame = false; }
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 3 && objects.Any(g => !g.destroyed); pass++)
                foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (var so in assets.ToArray()) DestroyNow(so);
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); assets.Clear(); destroyQueue.Clear();
            Coroutines.Clear(); Invokes.Clear();
            Time.ResetClock();
            FrameTime = 1f / 30f;
            SceneManager.ResetScenes();
            Application.dataPathValue = Application.persistentDataPathValue = null;
            if (Directory.Exists(Application.DefaultPersistentDataPath)) Directory.Delete(Application.DefaultPersistentDataPath, true);
            Resources.Folder = null;
            PlayerPrefs.Unload();
            Input.ResetAll();
            Application.ResetState();
            Screen.ResetState();
            Errors.Clear();
            OnReset?.Invoke();
        }

        // Registry
        internal static void Register(GameObject go) => objects.Add(go);
        internal static void RegisterAsset(ScriptableObject so) => assets.Add(so);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed).ToArray();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return LiveObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>().ToList();
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return assets.Where(a => !a.destroyed && type.IsInstanceOfType(a)).Cast<Object>().ToList();
            return LiveObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        internal static void Report(Exception e, Object context)
        {
            Errors.Add(e);
            Debug.LogException(e, context);
        }

        internal static object CallMessage(Object target, string message)
        {
            var type = target.GetType();
            if (!messageCache.TryGetValue((type, message), out var m))
            {
                m = null;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messageCache[(type, message)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Report(e, target); return null; }
        }

        // Sends a one-argument message (OnApplicationPause(bool), OnApplicationFocus(bool), ...) to every live script.
        public static void Broadcast(string message, object arg)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                var m = MonoBehaviour.FindMethod(b.GetType(), message);
                if (m == null) continue;
                try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null); }
                catch (Exception e) { Report(e, b); }
            }
        }

        // Life cycle
        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (b.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        static void AwakeAndEnable(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; CallMessage(b, "Awake"); }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) CallMessage(b, "OnEnable");
        }

        internal static void AddCloned(GameObject root)
        {
            foreach (var go in Subtree(root))
                foreach (var c in go.components)
                    if (c is MonoBehaviour b) behaviours.Add(b);
            if (root.activeInHierarchy) Activate(root);
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        internal static void Activate(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b) AwakeAndEnable(b);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && b.awoken && b.enabled && !b.destroyed) { Coroutines.StopWhere(r => ReferenceEquals(r.owner, b)); CallMessage(b, "OnDisable"); }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (b is MonoBehaviour mb) AwakeAndEnable(mb);
        }
        internal static void DisableBehaviour(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.awoken) CallMessage(mb, "OnDisable");
        }

        // Destruction
        internal static void ScheduleDestroy(Object obj, float t)
        {
            obj.destroyPending = true;
            destroyQueue.Add((obj, Time.time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    var all = Subtree(go).ToList();
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour b && b.awoken && !b.destroyed) CallMessage(b, "OnDestroy");
                    go.transform.parentRef?.children.Remove(go.transform);
                    go.transform.parentRef = null;
                    foreach (var g in all)
                    {
                        g.destroyed = true;
                        foreach (var c in g.components) Forget(c);
                    }
                    objects.RemoveAll(g => g.destroyed);
                    break;
                case Component c:
                    var owner = c.gameObject;
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        if (mb.enabled && owner.activeInHierarchy) CallMessage(mb, "OnDisable");
                        CallMessage(mb, "OnDestroy");
                    }
                    owner.components.Remove(c);
                    Forget(c);
                    break;
                case ScriptableObject so:
                    CallMessage(so, "OnDisable");
                    CallMessage(so, "OnDestroy");
                    so.destroyed = true;
                    assets.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                Coroutines.StopWhere(r => ReferenceEquals(r.owner, b));
                Invokes.Cancel(b, null);
            }
        }

        static string repoRoot;
        // The checkout holding MissionEvent: found above the program, above the working folder, or from where this file was compiled.
        internal static string RepoRoot => repoRoot ??= FindRepoRoot();
        static string FindRepoRoot([System.Runtime.CompilerServices.CallerFilePath] string sourceFile = "")
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(sourceFile) })
                for (var d = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "MissionEvent", "Resources"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }
    }
}
