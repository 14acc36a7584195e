/*
 * Sets the title label once, in Start, to the project name from MainInterfaceUI.DataSave followed
 * by a fixed suffix.
 */
using TMPro;
using UnityEngine;

public class SetTitle : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textMeshProUGUI;
    void Start()
    {
        textMeshProUGUI.text = MainInterfaceUI.DataSave.projectName + "数字孪生系统";
    }
}
