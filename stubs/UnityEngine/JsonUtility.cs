// Stand-in for the engine's JsonUtility: public and [SerializeField] fields of plain and [Serializable] types, handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                            members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var ft = ((FieldInfo)member).FieldType;
                p.ValueProvider = new DefaultingProvider((FieldInfo)member, ft);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract)
                    c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        // Writes "" for a null string, [] for a null list and an empty object for a null nested class, as the engine does.
        class DefaultingProvider : IValueProvider
        {
            static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, System.Runtime.CompilerServices.StrongBox<int>> made = new System.Runtime.CompilerServices.ConditionalWeakTable<object, System.Runtime.CompilerServices.StrongBox<int>>();
            readonly FieldInfo field; readonly Type type;
            public DefaultingProvider(FieldInfo field, Type type) { this.field = field; this.type = type; }
            public void SetValue(object target, object value) => field.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = field.GetValue(target);
                if (v != null) return v;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (typeof(IList).IsAssignableFrom(type)) return Activator.CreateInstance(type, true);
                if (!type.IsAbstract && type.IsClass)
                {
                    // A stand-in object for a null field; its own null fields are filled the same way, up to a depth limit as the engine's.
                    int depth = made.TryGetValue(target, out var box) ? box.Value : 0;
                    if (depth >= 7) return null;
                    object o;
                    try { o = Activator.CreateInstance(type, true); }
                    catch (MissingMethodException) { o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
                    made.AddOrUpdate(o, new System.Runtime.CompilerServices.StrongBox<int>(depth + 1));
                    return o;
                }
                return null;
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            // Fields holding a UnityEngine.Object are left out here, whereas the engine's
            // JsonUtility writes them as an object carrying the instance ID.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && ElementSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return ElementSerializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(Nullable<>) && typeof(IEnumerable).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }
        static bool ElementSerializable(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // A top-level array or list is written here as a JSON array, while the engine's ToJson
            // gives "{}" for it.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}
