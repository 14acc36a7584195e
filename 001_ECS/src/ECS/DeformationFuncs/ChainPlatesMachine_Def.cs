/*
 * Extends the beam-end line-model deformation with a chain-plate part, the root child "上中面". The
 * plate scales with the length and width middle groups and moves with the height top group. After
 * each accepted length or width change, the plate's texture tiling is copied from its scale on
 * that axis, and a reset sets the tiling back to one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 组合链板机 & 双链板组合机 的变形
    /// </summary>
    public class ChainPlatesMachine_Def : BeamEndLinesModel_Def
    {
        private Transform t_ChainPlates;
        protected MeshRenderer t_ChainMeshR;
        /// <summary>
        /// Holds both tiling axes, so a length change keeps the x tiling from the last width
        /// change, and a width change keeps the y tiling from the last length change.
        /// </summary>
        protected Vector2 t_ChainTexTiling;

        /// <summary> 初始化部件列表
        /// LengthPart - 8 3 8   WidthPart - 7 3 7   HeightPart - 11 4 4
        /// </summary>
        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(8);
            _length_Middle_Objs = new List<Transform>(3);
            _length_Rear_Objs = new List<Transform>(8);

            _width_Left_Objs = new List<Transform>(7);
            _width_Middle_Objs = new List<Transform>(3);
            _width_Right_Objs = new List<Transform>(7);

            _height_Top_Objs = new List<Transform>(11);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(4);
        }
        /// <summary>
        /// 寻找模型的各个零件
        /// </summary>
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);

            t_ChainPlates = t_transformRoot.Find("上中面");
            if (t_ChainPlates != null)
            {
                t_ChainMeshR = t_ChainPlates.GetComponent<MeshRenderer>();
                if (t_ChainMeshR != null)
                {
                    // The starting tiling is read from the shared material. Later writes go
                    // through .material, which Unity gives this renderer as its own instance.
                    t_ChainTexTiling = t_ChainMeshR.sharedMaterial.GetTextureScale("_MainTex");
                }
            }
        }
        /// <summary>
        /// 变形设置为初始状态
        /// </summary>
        public override void OnResetTheDeformationToDefault()
        {
            base.OnResetTheDeformationToDefault();
            //链纹理的重置
            Vector2 t_tiling = Vector2.one;
            t_ChainTexTiling = t_tiling;
            // Only this renderer's own material copy gets the reset tiling.
            t_ChainMeshR?.material.SetTextureScale("_MainTex", t_tiling);
        }

        #region 长
        protected override void AddChangeLengthPart_Middle()
        {
            base.AddChangeLengthPart_Middle();
            AddObjToList(_length_Middle_Objs, t_ChainPlates);
        }
        protected override bool ChangeLength(float t_newLength)
        {
            // The tiling is updated only when the base reports a change.
            if (!base.ChangeLength(t_newLength)) { return false; }
            //链纹理的变化  模型在z轴放大了多少  纹理在y轴延展多少
            if (t_ChainMeshR != null)
            {
                // Example: after lengthening, a plate z scale of 2.5 sets the tiling to (current
                // x, 2.5).
                t_ChainTexTiling.y = t_ChainPlates.localScale.z;
                t_ChainMeshR.material.SetTextureScale("_MainTex", t_ChainTexTiling);
            }
            return true;
        }
        #endregion
        #region 宽
        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            AddObjToList(_width_Middle_Objs, t_ChainPlates);
        }
        protected override bool ChangeWidth(float t_newWidth)
        {
            if (!base.ChangeWidth(t_newWidth)) { return false; }
            //链纹理的变化  模型在x轴放大了多少  纹理在x轴延展多少
            if (t_ChainMeshR != null)
            {
                // The plate's x scale becomes the x tiling, and y keeps the value from the last
                // length change.
                t_ChainTexTiling.x = t_ChainPlates.localScale.x;
                t_ChainMeshR.material.SetTextureScale("_MainTex", t_ChainTexTiling);
            }
            return true;
        }
        #endregion
        #region 高
        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();
            // On height changes the plate is moved with the top parts, not scaled.
            AddObjToList(_height_Top_Objs, t_ChainPlates);
        }
        #endregion
    }
}
