/*
 * Keeps the chain texture in step with length changes by editing the model material named "m_链条"
 * instead of a mesh part. Its y tiling follows the left vertical beam's z scale, and a reset sets
 * it back to one.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 双链板机 的长度变形：只变材质
    /// </summary>
    public class DoubleChainMachine1_Def : BeamEndLinesModel_Def
    {
        protected Material t_ChainMaterial;

        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);

            // The first material with that exact name is used. If none is found, t_ChainMaterial
            // stays null and the tiling is left alone.
            foreach (Material t_mat in _selfTransC.SelfMaterials)
            {
                if (t_mat.name.Equals("m_链条")) 
                {
                    t_ChainMaterial = t_mat;
                    break;
                }
            }
        }
        public override void OnResetTheDeformationToDefault()
        {
            if (t_ChainMaterial != null)
            {
                Vector2 t_tiling = Vector2.one;
                t_ChainMaterial.SetTextureScale("_MainTex", t_tiling);
            }
            base.OnResetTheDeformationToDefault();
        }
        protected override bool ChangeLength(float t_newLength)
        {
            if (!base.ChangeLength(t_newLength)) { return false; }
            if (t_ChainMaterial != null)
            {
                Vector2 t_tiling = Vector2.one;
                // Example: a beam z scale of 1.6 gives tiling (1, 1.6).
                t_tiling.y = t_L_VertBeam.localScale.z;
                t_ChainMaterial.SetTextureScale("_MainTex", t_tiling);
            }
            return true;
        }
    }
}
