/*
 * Tints a TextMeshPro label with one of two serialized colors to match a Toggle on the same
 * object; Start subscribes ChangeColor to the toggle's value changes and does nothing if no Toggle
 * is present.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
///     修改Toggle文本颜色
/// </summary>
public class ChangeColorText : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI textMeshProUGUI;
    [SerializeField]
    Color color_IsOn;
    [SerializeField]
    Color color_IsOff;
    private void Start()
    {
        Toggle toggle = GetComponent<Toggle>();
        if (toggle)
        {
            toggle.onValueChanged.AddListener((bool isOn) =>
            {
                ChangeColor(isOn);
            });
        }
    }

    public void ChangeColor(bool isOn)
    {
        if (isOn)
            textMeshProUGUI.color = color_IsOn;
        else
            textMeshProUGUI.color = color_IsOff;
    }
}
