// The build's assets that the legacy front ends' scenes load: the hotkey defaults, the module's models (LegacyModels),
// the UI system's root (whose message box the menu's title bar asks with), the editor's Resources prefabs (the left tool
// bar's buttons and path rows, the right tool bar's rows, the path arrow) and the icons its buttons load by caption
// (blank textures).
using System.Linq;
using EditorMode.UI.RightTools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Nodes;
using ItemType = EditorMode.UI.RightToolBarControl._UIEditorItemType;

namespace Start
{
    static class LegacyAssets
    {
        public static void Add()
        {
            // the hotkey defaults and Resources "UIRoot", which the UI system opens
            Build.Resources();
            LegacyModels.Add();

            // the left bar's button (an image and its caption) and motion path row (name, play, edit, delete)
            var button = EngineHost.Prefab("UI/LeftToolBar/UI_Image_Text");
            button.AddComponent<Image>();
            Node<TextMeshProUGUI>(button.transform, "Text");
            var path = EngineHost.Prefab("UI/LeftToolBar/MotionUI/MotionPathUI");
            path.AddComponent<Image>();
            Build.Text(Node<TMP_InputField>(path.transform, "Name"));
            Node<Image>(path.transform, "Play");
            Node<Image>(path.transform, "Edit");
            Node<Button>(path.transform, "Delete");

            // the right bar's rows: a title, a title and a text, a title and an input, and with a unit
            Row<SimpleTitle_UIEditorItem>("SimpleTitle", ItemType.title);
            Node<TextMeshProUGUI>(Row<SimpleTitleText_UIEditorItem>("SimpleTitleText", ItemType.titleText).transform, "Text");
            Build.Text(Node<TMP_InputField>(Row<SimpleTitleInput_UIEditorItem>("SimpleTitleInput", ItemType.titleInput).transform, "Input"));
            var withUnit = Row<SimpleTitleInputText_UIEditorItem>("SimpleTitleInputText", ItemType.titleInputText).transform;
            Build.Text(Node<TMP_InputField>(withUnit, "Input"));
            Node<TextMeshProUGUI>(withUnit, "Unit");

            EngineHost.Prefab("Model/Arrow").AddComponent<BoxCollider>();

            // the buttons' icons, Resources "UI/Texture/<caption>": the menus' and the catalogue's
            var captions = new[] { "建筑", "设备", "摄像头", "输送线", "AGV", "数据源", "数据配置", "数据项", "数据转义" }
                .Concat(LegacyModels.Rows().Select(row => row[2]));
            foreach (var caption in captions) EngineHost.Assets["UI/Texture/" + caption] = new Texture2D(8, 8);
        }

        static T Row<T>(string name, ItemType type) where T : Base_UIEditorItem
        {
            var row = EngineHost.Prefab("UI/UIEditorItem/" + name);
            row.AddComponent<TextMeshProUGUI>();
            var item = row.AddComponent<T>();
            item._ItemType = type;
            return item;
        }
    }
}
