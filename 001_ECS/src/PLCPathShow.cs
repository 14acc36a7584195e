/*
 * Shows a saved PLCPath as read-only text and turns its stored mode, unit and state numbers into
 * labels. Edit and delete requests are forwarded to PLCPathView's static events.
 */
using TMPro;
using UnityEngine;

public class PLCPathShow : MonoBehaviour
{

    [SerializeField]
    TextMeshProUGUI PLCType;
    [SerializeField]
    TextMeshProUGUI CPU;
    [SerializeField]
    TextMeshProUGUI AcquisitionMode;
    [SerializeField]
    TextMeshProUGUI AcquisitionInterval;
    [SerializeField]
    TextMeshProUGUI IP;
    [SerializeField]
    TextMeshProUGUI Port;
    [SerializeField]
    TextMeshProUGUI DeviceDescription;
    [SerializeField]
    TextMeshProUGUI state;
    public void SetData(PLCPath pLCPath)
    {
        PLCType.text = pLCPath.PLCType;
        CPU.text = pLCPath.CPU;
        AcquisitionMode.text = GetTheAcquisitionMode(pLCPath.AcquisitionMode);
        string tN = "";
        // Units 0 to 3 give h, m, s and ms, so interval "5" with unit 2 shows "5s"; any other unit
        // adds no suffix.
        switch (pLCPath.AcquisitionUnit)
        {
            case 0:
                tN = "h";
                break;
            case 1:
                tN = "m";
                break;
            case 2:
                tN = "s";
                break;
            case 3:
                tN = "ms";
                break;
            default:
                break;
        }
        AcquisitionInterval.text = pLCPath.AcquisitionInterval+tN;
        IP.text = pLCPath.IP;
        Port.text = pLCPath.Port;
        DeviceDescription.text = pLCPath.DeviceDescription;
        // Only state 0 shows the not-enabled label; every other value shows the enabled one.
        state.text = pLCPath.state == 0 ? "未启用" : "启用";

    }

    public void ClearData()
    {
        PLCType.text = "";
        CPU.text = "";
        AcquisitionMode.text = "";
        AcquisitionInterval.text = "";
        IP.text = ""; 
        Port.text = ""; 
        DeviceDescription.text = ""; 
        // Matches the label for state 0 rather than blanking it.
        state.text = "未启用";
    }

    private string GetTheAcquisitionMode(int t_index)
    {
        // Index 0 gets the first label and every other index the second, matching the dropdown
        // index that PLCPathEditor.Save stores.
        if(t_index == 0)
        {
            return "主动上报";
        }
        else
        {
            return "周期性获取";
        }
    }

    public void Editor()
    {
        // No record is passed, and nothing happens without a subscriber.
        PLCPathView.EditorEvent?.Invoke();
    }

    public void Delete()
    {
        PLCPathView.DeleteDataEvent?.Invoke();
    }



}
