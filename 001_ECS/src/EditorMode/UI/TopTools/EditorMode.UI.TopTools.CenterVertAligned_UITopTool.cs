/*
 * Keeps the base boundary, the pivot x, and moves items along x, so all items share the
 * reference's x.
 */
using UnityEngine;

namespace EditorMode.UI.TopTools
{
    public class CenterVertAligned_UITopTool : Aligned_UITopTool
    {
        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.CenterVertAligned;
            base.OnInitializedUI(t);

        }

       protected override Vector3 GetTheAlignetDir()
       {
           return Vector3.right;
       }
    }
}
