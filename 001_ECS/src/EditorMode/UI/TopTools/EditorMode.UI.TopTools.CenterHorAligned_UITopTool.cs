/*
 * Aligns the selection's z positions, treating each item's pivot as its boundary, and moves items
 * only along z.
 */
using UnityEngine;

namespace EditorMode.UI.TopTools
{
    public class CenterHorAligned_UITopTool : Aligned_UITopTool
    {
        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.CenterHorAligned;
            base.OnInitializedUI(t);

        }

        protected override float GetTheBoundaryPos(BaseModel t_model)
        {
            return t_model.selfObj.transform.position.z;
        }
        
        protected override Vector3 GetTheAlignetDir()
        {
            return Vector3.forward;
        }
    }
}
