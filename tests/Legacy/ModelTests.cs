using System.Linq;
using EditorMode.Model;
using EditorMode.UI;
using UnityEngine;
using Xunit;

namespace Tests.Legacy
{
    /// <summary>Job 2: equipment and goods made by the class their prefab names, cloned, selected, pooled and removed.</summary>
    public class ModelTests
    {
        /// <summary>The managers as GameMainMgr.Start sets them up (the UI aside).</summary>
        internal static (EquipmentManager equipments, ModelManager models, GoodsManager goods, TransformGizmos gizmos) Managers()
        {
            var gizmos = new GameObject("TransformGizmos").AddComponent<TransformGizmos>();
            var models = new GameObject("ModelManager").AddComponent<ModelManager>();
            var equipments = new GameObject("EquipmentManager").AddComponent<EquipmentManager>();
            var goods = new GameObject("GoodsManager").AddComponent<GoodsManager>();
            var drag = new DragMoveManager();
            models.OnInitialized(null, drag, gizmos);
            equipments.OnInitialized(drag, gizmos);
            goods.OnInitialized(gizmos);
            drag.OnInitialized(gizmos, equipments, models);
            return (equipments, models, goods, gizmos);
        }

        [Fact]
        public void EquipmentIsMadeByItsClassNameClonedSelectedAndRemoved()
        {
            LegacyScene.Fresh();
            LegacyScene.Conveyor("辊道机", 1.5f);
            var (equipments, _, _, gizmos) = Managers();
            object switched = null;
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.SwitchSelectedModel, o => switched = o);

            var first = equipments.Call_CreateTheEquipment("辊道机");
            var second = (BaseEquipment)equipments.Call_CreateTheModel("辊道机");

            Assert.IsType<LineInterfaceEquipmentMotion>(first._EquipmentMotion);
            Assert.Equal((0, 1), (first._ID, second._ID));
            Assert.Same(second, switched);
            Assert.Equal(ModelType.equipment, first._ModelType);
            Assert.Equal(2f, first.Size.z);                                   // this one is always made 2 deep
            Assert.Equal(2f / 1.5f, first.selfObj.transform.localScale.z, 4);
            Assert.All(first.interfaces, i => Assert.Same(first.selfObj.transform, i.interfaceTrans.parent));
            Assert.Equal(4, Singleton<ModelInterfaceManager>.Instance.AllTheInterfaces.Count);

            first.selfObj.transform.position = new Vector3(2.5f, 0, 0);
            first.selfObj.transform.rotation = Quaternion.Euler(0, 90, 0);
            first._runningSpeed = 2;
            var clone = equipments.Call_CloneTheEquipment(first);
            Assert.Equal(first.GetTheConfigDataFromTheModel(), clone.GetTheConfigDataFromTheModel());
            Assert.Equal(new[] { 2500, 0, 0 }, clone.GetTheConfigDataFromTheModel().Take(3));
            Assert.Equal(2000, clone.GetTheConfigDataFromTheModel()[10]);

            equipments.AddTheSelectedEquipment(first);
            Assert.True(first._IsSelected);
            Assert.All(first.selfObj.GetComponentsInChildren<Transform>(), t => Assert.Equal(LayerMask.NameToLayer("Outline"), t.gameObject.layer));
            Assert.Equal(first.selfObj.transform.position, gizmos.transform.position);
            equipments.ResetTheSelectedModels();
            Assert.Equal(LayerMask.NameToLayer("Model"), first.selfObj.layer);

            equipments.Call_RemoveEquipment(second);
            Assert.DoesNotContain(second, equipments._Equipments);
            Assert.Equal(4, Singleton<ModelInterfaceManager>.Instance.AllTheInterfaces.Count);
        }

        [Fact]
        public void GoodsComeFromTheGoodsRowsAndAreReusedLastInFirstOut()
        {
            LegacyScene.Fresh();
            LegacyScene.Model("木托盘", "BaseGoods", new Vector3(1.2f, 0.15f, 1));   // the first goods row of model.csv
            var (_, _, goods, _) = Managers();

            var pallet = goods.Call_GetTheUselessGoods();
            var other = goods.Call_GetTheUselessGoods();
            Assert.Equal("木托盘", pallet._ModelData._Name);
            Assert.Equal(ModelType.goods, pallet._ModelType);
            Assert.NotSame(pallet, other);

            goods.Call_SetTheGoodsToUselessGoods(other);
            goods.Call_SetTheGoodsToUselessGoods(pallet);
            Assert.Equal("PoolRoot", pallet.selfObj.transform.parent.name);
            Assert.Same(pallet, goods.Call_GetTheUselessGoods());
            Assert.Same(goods.transform, pallet.selfObj.transform.parent);
            Assert.Equal(new[] { pallet }, goods._Goods);
        }
    }
}
