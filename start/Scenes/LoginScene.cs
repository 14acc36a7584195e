// The editor's login scene (build index 0 of the login front end): ProjectManager, whose child 2 is the panel of scene
// tiles (one copied from the tile prefab per scene file, then the "新建" tile), with its scene and UI tabs; GameEntry,
// which loads module Scence1 for the editor. (Its preview, scene 2, is opened by TestOnEnterPreview, a test hook no
// button calls: the monitoring pages read the menu's project.)
using EditorMode.UI.LoginScene;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Nodes;

namespace Start
{
    static class LoginScene
    {
        public static GameObject[] Load()
        {
            var canvas = Canvas();
            var manager = Node<ProjectManager>(canvas.transform, "ProjectManager");
            Node(manager.transform, "Title");
            var tabs = Node<ToggleGroup>(manager.transform, "Tabs");               // one tab on, the scenes' at the start
            Build.Set(manager, "_sceneMgr", Node<Toggle>(tabs.transform, "Scenes"));
            Build.Set(manager, "_uiMgr", Node<Toggle>(tabs.transform, "UI"));
            foreach (var tab in tabs.GetComponentsInChildren<Toggle>(true)) tab.group = tabs;
            tabs.GetComponentInChildren<Toggle>(true).isOn = true;
            var scenes = Node(manager.transform, "SceneContent");
            Build.Set(manager, "_sceneContent", scenes.gameObject);
            var ui = Node(manager.transform, "UIContent").gameObject;
            Build.Set(manager, "_uiContent", ui);
            ui.SetActive(false);
            manager._NewCreateItem = (RectTransform)Tile(scenes, "New").transform;
            var tile = EngineHost.Prefab("SceneItem");
            tile.AddComponent<RectTransform>();
            Tile(tile.transform, null);
            manager._SceneItemObj = tile;

            var entry = Build.Root("GameEntry");
            entry.AddComponent<GameEntry>();
            var common = Common(new Vector3(0, 10, -10), new Vector3(45, 0, 0));
            return new[] { common[0], common[1], common[2], canvas, entry };
        }

        // a tile: a button with its caption as child 0 (the tile prefab is the button itself)
        static GameObject Tile(Transform parent, string name)
        {
            var button = name == null ? parent.gameObject.AddComponent<Button>() : Node<Button>(parent, name);
            Node<TextMeshProUGUI>(button.transform, "Text");
            return button.gameObject;
        }
    }
}
