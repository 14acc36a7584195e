/*
 * Holds a name label and a speed input field for a window that has save, cancel and exit click
 * handlers.
 */
using ECS;
using SyvoZo;
using TMPro;
using UnityEngine;

public class BaseSpeedNodeSetWindow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TMP_InputField speedSetInputField;
    
    public void OnClickSaveBtn()
    {
        
    }
    
    public void OnClickCancelBtn()
    {
        
    }

    public void OnClickExitBtn()
    {
        
    }
}
