/*
 * Keeps a fork stacker's track length, body size and top-track switch as reactive properties, and
 * sends each change to the ForkStackerDeformation registered for the owning entity, scaling
 * lengths by 0.01. Initialization applies a per-model preset before subscribing, so the first
 * emissions carry that preset. Call_SetTheUIParameter converts UI strings into offsets or a
 * boolean.
 */
using UnityEngine;
using UniRx;
using ECS.DeformationFuncs;
namespace ECS
{
    /// <summary>
    /// 叉式堆垛机数据组件
    /// </summary>
    public class ForkStacker_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);
            // The reset comes before the subscriptions, so its writes only set values. Each
            // Subscribe then emits the preset once; a track length of 1500 reaches the deformation
            // as 15.
            OnResetTheDeformationToDefault();

            _TrackLength.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ForkStackerDeformation>(Owner);
                t_DefFunc?.Call_SetTheTrackLength(value * 0.01f);
            });

            _SizeOfForkStacker.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ForkStackerDeformation>(Owner);

                Vector3 t_size = new Vector3(value.x * 0.01f, value.y * 0.01f, value.z * 0.01f);
                t_DefFunc?.Call_SetTheSizeOfForkStacker(t_size);
            });
            _EnableTopTrack.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ForkStackerDeformation>(Owner);
                t_DefFunc?.Call_SetTheEnableStateOfTopTrack(value);

            });

        }



        public void OnResetTheDeformationToDefault()
        {
          
            // Model ID 1 gets the smaller preset. Every other ID gets the values that equal the
            // field initializers.
            if (Owner.ModelTableID == "1")
            {
                _TrackLength.Value = 1500;
                _SizeOfForkStacker.Value = new Vector3Int(80, 544, 224);


            }
            else
            {

                _TrackLength.Value = 2700;
                _SizeOfForkStacker.Value = new Vector3Int(140, 1600, 448);



            }
            // The top track is forced on, and the guard skips the write when it is already true.
            if (!_EnableTopTrack.Value)
                _EnableTopTrack.Value = true;

        }


        public ReactiveProperty<Vector3Int> _SizeOfForkStacker = new ReactiveProperty<Vector3Int>(new Vector3Int(140, 1600, 448));
        public ReactiveProperty<int> _TrackLength = new ReactiveProperty<int>(2700);
        public ReactiveProperty<bool> _EnableTopTrack = new ReactiveProperty<bool>(true);
        
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            switch (t_ParameterName)
           {
                case "_TrackLength":
                    int t_valOffset_0 = 0;
                    // A failed parse leaves an offset of 0, so the length stays the same.
                    int.TryParse(t_value, out t_valOffset_0);

                    if (t_OffsetDir)
                    {
                        _TrackLength.Value += t_valOffset_0;
                    }
                    else
                    {
                        _TrackLength.Value -= t_valOffset_0;
                    }
                    break;
                case "_SizeOfForkStacker":
                    // The size string is parsed by GlobalMath.TransformStringToVec3Int and added
                    // or subtracted componentwise without clamping.
                    var t_ValueOffset_1 = GlobalMath.TransformStringToVec3Int(t_value);
                    if(t_OffsetDir)
                    {
                        _SizeOfForkStacker.Value += t_ValueOffset_1;
                    }
                    else
                    {
                        _SizeOfForkStacker.Value -= t_ValueOffset_1;
                    }

                    break;
                case "_EnableTopTrack":
                    byte t_valOffset_2 = 0;
                    byte.TryParse(t_value, out t_valOffset_2);
                    // Any nonzero byte means true, and t_OffsetDir false inverts it: "1" with
                    // false gives false, and "0" with false gives true. An unparsable string
                    // counts as 0.
                    bool t_newBool = t_valOffset_2 == 0 ? false : true;

                    if (t_OffsetDir)
                    {
                        _EnableTopTrack.Value = t_newBool;
                    }
                    else
                    {
                        _EnableTopTrack.Value = !t_newBool;
                    }


                    break;

            }
        }


    }

}
