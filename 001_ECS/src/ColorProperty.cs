/*
 * Groups a main and a sub color picker trigger and lets callers allow them to open or hide the sub
 * picker together with its title.
 */
using TMPro;
using UnityEngine;

public class ColorProperty : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI SubColorTitleText;
    public ColorPickerTrigger MainColorPickerTrigger;
    public ColorPickerTrigger SubColorPickerTrigger;

    /// <summary>
    /// Both triggers are allowed to open by default; pass false to block one of them.
    /// </summary>
    public void SetCanOpen(bool mainColor = true, bool subColor = true)
    {
        MainColorPickerTrigger.CanOpen = mainColor;
        SubColorPickerTrigger.CanOpen = subColor;
    }

    /// <summary>
    /// 控制副色选择器显示
    /// </summary>
    /// <param name="isOn"></param>
    public void EnableSubColorPicker(bool isOn = true)
    {
        SubColorPickerTrigger.gameObject.SetActive(isOn);
        SubColorTitleText.gameObject.SetActive(isOn);
    }
}
