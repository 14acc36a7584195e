// Stand-in for UnityEngine: JsonUtility on Newtonsoft.Json with Unity's serializer rules: public fields and [SerializeField]
// private fields of serializable types; no properties, static, readonly or [NonSerialized] fields, no dictionaries; enums as numbers.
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
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            if (string.IsNullOrEmpty(json)) return null;
            return JsonConvert.DeserializeObject(json, type, s_Settings) ?? Activator.CreateInstance(type);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }

        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType) chain.Insert(0, t);
                if (chain.Count == 0 && type.IsValueType) chain.Add(type);   // the engine's own structs (Vector3, Color…)
                var props = new List<JsonProperty>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // An auto-property's backing field carries CompilerGeneratedAttribute, so
                        // it is skipped even when marked [field: SerializeField]. Unity serializes
                        // such a backing field under its generated name.
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!Serializable(f.FieldType, true)) continue;
                        var p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        p.Ignored = false;
                        props.Add(p);
                    }
                return props;
            }

            static bool Serializable(Type t, bool allowList)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                // Engine object references are dropped here, while Unity's JsonUtility writes such
                // a field as an object holding an instanceID.
                if (typeof(Object).IsAssignableFrom(t)) return false;   // references to engine objects are not written as data
                if (allowList && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), false);
                if (allowList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], false);
                if (typeof(IEnumerable).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) return false;
                if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
                return t.IsDefined(typeof(SerializableAttribute), false);
            }
        }
    }
}
