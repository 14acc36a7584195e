// Stand-in for the engine's player loop (not a Unity API): the scene's objects, the asset table, the frame loop and Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float at)> s_Destroys = new List<(Object, float)>();
        static LoopSynchronizationContext s_Context = new LoopSynchronizationContext();
        static bool s_InFrame, s_QuitRequested, s_QuitSent;

        static EngineHost()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);   // GB2312, which Unity's runtime carries
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        internal static void Init() { }

        /// <summary>The asset table: key = the name or path the code asks a loader for.</summary>
        public static AssetTable Assets { get; } = new AssetTable();

        /// <summary>The thread that runs the loop (Unity's main thread).</summary>
        public static int MainThreadId { get; private set; }
        public static SynchronizationContext Context => s_Context;
        public static bool QuitRequested => s_QuitRequested;

        /// <summary>Raised at the end of Reset, for stand-ins that keep state of their own.</summary>
        public static event Action Resetting;

        static partial void InputBeginFrame();
        static partial void InputReset();

        // ---------------- assets ----------------

        /// <summary>The table's object for key, else a blank placeholder of type named after the key (kept in the table).</summary>
        public static Object LoadAsset(string key, Type type)
        {
            type ??= typeof(Object);
            if (key != null && Assets.TryGetValue(key, out var o) && Object.IsAlive(o))
            {
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
                if (o is Component c && type == typeof(GameObject)) return c.gameObject;
                // When the stored object is of another type, Resources.Load with a type gives null
                // in Unity. Here a new placeholder is returned instead, and it is not stored, so
                // the table keeps the original object under the key.
                return Placeholder(key, type);
            }
            // A key with no live asset gets a blank placeholder, which is stored under that key. A
            // later load of the same key therefore returns that same object. Resources.Load in
            // Unity gives null for a path with no asset.
            var p = Placeholder(key, type);
            if (key != null && p != null) Assets[key] = p;
            return p;
        }
        public static T LoadAsset<T>(string key) where T : Object => LoadAsset(key, typeof(T)) as T;

        /// <summary>A new prefab: a GameObject out of the scene (no messages, not found), kept in the table under key.</summary>
        public static GameObject Prefab(string key)
        {
            var go = new GameObject(AssetName(key));
            go.m_IsAsset = true;
            if (key != null) Assets[key] = go;
            return go;
        }

        static string AssetName(string key) => key == null ? "" : Path.GetFileNameWithoutExtension(key);

        static Object Placeholder(string key, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject)) return Prefab(null).Named(AssetName(key));
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = Prefab(null).Named(AssetName(key));
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            var obj = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            obj.name = AssetName(key);
            return obj;
        }

        static GameObject Named(this GameObject go, string n) { go.name = n; return go; }

        // ---------------- the loop ----------------

        /// <summary>Runs one frame: Start, FixedUpdate steps, Update, Invoke, coroutines, LateUpdate, end of frame, posted continuations, destroys.</summary>
        public static void Step()
        {
            EnterLoopThread();
            s_InFrame = true;
            try
            {
                Time.BeginFrame();
                InputBeginFrame();
                var scripts = s_Behaviours.ToArray();
                foreach (var mb in scripts) StartIfDue(mb);

                while (Time.NextFixedStep())
                {
                    Time.s_InFixedStep = true;
                    foreach (var mb in scripts)
                        if (mb.m_FixedUpdate != null && mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Call(mb.m_FixedUpdate, mb);
                    RunCoroutines(CoroutinePhase.Fixed);
                    Time.s_InFixedStep = false;
                }

                foreach (var mb in scripts)
                {
                    StartIfDue(mb);
                    if (mb.m_Update != null && mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Call(mb.m_Update, mb);
                }
                RunInvokes();
                RunCoroutines(CoroutinePhase.Update);
                foreach (var mb in scripts)
                    if (mb.m_LateUpdate != null && mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Call(mb.m_LateUpdate, mb);
                RunCoroutines(CoroutinePhase.EndOfFrame);
                s_Context.Drain();
                // Delayed destroys run only here, after the end-of-frame coroutines and the posted
                // continuations. Unity finishes them before rendering, and so before
                // WaitForEndOfFrame resumes. Here, a coroutine resumed at end of frame still runs
                // before objects destroyed earlier in the frame are gone.
                RunDestroys(false);
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
            }
            finally
            {
                Time.s_InFixedStep = false;
                s_InFrame = false;
            }
            if (s_QuitRequested && !s_QuitSent) SendQuit();
        }

        /// <summary>Runs frames until that many have run or Application.Quit was called.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !s_QuitRequested; i++) Step();
        }

        /// <summary>Runs frames until done() holds (checked before each frame); false if maxFrames ran out first.
        /// While nothing is posted to the loop it yields the thread a little, so work on other threads can finish.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                if (s_QuitRequested) return false;
                if (!s_Context.HasWork) Thread.Sleep(5);
                Step();
            }
            return done();
        }

        static void StartIfDue(MonoBehaviour mb)
        {
            if (mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) return;
            mb.m_Started = true;
            Lifecycle.Send(mb, "Start");
        }

        static void RunCoroutines(CoroutinePhase phase)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
                if (c.Due(phase)) c.Advance();
            }
        }

        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner; public string Method; public float At, Rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time, Rate = rate });
        }

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (!Object.IsAlive(i.Owner)) { s_Invokes.Remove(i); continue; }
                if (Time.time < i.At || !i.Owner.gameObject.activeInHierarchy) continue;
                if (i.Rate > 0f) i.At += i.Rate; else s_Invokes.Remove(i);
                var m = Lifecycle.FindMethod(i.Owner.GetType(), i.Method);
                if (m == null) { Debug.LogError($"Trying to Invoke method: {i.Owner.GetType().Name}.{i.Method} couldn't be called."); continue; }
                Lifecycle.Call(() => m.Invoke(i.Owner, null), i.Owner);
            }
        }

        static void EnterLoopThread()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current != s_Context) SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        /// <summary>Puts the loop's SynchronizationContext on the calling thread (Step does it too).</summary>
        public static void InstallContext() => EnterLoopThread();

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
            if (!s_InFrame && !s_QuitSent) SendQuit();
        }

        static void SendQuit()
        {
            s_QuitSent = true;
            foreach (var mb in s_Behaviours.ToArray())
                if (Object.IsAlive(mb) && mb.m_Awoken) Lifecycle.Send(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
        }

        // ---------------- scene bookkeeping ----------------

        internal static void RegisterGameObject(GameObject go)
        {
            s_All.Add(go);
            s_Roots.Add(go.transform);
        }
        internal static IEnumerable<GameObject> SceneObjects() => s_All.ToArray().Where(g => !g.m_Destroyed);
        internal static void RemoveRoot(Transform t) => s_Roots.Remove(t);
        internal static void AddRoot(Transform t) => s_Roots.Add(t);
        internal static void ReplaceRoot(Transform old, Transform now) { int i = s_Roots.IndexOf(old); if (i >= 0) s_Roots[i] = now; }
        internal static int RootIndex(Transform t) => s_Roots.Where(r => !r.gameObject.m_IsAsset).ToList().IndexOf(t);
        internal static void SetRootIndex(Transform t, int index)
        {
            s_Roots.Remove(t);
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), t);
        }

        /// <summary>The scene's root objects, in order.</summary>
        public static GameObject[] RootObjects() => s_Roots.Where(r => !r.m_Destroyed && !r.gameObject.m_IsAsset).Select(r => r.gameObject).ToArray();

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add((obj, Time.time + delay));
        }

        static void RunDestroys(bool all)
        {
            foreach (var d in s_Destroys.ToArray())
            {
                if (!all && d.at > Time.time + 1e-6f) continue;
                s_Destroys.Remove(d);
                if (Object.IsAlive(d.obj)) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) { go.m_ActiveSelf = false; Lifecycle.HierarchyChanged(go, true); }
                    var tree = go.Walk(true).ToList();
                    tree.Reverse();
                    foreach (var g in tree)
                        foreach (var c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb && !mb.m_Destroyed) { Lifecycle.Destroyed(mb); mb.m_Destroyed = true; }
                    var t = go.transform;
                    if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else s_Roots.Remove(t);
                    foreach (var g in tree)
                    {
                        foreach (var c in g.m_Components) c.m_Destroyed = true;
                        g.m_Destroyed = true;
                        s_All.Remove(g);
                        s_Roots.Remove(g.transform);
                    }
                    break;
                case Transform tr:
                    Debug.LogError($"Destroying the transform component is not permitted. Destroy the GameObject '{tr.name}' instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour m) Lifecycle.Destroyed(m);
                    comp.m_Destroyed = true;
                    comp.gameObject?.m_Components.Remove(comp);
                    break;
                case ScriptableObject so:
                    Lifecycle.Send(so, "OnDisable");
                    Lifecycle.Send(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        /// <summary>Destroys every object and resets time, input, the asset table and the loop (tests call it between cases).</summary>
        public static void Reset()
        {
            EnterLoopThread();
            for (int pass = 0; pass < 3 && s_All.Count > 0; pass++)
                foreach (var go in s_All.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null)
                        DestroyNow(go);
            foreach (var go in s_All) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
            s_All.Clear(); s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            foreach (var a in Assets.Values) if (a != null) a.m_Destroyed = true;
            Assets.Clear();
            s_Context = new LoopSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(s_Context);
            s_QuitRequested = s_QuitSent = false;
            Time.Reset();
            InputReset();
            Resetting?.Invoke();
        }
    }

    /// <summary>The asset table; an object stored here leaves the scene and becomes an asset (as a prefab is).</summary>
    public sealed class AssetTable : Dictionary<string, Object>
    {
        public new Object this[string key]
        {
            get => base[key];
            set { MakeAsset(value); base[key] = value; }
        }
        public new void Add(string key, Object value) { MakeAsset(value); base.Add(key, value); }

        static void MakeAsset(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null || go.m_IsAsset) return;
            bool was = go.activeInHierarchy;
            go.m_IsAsset = true;
            Lifecycle.HierarchyChanged(go, was);
        }
    }
}
