// Stand-in for the engine's GameObject: components, active state, tags, layers and lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its Transform as the first component and registers with EngineLoop when created.
    /// Adding a component first adds any RequireComponent types, then creates the instance and lets
    /// EngineLoop send Awake and OnEnable if the object is active. Active state and component
    /// lookups read the component list and the transform tree directly, and Find and the tag
    /// lookups scan live objects.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;
        internal Scene sceneValue;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Init(components != null && components.Contains(typeof(RectTransform)));
            if (components != null)
                foreach (var t in components)
                    if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool active)
        {
            this.name = name;
            activeSelfValue = active;
            Init(rect);
        }
        void Init(bool rect)
        {
            var tr = rect ? new RectTransform() : new Transform();
            tr.gameObjectRef = this;
            components.Add(tr);
            sceneValue = SceneManager.SceneForNewObject();
            EngineLoop.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any integer is accepted as the layer in this stub, whereas Unity logs an error for a
        /// layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag
        {
            get => tagValue;
            // This stub accepts any tag string and turns an empty one into Untagged, unlike Unity,
            // which throws for a tag not defined in the tag manager.
            set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }
        /// <summary>
        /// A tag that is not defined just compares false here, whereas Unity also logs an error for
        /// it.
        /// </summary>
        public bool CompareTag(string tag) => tagValue == tag;
        public Scene scene => transform.root.gameObject.sceneValue;
        internal void MarkDontDestroyOnLoad() => sceneValue = SceneManager.DontDestroyScene;

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (destroyed || value == activeSelfValue) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            activeSelfValue = value;
            if (!parentActive) return;
            if (value) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        // Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (destroyed) return null;
            if (componentType == typeof(RectTransform) && !(transform is RectTransform)) return ReplaceTransform();
            if (typeof(Transform).IsAssignableFrom(componentType)) return null;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && rt != typeof(Transform) && rt != typeof(RectTransform) && GetComponent(rt) == null) AddComponent(rt);
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null) return null;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectRef = this;
            components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }
        RectTransform ReplaceTransform()
        {
            var old = transform;
            var rt = new RectTransform { gameObjectRef = this };
            rt.CopyPlacementFrom(old);
            rt.parentRef = old.parentRef;
            if (old.parentRef != null) old.parentRef.children[old.parentRef.children.IndexOf(old)] = rt;
            foreach (var c in old.children) { c.parentRef = rt; rt.children.Add(c); }
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }
        internal Component AddComponentNoCallbacks(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObjectRef = this;
            components.Add(c);
            return c;
        }

        static bool Match(Component c, Type t) => !c.destroyed && t.IsInstanceOfType(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => Match(c, type));
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => Match(c, typeof(T))).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => Match(c, type)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => ComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => ComponentsInChildren(type, includeInactive).ToArray();

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)ComponentsInParent(typeof(T), includeInactive).FirstOrDefault();
        public Component GetComponentInParent(Type type) => ComponentsInParent(type, false).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => ComponentsInParent(type, includeInactive).ToArray();

        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (destroyed || (!includeInactive && !activeInHierarchy)) yield break;
            foreach (var c in components.ToArray()) if (Match(c, type)) yield return c;
            foreach (var child in transform.children.ToArray())
                foreach (var c in child.gameObject.ComponentsInChildren(type, includeInactive)) yield return c;
        }
        IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components.ToArray()) if (Match(c, type)) yield return c;
        }

        // Lookup
        public static GameObject Find(string name)
        {
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains('/'))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (go.transform.parent != null || go.name != path.Substring(0, slash)) continue;
                    var t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else if (go.name == name) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.LiveObjects().Where(g => g.activeInHierarchy && g.tagValue == tag).ToArray();
    }
}
