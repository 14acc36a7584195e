/*
 * Translate top tool, with Rotate as its repelled tool type. It starts with a gray icon, shows the
 * gizmo's first child while active and hides it on exit. It turns interactable when
 * Call_OnSelectdChanged reports a non-zero count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace EditorMode.UI.TopTools
{
    public class Translate_UITopTool : BaseUITopTool
    {
        public TransformGizmos _TransformGizmos;

        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.Translate;
            _RepelToolType = new TopToolType[] { TopToolType.Rotate };

            base.OnInitializedUI(t);

            _image.color = Color.gray;
        }

        public override void OnEnterUI()
        {
            base.OnEnterUI();

            _TransformGizmos.transform.GetChild(0).gameObject.SetActive(true);
        }

        public override void OnExitUI()
        {
            base.OnExitUI();

            _TransformGizmos.transform.GetChild(0).gameObject.SetActive(false);
        }

        public override void Call_OnSelectdChanged(int t_ModelsNum)
        {
            // A count of zero disables the tool; any other count enables it.
            if (t_ModelsNum != 0)
            {
                Call_SetTheToolsInteractable(true);
            }
            else
            {
                Call_SetTheToolsInteractable(false);
            }
        }
    }
}
