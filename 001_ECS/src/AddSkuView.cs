using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Form for creating or editing one goods specification; a null model means a new entry.
/// </summary>
public class AddSkuView : MonoBehaviour, IController
{
    
    [SerializeField] private TMP_InputField nameInput;
    [SerializeField] private Vector3Item sizeItem;
    [SerializeField] private TMP_Dropdown goodsTypeDropdown;
    [SerializeField] private TMP_Dropdown goodsSkinDropdown;


    private GoodSpecificationModel _curModel;

    public void OnEnter(GoodSpecificationModel model)
    {
        this.Show();

        // On null the previous _curModel is cleared so a fresh record is created on save.
        if (model == null)
        {
            _curModel = null;
            nameInput.text = string.Empty;
            // UpdateUI gives the size fields their listeners and starts a new spec at 0,0,0, not at
            // the last spec's size.
            sizeItem.UpdateUI(Vector3.zero);

            return;
        }

        _curModel = model;

        nameInput.text = model.GoodName;
        Vector3 vector = MathUtil.Vector3Parse(model.GoodSize);
        sizeItem.UpdateUI(vector);
        goodsTypeDropdown.value = model.GoodType;
        goodsSkinDropdown.value = model.GoodSkin;
    }

    public void SaveSku()
    {
        if (_curModel == null)
        {
            // New entries take a seconds timestamp as Id, so two saves within one second would
            // share an Id.
            _curModel =new GoodSpecificationModel()
            {
                Id = DateTimeUtil.GetSecondTimeStamp(),
            };
        }
        
        _curModel.GoodName = nameInput.text;
        _curModel.GoodSize = sizeItem.GetVector3().ToString();
        _curModel.GoodType = goodsTypeDropdown.value;
        _curModel.GoodSkin = goodsSkinDropdown.value;

        this.SendCommand(new GoodSpecSaveCom() {CurModel = _curModel});
        this.Hide();
        // Cleared so the next OnEnter(null) starts a fresh record instead of editing this one.
        _curModel = null;
    }
    public IArchitecture GetArchitecture() => UIArch.Interface;
}
