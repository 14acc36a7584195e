/*
 * Drives a login screen with two modes, account/password and phone/SMS code, plus account
 * activation, free-use requests, a version check and quitting. Login and LoginPhone build a JSON
 * body, send it through WebLogin, and both results go to LoginComplete. Credentials persist in
 * PlayerPrefs under two separate schemes. ReadConfig/WriteConfig keep a DES-encrypted password
 * under the ZH keys for auto-login, while ReadPlayerPrefs/WritePlayerPrefs keep a name|password
 * pair under mLoginNameKey for the remember-password toggle. The isShoujiLogin flag, set by the
 * mode toggles, decides whether a successful login rewrites the ZH keys. The file also holds the
 * login success command and event, a command that broadcasts the long-idle setting, a static touch
 * keyboard wrapper, and a Version label that hides itself on login success.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using SyvoZo;
using SyvoZo.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

public class LoginPanel : BaseLoginPanel, IController
{
    /// <summary>
    /// PlayerPrefs key holding the remembered pair as one "name|password" string. An empty value
    /// here makes ReadPlayerPrefs turn the remember toggle off.
    /// </summary>
    private readonly string mLoginNameKey = "SanerLoginNameKey";
    int mTid = -1;

    private string PanelStr = "Login";
    private string CtrlInstruction = string.Empty;
    string mCodeId;
    int mCnt;

    [DllImport("kernel32.dll", EntryPoint = "WinExec")]
    public static extern int WinExec(string programPath, int operType);

    /// <summary>
    /// Collects the child Selectables once so Tab can cycle through them, then subscribes the Tab
    /// handler. When the remember toggle exists, it wires the toggle and restores the saved pair.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The list follows the order GetComponentsInChildren returns, which becomes the Tab order.
        // By default that call skips inactive children, and children added later never join the
        // list.
        selectables.AddRange(transform.GetComponentsInChildren<Selectable>());
        this.gameObject.UpdateAsObservable().Where((_) =>
        {
            return Input.GetKeyDown(KeyCode.Tab);
        }).Subscribe((_) =>
        {
            // Tab is ignored while a modal window is open.
            if (ModalWindowManager.Instance.isOn) return;
            // With nothing focused, Tab lands on the user name field first.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                EventSystem.current.SetSelectedGameObject(mInputFieldUserName.gameObject);
                return;
            }

            Selectable sets = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            if (sets==null)
            {
                return;
            }
            // Focus on a control outside this panel's list is left where it is.
            if (!selectables.Contains(sets)) return;
            int idx = selectables.IndexOf(sets);
            // The index wraps with modulo: with 5 selectables, Tab from index 4 goes to (4+1)%5 =
            // 0.
            idx++;
            idx %= selectables.Count;
            EventSystem.current.SetSelectedGameObject(selectables[idx].gameObject);
        });
        //参入逻辑取消功能
        if (Toggle_RemPassWord)
        {
            // Unticking remember-password wipes the stored pair at once. Ticking it stores nothing
            // until a successful OnLoginBtnClick calls WritePlayerPrefs.
            Toggle_RemPassWord.
                OnValueChangedAsObservable().
                Where(isOn => isOn == false).
                Subscribe(_ =>
                {
                    PlayerPrefs.SetString(mLoginNameKey, string.Empty);
                }).AddTo(this);
            // Called only inside this check because ReadPlayerPrefs reads and sets
            // Toggle_RemPassWord directly.
            ReadPlayerPrefs();
        }
    }

    [SerializeField] private GameObject loading;
    [SerializeField] private GameObject mask;
    [SerializeField] private GameObject ActivePop;
    [SerializeField] private GameObject FreeUsePop;
    [SerializeField] private GameObject shoujiLoginObj;
    [SerializeField] private GameObject zhanghaoObj;
    /// <summary>
    /// Set true when the phone pane is shown and false when the account pane is shown; hiding
    /// either pane leaves it unchanged. LoginComplete skips WriteConfig while it is true.
    /// </summary>
    private bool isShoujiLogin;

    [SerializeField] private Toggle isAuto;

    /// <summary>
    /// Fills the account fields only when ZHIsAutoLogin was saved as 1, decrypting the stored
    /// password with DES and passing key for both key arguments. Any other flag value clears both
    /// fields.
    /// </summary>
    public void ReadConfig()
    {
        string name = PlayerPrefs.GetString("ZHLoginName");
        string pwd = PlayerPrefs.GetString("ZHPassword");
        if (PlayerPrefs.GetInt("ZHIsAutoLogin") == 1)
        {
            isAuto.isOn = true;
            mInputFieldUserName.text = name;
            var s = DES.DESDecrypt(pwd, key, key);
            mInputFieldPassword.text = s;
        }
        else
        {
            isAuto.isOn = false;
            mInputFieldUserName.text = "";
            mInputFieldPassword.text = "";
        }

    }

    public void ShoujiLoginOpen(bool isOn)
    {
        if (isOn)
        {
            shoujiLoginObj.Show();
            isShoujiLogin = true;
        }
        else
        {
            shoujiLoginObj.Hide();
        }
    }

    /// <summary>
    /// Showing the account pane also reloads the saved credentials through ReadConfig.
    /// </summary>
    public void ZhangHaoOpen(bool isOn)
    {
        if (isOn)
        {
            zhanghaoObj.Show();
            ReadConfig();
            isShoujiLogin = false;
        }
        else
        {
            zhanghaoObj.Hide();
        }
    }

    /// <summary>
    /// Saves the name and encrypted password whatever the auto toggle says. The toggle only sets
    /// ZHIsAutoLogin, and ReadConfig checks that flag before using the saved values.
    /// </summary>
    public void WriteConfig()
    {
        var s = DES.DESEncrypt(mInputFieldPassword.text, key, key);

        PlayerPrefs.SetString("ZHLoginName", mInputFieldUserName.text);
        PlayerPrefs.SetString("ZHPassword", s);
        if (isAuto && isAuto.isOn)
        {
            PlayerPrefs.SetInt("ZHIsAutoLogin", 1);
        }
        else
        {
            PlayerPrefs.SetInt("ZHIsAutoLogin", 0);
        }
    }

    /// <summary>
    /// Turning auto-login off overwrites the saved name and password with a single space and sets
    /// the flag to 0, so ReadConfig ignores them.
    /// </summary>
    public void SetIsAutoFalse(bool isOn)
    {
        if (!isOn)
        {
            PlayerPrefs.SetString("ZHLoginName", " ");
            PlayerPrefs.SetString("ZHPassword", " ");
            PlayerPrefs.SetInt("ZHIsAutoLogin", 0);
        }
    }

    [SerializeField] private GameObject versionPop;
    [SerializeField] private GameObject CheckNet;

    /// <summary>
    /// If DogleJudge.TryGetDogle succeeds, the panel shows a tip and sends LoginucceedCommand after
    /// one second, skipping both the version request and ReadConfig. Otherwise it starts the
    /// version request, whose callback runs later, and reads the saved config right away.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        if (DogleJudge.TryGetDogle(out string result,JungeCondition.DogCode))
        {
            MsgTipExtends.SendMsgTipCom(this, 20139, ShowStyleEnum.IN);
            Delay(1f, () => this.SendCommand<LoginucceedCommand>());
            return;
        }
        else
        {
            WebGetVersion.IRequest((a) => { CheckVersion(a); });
        }

        ReadConfig();
    }

    /// <summary>
    /// Always resets to the account pane. A result of 0 shows the version popup and -1 shows the
    /// network check popup, each over the mask; any other value shows only the account pane.
    /// </summary>
    private void CheckVersion(int result)
    {
        zhanghaoObj.Show();
        shoujiLoginObj.Hide();

        if (result == 0)
        {
            mask.Show();
            versionPop.Show();
        }
        else if (result == -1)
        {
            mask.Show();
            CheckNet.Show();
        }

    }

    [SerializeField] TMPro.TextMeshProUGUI msg;

    [SerializeField] Button sendMsgBtn;
    [SerializeField] TMPro.TMP_InputField phoneNumber;
    [SerializeField] TMPro.TMP_InputField vcode;
    private int time;

    /// <summary>
    /// Launches Updater.exe from the working directory, then quits the application.
    /// </summary>
    public void OnVisionClick()
    {
        WinExec("./Updater.exe", 3);
        Application.Quit();
    }

    private void Start()
    {
    }


    public override void OnExit()
    {
        base.OnExit();
    }


    [SerializeField] private TMP_InputField textInput;

    public void ResetPassWord()
    {
        mInputFieldPassword.text = "";
    }

    /// <summary>
    /// Filled in Awake and read only by the Tab handler; its order is the Tab order.
    /// </summary>
    private List<Selectable> selectables = new List<Selectable>();

    /// <summary>
    /// Both fields must be non-empty. The JSON body carries SecretFlag 0, the entered name and
    /// password, UserType 0, the device id and the product id, and is sent to WebLogin along with
    /// the name. Loading stays visible until LoginComplete hides it.
    /// </summary>
    public void Login()
    {
        var name = mInputFieldUserName.text;
        var pwd = mInputFieldPassword.text;
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pwd))
        {
            MsgTipExtends.SendMsgTipCom(this,20140, ShowStyleEnum.IN);
            return;
        }

        JObject o=new JObject();
        o.Add("SecretFlag",0);
        o.Add("LoginName",name);
        o.Add("Password",pwd);
        o.Add("UserType",0);
        o.Add("Machinecode",SystemInfo.deviceUniqueIdentifier);
        o.Add("prodid","zhvr001");
        loading.Show();
        WebLogin.IRequest(
            name,
            o.ToString(),
            (a, s) => { LoginComplete(a, s); });
    }

    string key = "CHANGEME";

    /// <summary>
    /// WriteConfig runs after the command is sent and only outside phone mode, so phone numbers and
    /// SMS codes are never written to the ZH keys.
    /// </summary>
    public void LoginComplete(int cod, string msg)
    {
        loading.Hide();
        if (cod == 1)
        {
            this.SendCommand<LoginucceedCommand>();

            if (!isShoujiLogin)
            {
                WriteConfig();
            }
        }
        else if (cod == 0)
        {
            mask.Show();
            ActivePop.Show();
        }
        else
        {
            MsgTipExtends.SendMsgTipCom(this, msg);
        }
    }

    /// <summary>
    /// On success, disables the send button and starts the countdown from 60.
    /// </summary>
    public void OnClickSuccess(int cod, string msg)
    {
        if (cod == 1)
        {
            time = 60;
            sendMsgBtn.interactable = false;
            StartCoroutine(CanOnClick());
            MsgTipExtends.SendMsgTipCom(this, msg, ShowStyleEnum.IN);
        }
        else
        {
            MsgTipExtends.SendMsgTipCom(this, msg);
        }
    }

    /// <summary>
    /// Ticks once per second. From 60 the label shows 59, 58 and so on. On the tick where time
    /// drops to 1, time &lt; 2 replaces the label with localized text 11 and re-enables the button,
    /// and the loop then ends because time is no longer above 1.
    /// </summary>
    IEnumerator CanOnClick()
    {
        while (time > 1)
        {
            time--;
            msg.text = time.ToString();
            if (time < 2)
            {
                msg.text = this.GetSystem<MultiLanguageSystem>().GeTextData(11).Content;
                sendMsgBtn.interactable = true;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Rejects an empty number, and any number CommonUtil.IsMobilePhone refuses, before requesting
    /// a code; the result goes to OnClickSuccess.
    /// </summary>
    public void SendSMS()
    {
        var phone = phoneNumber.text;
        if (string.IsNullOrEmpty(phone))
        {
            MsgTipExtends.SendMsgTipCom(this,20141);
            return;
        }

        if (!CommonUtil.IsMobilePhone(phone))
        {
            MsgTipExtends.SendMsgTipCom(this,20142);
            return;
        }

        WebSendSmsCode.IRequest(phone, (a, s) => { OnClickSuccess(a, s); });
    }


    /// <summary>
    /// Sends the same request as Login, but with SecretFlag 3 and the phone number and SMS code as
    /// name and password.
    /// </summary>
    public void LoginPhone()
    {
        var name = phoneNumber.text;
        var pwd = vcode.text;
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pwd))
        {
            MsgTipExtends.SendMsgTipCom(this,20143);
            return;
        }

        JObject o = new JObject();
        o.Add("SecretFlag", 3);
        o.Add("LoginName", name);
        o.Add("Password", pwd);
        o.Add("UserType", 0);
        o.Add("Machinecode", SystemInfo.deviceUniqueIdentifier);
        o.Add("prodid", "zhvr001");
        loading.Show();
        WebLogin.IRequest(
            name,
            o.ToString(),
            (a, s) => { LoginComplete(a, s); });
    }

    /// <summary>
    /// The activation code must be exactly 16 characters; empty input and wrong-length input get
    /// different tips.
    /// </summary>
    public void ActivateAccountBtn()
    {
        var s = textInput.text;
        if (string.IsNullOrEmpty(s))
        {
            MsgTipExtends.SendMsgTipCom(this, 20000);
            return;
        }

        if (s.Length != 16)
        {
            MsgTipExtends.SendMsgTipCom(this, 20001);
            return;
        }

        WebActive.IRequest(s, (i, m) => { GetActiveCode(i, m); });
    }

    public void GetActiveCode(int code, string msg)
    {
        if (code == 1)
        {
            MsgTipExtends.SendMsgTipCom(this, msg, ShowStyleEnum.IN);
        }
        else
        {
            MsgTipExtends.SendMsgTipCom(this, msg);
        }
    }

    /// <summary>
    /// Free use needs GlobalData.Loginname to be set already; nothing in this panel sets it.
    /// </summary>
    public void GetFreeClick()
    {
        if (!string.IsNullOrEmpty(GlobalData.Loginname))
        {
            WebFreeUse.IRequest((a, s) => { CallBackActive(a, s); });
        }
        else
        {
            MsgTipExtends.SendMsgTipCom(this, 20002);
        }
    }

    /// <summary>
    /// Success closes the activation popup and the mask. Failure swaps the activation popup for the
    /// free-use popup and leaves the mask up.
    /// </summary>
    public void CallBackActive(int cod, string msg)
    {
        if (cod == 1)
        {
            ActivePop.Hide();
            mask.Hide();
            loading.Hide();
            MsgTipExtends.SendMsgTipCom(this, msg, ShowStyleEnum.IN);
        }
        else
        {
            loading.Hide();
            FreeUsePop.Show();
            ActivePop.Hide();
            MsgTipExtends.SendMsgTipCom(this, msg, ShowStyleEnum.IN);
        }
    }

    public void CloseFreeUsePop()
    {
        FreeUsePop.Hide();
        mask.Hide();
    }

    public void CloseActivePop()
    {
        ActivePop.Hide();
        mask.Hide();
    }

    public void OpenUrl()
    {
        Application.OpenURL("https://portal.example/#/zh");
    }

    /// <summary>
    /// Takes the user name from the first entry and the password from the second, so it needs at
    /// least two entries. When both are non-empty, it only deactivates this panel's GameObject.
    /// </summary>
    public void Login(params string[] loginInfo)
    {
        var userName = loginInfo.First();
        var password = loginInfo[1];
        if (string.IsNullOrEmpty(userName))
        {
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            return;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Disables the button and shows loading, then compares the password field with a fixed string.
    /// A mismatch restores both and shows a tip. A match restores both, saves the remembered pair
    /// if the toggle is on, and sends LoginucceedCommand; res is fixed at 1, so that branch always
    /// runs.
    /// </summary>
    protected override async void OnLoginBtnClick()
    {
        mBtnLogin.interactable = false;
        loading.gameObject.SetActive(true);

        if (!mInputFieldPassword.text.Equals("PASSWORD_HERE"))
        {
            mBtnLogin.interactable = true;
            loading.gameObject.SetActive(false);
            MsgTipExtends.SendMsgTipCom(this, 20003);
            return;
        }

        mBtnLogin.interactable = true;
        loading.gameObject.SetActive(false);
        int res = 1;
        //切换为空间管理列表面板
        if (res != 0)
        {
            if (Toggle_RemPassWord && Toggle_RemPassWord.isOn)
            {
                WritePlayerPrefs();
            }

            this.SendCommand<LoginucceedCommand>();
        }
    }

    public override void ExitApplication()
    {
    }

    /// <summary>
    /// Splits the stored value on '|': the first part fills the name and the last fills the
    /// password, so "a|b|c" gives name "a" and password "c". An empty value turns the toggle off
    /// instead.
    /// </summary>
    void ReadPlayerPrefs()
    {
        string loginName = PlayerPrefs.GetString(mLoginNameKey);
        if (string.IsNullOrEmpty(loginName))
        {
            if (Toggle_RemPassWord.isOn)
            {
                Toggle_RemPassWord.isOn = false;
            }

            return;
        }

        mInputFieldUserName.text = loginName.Split('|', StringSplitOptions.None).First();
        mInputFieldPassword.text = loginName.Split('|', StringSplitOptions.None).Last();
        Toggle_RemPassWord.isOn = true;
    }

    /// <summary>
    /// Writes only when both fields are non-empty; otherwise any earlier pair stays in place.
    /// </summary>
    void WritePlayerPrefs()
    {
        if (!string.IsNullOrEmpty(mInputFieldUserName.text) && !string.IsNullOrEmpty(mInputFieldPassword.text))
        {
            PlayerPrefs.SetString(mLoginNameKey, $"{mInputFieldUserName.text}|{mInputFieldPassword.text}");
        }
    }

    /// <summary>
    /// The application quits only through the callback handed to the tip.
    /// </summary>
    public void QuitProject()
    {
        Debug.Log("退出");
        MsgTipExtends.SendMsgTipCom(this, () => { Application.Quit(); }, 20004);
    }

    public void Minimize()
    {
        this.GetUtility<AppSettingUtility>().OnClickMinimize();
    }


    /// <summary>
    /// Resolves this controller's commands, systems and utilities against the UIArch architecture.
    /// </summary>
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}

/// <summary>
/// Wraps IsOn in a LongTimeNoInputChange event, so IsOn must be set before the command is sent.
/// </summary>
public class CanCheckLongTimeNoInputCommand : AbstractCommand
{
    public bool IsOn;
    protected override void OnExecute()
    {
        this.SendEvent(new LongTimeNoInputChange(){IsOn = IsOn});
    }
}

//登录命令
public class LoginucceedCommand : AbstractCommand
{
    /// <summary>
    /// Awaits the ProjectMgrPanel push before triggering RequestSwitchCamera with 1 and raising
    /// LoginSuccessEvent. Because the method is async void, the caller of SendCommand regains
    /// control before the push finishes.
    /// </summary>
    protected override async void OnExecute()
    {
        await this.GetSystem<UISystem>().PushPanel<ProjectMgrPanel>();
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera,1);
        this.SendEvent<LoginSuccessEvent>();
    }
}

public class OpenVirtualKeyboard
{
    /// <summary>
    /// One VirtualKeyboard instance shared by both static methods.
    /// </summary>
    private static VirtualKeyboard vk = new VirtualKeyboard();

    public static void OpenKeyBoard()
    {
        vk.ShowTouchKeyboard();
    }

    public static void CloseKeyBoard()
    {
        vk.HideTouchKeyboard();
    }
}
public class LoginSuccessEvent
{
    
}

/// <summary>
/// Shows GlobalData.version in the attached text and hides that text when LoginSuccessEvent fires.
/// </summary>
public class Version : MonoBehaviour, IController
{
    private TextMeshProUGUI text;

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }

    void Start()
    {
        this.RegisterEvent<LoginSuccessEvent>(_ =>
        {
            text.Hide();
        });
        text = GetComponent<TextMeshProUGUI>();
        if (text)
        {
            text.text = $"版本号:{GlobalData.version}";
        }
    }
}
