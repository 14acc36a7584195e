/*
 * Holds a circular RGV's count, type and body size as reactive properties, and forwards every
 * change to the CircularRGVDeformation that the DeformationSystem keeps for the owning entity. UI
 * edits arrive through Call_SetTheUIParameter as string offsets. OnResetTheDeformationToDefault
 * restores the presets and also rewrites the entity's transform size.
 */
using UnityEngine;
using UniRx;
using ECS.DeformationFuncs;
namespace ECS
{
    /// <summary>
    /// 环行RGV数据组件
    /// </summary>
    public class CircularRGV_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);

            // A UniRx ReactiveProperty emits its current value on Subscribe, so each handler runs
            // once here with the field defaults; after that it runs only when the value actually
            // changes. When no deformation function is found, the null-conditional call skips it.
            _RgvNum.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CircularRGVDeformation>(Owner);
                t_DefFunc?.Call_SetTheRgvNum(value);
            });

              _RgvType.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CircularRGVDeformation>(Owner);
                t_DefFunc?.Call_ChangeTheRgvType(value);

            });

              _SizeOfRgv.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CircularRGVDeformation>(Owner);
                Vector3 t_size = new Vector3();
                // Integer sizes are scaled by 0.01 before they reach the deformation, so the
                // default (150, 80, 210) arrives as (1.5, 0.8, 2.1).
                t_size.x = value.x * 0.01f;
                t_size.y = value.y * 0.01f;
                t_size.z = value.z * 0.01f;
                t_DefFunc?.Call_SetTheSizeOfRGV(t_size);
            });

        }

        public ReactiveProperty<Vector3Int> _SizeOfRgv = new ReactiveProperty<Vector3Int>(new Vector3Int(150, 80, 210));

        public ReactiveProperty<byte> _RgvNum = new ReactiveProperty<byte>(1);
        public ReactiveProperty<byte> _RgvType = new ReactiveProperty<byte>(0);


        public void OnResetTheDeformationToDefault()
        {
            _RgvNum.Value = 1;
            _RgvType.Value = 0;
            _SizeOfRgv.Value = new Vector3Int(150, 80, 210);
            var t_Transform = Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(Owner);
            // The transform size is written separately from the RGV size, and this component has
            // no subscription on it.
            var t_Size = new Vector3Int(350, 90, 2500);
            t_Transform.Size.Value = t_Size;

        }

        public void Call_SetTheUIParameter(string t_ParameterName,string t_value,bool t_OffsetDir)
        {
            switch (t_ParameterName)
            {
                case "_SizeOfRgv":

                    var t_SizeOffset = GlobalMath.TransformStringToVec3Int(t_value);
                    if (t_OffsetDir)
                        _SizeOfRgv.Value += t_SizeOffset;
                    else
                        _SizeOfRgv.Value -= t_SizeOffset;
                    break;
                case "_RgvNum":

                    byte t_RgvNumOffset = 0;
                    byte.TryParse(t_value, out t_RgvNumOffset);

                    // The addition is cast back to byte, so it wraps past 255. The subtraction is
                    // done in int and clamped at 0, so 1 minus 3 gives 0. A failed TryParse leaves
                    // an offset of 0, and the value stays unchanged.
                    if (t_OffsetDir)
                        _RgvNum.Value += t_RgvNumOffset;
                    else
                        _RgvNum.Value = (byte)Mathf.Max(0, _RgvNum.Value - t_RgvNumOffset);
                    break;
                case "_RgvType":
                    byte t_RgvTypeOffset = 0;
                    byte.TryParse(t_value, out t_RgvTypeOffset);


                    if (t_OffsetDir)
                        _RgvType.Value += t_RgvTypeOffset;
                    else
                        _RgvType.Value = (byte)Mathf.Max(0, _RgvType.Value - t_RgvTypeOffset);

                    break;
            }
        }

    }

}
