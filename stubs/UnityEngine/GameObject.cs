// Stand-in for UnityEngine.GameObject: name, tag, layer, active state and the component list; lifecycle messages on activation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;            // an asset (prefab) root: out of the scene, never active in hierarchy
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            base.SetName(name ?? "");
            if (components != null && components.Any(t => typeof(Transform).IsAssignableFrom(t)))
                m_Transform = (Transform)Activator.CreateInstance(components.First(t => typeof(Transform).IsAssignableFrom(t)), true);
            else
                m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineHost.RegisterGameObject(this);
            foreach (var t in components ?? Type.EmptyTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any integer is kept here, while Unity accepts only layers 0 to 31 and reports an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, with null or empty turned into Untagged, unlike
        /// Unity, which throws for a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool isStatic { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                {
                    var g = t.m_GameObject;
                    if (!g.m_ActiveSelf || g.m_IsAsset || g.m_Destroyed) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Lifecycle.HierarchyChanged(this, was);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(m_Transform)) return null;
                return m_Transform.ReplaceWith(componentType);
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Lifecycle.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t && IsAlive(c)) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && IsAlive(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (IsAlive(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => m_Components.Where(IsAlive).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => m_Components.Where(c => IsAlive(c) && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) { var c = g.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Walk(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            foreach (var g in Ancestors(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            foreach (var g in Ancestors(includeInactive)) { var c = g.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        // depth first, self first; without includeInactive only objects active in the hierarchy
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(m_Transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!includeInactive && !t.m_GameObject.m_ActiveSelf) continue;
                yield return t.m_GameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }
        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy) yield return t.m_GameObject;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash), rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != first) continue;
                if (rooted && go.m_Transform.m_Parent != null) continue;
                if (rest == null) return go;
                var t = go.m_Transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined simply finds nothing here and gives null, unlike Unity, which
        /// throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => EngineHost.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.m_Tag == tag);
        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.SceneObjects().Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
    }
}
