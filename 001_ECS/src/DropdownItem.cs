/*
 * Fills a TMP dropdown with localized option texts, one option per serialized text ID in list
 * order, and refreshes them whenever MultiLanguageSystem switches language. It registers for
 * updates in Start and unregisters in OnDestroy, so the listener does not outlive the object.
 */
using System.Collections.Generic;
using SyvoZo;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Dropdown))]
public class DropdownItem : MonoBehaviour,ICanGetSystem
{
    [SerializeField]
    List<int> IDs = new List<int>();

    TMP_Dropdown dropdown;

    private void Awake()
    {
        dropdown = GetComponent<TMP_Dropdown>();
    }

    private void Start()
    {
        this.GetSystem<MultiLanguageSystem>().AddUpdateListener(UpdateData);
        UpdateData();
    }

    private void OnDestroy()
    {
        this.GetSystem<MultiLanguageSystem>().RemoveUpdateListener(UpdateData);
    }

    void UpdateData()
    {
        for (int i = 0; i < IDs.Count; i++)
        {
            var data = this.GetSystem<MultiLanguageSystem>().GeTextData(IDs[i]);
            // A missing ID stops the refresh. Options before it get new text, options after it
            // keep their old text, and the caption is not updated.
            if (data == null)
            {
                Debug.LogError("为获取到正确数据id为:" + IDs[i]);
                return;
            }

            // Options are only ever added, never removed, so existing options beyond IDs.Count
            // stay as they are.
            if (dropdown.options.Count <= i)
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData());
            }
            dropdown.options[i].text = data.Content;
        }
        // The caption always shows the first option's text. With an empty IDs list and no existing
        // options, this index has nothing to read.
        dropdown.captionText.text = dropdown.options[0].text;

    }
    public   IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
