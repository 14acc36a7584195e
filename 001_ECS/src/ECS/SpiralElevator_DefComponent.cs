/*
 * Keeps a spiral elevator's shape as five integer reactive properties plus a plain total angle,
 * and forwards each change to the owner's SpiralElevatorDeformation while marking
 * GlobalData.isChanged. Lengths are held in hundredths and scaled by 0.01 before forwarding: a
 * pillar radius of 50 becomes 0.5f and a height of 700 becomes 7f. The curve angle passes
 * unscaled. OnEnable restores the defaults, Call_SetTheUIParameter applies signed UI offsets, and
 * Call_SetAllValuesOfAllParameters sets everything at once.
 */
using ECS.DeformationFuncs;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace ECS
{
    /// <summary>
    /// 旋转式提升机的Def
    /// </summary>
    public class SpiralElevator_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);
            // Subscribing emits the current value at once, so these handlers run during
            // initialization too. After that they run only when a property receives a different
            // value.
            _PillarRadius.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SpiralElevatorDeformation>(Owner)?.
                    Call_ChangeRadius((float)value * 0.01f);
            });
            _TrackWidth.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SpiralElevatorDeformation>(Owner)?.
                    Call_ChangeRoadWidth((float)value * 0.01f);
            });
            _CurveAngle.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SpiralElevatorDeformation>(Owner)?.
                    Call_ChangeAngle(value);
            });
            _ElevatorHeight.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SpiralElevatorDeformation>(Owner)?.
                    Call_ChangeHightOfTheElevator((float)value * 0.01f);
            });
            _HeightOfElevator2Ground.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SpiralElevatorDeformation>(Owner)?.
                    Call_ChangeLengthOfToGround((float)value * 0.01f);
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
            // These values match the field initializers. An assignment equal to the current value
            // raises no notification, so only parameters that differ trigger deformation calls.
            _PillarRadius.Value = 50;
            _TrackWidth.Value = 60;
            _CurveAngle.Value = 0;
            _ElevatorHeight.Value = 700;
            _HeightOfElevator2Ground.Value = 75;
        }

        /// <summary>
        /// Pushes all values to the deformation in one call, then mirrors them into the reactive
        /// properties. Each property that differs then fires its own subscription, so the
        /// deformation also receives that value through the single-parameter setter. The argument
        /// order of Call_ChangeAllValue differs from this method's: the total angle comes before
        /// the height.
        /// </summary>
        public void Call_SetAllValuesOfAllParameters(int t_newRadius, int t_newRoadWidth, int t_newAngle, int t_elevatorHeight,
            int t_elevatorTotalAngle, int t_heightOfElevator2Ground)
        {
            //设置变形数据
            Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SpiralElevatorDeformation>(Owner).
                Call_ChangeAllValue((float)t_newRadius * 0.01f, (float)t_newRoadWidth * 0.01f, t_newAngle, t_elevatorTotalAngle,
                t_elevatorHeight * 0.01f, t_heightOfElevator2Ground * 0.01f);

            //设置UI显示
            _PillarRadius.Value = t_newRadius;
            // _ElevatorHeight and _ElevatorTotalAngle are written back here as well.
            _ElevatorHeight.Value = t_elevatorHeight;
            // _ElevatorTotalAngle is a plain field, so storing it notifies nothing; it reaches the
            // deformation only through the bulk call above. OnResetTheDeformationToDefault leaves
            // it untouched.
            _ElevatorTotalAngle = t_elevatorTotalAngle;
            _TrackWidth.Value = t_newRoadWidth;
            _CurveAngle.Value = t_newAngle;
            _HeightOfElevator2Ground.Value = t_heightOfElevator2Ground;
        }

        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // The offset is parsed once for all cases, and unparsable text gives 0. For example,
            // _TrackWidth 60 with "10" becomes 70 when t_OffsetDir is true and 50 when false.
            // _ElevatorTotalAngle cannot be set through this method.
            int valueOffset = 0;
            int.TryParse(t_value, out valueOffset);

            switch (t_ParameterName)
            {
                case "_PillarRadius":
                    _PillarRadius.Value = t_OffsetDir
                        ? _PillarRadius.Value + valueOffset
                        : _PillarRadius.Value - valueOffset;
                    break;

                case "_TrackWidth":
                    _TrackWidth.Value = t_OffsetDir
                        ? _TrackWidth.Value + valueOffset
                        : _TrackWidth.Value - valueOffset;
                    break;

                case "_CurveAngle":
                    _CurveAngle.Value = t_OffsetDir
                        ? _CurveAngle.Value + valueOffset
                        : _CurveAngle.Value - valueOffset;
                    break;

                case "_ElevatorHeight":
                    _ElevatorHeight.Value = t_OffsetDir
                        ? _ElevatorHeight.Value + valueOffset
                        : _ElevatorHeight.Value - valueOffset;
                    break;

                case "_HeightOfElevator2Ground":
                    _HeightOfElevator2Ground.Value = t_OffsetDir
                        ? _HeightOfElevator2Ground.Value + valueOffset
                        : _HeightOfElevator2Ground.Value - valueOffset;
                    break;
            }
        }

        #region 数据

        public ReactiveProperty<int> _PillarRadius = new ReactiveProperty<int>(50);
        public ReactiveProperty<int> _TrackWidth = new ReactiveProperty<int>(60);
        public ReactiveProperty<int> _CurveAngle = new ReactiveProperty<int>(0);
        public ReactiveProperty<int> _ElevatorHeight = new ReactiveProperty<int>(700);
        public ReactiveProperty<int> _HeightOfElevator2Ground = new ReactiveProperty<int>(75);

        public int _ElevatorTotalAngle = 2520;

        #endregion
    }
}
