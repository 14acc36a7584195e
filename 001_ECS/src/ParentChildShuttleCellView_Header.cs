/*
 * Header row of the same scroller: it binds element 0 of the list to the left input field and
 * element 1 to the right one, so its edits report the fixed indexes 0 and 1 instead of indexes
 * derived from dataIndex, while the name label still uses dataIndex + 1.
 */
using System;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// A simple cell view. The scroller uses this class as its cell view.
/// </summary>
public class ParentChildShuttleCellView_Header : BaseParentChildShuttleCellView
{
    [SerializeField] private TMP_InputField mLeftPaiInputField;

    [SerializeField] private TMP_InputField mRightPaiInputField;

    [SerializeField] private TMPro.TextMeshProUGUI mNameTxt;
    
    Action<int, string,TMP_InputField> onRightPaiOnEndEditCallback;
    Action<int, string> onLeftPaiOnEndEditCallback;
    public override void UpdateUI(ReactiveCollection<int> dataSource, int dataIndex, Action<int, string> onLeftPaiOnEndEditCallback = null, Action<int, string,TMP_InputField> onRightPaiOnEndEditCallback = null)
    {
        if (mLeftPaiInputField)
        {
            mLeftPaiInputField.onEndEdit.RemoveAllListeners();
            // Stored so the listener reads the current callback; listeners are cleared first so a
            // reused cell keeps only one.
            this.onLeftPaiOnEndEditCallback = onLeftPaiOnEndEditCallback;
            mLeftPaiInputField.onEndEdit.AddListener((newPai) =>
            {
                // The left callback gets only index 0 and the text, with no input field, unlike
                // the right callback.
                this.onLeftPaiOnEndEditCallback?.Invoke(0,newPai);
            });
            if (dataSource != null && dataSource.Count > 0)
            {
                mLeftPaiInputField.text = dataSource[0].ToString();
            }
        }
        
        if (mRightPaiInputField)
        {
            mRightPaiInputField.onEndEdit.RemoveAllListeners();
            this.onRightPaiOnEndEditCallback = onRightPaiOnEndEditCallback;
            mRightPaiInputField.onEndEdit.AddListener((newPai) =>
            {
                this.onRightPaiOnEndEditCallback?.Invoke(1,newPai,mRightPaiInputField);
            });
            // Each field is filled only when the list is long enough, e.g. a one-element list [7]
            // puts 7 in the left field and leaves the right field's text as it was.
            if (dataSource != null && dataSource.Count > 1)
            {
                mRightPaiInputField.text = dataSource[1].ToString();
            }
           
        }
        var labelStr = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(2067).Content;
        // dataIndex 0 yields the label text followed by 1.
        mNameTxt.text = labelStr + (dataIndex + 1);
    }
}
