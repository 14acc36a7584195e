/*
 * Holds a device's job type as an integer reactive property and forwards every change to the
 * owner's SwitchTypeDeformation, marking GlobalData.isChanged. The type is reset on every enable
 * and can be stepped from the UI by a parsed offset.
 */
using ECS.DeformationFuncs;
using UniRx;
using UnityEngine;

namespace ECS
{
    public class Type_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity entity)
        {
            base.OnInitialize(entity);
            _Type.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SwitchTypeDeformation>(Owner)?.
                    Call_ChangeTheType(value);
            });
        }

        public override void OnEnable(Entity t_entity)
        {
            base.OnEnable(t_entity);
            OnResetTheDeformationToDefault();
        }

        /// <summary>
        /// 将变形参数尽可能 归到模型初始状态
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            // Whatever a reused component held, model "39" becomes Outbound and the rest Roadway.
            if (Owner.ModelTableID == "39")//设备机体就是出站口
            {
                _Type.Value = (byte)ecsConstType.jobTypes.Outbound;
            }
            else
                _Type.Value = (byte)ecsConstType.jobTypes.Roadway;
        }

        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            switch (t_ParameterName)
            {
                case "_Type":
                    int valueOffset = 0;
                    int.TryParse(t_value, out valueOffset);
                    // The sum is cast to byte before storing, so in the default unchecked context
                    // it wraps into 0–255. Type 0 stepped down by 1 becomes 255, and 256 becomes
                    // 0. A failed parse steps by 0.
                    _Type.Value = (byte)(t_OffsetDir ? _Type.Value + valueOffset : _Type.Value - valueOffset);
                    break;
            }
        }

        #region 数据

        public ReactiveProperty<int> _Type = new ReactiveProperty<int>(0);

        #endregion
    }
}
