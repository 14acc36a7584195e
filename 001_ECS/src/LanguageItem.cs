/*
 * Shows localized text for a serialized ID on a TextMeshPro label and re-reads it when the
 * language changes. Unlike DropdownItem, it does not fetch in Start, so the label keeps its
 * authored text until SetID is called or the language switches.
 */
using SyvoZo;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LanguageItem : MonoBehaviour,ICanGetSystem
{
    [SerializeField]
    private int ID;


    private TextMeshProUGUI textMeshProUGUI;
    private void Awake()
    {
        textMeshProUGUI = GetComponent<TextMeshProUGUI>();
    }
    private void Start()
    {
        this.GetSystem<MultiLanguageSystem>().AddUpdateListener(UpdateData);
    }

    private void OnDestroy()
    {
        this.GetSystem<MultiLanguageSystem>().RemoveUpdateListener(UpdateData);
    }

    public void SetID(int id)
    {
        this.ID = id;
        UpdateData();
    }

    /// <summary>
    /// ID becomes 0, so a later language switch looks up entry 0. If that entry exists it
    /// overwrites this text; otherwise an error is logged and the text stays.
    /// </summary>
    public void SetText(string text)
    {
        this.ID = 0;
        textMeshProUGUI.text = text;
    }

    void UpdateData()
    {
       var data =  this.GetSystem<MultiLanguageSystem>().GeTextData(ID);
        // On a missing ID the label keeps whatever text it had.
        if (data == null )
        {
            Debug.LogError("为获取到正确数据id为:" + ID);
            return;
        }
        textMeshProUGUI.text = data.Content;
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }


}
