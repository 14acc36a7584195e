using System.IO;
using System.Linq;
using _3D.Model;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Tests.Framework;
using Tests.Motion;

namespace Tests.Files
{
    /// <summary>Job 6: custom models imported with their icons, grouped, regrouped, renamed and deleted, kept in FBXModel.csv.</summary>
    public class CustomModelTests
    {
        /// <summary>A pop-up of the given view with its widgets, and the sliding panel its PopWindow moves (started).</summary>
        static T Pop<T>() where T : Component
        {
            var view = new GameObject(typeof(T).Name).AddComponent<T>();
            view.Set("popWindow", new GameObject("Panel", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<PopWindow>());
            Prefabs.Fill(view);
            EngineHost.Step();
            return view;
        }

        static string File(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            System.IO.File.WriteAllText(path, name);
            return path;
        }

        [Fact]
        public void ModelsAreImportedGroupedMovedAndDeletedThroughTheCsvCatalogue()
        {
            MotionWorld.Boot();                                                    // the editor, whose entities a deleted model takes with it
            var models = GlobalData._CustomModelsPath;
            var tmp = Path.Combine(Path.GetTempPath(), "models-" + Path.GetRandomFileName());
            GlobalData._CustomModelsPath = tmp + "/CustomModels/";
            try
            {
                var box = Prefabs.Place(Prefabs.Make<MsgBoxWindow>("MsgBox"));
                var import = Pop<ImportFbxPop>();

                void Import(string file, string name, string icon)
                {
                    import.Init(file);
                    import.Get<TMP_InputField>("modelName").text = name;
                    import.Set("imgPath", icon ?? "");
                    import.Comfirm();
                }
                Import(File(tmp + "/a", "chair.fbx"), "椅子", File(tmp + "/a", "chair.png"));
                Import(File(tmp + "/b", "chair.fbx"), "转椅", File(tmp + "/b", "chair.png"));   // same file names: chair1
                Import(File(tmp + "/b", "货架.fbx"), "转椅", null);                               // a taken model name is refused
                Import(File(tmp + "/b", "货架.fbx"), "货架", null);                               // a Chinese file name becomes a GUID
                var list = FBXModelSystem.GetModelList();
                Assert.Equal(new[] { "chair.fbx", "chair1.fbx" }, list.Take(2).Select(m => m.modePath));
                Assert.Equal(GlobalData._CustomModelsPath + "chair1.png", list[1].iconPath);
                Assert.Matches("^[0-9a-f-]{36}\\.fbx$", list[2].modePath);
                Assert.Equal(0.001f, list[0].scale);                                             // the dialog opens in millimetres
                Assert.True(System.IO.File.Exists(GlobalData._CustomModelsPath + "chair1.fbx"));
                Assert.Equal(new[] { 1000, 1001, 1002 }, list.Select(m => m.ID));

                // a new group, renamed in its row, then the 转椅 moved into it from its settings
                var groups = Pop<GroupView>();
                groups.Set("groupChildPrefab", Prefabs.Place(Prefabs.Make<GroupChild>("GroupChild")));
                groups.OnInit();
                groups.AddGroup();
                var row = groups.Get<System.Collections.Generic.List<GroupChild>>("groupChildren").Single();
                row.Get<TMP_InputField>("nameInput").onEndEdit.Invoke("办公");
                groups.OnConfirm();
                var settings = Pop<FbxSettingView>();
                settings.Init(FBXModelSystem.GetData(1001));
                var dropdown = settings.Get<TMP_Dropdown>("groupChose");
                dropdown.value = dropdown.options.FindIndex(o => o.text == "办公");
                settings.OnConfirm();
                Assert.Equal("办公", FBXModelSystem.GetData(1001).subClass);

                // deleted from its settings; the catalogue read back at the next start
                settings.Init(FBXModelSystem.GetData(1002));
                settings.Delete();
                FBXModelSystem.OnInit();
                Assert.Equal(new[] { ("椅子", "未分组"), ("转椅", "办公") }, FBXModelSystem.GetModelList().Select(m => (m.modelName, m.subClass)));

                // deleting the group deletes its models' files after confirming
                var icon = FBXModelSystem.GetData(1001).iconPath;
                groups.OnInit();
                groups.Get<System.Collections.Generic.List<GroupChild>>("groupChildren").Single().Delete();
                box.Get<Button>("confirmBtn").onClick.Invoke();
                Assert.Equal(new[] { "椅子" }, FBXModelSystem.GetModelList().Select(m => m.modelName));
                Assert.False(System.IO.File.Exists(GlobalData._CustomModelsPath + "chair1.fbx"));
                Assert.False(System.IO.File.Exists(icon));

                // importing a file that isn't there loads nothing
                Assert.Null(UIArch.Interface.GetSystem<FbxImportSystem>().LoadModelFromFile(tmp + "/nope.fbx"));
            }
            finally
            {
                GlobalData._CustomModelsPath = models;
            }
        }
    }
}
