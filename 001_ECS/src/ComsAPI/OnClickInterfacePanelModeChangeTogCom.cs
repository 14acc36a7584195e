using SyvoZo;
using UnityEngine.UI;

namespace ComsAPI
{
    /// <summary>
    /// Leaves path editing the way the panel's own toggle does: the model editor panel's "EditorTog" is switched on.
    /// </summary>
    public class OnClickInterfacePanelModeChangeTogCom : AbstractCommand
    {
        protected override void OnExecute()
        {
            this.GetSystem<UISystem>().GetPanel<UIModelInterfacePanel>().transform.FindComponent_BFS<Toggle>("EditorTog").isOn = true;
        }
    }
}
