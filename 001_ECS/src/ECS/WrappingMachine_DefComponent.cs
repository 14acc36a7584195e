/*
 * Holds a wrapping machine's carried-load size and mounting height as integer reactive properties
 * in hundredths. Changes are forwarded, scaled by 0.01, to the owner's CombinedMachineDef while
 * marking GlobalData.isChanged. OnInitialize also registers a named child of the model with its
 * ModelEvent. With no OnEnable override here, defaults return only when a caller invokes a reset
 * overload; Call_SetTheUIParameter applies UI offsets.
 */
using ECS.DeformationFuncs;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UniRx;
using UnityEngine.Rendering.Universal;

namespace ECS
{
    public class WrappingMachine_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);
            // The subscription emits immediately, so the default (120, 70, 200) reaches a
            // registered deformation as (1.2, 0.7, 2.0) during initialization. The flag is set
            // either way.
            _SizeOfChild.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_CombinedMachineDef = Coordinator.Instance.GetSystem<DeformationSystem>()
                    .GetDeformationFunction<CombinedMachineDef>(Owner);
                Vector3 t_newValue = new Vector3(value.x * 0.01f, value.y * 0.01f, value.z * 0.01f);
                if(t_CombinedMachineDef == null) return;
                t_CombinedMachineDef.SetTheSizeOfLoadBearing(t_newValue);
            });
            _HeightOfWrappingMachine.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_CombinedMachineDef = Coordinator.Instance.GetSystem<DeformationSystem>()
                    .GetDeformationFunction<CombinedMachineDef>(Owner);
                t_CombinedMachineDef?.SetTheHeightOfMounted(value * 0.01f);
            });

            // Runs after the subscriptions. It needs a ModelEvent on the model transform and a
            // child with exactly this name, because Transform.Find without a slash searches only
            // immediate children.
            ModelEvent modelEvent = t_entity.ModelTrans.GetComponent<ModelEvent>();
            var pathOfItemOnChain = t_entity.ModelTrans.Find("链式机(双链)");
            modelEvent.Call_AddTheNewChildObj(pathOfItemOnChain.gameObject);
        }

        /// <summary>
        /// 主动调用 将物体回归初始参数
        /// </summary>
        public void OnResetTheDeformationToDefault(Vector3Int t_childSize , int t_height)
        {
            _SizeOfChild.Value = t_childSize;
            _HeightOfWrappingMachine.Value = t_height;
        }

        /// <summary>
        /// Resets only the child size and leaves the height as it is.
        /// </summary>
        public void OnResetTheDeformationToDefault(Vector3Int t_childSize)
        {
            _SizeOfChild.Value = t_childSize;
        }

        /// <summary>
        /// Returns the same 0.01-scaled size that the subscription passes to the deformation.
        /// </summary>
        public Vector3 OnGetTheSizeOfChild()
        {
            Vector3 result = Vector3.zero;
            result.x = _SizeOfChild.Value.x * 0.01f;
            result.y = _SizeOfChild.Value.y * 0.01f;
            result.z = _SizeOfChild.Value.z * 0.01f;
            return result;
        }

        /// <summary>
        /// Unknown names are ignored. A failed parse steps the height by 0, and the size offset is
        /// added when t_OffsetDir is true and subtracted otherwise.
        /// </summary>
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            switch (t_ParameterName)
            {
                case "_HeightOfWrappingMachine":
                    int heightOffset = 0;
                    int.TryParse(t_value, out heightOffset);
                    _HeightOfWrappingMachine.Value = t_OffsetDir ? _HeightOfWrappingMachine.Value + heightOffset : _HeightOfWrappingMachine.Value - heightOffset;
                    break;

                case "_SizeOfChild":
                    Vector3Int offsetSize = GlobalMath.TransformStringToVec3Int(t_value);
                    _SizeOfChild.Value = t_OffsetDir ? _SizeOfChild.Value + offsetSize : _SizeOfChild.Value - offsetSize;
                    break;
            }
        }

        #region 数据

        public ReactiveProperty<Vector3Int> _SizeOfChild = new ReactiveProperty<Vector3Int>(new Vector3Int(120, 70, 200));
        public ReactiveProperty<int> _HeightOfWrappingMachine = new ReactiveProperty<int>(235);

        #endregion
    }
}
