/*
 * Resizes a belt dock's centre plate "中面板" by scale. OnInitialized sets the default beam length
 * and bar width, and OnEnterFunc finds the plate under the dock, so both must run before either
 * resize call. Each resize call adds change divided by the default to the plate's local scale, on
 * z for length or x for width.
 */
using UnityEngine;
using DG.Tweening;
namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 个体变形 通过组件的形式
    /// 单个物体的 活动装载部件变形 (废弃) [对象基本信息]==[变形信息]
    /// </summary>
    public class BeltLoadingDock_Def : BaseLoadingDock_Def
    {

        private Transform t_C_Plates;

        public override void OnInitialized()
        {
            base.OnInitialized();
            _defaultLengthOfVertBeam = 1.114f;
            _defaultWidthOfHorBar = 1.317f;
        }
        public override void OnEnterFunc(Transform t_selfObj, TransformComponent t_transformC)
        {
            base.OnEnterFunc(t_selfObj, t_transformC);

            t_C_Plates = _loadingDockObj.Find("中面板");
        }
        /// <summary>
        ///   传入加大的数值：物体长度变化数据
        /// </summary>
        public override void Call_ChangeLength(float t_lengthChange)
        {
            var t_scale = t_C_Plates.localScale;
            // The result is added to the current scale, so calls accumulate: a change of 0.557
            // over 1.114 adds 0.5 to z, and a negative change shrinks it.
            t_scale.z += t_lengthChange / _defaultLengthOfVertBeam;
            t_C_Plates.localScale = t_scale;

        }
        public override void Call_ChangeWidth(float t_widthChange)
        {
            var t_scale = t_C_Plates.localScale;
            t_scale.x += t_widthChange / _defaultWidthOfHorBar;
            t_C_Plates.localScale = t_scale;
        }

    }
}
