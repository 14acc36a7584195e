/*
 * Shows the child named Background while the attached Toggle is on and hides it while the Toggle
 * is off.
 */
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToggleHelp : MonoBehaviour
{
    private Transform Background;

    private Toggle toggle;

    void Start()
    {
        Background = transform.Find("Background");
        toggle = GetComponent<Toggle>();
        // Without a Toggle nothing is bound. Background is only updated on later value changes,
        // not synced to the starting state.
        if (toggle)
        {
            toggle.onValueChanged.AddListener((bool ison) => {
                if (ison)
                {
                    Background.gameObject.Show();
                }
                else
                {
                    Background.gameObject.Hide();
                }


            });
        }
    }
}
