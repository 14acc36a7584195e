using UnityEngine;

namespace Tests.Framework
{
    /// <summary>
    /// Does a prefab's part through the asset table: a prefab root carrying the screen's class, its unset
    /// widget fields filled as Unity's serializer leaves them (EngineHost.FillWidgets).
    /// </summary>
    static class Prefabs
    {
        public static T Make<T>(string key) where T : Component
        {
            var root = EngineHost.Prefab(key);
            var screen = root.AddComponent<T>();
            Fill(screen);
            return screen;
        }

        public static void Fill(Component screen) => EngineHost.FillWidgets(screen);

        /// <summary>The child at <paramref name="path"/> (a/b/c for nested ones) under <paramref name="root"/>, made where missing.</summary>
        public static Transform Child(Transform root, string path)
        {
            foreach (var step in path.Split('/'))
            {
                var next = root.Find(step);
                if (next == null)
                {
                    next = new GameObject(step).transform;
                    next.SetParent(root, false);
                }
                root = next;
            }
            return root;
        }

        /// <summary>The scene copy of a prefab made by Make.</summary>
        public static T Place<T>(T prefab) where T : Component => UnityEngine.Object.Instantiate(prefab);
    }
}
