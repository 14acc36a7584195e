/*
 * Shows a sort direction with two toggles, turning on the up toggle for ascending and the down
 * toggle otherwise; neither toggle is turned off here.
 */
using UnityEngine;
using UnityEngine.UI;

public class SortFlag : MonoBehaviour
{
    [SerializeField] Toggle mUpToggle;

    [SerializeField] Toggle mDownToggle;

    /// <summary>
    /// 设置开关状态
    /// </summary>
    /// <param name="isUp"></param>
    public void SetTogIsOn(bool isUp)
    {
        if (isUp)
        {
            mUpToggle.isOn = true;
        }
        else
        {
            mDownToggle.isOn = true;
        }
    }
}
