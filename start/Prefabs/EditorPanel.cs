// The editor panel's prefab (UIModelInterfacePanel) and the pop-ups and panels it opens, as the build holds them.
using UnityEngine;

namespace Start
{
    static class EditorPanelPrefabs
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            var panel = EngineHost.Prefab("UIModelInterfacePanel");
            EditorParts.Build(panel);
            EditorPages.Build(panel);
        }
    }
}
