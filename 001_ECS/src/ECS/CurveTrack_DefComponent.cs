/*
 * Stores a curved track's radius, width and angle as integer reactive properties and mirrors them
 * into the CurveModelDeformation of the owning entity. Radius and width are scaled by 0.01, and
 * the angle passes unchanged. Defaults are applied once before the subscriptions exist, and each
 * subscription then pushes its current value immediately. Call_SetAllValuesOfAllParameters updates
 * the deformation in one call before it sets the properties, and Call_SetTheUIParameter applies
 * signed string offsets from the UI.
 */
using UnityEngine;
using UniRx;
using ECS.DeformationFuncs;
namespace ECS
{
    /// <summary>
    /// 弯型轨道数据组件
    /// </summary>
    public class CurveTrack_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);
            // The reset runs before subscribing, so its property writes notify nobody. The
            // Subscribe calls that follow then push 63, 65 and 90 one by one, as 0.63, 0.65 and
            // 90.
            OnResetTheDeformationToDefault();
            _CircleRadius.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CurveModelDeformation>(Owner);
                t_DefFunc?.Call_ChangeRadius(value * 0.01f);
            });
            _TrackWidth.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CurveModelDeformation>(Owner);
                t_DefFunc?.Call_ChangeRoadWidth(value * 0.01f);
            });
            _CurveAngle.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CurveModelDeformation>(Owner);
                t_DefFunc?.Call_ChangeAngle(value);
            });
        }
        public void OnResetTheDeformationToDefault()
        {
            var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CurveModelDeformation>(Owner);
            // The deformation receives the scaled defaults directly, because during initialization
            // the subscriptions are not registered yet.
            t_DefFunc?.Call_ChangeAllValue(0.63f, 0.65f, 90);
            _CircleRadius.Value = 63;
            _TrackWidth.Value = 65;
            _CurveAngle.Value = 90;
        }
        /// <summary>
        /// 设置所有参数的值
        /// </summary>
        public void Call_SetAllValuesOfAllParameters(int t_newRadius, int t_newRoadWidth, int t_newAngle)
        {
            var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CurveModelDeformation>(Owner);
            // The deformation is called directly here, so Owner must have a CurveModelDeformation.
            // The property writes that follow re-send each changed value through its subscription:
            // a radius of 80 reaches Call_ChangeRadius as 0.8 after Call_ChangeAllValue has
            // already received it.
            t_DefFunc.Call_ChangeAllValue(t_newRadius * 0.01f, t_newRoadWidth * 0.01f, t_newAngle);
            _CircleRadius.Value = t_newRadius;
            _TrackWidth.Value = t_newRoadWidth;
            _CurveAngle.Value = t_newAngle;
        }

        public ReactiveProperty<int> _CircleRadius = new ReactiveProperty<int>(63);
        public ReactiveProperty<int> _TrackWidth = new ReactiveProperty<int>(65);
        public ReactiveProperty<int> _CurveAngle = new ReactiveProperty<int>(90);

        /// <summary>
        /// 设置UI参数 
        /// </summary>
        public void Call_SetTheUIParameter(string t_ParameterName,string t_value,bool t_OffsetDir)
        {
           // The offset is parsed once for all cases. An unparsable value gives 0 and leaves the
           // property unchanged, and an unknown parameter name does nothing. Results are not
           // clamped, so an angle of 90 minus 100 becomes -10.
           int t_valOffset = 0;
            int.TryParse(t_value, out t_valOffset);
            switch (t_ParameterName)
            {
                case "_CircleRadius":
                    if (t_OffsetDir)
                    {
                        _CircleRadius.Value += t_valOffset;
                    }
                    else
                    {
                        _CircleRadius.Value -= t_valOffset;
                    }
                    break;
                case "_TrackWidth":
                
                    if (t_OffsetDir)
                    {
                        _TrackWidth.Value += t_valOffset;
                    }
                    else
                    {
                        _TrackWidth.Value -= t_valOffset;
                    }
                    break;
                case "_CurveAngle":

                    if (t_OffsetDir)
                    {
                        _CurveAngle.Value += t_valOffset;
                    }
                    else
                    {
                        _CurveAngle.Value -= t_valOffset;
                    }
                    break;
            }
        }





    }

}
