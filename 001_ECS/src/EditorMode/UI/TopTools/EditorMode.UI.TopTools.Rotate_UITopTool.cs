/*
 * Toggle tool that shows the transform gizmo's second child while active and hides it on exit. Its
 * repel list names Translate, and it is enabled whenever anything is selected.
 */
namespace EditorMode.UI.TopTools
{
    public class Rotate_UITopTool : BaseUITopTool
    {
        public TransformGizmos _TransformGizmos;

        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.Rotate;
            _RepelToolType = new TopToolType[] { TopToolType.Translate };
            base.OnInitializedUI(t);
            _image.color = UnityEngine.Color.gray;
        }

        public override void OnEnterUI()
        {
            base.OnEnterUI();
            _TransformGizmos.transform.GetChild(1).gameObject.SetActive(true);
        }

        public override void OnExitUI()
        {
            base.OnExitUI();
            _TransformGizmos.transform.GetChild(1).gameObject.SetActive(false);
        }

        public override void Call_OnSelectdChanged( int t_ModelsNum )
        {
            Call_SetTheToolsInteractable( t_ModelsNum != 0 );
        }
    }
}
