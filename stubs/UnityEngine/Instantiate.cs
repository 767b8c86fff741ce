// Stand-in for the engine's object cloning (Object.Instantiate): copies a GameObject tree, its components' serialized fields, and remaps references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly HashSet<Type> engineBase = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                var srcRoot = original as GameObject ?? ((Component)original).gameObject;
                var root = CloneTree(srcRoot, map);
                root.name = srcRoot.name + "(Clone)";
                foreach (var kv in map)
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, 0, sc.GetType());
                var tr = root.transform;
                if (parent != null)
                {
                    tr.parentRef = parent;
                    parent.children.Add(tr);
                    root.sceneValue = parent.root.gameObject.sceneValue;
                }
                if (pos.HasValue) { tr.position = pos.Value; tr.rotation = rot.Value; }
                else if (parent == null || worldSpace) { tr.position = srcRoot.transform.position; tr.rotation = srcRoot.transform.rotation; }
                EngineLoop.AddCloned(root);
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)New(so.GetType());
                copy.name = so.name + "(Clone)";
                CopyFields(so, copy, map, 0, so.GetType());
                EngineLoop.RegisterAsset(copy);
                EngineLoop.CallMessage(copy, "Awake");
                EngineLoop.CallMessage(copy, "OnEnable");
                return copy;
            }
            var asset = original.CopyAsset();
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, src.activeSelf) { tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyPlacementFrom(src.transform);
            if (src.transform is RectTransform srt) ((RectTransform)go.transform).CopyRectFrom(srt);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = go.AddComponentNoCallbacks(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledRaw(b.enabled);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentRef = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth, Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (engineBase.Contains(t)) continue;
                bool all = t.Assembly == engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!all && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    var v = CopyValue(f.GetValue(src), map, depth, all);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engineField)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            // Any struct is copied whole here, even one without [Serializable], and Object
            // references inside it keep pointing at the source rather than the copy; the engine
            // copies only serializable structs field by field and remaps their references into the
            // clone.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 10) return Skip;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1, engineField); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var ce = CopyValue(e, map, depth + 1, engineField); nl.Add(ce == Skip ? null : ce); }
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && !(v is IEnumerable))
            {
                var n = New(t);
                CopyFields(v, n, map, depth + 1, t);
                return n;
            }
            return engineField ? v : Skip;
        }
    }
}
