// The project and scene manager's prefabs, as the build holds them: the panels, their cells and windows.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;
using static Start.LoginPrefabs;

namespace Start
{
    /// <summary>
    /// Builds the project manager's prefab in the asset table: a ProjectMgrPanel with its scroller,
    /// project row template, two sort headers, search field and add button, plus a hidden
    /// new-project window and a hidden scene manager. Every part is stored in the owning view's
    /// serialized field by name through Build.Set, and handlers are attached as persistent
    /// listeners, so both stay with the prefab. Row templates come from Cell as separate assets
    /// rather than children of the panel; the scene manager's row template carries five scene slots
    /// built by SceneSlot.
    /// </summary>
    static class ProjectPrefabs
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            var root = EngineHost.Prefab("ProjectMgrPanel");
            var panel = root.AddComponent<ProjectMgrPanel>();
            Build.Set(panel, "mScroller", Widget<EnhancedUI.EnhancedScroller.EnhancedScroller>(root, "Scroller"));
            // The project row is made by Cell as its own asset, not under root, so the scroller
            // can copy it as a template.
            Build.Set(panel, "mItemCellView", ProjectCell());
            Build.Set(panel, "mCreateTimeSort", Sort(root, "CreateTimeSort", panel.OnClickCreateTimeSortFlag));
            Build.Set(panel, "mEditTimeSort", Sort(root, "EditTimeSort", panel.OnClickEditorTimeSortFlag));
            // The search field is not stored on the panel; only its end of edit reaches it,
            // through OnSearchInputEndEdit.
            Input(root, "SearchInput", panel.OnSearchInputEndEdit);
            Button(root, "AddProjectBtn", panel.OnClickAddNewProject);
            // Both the window and the scene manager are made by Hidden, so they start inactive
            // under the panel until it opens them.
            Build.Set(panel, "mNewProjectAddWindow", NewProjectWindow(root));
            Build.Set(panel, "mSceneMgrPanel", SceneManager(root));
        }

        // a project's row: thumbnail, name (a click opens the rename field), dates, scene count, its buttons
        static ProjectItemCellView ProjectCell()
        {
            var root = Cell("ProjectItemCellView");
            var cell = root.AddComponent<ProjectItemCellView>();
            Build.Set(cell, "mThumbnailImg", Widget<Image>(root, "Thumbnail"));
            Build.Set(cell, "mNameTxt", Widget<TMPro.TextMeshProUGUI>(root, "Name"));
            Build.Set(cell, "mCreateTimeTxt", Widget<TMPro.TextMeshProUGUI>(root, "CreateTime"));
            Build.Set(cell, "mEditorTimeTxt", Widget<TMPro.TextMeshProUGUI>(root, "EditTime"));
            Build.Set(cell, "mCntTxt", Widget<TMPro.TextMeshProUGUI>(root, "Count"));
            // The rename field is a child of the row, so each copy of the cell gets its own; it
            // starts inactive.
            var rename = Input(root, "ChangeNameInput");
            rename.gameObject.SetActive(false);
            Build.Set(cell, "mChangeNameInput", rename);
            Button(root, "SceneMgrBtn", cell.OnClickSceneMgrBtn);
            Button(root, "DelBtn", cell.OnClickDelBtn);
            return cell;
        }

        // a sort header: a button, and the up and down arrows of which one is on
        static SortFlag Sort(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            // SortFlag sits on the button's own object, so the click handler and the arrow pair
            // share one object.
            var flag = Button(parent, name, onClick).gameObject.AddComponent<SortFlag>();
            // With the two arrows in one ToggleGroup, turning one on turns the other off.
            var arrows = flag.gameObject.AddComponent<ToggleGroup>();
            foreach (var field in new[] { "mUpToggle", "mDownToggle" })
            {
                // The field name picks the child's name: "mUpToggle" gives "Up", "mDownToggle"
                // gives "Down".
                var arrow = Widget<Toggle>(flag.gameObject, field == "mUpToggle" ? "Up" : "Down");
                arrow.group = arrows;
                Build.Set(flag, field, arrow);
            }
            return flag;
        }

        static NewProjectAddWindow NewProjectWindow(GameObject parent)
        {
            var root = Hidden(parent, "NewProjectAddWindow");
            var window = root.AddComponent<NewProjectAddWindow>();
            // The name field is both stored on the window and wired to its end-of-edit handler.
            Build.Set(window, "mNameInputField", Input(root, "NameInput", window.OnNameInputEndEdit));
            Button(root, "CloseBtn", window.OnCloseBtnClick);
            Button(root, "SaveBtn", window.OnSaveBtnClick);
            Button(root, "CancelBtn", window.OnCancelBtnClick);
            return window;
        }

        // the project's scenes, five to a row
        static SceneMgrPanel SceneManager(GameObject parent)
        {
            var root = Hidden(parent, "SceneMgrPanel");
            var scenes = root.AddComponent<SceneMgrPanel>();
            Build.Set(scenes, "mScroller", Widget<EnhancedUI.EnhancedScroller.EnhancedScroller>(root, "Scroller"));
            // The row template is a Cell asset, so it stays out of the panel's hierarchy like the
            // project row.
            var row = Cell("SceneCellView").AddComponent<SceneCellView>();
            var slots = new SceneRowCellView[5];
            // Slots go in order Scene0 to Scene4, so index i of mSceneRowCellViews is the child
            // named "Scene" + i.
            for (int i = 0; i < slots.Length; i++) slots[i] = SceneSlot(row.gameObject, "Scene" + i);
            Build.Set(row, "mSceneRowCellViews", slots);
            Build.Set(scenes, "mSceneCellViewPrefab", row);
            Input(root, "SearchInput", scenes.OnSearchInputEndEdit);
            Button(root, "NewSceneBtn", scenes.OnClickNewSceneBtn);
            Button(root, "CloseBtn", scenes.OnClickCloseBtn);
            return scenes;
        }

        // a scene's slot: its thumbnail opens it; name, edit time, rename and delete
        static SceneRowCellView SceneSlot(GameObject row, string name)
        {
            var slot = Widget<SceneRowCellView>(row, name);
            var root = slot.gameObject;
            var thumbnail = Widget<Image>(root, "Thumbnail");
            // The thumbnail gets its own Button, so a click on the image opens the scene.
            thumbnail.gameObject.AddComponent<Button>().onClick.AddPersistentListener(slot.OnEnterSceneBtnClick);
            Build.Set(slot, "mThumbnail", thumbnail);
            Build.Set(slot, "mNameTxt", Widget<TMPro.TextMeshProUGUI>(root, "Name"));
            Build.Set(slot, "mEditorTimeTxt", Widget<TMPro.TextMeshProUGUI>(root, "EditTime"));
            Button(root, "ChangeNameBtn", slot.OnChangeNameBtnClick);
            Button(root, "DelBtn", slot.OnDelBtnClick);
            // The rename editor holds the input and its confirm and cancel buttons, hidden until
            // shown.
            var editor = Hidden(root, "ChangeNameEditor");
            Build.Set(slot, "mChangeNameInput", Input(editor, "ChangeNameInput"));
            Button(editor, "ConfirmBtn", slot.OnChangeNameConfirmBtnClick);
            Button(editor, "CancelBtn", slot.OnChangeNameCancelBtnClick);
            // These two fields take the editors' transforms, not their GameObjects.
            Build.Set(slot, "mChangeNameEditor", editor.transform);
            Build.Set(slot, "mTargetEditor", Hidden(root, "TargetEditor").transform);
            return slot;
        }

        // a scroller's cell prefab: out of the scene, sized by its rect
        static GameObject Cell(string name)
        {
            var root = Build.Asset(name);
            // Adding a RectTransform to a fresh object replaces its Transform, so the cell is
            // sized and placed as UI.
            root.AddComponent<RectTransform>();
            return root;
        }
    }
}
