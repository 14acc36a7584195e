/*
 * Aligns the selection to each item's minimum-x footprint corner and moves items along x.
 */
using UnityEngine;

namespace EditorMode.UI.TopTools
{
    public class LeftAligned_UITopTool :Aligned_UITopTool
    {
        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.LeftAligned;
            base.OnInitializedUI(t);

        }

        /// <summary>
        /// Half extents are flipped so their x is not positive, giving the leftmost corner.
        /// Example: an unrotated model at x = 10 with Size.x 2 has right (1,0,0), which flips to
        /// -1, giving 9.
        /// </summary>
        protected override float GetTheBoundaryPos(BaseModel t_model)
        {
            Vector3 t_modelInspectorPos =  t_model.selfObj.transform.position;
            Vector3 forward = t_model.selfObj.transform.forward * t_model.Size.z * 0.5f;
            Vector3 right = t_model.selfObj.transform.right * t_model.Size.x * 0.5f;
            if( forward.x > 0 ) {forward = - forward;}
            if( right.x > 0 ) {right = -right;}
            return (t_modelInspectorPos + (right + forward)).x;
        }
        
        protected override Vector3 GetTheAlignetDir()
        {
            return Vector3.right;
        }
    }
}
