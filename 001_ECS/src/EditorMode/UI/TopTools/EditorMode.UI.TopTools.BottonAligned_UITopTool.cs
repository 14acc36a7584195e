/*
 * Aligns the selection to the lowest-z corner of each item's footprint and moves items along z
 * only.
 */
using UnityEngine;

namespace EditorMode.UI.TopTools
{
    public class BottonAligned_UITopTool : Aligned_UITopTool
    {
        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.BottonAligned;
            base.OnInitializedUI(t);
        }
        
        /// <summary>
        /// Half-extent vectors along the model's forward and right are flipped so their z is not
        /// positive, then added to its position. Example: an unrotated model at z = 10 with Size.z
        /// 4 has forward (0,0,2), which flips to -2, giving 8.
        /// </summary>
        protected override float GetTheBoundaryPos(BaseModel t_model)
        {
            Vector3 t_modelInspectorPos = t_model.selfObj.transform.position;
            Vector3 forward = t_model.selfObj.transform.forward * t_model.Size.z * 0.5f;
            Vector3 right = t_model.selfObj.transform.right * t_model.Size.x * 0.5f;
            if( forward.z > 0 ) {forward = - forward;}
            if( right.z > 0 ) {right = -right;}
            return (t_modelInspectorPos + (right + forward)).z;
        }

        protected override Vector3 GetTheAlignetDir()
        {
            return Vector3.forward;
        }
    }
}
