/*
 * A modal overlay with two states. One is an editor form prefilled from UISystem's current
 * Permission; the other is a confirmation box showing a message. QuRen builds a Permission from
 * the form, passes it to UISystem.SetPermission, and then switches to the confirmation box with
 * the default success text.
 */
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MaskView : MonoBehaviour
{
    [SerializeField]
    private GameObject editor;
    [SerializeField]
    private GameObject quRen;
    [SerializeField]
    private TextMeshProUGUI textMeshPro;
    [SerializeField]
    private TMP_InputField userName;
    [SerializeField]
    private TMP_InputField passWord;
    [SerializeField]
    private TMP_InputField nameText;
    [SerializeField]
    private TMP_InputField phone;
    [SerializeField]
    private Toggle male;
    [SerializeField]
    private Toggle female;
    public void OpenEditor()
    {
        this.Show();
        editor.Show();
        Permission permission = UISystem.Instance.permission;
        userName.text = permission.userName;
        passWord.text = permission.passWord;
        nameText.text = permission.name;
        // Both toggles are set from gender, so for any value other than these two, neither toggle
        // is on.
        male.isOn = permission.gender == Gender.男;
        female.isOn = permission.gender == Gender.女;
        phone.text = permission.phone;

        quRen.Hide();
    }

    public void QuRen()
    {
        Permission permission = default;
        permission.name = nameText.text;
        permission.passWord = passWord.text;
        permission.userName = userName.text;
        // Gender is 男 only when the male toggle is on; otherwise, including when neither toggle is
        // on, it is 女.
        permission.gender = male.isOn ? Gender.男 : Gender.女;
        permission.phone = phone.text;
        UISystem.Instance.SetPermission(permission);
        Message(null);
    }
    public void Message(string mes)
    {
        this.Show();
        editor.Hide();
        quRen.Show();
        // A null or empty message falls back to the fixed success text.
        if (string.IsNullOrEmpty(mes))
        {
            textMeshPro.text = "操作成功";
            return;
        }
        textMeshPro.text = mes;
    }

    public void Close()
    {
        this.Hide();
    }
}
