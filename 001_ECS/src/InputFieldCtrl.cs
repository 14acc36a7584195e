/*
 * Highlights an input field while it has focus. Selection hides the Gray object, shows Green and
 * tints the three labels with the serialized color; deselection reverses this and sets the labels
 * to white.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SyvoZo;
public class InputFieldCtrl : MonoBehaviour
{
    [SerializeField]
    TMP_InputField inputField;
    [SerializeField]
    GameObject Gray;
    [SerializeField]
    GameObject Green;
    [SerializeField]
    TextMeshProUGUI text1;
    [SerializeField]
    TextMeshProUGUI text2;
    [SerializeField]
    TextMeshProUGUI text3;
    [SerializeField]
    Color color;
    private void Awake()
    {
        // The text value passed with the select and deselect events is ignored; only the change of
        // focus matters.
        inputField.onSelect.AddListener((string value) =>
        {
            OnSeletCtrl();
        });
        inputField.onDeselect.AddListener((string value) =>
        {
            OnDeSeletCtrl();
        });
    }
    public void OnSeletCtrl()
    {
        GameObjectExtends.Hide(Gray);
        GameObjectExtends.Show(Green);
        // Each label is optional, and unassigned ones are skipped.
        if(text2)
        {
            text2.color = color;
        }
        if (text1)
        {
            text1.color = color;
        }
        if (text3)
        {
            text3.color = color;
        }
    }
    public void OnDeSeletCtrl()
    {
        // Deselection always sets white rather than restoring the colors the labels had before.
        GameObjectExtends.Show(Gray);
        GameObjectExtends.Hide(Green);

        if (text1)
        {
            text1.color = Color.white;
        }
        if (text2)
        {
            text2.color = Color.white;
        }
        if (text3)
        {
            text3.color = Color.white;
        }
    }
}
