// Stand-in for the engine's scene loading (UnityEngine.SceneManagement) and AsyncOperation: records the scenes asked for, swaps the loaded objects, raises the scene events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool allow = true;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get => allow; set => allow = value; }
        /// <summary>
        /// Complete raises this event once, so a handler added after the operation is done is never
        /// called here, unlike Unity, which calls such a handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleValue;
        internal Scene(int handle) { handleValue = handle; }
        internal SceneManager.SceneData Data => SceneManager.Lookup(handleValue);

        public int handle => handleValue;
        public string name => Data?.name;
        /// <summary>
        /// The path is always built from the fixed folder Assets/Scenes and the scene name, unlike
        /// Unity, which gives the scene's real asset path.
        /// </summary>
        public string path => Data == null ? "" : "Assets/Scenes/" + Data.name + ".unity";
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data != null && Data.loaded;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.sceneValue == self).ToArray();
        }
        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
    }

    public static class SceneManager
    {
        internal class SceneData { public string name; public int buildIndex; public bool loaded; }

        static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();
        static readonly List<int> loadedOrder = new List<int>();
        static readonly List<(AsyncOperation op, string name, int index, LoadSceneMode mode)> pending = new List<(AsyncOperation, string, int, LoadSceneMode)>();
        static int nextHandle = 1, activeHandle, loadingHandle;

        // Scene names by build index, as the build settings would list them; start/ and tests may fill it.
        public static readonly List<string> BuildScenes = new List<string>();
        // Every scene asked for by LoadScene/LoadSceneAsync, in order: the name (string) or the build index (int) as given.
        public static readonly List<object> LoadRequests = new List<object>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static readonly Scene DontDestroyScene = new Scene(-1);

        static SceneManager() => ResetScenes();

        internal static SceneData Lookup(int handle) => scenes.TryGetValue(handle, out var d) ? d : null;

        static Scene NewScene(string name, int index)
        {
            int h = nextHandle++;
            scenes[h] = new SceneData { name = name, buildIndex = index, loaded = true };
            loadedOrder.Add(h);
            return new Scene(h);
        }

        internal static void ResetScenes()
        {
            scenes.Clear(); loadedOrder.Clear(); pending.Clear(); LoadRequests.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            scenes[-1] = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            activeHandle = NewScene(BuildScenes.Count > 0 ? BuildScenes[0] : "Main", 0).handle;
        }

        public static int sceneCount => loadedOrder.Count;
        public static Scene GetActiveScene() => new Scene(activeHandle);
        // The scene that a new object belongs to: the one whose loaded handlers build its objects, else the active one.
        internal static Scene SceneForNewObject() => new Scene(loadingHandle != 0 ? loadingHandle : activeHandle);
        public static Scene GetSceneByName(string name) => new Scene(loadedOrder.FirstOrDefault(h => scenes[h].name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(loadedOrder.FirstOrDefault(h => scenes[h].buildIndex == buildIndex));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// A name that is not in BuildScenes is still queued, with build index -1, and later loads
        /// as a new scene, unlike Unity, which logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadRequests.Add(sceneName); Queue(sceneName, BuildScenes.IndexOf(sceneName), mode); }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadRequests.Add(sceneBuildIndex); Queue(NameOf(sceneBuildIndex), sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { LoadRequests.Add(sceneName); return Queue(sceneName, BuildScenes.IndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { LoadRequests.Add(sceneBuildIndex); return Queue(NameOf(sceneBuildIndex), sceneBuildIndex, mode); }

        static string NameOf(int index) => index >= 0 && index < BuildScenes.Count ? BuildScenes[index] : "Scene" + index;

        static AsyncOperation Queue(string name, int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((op, name, index, mode));
            return op;
        }

        // Called by EngineLoop at the start of a frame: finishes the loads asked for before it, in order.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
                pending.RemoveAt(0);
                if (p.mode == LoadSceneMode.Single)
                    foreach (var h in loadedOrder.ToArray()) Unload(h);
                var scene = NewScene(p.name, p.index);
                if (p.mode == LoadSceneMode.Single)
                {
                    var old = GetActiveScene();
                    activeHandle = scene.handle;
                    Time.LevelLoaded();
                    activeSceneChanged?.Invoke(old, scene);
                }
                loadingHandle = scene.handle;
                try { sceneLoaded?.Invoke(scene, p.mode); }
                finally { loadingHandle = 0; }
                p.op.Complete();
            }
        }

        static void Unload(int handle)
        {
            var scene = new Scene(handle);
            foreach (var go in scene.GetRootGameObjects()) EngineLoop.DestroyNow(go);
            scenes[handle].loaded = false;
            loadedOrder.Remove(handle);
            sceneUnloaded?.Invoke(scene);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            // The scene is unloaded at once, even when it is the only one loaded, and an invalid
            // scene still gets a finished operation. Unity unloads over later frames, refuses to
            // unload the last loaded scene and returns null for an invalid scene.
            if (loadedOrder.Contains(scene.handle)) Unload(scene.handle);
            op.Complete();
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
    }
}
