/*
 * A read-only account page. On entry it copies UISystem's current Permission into text labels,
 * with gender shown by its enum name. Delete removes nothing; it only shows a fixed message
 * through the mask view.
 */
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PermissionPanel : BasePanel
{
    [SerializeField]
    private TextMeshProUGUI userName;
    [SerializeField]
    private TextMeshProUGUI passWord;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI phone;
    [SerializeField]
    private TextMeshProUGUI male;
    [SerializeField]
    private MaskView maskView;
    public override void OnEnterPanel()
    {
        base.OnEnterPanel();
        Refresh();
    }

    public void Refresh()
    {
        Permission permission = UISystem.Instance.permission;
        userName.text = permission.userName;
        passWord.text = permission.passWord;
        nameText.text = permission.name;
        male.text = permission.gender.ToString();
        phone.text = permission.phone;
    }

    public void Delete()
    {
        maskView.Message("主账号不允许删除");
    }

}
