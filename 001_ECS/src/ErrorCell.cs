/*
 * Fills one error-list row with an index and a device name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ErrorCell : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI Index;

    public void SetData(int number, string devName)
    {
        // "d2" pads to two digits: 3 shows as "03".
        Index.text = number.ToString("d2");
        Name.text = devName;
    }
}
