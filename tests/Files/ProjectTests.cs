using System;
using System.IO;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Tests.Framework;

namespace Tests.Files
{
    /// <summary>Job 3: projects created, listed with their scenes and images, sorted, renamed, copied into and deleted.</summary>
    public class ProjectTests
    {
        /// <summary>A UI prefab the scroller copies: inactive, so only its copies wake.</summary>
        static T Prefab<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            go.SetActive(parent != null);
            var view = go.AddComponent<T>();
            Prefabs.Fill(view);
            foreach (var editor in new[] { "mChangeNameEditor", "mTargetEditor" })     // the scene slot's editor panels
                if (view is SceneRowCellView) view.Set(editor, new GameObject(editor).transform);
            return view;
        }

        [Fact]
        public void BehindTheLoginTheProjectManagerOpensOverTheLoginPanel()
        {
            Player.Start();
            var cameras = new System.Collections.Generic.List<object>();
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.RequestSwitchCamera, cameras.Add);
            var version = Player.Top.transform.Find("Version").gameObject;
            Assert.True(version.activeSelf);
            UIArch.Interface.SendCommand(new LoginucceedCommand());
            Assert.Equal(new[] { typeof(LoginPanel), typeof(ProjectMgrPanel) }, Player.UI.PanelStack.Select(p => p.GetType()));
            Assert.True(Player.Top.gameObject.activeSelf);
            Assert.Equal(new object[] { 1 }, cameras);                    // the top view
            Assert.False(version.activeSelf);                             // LoginSuccessEvent hides the login's version label
        }

        [Fact]
        public void ProjectsAndTheirScenesAreCreatedListedSortedRenamedCopiedAndDeleted()
        {
            EngineHost.Reset();
            var projects = GlobalData._ProjectPath;
            GlobalData._ProjectPath = Path.Combine(Path.GetTempPath(), "projects-" + Path.GetRandomFileName()) + "/";
            try
            {
                var box = Prefabs.Place(Prefabs.Make<MsgBoxWindow>("MsgBox"));
                // the project list panel with its row prefab, new-project window and scene grid (one row of two scenes)
                var row = Prefab<ProjectItemCellView>("ProjectItem");
                var sceneRow = Prefab<SceneCellView>("SceneRow");
                sceneRow.Set("mSceneRowCellViews", new[] { Prefab<SceneRowCellView>("scene0", sceneRow.transform), Prefab<SceneRowCellView>("scene1", sceneRow.transform) });
                var go = new GameObject("ProjectMgrPanel");
                go.SetActive(false);
                var panel = go.AddComponent<ProjectMgrPanel>();
                panel.Set("mItemCellView", row);
                Prefabs.Fill(panel);
                var scenes = panel.Get<SceneMgrPanel>("mSceneMgrPanel");
                scenes.Set("mSceneCellViewPrefab", sceneRow);
                Prefabs.Fill(scenes);
                Prefabs.Fill(panel.Get<NewProjectAddWindow>("mNewProjectAddWindow"));
                foreach (var flag in new[] { "mCreateTimeSort", "mEditTimeSort" }) Prefabs.Fill(panel.Get<SortFlag>(flag));
                go.SetActive(true);
                panel.OnEnter();

                var add = panel.Get<NewProjectAddWindow>("mNewProjectAddWindow");
                foreach (var name in new[] { "仓库A", "仓库B", "仓库A" })
                {
                    panel.OnClickAddNewProject();
                    add.OnNameInputEndEdit(name);
                    add.OnSaveBtnClick();
                }
                Assert.True(add.gameObject.activeSelf);                    // the second 仓库A clashes and the window stays open
                Assert.Equal(new[] { "仓库A", "仓库B" }, Directory.GetDirectories(GlobalData._ProjectPath).Select(Path.GetFileName).OrderBy(n => n));

                // two scenes in 仓库A, one with its thumbnail; 仓库A edited last
                var a = GlobalData._ProjectPath + "仓库A/";
                File.WriteAllBytes(a + "一号库.zh", new byte[] { 32, 0, 0, 0 });
                File.WriteAllBytes(a + "一号库.png", new byte[0]);
                File.WriteAllBytes(a + "二号库.zh", new byte[] { 32, 0, 0, 0 });
                Directory.SetLastWriteTime(GlobalData._ProjectPath + "仓库B", DateTime.Now.AddHours(-1));
                Directory.SetLastWriteTime(a, DateTime.Now);

                string Shown(int i) => ((ProjectItemCellView)panel.Get<EnhancedScroller>("mScroller").GetCellViewAtDataIndex(i)).ProjectData.ProjectName;
                panel.OnSearchInputEndEdit("");
                panel.OnClickEditorTimeSortFlag();                         // the first click sorts newest first
                Assert.Equal(new[] { "仓库A", "仓库B" }, new[] { Shown(0), Shown(1) });
                panel.OnClickEditorTimeSortFlag();
                Assert.Equal(new[] { "仓库B", "仓库A" }, new[] { Shown(0), Shown(1) });
                panel.OnSearchInputEndEdit("库A");
                Assert.Equal(1, panel.GetNumberOfCells(null));

                // 仓库A's scenes: the one with an image gives the project its thumbnail
                var cellA = (ProjectItemCellView)panel.Get<EnhancedScroller>("mScroller").GetCellViewAtDataIndex(0);
                Assert.Equal(a + "一号库.png", ProjectSystem.GetProjectImg(cellA.ProjectData));
                cellA.OnClickSceneMgrBtn();
                var slots = ((SceneCellView)scenes.Get<EnhancedScroller>("mScroller").GetCellViewAtDataIndex(0)).Get<SceneRowCellView[]>("mSceneRowCellViews");
                var one = slots.Select(s => s.Get<SceneData>("mCurModel")).Single(s => s.GetSceneName() == "一号库");
                var slotOne = slots.Single(s => s.Get<SceneData>("mCurModel") == one);

                slotOne.OnChangeNameBtnClick();                            // rename the scene: its image moves with it
                slotOne.Get<TMP_InputField>("mChangeNameInput").text = "三号库";
                slotOne.OnChangeNameConfirmBtnClick();
                Assert.Equal(new[] { "三号库.png", "三号库.zh", "二号库.zh" }, Directory.GetFiles(a).Select(Path.GetFileName).OrderBy(n => n));
                slotOne.OnChangeNameBtnClick();                            // a taken name is refused
                slotOne.Get<TMP_InputField>("mChangeNameInput").text = "二号库";
                slotOne.OnChangeNameConfirmBtnClick();
                Assert.Equal("三号库", one.GetSceneName());

                // a scene file copied in under a taken name gets a time suffix
                Assert.True(ProjectSystem.CopySceneFile(a + "二号库.zh", a + "三号库.zh"));
                Assert.Single(Directory.GetFiles(a, "三号库_??????????????.zh"));

                // rename 仓库B from its row, then delete it after confirming
                panel.OnSearchInputEndEdit("");
                var cellB = (ProjectItemCellView)panel.Get<EnhancedScroller>("mScroller").GetCellViewAtDataIndex(1);
                cellB.Get<TMP_InputField>("mChangeNameInput").onEndEdit.Invoke("仓库C");
                Assert.True(Directory.Exists(GlobalData._ProjectPath + "仓库C"));
                cellB.OnClickDelBtn();
                Assert.True(Directory.Exists(GlobalData._ProjectPath + "仓库C"));   // not before the box is confirmed
                box.Get<Button>("confirmBtn").onClick.Invoke();
                Assert.Equal(new[] { "仓库A" }, ProjectSystem.GetProjectDatas().Select(p => p.ProjectName));
                Assert.Equal(1, panel.GetNumberOfCells(null));
            }
            finally
            {
                GlobalData._ProjectPath = projects;
            }
        }
    }
}
