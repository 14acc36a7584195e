/*
 * A display-only panel whose click shows a fixed notice through MessagePanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryPanel : BasePanel
{
    public void OnClick()
    {
        UISystem.Instance.GetPanel<MessagePanel>().ShowMessage("该界面未接入数据，仅为展示界面");

    }
}
