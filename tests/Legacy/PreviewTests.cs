using System.Collections.Generic;
using System.Linq;
using PreviewMode.Model;
using UnityEngine;
using Xunit;
using static Tests.Legacy.LegacyScene;

namespace Tests.Legacy
{
    /// <summary>Job 8: the preview reads the scene, picks the path that ends at a shelf (else the longest) and plays it.</summary>
    public class PreviewTests
    {
        static PreviewModelsManager Preview()
        {
            Fresh();
            Conveyor("辊道机");
            Equipment("货架", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(2, 3, 2), Vector3Int.zero, (new Vector3(0, 0, -1), 180));
            Model("木托盘", "BaseGoods", new Vector3(1, 0.15f, 1));
            Host();
            var preview = new GameObject("PreviewModelsManager").AddComponent<PreviewModelsManager>();
            preview._ModelManager = new GameObject("ModelManager").AddComponent<ModelManager>();
            preview._EquipmentManager = new GameObject("EquipmentManager").AddComponent<EquipmentManager>();
            preview._GoodsManager = new GameObject("GoodsManager").AddComponent<GoodsManager>();
            preview._TransformGizmos = new GameObject("TransformGizmos").AddComponent<TransformGizmos>();
            preview._GraphicTool = LegacyScene.Node<EditorMode.Model.Environment.GraphicTool>(null, "GraphicTool");
            preview._GraphicTool._DrawGizmos = LegacyScene.Node<DrawGraphic>(preview._GraphicTool.transform, "DrawGizmos");
            EngineHost.Step();                                                              // Start: the instance
            return preview;
        }

        /// <summary>A path as the scene reader makes it: the equipment by name, in a row along z, each with its exit interface.</summary>
        static ConveyingMotionPath Path(PreviewModelsManager preview, string name, float x, params string[] pieces)
        {
            var path = new ConveyingMotionPath(name, pieces.Length);
            for (int i = 0; i < pieces.Length; i++)
            {
                var piece = (BaseEquipment)preview._EquipmentManager.Call_CreateTheModel(pieces[i]);
                piece.selfObj.transform.position = new Vector3(x, 0, 2 * i);
                piece._runningSpeed = 25;
                if (i < pieces.Length - 1) path.Call_AddNewModel(piece, piece.interfaces[0].interfaceTrans, 0);
                else path.Call_AddNewModel(piece, null, -1);
            }
            return path;
        }

        static PreviewMotionManager Play(PreviewModelsManager preview, params ConveyingMotionPath[] paths)
        {
            var motion = new PreviewMotionManager();
            motion.OnInitialized(preview);
            motion.Call_AddTheHispitalMotionData(paths.ToList());
            motion.OnEnter();
            return motion;
        }

        [Fact]
        public void TheLongestPathIsPlayedWhenNoneEndsAtAShelf()
        {
            var preview = Preview();
            preview.LoadDevice();                                                           // the managers set up, the scene read (here: none saved)
            var shortOne = Path(preview, "短", 0, "辊道机", "辊道机");
            var longOne = Path(preview, "长", 5, "辊道机", "辊道机", "辊道机");
            var motion = Play(preview, shortOne, longOne);
            Assert.True(longOne._IsPlayingAnim);
            Assert.False(shortOne._IsPlayingAnim);
            Assert.False(shortOne._PathModels[0]._EquipmentMotion.Call_IsAddToMotionPath());

            var goods = preview._GoodsManager;
            Until(() => { motion.OnFixedUpdate(); return goods._Goods.Count > 0; }, 5);
            var first = goods._Goods.Single();
            DragMoveTests.AssertNear(new Vector3(5, 0.5f, 0), first.selfObj.transform.position);
            Assert.True(Until(() => { motion.OnFixedUpdate(); return first.selfObj.transform.parent.name == "PoolRoot"; }));
            DragMoveTests.AssertNear(new Vector3(5, 0.5f, 4), first.selfObj.transform.position);
            Assert.True(Time.time < 20);
            Until(() => { motion.OnFixedUpdate(); return Time.time > 20.1f; });
            Assert.Same(first, goods._Goods.Single());                                       // the next one 20 s later (3 a minute)
            NoErrors();
        }

        [Fact]
        public void APathEndingAtAShelfIsPreferredAndOneTooShortIsRefused()
        {
            var preview = Preview();
            preview.LoadDevice();
            var longOne = Path(preview, "长", 0, "辊道机", "辊道机", "辊道机");
            var toShelf = Path(preview, "入库", 5, "辊道机", "货架");
            Play(preview, longOne, toShelf);
            Assert.True(toShelf._IsPlayingAnim);
            Assert.False(longOne._IsPlayingAnim);

            var lone = Path(preview, "单", 10, "辊道机");
            var motion = Play(preview, lone);
            Assert.False(lone._IsPlayingAnim);
            EngineHost.Step();
            motion.OnFixedUpdate();
            Assert.Empty(preview._GoodsManager._Goods);
        }
    }
}
