using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The engine's part of loading a scene file: each serialized reference of a scene object points at
    /// another object of the scene. A reference left empty is pointed at the scene's object of that (project)
    /// type, else at a new child object holding one, filled the same way; a field named as a prefab gets an
    /// object under an inactive holder, so it never wakes, filled the same way a few prefabs deep. Serialized strings, arrays, lists
    /// and plain serializable classes are never null once the engine has loaded them, so empty ones are set.
    /// </summary>
    public static class SceneFiller
    {
        const int MaxDepth = 3;
        const int SlotCount = 8;
        static readonly Assembly EngineAssembly = typeof(MonoBehaviour).Assembly;

        /// <summary>
        /// What the prefab that a field names holds, by field name (without its leading underscore), where the
        /// code takes a component from the copy it makes.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<string, Type> PrefabComponents = new System.Collections.Generic.Dictionary<string, Type>
        {
            ["staffSlotPrefab"] = typeof(StaffSlotController),
            ["staffSlotEmptyPrefab"] = typeof(StaffSlotEmptyController),
        };

        /// <summary>
        /// The project's types of which each object that names one holds its own, rather than the scene's one.
        /// </summary>
        public static readonly System.Collections.Generic.HashSet<Type> OwnCopy = new System.Collections.Generic.HashSet<Type>
        {
            typeof(AssetLoaderAsyncOperation), typeof(TimeLabelLogic),
        };

        public static void Fill(Component component, GameObject sceneRoot) => Fill(component, sceneRoot, 0);

        // Missing art: a blank image.
        public static Sprite BlankSprite() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        static void Fill(object target, GameObject sceneRoot, int depth)
        {
            var owner = (target as Component)?.gameObject;
            for (Type type = target.GetType(); type != null && type.Assembly != EngineAssembly && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(target);
                    if (!IsSerialized(field) || value != null && !(value is UnityEngine.Object o && o == null) && !(value is ICollection list && list.Count == 0))
                    {
                        continue;
                    }
                    object filled = Make(field.FieldType, field.Name.TrimStart('_'), owner, sceneRoot, depth);
                    if (filled != null)
                    {
                        field.SetValue(target, filled);
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo field) =>
            !field.IsInitOnly && !field.IsNotSerialized && !field.Name.Contains("k__BackingField")
            && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));

        static object Make(Type type, string name, GameObject owner, GameObject sceneRoot, int depth)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                // A row of the scene's UI slots (labels, icons, objects), one per entry that the code indexes.
                bool slots = owner != null && depth <= MaxDepth && element.Assembly == EngineAssembly
                    && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element) && !element.IsAbstract && !typeof(Renderer).IsAssignableFrom(element));
                // Missing art: a blank image for each entry that the code indexes.
                bool art = element == typeof(Sprite);
                // A row of the scene's buttons, one for each kind that the button's type names (but the closing MAX).
                FieldInfo kind = owner == null || element.Assembly == EngineAssembly || !typeof(Component).IsAssignableFrom(element) ? null
                    : element.GetField("buttonType", BindingFlags.Instance | BindingFlags.Public);
                if (kind != null)
                {
                    Array kinds = Enum.GetValues(kind.FieldType);
                    Array buttons = Array.CreateInstance(element, kinds.Length - 1);
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        Component button = MakeNew(element, kinds.GetValue(i).ToString(), owner, sceneRoot, depth);
                        kind.SetValue(button, kinds.GetValue(i));
                        buttons.SetValue(button, i);
                    }
                    return type.IsArray ? buttons : Activator.CreateInstance(type, buttons);
                }
                Array items = Array.CreateInstance(element, slots || art ? SlotCount : 0);
                for (int i = 0; art && i < items.Length; i++)
                {
                    items.SetValue(BlankSprite(), i);
                }
                for (int i = 0; slots && i < items.Length; i++)
                {
                    GameObject slot = NewChild(name + i, owner);
                    items.SetValue(element == typeof(GameObject) ? slot : element == typeof(Transform) ? slot.transform : slot.AddComponent(element), i);
                }
                return type.IsArray ? items : Activator.CreateInstance(type, items);
            }
            if (type == typeof(GameObject) || type == typeof(UnityEngine.Object) && IsPrefab(name))
            {
                if (owner == null || depth > MaxDepth)
                {
                    return null;
                }
                GameObject child = NewChild(name, owner);
                if (PrefabComponents.TryGetValue(name, out Type held))
                {
                    Fill(child.AddComponent(held), child, depth + 1);
                }
                return child;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return owner == null || type.IsAbstract || depth > MaxDepth ? null : MakeComponent(type, name, owner, sceneRoot, depth);
            }
            if (type == typeof(AnimationClip))
            {
                return new AnimationClip { name = name };
            }
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsClass && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type)
                && !typeof(IDictionary).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && depth <= MaxDepth)
            {
                object instance = Activator.CreateInstance(type);
                Fill(instance, sceneRoot, depth + 1);
                return instance;
            }
            return null;
        }

        static Component MakeComponent(Type type, string name, GameObject owner, GameObject sceneRoot, int depth)
        {
            bool own = type.Assembly != EngineAssembly;
            if (own && sceneRoot != null && !IsPrefab(name) && !OwnCopy.Contains(type))
            {
                Component existing = sceneRoot.GetComponentsInChildren(type, true).FirstOrDefault(c => c.GetType() == type);
                if (existing != null)
                {
                    return existing;
                }
            }
            return MakeNew(type, name, owner, sceneRoot, depth);
        }

        static Component MakeNew(Type type, string name, GameObject owner, GameObject sceneRoot, int depth)
        {
            bool own = type.Assembly != EngineAssembly;
            GameObject holder = NewChild(name, owner);
            if (type.Namespace == "UnityEngine.UI")
            {
                // A UI element is laid out.
                holder.AddComponent<RectTransform>();
            }
            Component component = type == typeof(Transform) ? holder.transform
                : holder.GetComponent(type) ?? holder.AddComponent(type);
            if (component is Renderer renderer)
            {
                // A scene's renderer has its material.
                renderer.sharedMaterial = new Material((Shader)null) { name = name };
            }
            if (own)
            {
                // A scene's UI object: laid out, animated, faded and drawn.
                foreach (Type kit in new[] { typeof(RectTransform), typeof(Animator), typeof(CanvasGroup), typeof(UnityEngine.UI.Image) })
                {
                    if (holder.GetComponent(kit) == null)
                    {
                        holder.AddComponent(kit);
                    }
                }
                Fill(component, IsPrefab(name) ? holder : sceneRoot, IsPrefab(name) ? depth + 1 : depth);
            }
            return component;
        }

        static bool IsPrefab(string name) => name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;

        static GameObject NewChild(string name, GameObject owner) => IsPrefab(name) ? Boot.Prefab(name) : Boot.Child(owner, name);
    }
}
