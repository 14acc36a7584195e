/*
 * Lazily finds the model's first child and its shared material on the first resize, then stretches
 * that child to the requested x and z at a fixed 0.1 height and passes inverse scale ratios to the
 * shader.
 */
namespace ECS.DeformationFuncs
{
    using UnityEngine;

    public class AreaBoxDeformation : BaseDeformation
    {
        private Material _areaBoxMat;
        private Transform _areaBoxObj;

        private Vector3 _boxScale;

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);

            if (_areaBoxMat == null)
            {
                return false;
            }
            t_newsize.y = 0.1f;
            _areaBoxObj.localScale = t_newsize;
            // Example: a width of 2 gives _ScaleX = 0.05.
            _areaBoxMat.SetFloat("_ScaleX", 0.1f / t_newsize.x);
            _areaBoxMat.SetFloat("_ScaleY", 0.1f / t_newsize.z);
            return true;
        }

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            _areaBoxObj = _selfTransC.Owner.ModelTrans.GetChild(0);
            _areaBoxMat = _areaBoxObj.GetComponent<MeshRenderer>().sharedMaterial;
        }
    }
}
