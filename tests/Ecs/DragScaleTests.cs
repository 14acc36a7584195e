using System.IO;
using ECS;
using MainInterfaceUI;
using UnityEngine;
using Xunit;
using static Tests.Ecs.EcsScene;

namespace Tests.Ecs
{
    public class DragScaleTests
    {
        [Fact]
        public void DraggingTheScaleHandleStretchesAnImportedModelAlongItsAxisOnly()
        {
            EcsScene.Start();
            var models = GlobalData._CustomModelsPath;
            GlobalData._CustomModelsPath = Path.Combine(Path.GetTempPath(), "models-" + Path.GetRandomFileName()) + "/";
            try
            {
                FBXModelSystem.OnInit();
                FBXModelSystem.AddModel(new ModelButtonData { subClass = "未分组", modelName = "箱子", modePath = "box.fbx", scale = 0.5f }, out var file, out _);
                var data = FBXModelSystem.GetData(1000);                 // the first import: placed as an imported model
                Assert.Equal(file, data.modePath);

                // no importer stands in for TriLib: the imported box waits in the pool, as one placed and deleted before
                var box = new GameObject(file) { layer = LayerMask.NameToLayer("Model") };
                box.AddComponent<BoxCollider>();
                box.AddComponent<MeshRenderer>();
                Singleton<PoolsManager>.Instance.PushObj(box.transform);
                ScaleHandle(Vector3.right);

                var entity = Place(data.ID.ToString(), file, Vector3.zero);
                Assert.Equal(Vector3.one * 0.5f, entity.ModelTrans.localScale);
                States.Call_EnterTheTargetState(StatesManager.E_StateType.State_DragScale);
                Click(Vector3.zero);
                Assert.Equal(new[] { entity.ID }, Interactions.selectedEntities.Keys);
                Assert.True(GameGizmos.Instance.TransformGizmos.transform.GetChild(2).gameObject.activeSelf);

                // the handle stands 1 gizmo unit (3.6 m at this camera) along +x; pull it 1 m further out in 0.25 m steps:
                // the first step begins the drag, each next one scales by 2^(t / (1 + n·t)),
                // t = 0.002 × 11.7 px pulled × 46.8 px a metre of the axis = 1.09
                var grab = GameGizmos.Instance.TransformGizmos.transform.GetChild(2).GetChild(0).position;
                Mouse(grab, false);
                Mouse(grab, false);
                Mouse(grab, true);
                for (float x = 0.25f; x <= 1f; x += 0.25f) Mouse(grab + new Vector3(x, 0, 0), true);
                Mouse(grab + Vector3.right, false);

                var scale = Trans(entity).Scale.Value;
                Assert.Equal((1f, 1f), (scale.y, scale.z));
                Assert.Equal(2.1748f, scale.x, 3);
                Assert.Equal(new Vector3(scale.x * 0.5f, 0.5f, 0.5f), entity.ModelTrans.localScale);
            }
            finally
            {
                Directory.Delete(GlobalData._CustomModelsPath, true);
                FBXModelSystem.OnInit();                                 // an empty catalogue again for the next test
                GlobalData._CustomModelsPath = models;
            }
        }

        /// <summary>The scene gizmo's scale axes (child 2) get one handle along <paramref name="dir"/>, bound as the gizmo's Start binds its axes.</summary>
        static void ScaleHandle(Vector3 dir)
        {
            var axes = GameGizmos.Instance.TransformGizmos.transform.GetChild(2);
            var handle = new GameObject("X") { layer = LayerMask.NameToLayer("Axis") };
            handle.transform.SetParent(axes, false);
            handle.transform.localPosition = dir;
            handle.transform.localRotation = Quaternion.LookRotation(dir);
            handle.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            handle.AddComponent<ScaleAxisItem>()._scaleDir = dir;
            GameGizmos.Instance.TransformGizmos.InitializedGizmos();
        }

        static void Click(Vector3 at)
        {
            Mouse(at, false);
            Mouse(at, false);
            Mouse(at, true);
            Mouse(at, false);
        }
    }
}
