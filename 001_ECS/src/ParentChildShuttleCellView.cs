/*
 * Binds one scroller row to an integer list: the right input field shows and edits the element
 * after the row's index, and the name label shows localized text plus the row's one-based number.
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
public class ParentChildShuttleCellView : BaseParentChildShuttleCellView
{
    [SerializeField] private TMP_InputField mLeftPaiInputField;

    [SerializeField] private TMP_InputField mRightPaiInputField;

    [SerializeField] private TMPro.TextMeshProUGUI mNameTxt;
    
    /// <summary>
    /// Held in a field so the listener lambda calls whichever callback the latest UpdateUI call
    /// stored.
    /// </summary>
    Action<int, string,TMP_InputField> onRightPaiOnEndEditCallback;
    Action<int, string> onLeftPaiOnEndEditCallback;
    public override void UpdateUI(ReactiveCollection<int> dataSource, int dataIndex, Action<int, string> onLeftPaiOnEndEditCallback = null, Action<int, string,TMP_InputField> onRightPaiOnEndEditCallback = null)
    {
        if (mRightPaiInputField)
        {
            // Clearing first keeps a reused cell from stacking one listener per UpdateUI call.
            mRightPaiInputField.onEndEdit.RemoveAllListeners();
            this.onRightPaiOnEndEditCallback = onRightPaiOnEndEditCallback;
            mRightPaiInputField.onEndEdit.AddListener((newPai) =>
            {
                // The row edits element dataIndex + 1, e.g. dataIndex 2 reports index 3; the
                // bounds check drops edits whose index lies past the end of the list.
                var newDataIndex = dataIndex + 1;
                if (dataSource != null && dataSource.Count > newDataIndex)
                {
                    this.onRightPaiOnEndEditCallback?.Invoke(newDataIndex,newPai,mRightPaiInputField);
                }
            });
            if (dataSource != null && dataSource.Count > dataIndex + 1)
            {
                mRightPaiInputField.text = dataSource[dataIndex + 1].ToString();
            }
        }
        var labelStr = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(2067).Content;
        // Example: dataIndex 0 shows the label text followed by 1.
        mNameTxt.text = labelStr + (dataIndex + 1);
    }
}
