using System.IO;
using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Files
{
    /// <summary>Job 6: a model file imported from the editor into the custom models (FBXModel.csv), listed by the model library
    /// and placed from it over the floor.</summary>
    public class CustomModelTests
    {
        [Fact]
        public void AnImportedModelIsListedByTheLibraryAndPlacedOverTheFloor()
        {
            Player.OpenEditor();
            var file = Path.Combine(Application.persistentDataPath, "chair.fbx");
            File.WriteAllText(file, "chair");

            // the file menu's "import model": the file chosen in the system's dialog (a Windows call, as written), then the pop-up
            var pop = Player.UI.PushPopWindow<ImportFbxPop>("ImportFbxPop").Result;
            pop.OnEnter();
            pop.Init(file);
            Player.Type("modelName", "椅子", pop);
            pop.transform.Find("ConfirmBtn").GetComponent<Button>().onClick.Invoke();
            Assert.True(File.Exists(GlobalData._CustomModelsPath + "chair.fbx"));
            Assert.Contains("椅子", File.ReadAllText(GlobalData._CustomModelsPath + "FBXModel.csv"));

            // the library's new header opened; the model's row pressed and dragged out over the floor, released there
            var library = Player.Find<UIModelSelectScrollView>("LeftWindow/ModelLibrary");
            var heads = library.GetComponentsInChildren<UIModelSelectHeadView>();
            Assert.All(heads, h => Assert.Equal(h.TargetTypeModel.RootName, h.Get<TextMeshProUGUI>("mNameText").text));   // each class by its name
            heads.Single(h => h.TargetTypeModel.RootName == "自定义模型库").GetComponent<Button>().onClick.Invoke();
            EngineHost.Step();
            var row = library.GetComponentsInChildren<UIModelSelectRowCellView>().Single(r => r.TargetModel?.modelName == "椅子");
            EventSystem.current.pointerOverGameObject = row.gameObject;
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute<IPointerDownHandler>(row.gameObject, new PointerEventData(EventSystem.current), (h, e) => h.OnPointerDown((PointerEventData)e));
            EngineHost.Step();
            EventSystem.current.pointerOverGameObject = null;
            Input.mousePosition = GameGizmos.Instance.MainCamera.WorldToScreenPoint(new Vector3(3, 0, 2));
            EngineHost.Run(30);
            Input.SetMouseButton(0, false);
            EngineHost.Run(3);

            var placed = Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values.Single();
            Assert.Equal(("1000", "chair.fbx"), (placed.Owner.ModelTableID, placed.Owner.ModelTrans.name));
            Assert.Equal(new Vector3Int(300, 50, 200), placed.Position.Value);                      // half a metre over the floor
            Assert.Equal(Vector3.one * 0.001f, placed.Owner.ModelTrans.localScale);                // imported in millimetres
            Assert.True(placed.Owner.ModelTrans.gameObject.activeInHierarchy);
        }
    }
}
