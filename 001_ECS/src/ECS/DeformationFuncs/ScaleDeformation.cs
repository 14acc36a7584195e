/*
 * Resizes a model by scaling: it remembers the model size on entry, then multiplies the local
 * scale on each axis by the ratio of the requested size to the remembered size, and lifts the
 * model.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class ScaleDeformation : BaseDeformation
    {
        /// <summary>
        /// Last applied size; each axis ratio divides by it.
        /// </summary>
        protected Vector3 _size;

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            _size = t_transC.GetTheModelsSize();

            return base.OnEnterTheFuncs(t_transC);
        }
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);

            Vector3 t_v = _selfTransC.Owner.ModelTrans.localScale;
            t_v.x *= t_newsize.x / _size.x;
            t_v.y *= t_newsize.y / _size.y;
            t_v.z *= t_newsize.z / _size.z;

            // Taken before _size is overwritten, since the lift needs the old height.
            float t_val = t_newsize.y - _size.y;
            _size = t_newsize;
            _selfTransC.Owner.ModelTrans.localScale = t_v;

            t_v = _selfTransC.GetTheModelsPos();
            // The model is raised by half the height change.
            t_v.y += t_val * 0.5f;
            _selfTransC.SetTheModelsPos(t_v);

            return true;
        }
    }
}
