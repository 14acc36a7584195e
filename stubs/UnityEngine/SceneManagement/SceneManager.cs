// Stand-in for UnityEngine.SceneManagement: the host has one scene. Scenes are art, so loading another one logs it,
// renames the active scene and keeps every object as it is (nothing is destroyed, nothing is added).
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

        static SceneManager() { EngineHost.Resetting += () => s_Active = new Scene { name = "Main", buildIndex = 0 }; }

        public static Scene GetActiveScene() => s_Active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Switch(sceneName, -1, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Switch(null, sceneBuildIndex, mode);

        /// <summary>Switches at once; the operation completes on the next pass of the loop.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Pending(() => Switch(sceneName, -1, mode));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Pending(() => Switch(null, sceneBuildIndex, mode));

        static void Switch(string name, int index, LoadSceneMode mode)
        {
            Debug.Log($"SceneManager: scene {(name ?? "#" + index)} ({mode}) is art; the host keeps its one scene and its objects.");
            s_Active = new Scene { name = name ?? "Scene" + index, buildIndex = index };
        }

        sealed class SceneLoad : AsyncOperation
        {
            public void Done() => Complete();
        }

        static AsyncOperation Pending(System.Action load)
        {
            load();
            var op = new SceneLoad();
            var context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => op.Done(), null);
            else op.Done();
            return op;
        }
    }
}
