/*
 * Writes the given name into its TextMeshPro label.
 */
using TMPro;
using UnityEngine;

public class MonitorTips : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    public void SetData(string devName)
    {
        text.text = devName;
    }
}
