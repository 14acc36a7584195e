/*
 * One specification entry in a row: it shows the name, passes the model to the selection delegate
 * for editing, or deletes it through GoodSpecDeleteCom.
 */
using SyvoZo;
using TMPro;
using UnityEngine;

public class GoodSpecRowCellView : MonoBehaviour, IController
{
    [SerializeField] private TextMeshProUGUI nameText;

    private GoodSpecSelectView.GoodSpecSelectViewDelegate _selected;
    private GoodSpecificationModel _model;

    public void SetData(GoodSpecificationModel model, GoodSpecSelectView.GoodSpecSelectViewDelegate viewDelegate)
    {
        // A null model hides the slot and returns before anything is stored, so the earlier model
        // and delegate stay in place.
        gameObject.SetActive(model != null);
        if (model == null) return;

        _model = model;
        _selected = viewDelegate;

        nameText.text = model.GoodName;
    }

    public void OnEditBtnClick()
    {
        _selected?.Invoke(_model);
    }

    public void OnDeleteBtnClick()
    {
        this.SendCommand(new GoodSpecDeleteCom() {CurModel = _model});
    }

    public IArchitecture GetArchitecture() => UIArch.Interface;
}
