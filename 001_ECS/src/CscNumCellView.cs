/*
 * Shows one scroller row with a car name and its code. Any edit to the code field is refused with
 * a tip message.
 */
using ECS;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI; using SyvoZo;
using CSCCodeEditorModel = PropertyView_CSC.CSCCodeEditorModel;

public class CscNumCellView : EnhancedScrollerCellView, IController
{
	[SerializeField] private TextMeshProUGUI nameText;
	[SerializeField] private TMP_InputField idInputField;
	
	private CSCCodeEditorModel _curModel;
	
	private void Awake()
	{
		idInputField.onEndEdit.AddListener(value =>
		{
			// The field is emptied, not restored to the model's code, and stays blank until
			// SetData runs again.
			this.SendMsgTipCom(20060, ShowStyleEnum.Default);
			idInputField.text = string.Empty;
		});
	}

	public void SetData(CSCCodeEditorModel data)
	{
		_curModel = data;
		nameText.text = data.CarName;
		idInputField.text = data.Code;
	}
	public IArchitecture GetArchitecture() => SyvoZo.Architecture<UIArch>.Interface;
}
