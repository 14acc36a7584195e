/*
 * Holds the editable parameters of a linear RGV line, namely its RGV size, track length, RGV count
 * and type, as reactive properties. Their subscribers set GlobalData.isChanged and forward each
 * value to the LinearRGVDeformation registered for Owner in the DeformationSystem.
 * Call_SetTheUIParameter steps these properties from ruler text, and
 * OnResetTheDeformationToDefault restores the defaults.
 */
using System;
using ECS.DeformationFuncs;
using UniRx;
using UnityEngine;
namespace ECS
{
    public class LinearRGV_DefComponent : BaseComponent
    {
        #region ReactiveProperty

        //不需要绑定setValue，若修改reactivePorperty就立即修改场景中的对象
        //RGV尺寸
        public ReactiveProperty<Vector3Int> _SizeOfRgv = new(new Vector3Int(150, 80, 210));

        //轨道长
        public ReactiveProperty<int> _LengthOfTrack = new(1500);

        //堆垛机数量
        public ReactiveProperty<byte> _RgvNum = new(1);

        //堆垛机类型
        public ReactiveProperty<byte> _RgvType = new(0);

        #endregion

        /// <summary>
        /// Each Subscribe emits the current value immediately, so initialization sends all four
        /// defaults and sets the flag. A missing deformation only skips the forwarding call.
        /// </summary>
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);

            #region LinearRGV: reactiveParameter 可响应参数监听Setting

            //增加减少堆垛机数量
            _RgvNum.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<LinearRGVDeformation>(Owner);
                t_deformation?.Call_SetTheLinearRgvNum(value);
            });

            //切换堆垛机方式
            _RgvType.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<LinearRGVDeformation>(Owner);
                t_deformation?.Call_ChangeTheRgvType(value);
            });
            //改变RGV尺寸
            _SizeOfRgv.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<LinearRGVDeformation>(Owner);
                // RGV sizes and the track length are scaled by 0.01. The default size (150, 80,
                // 210) reaches the deformation as (1.5, 0.8, 2.1), and a track length of 1500
                // arrives as 15.
                var t_size = new Vector3(value.x * 0.01f, value.y * 0.01f, value.z * 0.01f);
                t_deformation?.Call_SetTheSizeOfRGV(t_size);
            });
            
            //调整轨道长度
            _LengthOfTrack.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<LinearRGVDeformation>(Owner);
                t_deformation?.Call_SetTheLengthOfTrack(value * 0.01f);
            });
            #endregion
        }

        /// <summary>
        /// Only values that differ from the current ones notify, so resetting parameters that
        /// already hold their defaults re-sends nothing.
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            _RgvNum.Value = 1;
            _RgvType.Value = 0;
            _SizeOfRgv.Value=new Vector3Int(150, 80, 210);
            _LengthOfTrack.Value = 1500;
        }


        //通过Ruler的刻度创建正值or负值
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // A true t_OffsetDir adds the parsed step and false subtracts it. Names that match no
            // case are ignored.
            switch (t_ParameterName)
            {
                //轨道长
                case "_LengthOfTrack":
                    {
                        // An unparsable length gives a step of 0, so the track length stays as it
                        // is. A decrease is not bounded here.
                        var t_offset = 0;
                        int.TryParse(t_value, out t_offset);
                        //呼应滚轮方向
                        _LengthOfTrack.Value = t_OffsetDir ?
                        _LengthOfTrack.Value + t_offset : _LengthOfTrack.Value - t_offset;
                        break;
                    }
                //RGV尺寸
                case "_SizeOfRgv":
                    {
                        // Each axis is stepped independently and is not bounded.
                        var _offset = GlobalMath.TransformStringToVec3Int(t_value);
                        //呼应滚轮方向
                        _SizeOfRgv.Value = t_OffsetDir ?
                        _SizeOfRgv.Value + _offset : _SizeOfRgv.Value - _offset;
                        break;
                    }
                //堆垛机数量
                case "_RgvNum":
                    {
                        // Byte arithmetic in C# is unchecked by default, so the decrease is done
                        // in int and held at 1 to keep the count from wrapping; text that does
                        // not parse as a byte leaves the offset at 0.
                        byte.TryParse(t_value, out var t_offset);
                        //呼应滚轮方向
                        if (t_OffsetDir)
                            _RgvNum.Value += t_offset;
                        else
                            _RgvNum.Value = (byte)Math.Max(1, _RgvNum.Value - t_offset);
                        break;
                    }
                //Rgv的类型
                case "_RgvType":
                    {
                        // The decrease is held at 0 as for the count; the type is not limited to the range of
                        // known types here.
                        byte.TryParse(t_value, out var t_offset);
                        //呼应滚轮方向
                        if (t_OffsetDir)
                            _RgvType.Value += t_offset;
                        else
                            _RgvType.Value = (byte)Math.Max(0, _RgvType.Value - t_offset);
                        break;
                    }
            }
        }

    }
}
