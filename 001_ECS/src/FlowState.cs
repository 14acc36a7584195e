/*
 * Gives a row an on or off look: SetIsOn shows or hides an indicator object and colors a text with
 * isOnColor or isOffColor. Start fills in either reference left unassigned in the inspector, using
 * the child objects named "isOn" and "Text".
 */
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FlowState : MonoBehaviour
{
    public GameObject IsOnImg;
    public TextMeshProUGUI textMeshProUGUI;
    public Color isOnColor = new Color(48, 182, 99, 255);
    public Color isOffColor = new Color(42, 42, 42, 255);

    // Start is called before the first frame update
    private void Start()
    {
        if (IsOnImg == null)
        {
            var temp = transform.Find("isOn").gameObject;
            if (temp != null)
            {
                IsOnImg = temp;
            }
        }
        if (textMeshProUGUI == null)
        {
            var temp = transform.Find("Text").gameObject;
            if (temp)
            {
                var t = temp.GetComponent<TextMeshProUGUI>();
                if (t)
                {
                    textMeshProUGUI = t;
                }
            }
        }
    }

    /// <summary>
    /// Each reference is checked first, so a missing indicator or text is just skipped. Calls made
    /// before Start runs reach only the references set in the inspector.
    /// </summary>
    public void SetIsOn(bool isOn)
    {
        if (isOn)
        {
            if (IsOnImg)
            {
                IsOnImg.Show();
            }
            if (textMeshProUGUI)
            {
                textMeshProUGUI.color = isOnColor;
            }
        }
        else
        {
            if (IsOnImg)
            {
                IsOnImg.Hide();
            }
            if (textMeshProUGUI)
            {
                textMeshProUGUI.color = isOffColor;
            }
        }
    }
}
