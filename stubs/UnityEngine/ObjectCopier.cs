// Stand-in for Unity's Instantiate: copies an object tree with its components' serialized fields, references inside the tree remapped.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCopier
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_Bases = new HashSet<Type>
            { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) ScriptableObject.Created(so);
                return copy;
            }

            var src = srcGo.transform;
            var root = CloneTree(src, map);
            root.m_IsAsset = true;                       // no messages while the copy is put together
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform && pair.Value.GetType() == typeof(Transform))) CopyFields(c, (Component)pair.Value, map);
            root.name = srcGo.name + "(Clone)";
            var t = root.transform;
            if (pos.HasValue)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = pos.Value;
                t.rotation = rot.Value;
            }
            else if (parent != null)
            {
                if (worldSpace) { t.position = src.position; t.rotation = src.rotation; }
                t.SetParent(parent, worldSpace);
            }
            else { t.position = src.position; t.rotation = src.rotation; }
            root.m_IsAsset = false;
            Lifecycle.HierarchyChanged(root, false);
            return map.TryGetValue(original, out var r) ? (Object)r : root;
        }

        static GameObject CloneTree(Transform src, Dictionary<object, object> map)
        {
            var sg = src.gameObject;
            var g = new GameObject(sg.name, src.GetType() == typeof(Transform) ? Type.EmptyTypes : new[] { src.GetType() });
            g.m_IsAsset = true;
            g.layer = sg.layer; g.tag = sg.tag; g.isStatic = sg.isStatic; g.m_ActiveSelf = sg.m_ActiveSelf;
            map[sg] = g;
            var t = g.transform;
            map[src] = t;
            t.m_LocalPosition = src.m_LocalPosition; t.m_LocalRotation = src.m_LocalRotation; t.m_LocalScale = src.m_LocalScale;
            foreach (var c in sg.m_Components)
            {
                if (c is Transform || !Object.IsAlive(c)) continue;
                var nc = (Component)New(c.GetType());
                nc.m_GameObject = g;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                g.m_Components.Add(nc);
                if (nc is MonoBehaviour mb) Lifecycle.Register(mb);
                map[c] = nc;
            }
            foreach (var child in src.m_Children)
            {
                var cg = CloneTree(child, map);
                EngineHost.RemoveRoot(cg.transform);
                cg.transform.m_Parent = t;
                t.m_Children.Add(cg.transform);
                cg.m_IsAsset = false;
            }
            return g;
        }

        static object New(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);

        // the fields Unity would serialize: public or [SerializeField]; for the engine's own types, all of them
        static FieldInfo[] Fields(Type type) => s_Fields.GetOrAdd(type, ty =>
        {
            var list = new List<FieldInfo>();
            for (var t = ty; t != null && !s_Bases.Contains(t); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
                    list.Add(f);
                }
            }
            return list.ToArray();
        });

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
                if (TryCopy(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            // Null stays null and any struct is copied whole; Unity's serializer makes a new
            // instance for a null field of a [Serializable] class and skips fields whose struct
            // type is not [Serializable].
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
            if (v is Delegate) return false;
            // A reference met twice maps to the same copy, so objects shared between fields, and
            // cycles, stay shared; Unity, without [SerializeReference], gives each field its own
            // copy.
            if (map.TryGetValue(v, out var seen)) { result = seen; return true; }
            var type = v.GetType();
            // Nested collections, such as an array of arrays or List<List<int>>, are copied here
            // too, while Unity does not serialize them and its clone keeps what the constructor
            // made.
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) if (TryCopy(arr.GetValue(i), map, out var e)) na.SetValue(e, i);
                result = na; return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var item in (IList)v) if (TryCopy(item, map, out var e)) nl.Add(e);
                result = nl; return true;
            }
            bool own = type.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(type.Assembly);
            if (!own && type.Assembly != s_Engine) return false;   // not serialized: the copy keeps what its constructor made
            var copy = New(type);
            map[v] = copy;
            CopyFields(v, copy, map);
            result = copy; return true;
        }

        static bool IsFramework(Assembly a)
        {
            var n = a.GetName().Name;
            return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard";
        }
    }
}
