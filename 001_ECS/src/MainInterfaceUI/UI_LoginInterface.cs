/*
 * Login window. On click it accepts the entered name and password when isTest is set or when they
 * match the one fixed pair IsCanLogin checks. It then records the user, loads that user's save
 * path and opens the project management window; a failed check shows errorPop with a message.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_LoginInterface : UI_Window
    {
        public TMP_InputField useName;   //用户名输入框
        public TMP_InputField password;  //密码输入框
        public Button loginButton;  //登录按钮
        public GameObject errorPop;//错误消息弹窗

        public bool isTest= false;

        public void Start()
        {
            loginButton.onClick.AddListener(Login);   //响应登录点击事件
        }

        private void Login()
        {
            // isTest skips the credential check entirely, and no error is shown.
            if (isTest|| IsCanLogin())
            {
                DataSave.useName = useName.text;
                UISystem.Instance.SetUserName(useName.text, password.text);   // the account the monitoring pages show
                // The save path is derived from DataSave.useName, so the name is set first.
                DataSave.savePath = LoadDataToDataSave.LoadSavePath(DataSave.useName);
                UI_Control.ins.OpenWindow("ProjectManagementInterface");
            }
        }
        string GetUseName()
        {
            return useName.text;
        }
        string GetPassword()
        {
            return password.text;
        }

        bool IsCanLogin()
        {
            if (GetUseName() == "admin123456" && GetPassword() == "PASSWORD_PLACEHOLDER")
                return true;
            errorPop.SetActive(true);
            // An empty name and an empty password give the same message, and whitespace-only
            // counts as empty.
            if (GetUseName() == null || GetUseName().Trim() == "")
            {
                errorPop.GetComponentInChildren<TMP_Text>().text = "用户名或密码不能为空!";
            }
            else if (GetPassword() == null || GetPassword().Trim() == "")
            {
                errorPop.GetComponentInChildren<TMP_Text>().text = "用户名或密码不能为空!";
            }
            else
            {
                errorPop.GetComponentInChildren<TMP_Text>().text = "用户名或密码不正确！";
            }
            return false;
        }

        protected override void WhenOpenedWindow()
        {
            useTitle = false;
            // Each opening hides any error left from the last attempt.
            errorPop.SetActive(false);
        }
        protected override void WhenClosedWindow()
        {

        }
    }

}
