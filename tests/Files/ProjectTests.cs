/*
 * The tests drive the project manager panel reached after login through Player's UI helpers,
 * checking the project folders under GlobalData._ProjectPath and the tips the UI shows. A Tips
 * instance is made for each test object and disposed through IDisposable; its Seen list records
 * each tip as its kind in brackets followed by its text. Manager reaches the panel, adds the given
 * projects through the new-project window, then clears Seen so a test checks only its own tips.
 * Rows and Row read the ProjectItemCellView components under the top panel anew on each call, so
 * they reflect the list after every step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Files
{
    /// <summary>The project manager behind the login: projects added, listed, sorted, searched, renamed, deleted and opened.</summary>
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new test-class instance for each test, so each test gets its own Tips and
        /// no tips carry over between tests.
        /// </summary>
        readonly Tips tips = new Tips();
        public void Dispose() => tips.Dispose();

        /// <summary>Behind the login, with the given projects added through the new-project window.</summary>
        void Manager(params string[] projects)
        {
            Player.BehindLogin();
            foreach (var project in projects) Add(project);
            // Drops the tips shown while adding the setup projects.
            tips.Seen.Clear();
        }

        /// <summary>
        /// With a null name nothing is typed, so the window is saved with whatever its name input
        /// holds; AnEmptyNameCreatesNothing relies on this.
        /// </summary>
        static void Add(string project)
        {
            Player.Press("AddProjectBtn");
            if (project != null) Player.Type("NewProjectAddWindow/NameInput", project);
            Player.Press("NewProjectAddWindow/SaveBtn");
        }

        static ProjectItemCellView[] Rows => Player.Top.GetComponentsInChildren<ProjectItemCellView>();
        /// <summary>
        /// Single throws when no row or more than one row has the name, so a duplicated row also
        /// fails the test.
        /// </summary>
        static ProjectItemCellView Row(string project) => Rows.Single(row => row.ProjectData.ProjectName == project);
        static string Text(string path, Component under) => Player.Find<TextMeshProUGUI>(path, under).text;
        /// <summary>
        /// Checks only the object's own activeSelf, not whether its parents are active.
        /// </summary>
        static bool Shown(string path) => Player.Find<Transform>(path).gameObject.activeSelf;

        /// <summary>The message box's button (the project manager asks before it deletes).</summary>
        static void Answer(string button) => Player.Press("MsgBoxWindow/" + button, Player.UI.UiRoot.transform);

        [Fact]
        public void BehindTheLoginTheProjectManagerOpensOverTheLoginPanel()
        {
            Player.Start();
            var cameras = new List<object>();
            // The listener is registered before login so it records the arguments of every camera
            // switch the login triggers.
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.RequestSwitchCamera, cameras.Add);
            var version = Player.Top.transform.Find("Version").gameObject;
            Assert.True(version.activeSelf);
            UIArch.Interface.SendCommand(new LoginucceedCommand());
            // The login panel stays on the stack under the manager rather than being replaced.
            Assert.Equal(new[] { typeof(LoginPanel), typeof(ProjectMgrPanel) }, Player.UI.PanelStack.Select(p => p.GetType()));
            Assert.True(Player.Top.gameObject.activeSelf);
            Assert.False(Shown("NewProjectAddWindow") || Shown("SceneMgrPanel"));
            // Exactly one camera switch is requested, with argument 1.
            Assert.Equal(new object[] { 1 }, cameras);                    // the top view
            Assert.False(version.activeSelf);                             // LoginSuccessEvent hides the login's version label
        }

        [Fact]
        public void ANewProjectIsListedWithNoScenesAndATakenNameIsRefused()
        {
            Manager();
            Add("仓库A");
            Assert.False(Shown("NewProjectAddWindow"));
            // The name is appended to _ProjectPath without a separator, so that path must end with
            // one.
            Assert.True(Directory.Exists(GlobalData._ProjectPath + "仓库A"));
            var row = Row("仓库A");
            Assert.Equal("仓库A", Text("Name", row));
            Assert.Equal("场景数：0", Text("Count", row));

            Add("仓库A");                                                 // taken: the window stays open with the name
            Assert.True(Shown("NewProjectAddWindow"));
            Player.Press("NewProjectAddWindow/CancelBtn");
            // Cancelling closes the window and clears the name it kept.
            Assert.Equal("", Player.Find<TMP_InputField>("NewProjectAddWindow/NameInput").text);
            // Tips are listed in the order shown: the first Add's success, then the refusal of the
            // taken name.
            Assert.Equal(new[] { "[IN] 创建成功", "[Bottom] 名称已存在" }, tips.Seen);
            // The refused Add created no second row.
            Assert.Single(Rows);
        }

        [Fact]
        public void AnEmptyNameCreatesNothing()
        {
            Manager();
            Add(null);
            Assert.StartsWith("[Bottom] ", Assert.Single(tips.Seen));          // 20070
            Assert.True(Shown("NewProjectAddWindow"));
            Assert.Empty(Rows);
        }

        [Fact]
        public void ClickingARowsNameRenamesTheProjectAndATakenNameIsRefused()
        {
            Manager("仓库A", "仓库B");
            var row = Row("仓库B");
            // Clicking the name opens the row's rename input, focused, with the current name as
            // its placeholder.
            Player.Click("Name", row);
            var input = Player.Find<TMP_InputField>("ChangeNameInput", row);
            Assert.True(input.isFocused);
            Assert.Equal("仓库B", ((TextMeshProUGUI)input.placeholder).text);
            // Typing into the input submits it: the label changes, the input hides, and the folder
            // on disk is renamed.
            Player.Type("ChangeNameInput", "仓库C", row);
            Assert.Equal("仓库C", Text("Name", row));
            Assert.False(input.gameObject.activeSelf);
            // Folder names are sorted because the order of GetDirectories is not defined.
            Assert.Equal(new[] { "仓库A", "仓库C" }, Directory.GetDirectories(GlobalData._ProjectPath).Select(Path.GetFileName).OrderBy(n => n));

            Player.Click("Name", row);
            Player.Type("ChangeNameInput", "仓库A", row);                 // taken
            Player.Click("Name", row);
            Player.Type("ChangeNameInput", "", row);                      // empty: nothing asked
            Assert.Equal("仓库C", Text("Name", row));
            // Only two tips appear: the first rename's success and the refusal of the taken name;
            // the empty name gives none and changes nothing.
            Assert.Equal(new[] { "[Tips] 重命名成功", "[OutlineRed] 项目名称已存在" }, tips.Seen);
        }

        [Fact]
        public void AProjectIsDeletedOnlyOnceTheUserConfirms()
        {
            Manager("仓库A", "仓库B");
            Player.Press("DelBtn", Row("仓库A"));
            // The true argument makes the lookups include inactive objects, so the box and its
            // text are found even if not yet active.
            Assert.Equal("确定删除该项目吗？", Player.UI.UiRoot.GetComponentInChildren<MsgBoxWindow>(true).GetComponentInChildren<TextMeshProUGUI>(true).text);
            Answer("cancelBtn");
            // Cancelling leaves the folder, and no tip is recorded for it.
            Assert.True(Directory.Exists(GlobalData._ProjectPath + "仓库A"));
            Player.Press("DelBtn", Row("仓库A"));
            Answer("confirmBtn");
            Assert.False(Directory.Exists(GlobalData._ProjectPath + "仓库A"));
            Assert.Equal(new[] { "仓库B" }, Rows.Select(r => r.ProjectData.ProjectName));
            Assert.Equal(new[] { "[Tips] 删除成功" }, tips.Seen);
        }

        [Fact]
        public void TheListIsSortedByItsHeadersAndFilteredByTheSearch()
        {
            Manager("仓库A", "仓库B", "货架C");
            // After creation the write times are set so that 仓库B is newest, 货架C one hour older and
            // 仓库A two hours older.
            Directory.SetLastWriteTime(GlobalData._ProjectPath + "仓库A", DateTime.Now.AddHours(-2));
            Directory.SetLastWriteTime(GlobalData._ProjectPath + "仓库B", DateTime.Now);
            Directory.SetLastWriteTime(GlobalData._ProjectPath + "货架C", DateTime.Now.AddHours(-1));
            Player.Type("SearchInput", "");                               // the list read again
            // Rows are ordered by dataIndex, their position in the list, because the order of the
            // child components need not match what is shown.
            string[] Listed() => Rows.OrderBy(r => r.dataIndex).Select(r => r.ProjectData.ProjectName).ToArray();

            Player.Press("EditTimeSort");                                 // the first press: newest first
            Assert.Equal(new[] { "仓库B", "货架C", "仓库A" }, Listed());
            Assert.True(Player.Find<Toggle>("EditTimeSort/Down").isOn);
            Player.Press("EditTimeSort");
            // The second press reverses the order to oldest first and switches the header's
            // toggles from Down to Up.
            Assert.Equal(new[] { "仓库A", "货架C", "仓库B" }, Listed());
            Assert.True(Player.Find<Toggle>("EditTimeSort/Up").isOn);
            Assert.False(Player.Find<Toggle>("EditTimeSort/Down").isOn);

            Player.Type("SearchInput", "仓库");
            // The search result is sorted by name before comparing because its order is not what
            // this step checks.
            Assert.Equal(new[] { "仓库A", "仓库B" }, Listed().OrderBy(n => n));
            Player.Press("CreateTimeSort");
            // Two rows remain after sorting, so 货架C is still filtered out.
            Assert.Equal(2, Listed().Length);                              // sorting keeps the search
        }
    }
}
