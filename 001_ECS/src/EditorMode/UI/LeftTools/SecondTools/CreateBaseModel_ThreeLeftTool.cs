/*
 * Base for model-creation tools on the model page: it keeps the page controller passed at
 * initialisation and offers an empty dropdown-switch hook for subclasses.
 */
using EditorMode.UI.Resource;

namespace EditorMode.UI.LeftTools.SecondTools
{
    public class CreateBaseModel_ThreeLeftTool : BaseUILeftThreeTool
    {
        protected ModelPage_SecondLevelTool _modelPageControl;
        
        public virtual void OnInitializedUI(ModelPage_SecondLevelTool t)
        {
            base.OnInitializedUI(t);
            _modelPageControl = t;
        }

        // 切换类型下拉框中的选项
        public virtual void Call_SwitchIndexOfTheDropdown(int t_selectedIndex)
        {
            
        }
    }
}
