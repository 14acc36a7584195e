/*
 * Equipment with several interface slots, which can bind one of its own interfaces to the nearest
 * interface found by the shared ModelInterfaceManager. It also lists its size in the right toolbar
 * as read-only text. Neither method keeps any state of its own.
 */
using EditorMode.UI;
using EditorMode.UI.RightTools;
using UnityEngine;

/// <summary>
/// 拥有多个脚本插槽的设备对象
/// </summary>
public class MultiInterfaceEquipment : BaseEquipment
{
    protected bool AutoBindInterface(ModelInterface selfInterface)
    {
        // Half of Size.x is passed as the distance limit, so a width of 1.2 gives 0.6. A null
        // result binds nothing and returns false.
        var tInterface = Singleton<ModelInterfaceManager>.Instance.GetMinDistanceInterface(selfInterface,
            Size.x * 0.5f);
        if (tInterface == null)
            return false;
        Singleton<ModelInterfaceManager>.Instance.BindEquipmentInterface(selfInterface, tInterface);
        return true;
    }

    protected override void Call_ResetTheSelectedModel_Size(RightToolBarControl t_rightToolUI)
    {
        t_rightToolUI.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.title, null, "尺寸");

        //Z size
        var tValue = (int)(Size.z * 100);
        t_rightToolUI.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null, "长(cm)",
            tValue.ToString());
        //X size
        tValue = (int)(Size.x * 100);
        t_rightToolUI.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null, "宽(cm)",
            tValue.ToString());
        //Y size
        tValue = (int)(Size.y * 100);
        t_rightToolUI.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null, "高(cm)",
            tValue.ToString());
    }
}
