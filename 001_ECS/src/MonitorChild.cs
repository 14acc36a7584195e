/*
 * One monitor row: it shows a name and, when the Onclick button is pressed, reports that name
 * through the given callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MonitorChild : MonoBehaviour
{
    [SerializeField]
    private Button OnClick;
    [SerializeField]
    private TextMeshProUGUI Name;

    [SerializeField]
    private Button Onclick;

    public void SetData(string name, System.Action<string> funct)
    {
        Name.text = name;

        Onclick.onClick.AddListener(() => funct(Name.text));
    }
}
