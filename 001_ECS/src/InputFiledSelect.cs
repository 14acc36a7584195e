/*
 * Receives select and deselect events for its object but does nothing with them; it only reports
 * UIArch.Interface as its architecture.
 */
using SyvoZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFiledSelect: MonoBehaviour,ISelectHandler,IDeselectHandler,ICanGetModel
{
    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
    }
}
