// Stand-in for UnityEngine.SceneManagement. Scenes are not files here: the running front end's scene list (the build's
// scenes in build order, set by the start as SceneManager.BuildList) holds a builder for each, which makes the scene's
// root objects, inactive. Loading one in Single mode ends the last scene's objects (DontDestroyOnLoad ones stay) and
// activates the new roots, at the end of the frame the load was asked in, as the player swaps scenes between frames.
// A scene the list does not hold (a name, an index past its end) is logged and nothing changes.
using System;
using System.Threading;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { name = "Main", buildIndex = 0 };

        /// <summary>The running front end's scenes by build index: each makes its scene's root objects, inactive.</summary>
        public static Func<GameObject[]>[] BuildList { get; set; }

        static SceneManager() { EngineHost.Resetting += () => { s_Active = new Scene { name = "Main", buildIndex = 0 }; BuildList = null; }; }

        public static Scene GetActiveScene() => s_Active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Pending(() => Switch(sceneName, -1, mode));
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Pending(() => Switch(null, sceneBuildIndex, mode));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Pending(() => Switch(sceneName, -1, mode));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Pending(() => Switch(null, sceneBuildIndex, mode));

        /// <summary>Builds the scene at index of the running front end's list and makes it the active one.</summary>
        public static void Load(int index)
        {
            var build = Builder(index);
            if (build == null) { Debug.LogError($"Scene with build index {index} couldn't be loaded: the running front end has no such scene."); return; }
            var roots = build();
            s_Active = new Scene { name = "Scene" + index, buildIndex = index };
            foreach (var root in roots) root.SetActive(true);
        }

        static Func<GameObject[]> Builder(int index) => BuildList != null && index >= 0 && index < BuildList.Length ? BuildList[index] : null;

        static void Switch(string name, int index, LoadSceneMode loadMode)
        {
            if (name != null || Builder(index) == null)
            {
                Debug.LogError($"Scene '{name ?? "#" + index}' couldn't be loaded: the running front end has no such scene.");
                return;
            }
            if (loadMode == LoadSceneMode.Single)
                foreach (var root in EngineHost.RootObjects())
                    if (!root.m_DontDestroyOnLoad) EngineHost.DestroyNow(root);
            Load(index);
        }

        sealed class SceneLoad : AsyncOperation
        {
            public void Done() => Complete();
        }

        // the swap happens on the loop, after the frame that asked for it; the operation completes with it
        static AsyncOperation Pending(Action load)
        {
            var op = new SceneLoad();
            var context = SynchronizationContext.Current;
            if (context == null) { load(); op.Done(); }
            else context.Post(_ => { load(); op.Done(); }, null);
            return op;
        }
    }
}
