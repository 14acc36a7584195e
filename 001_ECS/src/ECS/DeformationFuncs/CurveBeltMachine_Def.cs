/*
 * After the base class builds the collider mesh, hands that same mesh to the panel's MeshFilter so
 * both show one geometry.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class CurveBeltMachine_Def : CurveModelDeformation
    {
        protected override void CreateTheColliderMesh(Transform t_models)
        {
            base.CreateTheColliderMesh(t_models);
            t_panel.GetComponent<MeshFilter>().sharedMesh = t_ColliderMesh;
        }
    }
}
