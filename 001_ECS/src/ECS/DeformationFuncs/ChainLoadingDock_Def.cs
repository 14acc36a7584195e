/*
 * Resizes a chain dock's centre plate while keeping its texture tiling in step. OnEnterFunc finds
 * the plate and its renderer and reads the starting _MainTex tiling from the shared material. Each
 * resize call adds change divided by the default to one tiling component. It then sets the plate's
 * scale on that axis equal to the tiling value and writes the tiling to the renderer's material.
 * The tiling field is the running state that both resize calls read and update.
 */
using UnityEngine;
using DG.Tweening;
namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 个体变形 通过组件的形式
    /// 单个物体的 活动装载部件变形 (废弃) [对象基本信息]==[变形信息]
    /// </summary>
    public class ChainLoadingDock_Def : BaseLoadingDock_Def
    {

        private Transform t_C_Plates;
        private MeshRenderer t_ChainMeshR;   //对象物体运动方向渲染 Mesh 对象


        //参考Textu默认值
        protected Vector2 t_PlatesTexTiling;  

        public override void OnInitialized()
        {
            base.OnInitialized();
            _defaultLengthOfVertBeam = 1.088f;
            _defaultWidthOfHorBar = 1.058f;
        }
        public override void OnEnterFunc(Transform t_selfObj, TransformComponent t_transformC)
        {
            base.OnEnterFunc(t_selfObj, t_transformC);

            t_C_Plates = _loadingDockObj.Find("中面板");
            t_ChainMeshR = t_C_Plates.GetComponent<MeshRenderer>();
            //收集初始默认值： TextureScale
            t_PlatesTexTiling = t_ChainMeshR.sharedMaterial.GetTextureScale("_MainTex");
        }
        /// <summary>
        ///   传入加大的数值：物体长度变化数据
        /// </summary>
        public override void Call_ChangeLength(float t_lengthChange)
        {
            t_PlatesTexTiling.y += t_lengthChange / _defaultLengthOfVertBeam;


            var t_s_SaveTheScal = t_C_Plates.localScale;
            // The scale axis is set to the tiling value, not added to it: with tiling y at 1 and a
            // change of 1.088 over 1.088, tiling becomes 2 and scale z becomes 2, whatever it was
            // before.
            t_s_SaveTheScal.z = t_PlatesTexTiling.y;
            t_C_Plates.localScale = t_s_SaveTheScal;

            t_ChainMeshR.material.SetTextureScale("_MainTex", t_PlatesTexTiling);

        }
        public override void Call_ChangeWidth(float t_widthChange)
        {
            t_PlatesTexTiling.x += t_widthChange / _defaultWidthOfHorBar;

            var t_s_SaveTheScal = t_C_Plates.localScale;
            t_s_SaveTheScal.x = t_PlatesTexTiling.x;
            t_C_Plates.localScale = t_s_SaveTheScal;

            t_ChainMeshR.material.SetTextureScale("_MainTex", t_PlatesTexTiling);
        }
    }
}
