// The login panel's prefab, as the build holds it: its pop-ups, fields and buttons; and the widget helpers that the
// login and project prefabs build with.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    static class LoginPrefabs
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            var root = EngineHost.Prefab("LoginPanel");
            var panel = root.AddComponent<LoginPanel>();
            Build.Set(panel, "mBtnLogin", Widget<Button>(root, "mBtnLogin"));     // the base's own fixed check
            Build.Set(panel, "Toggle_RemPassWord", Widget<Toggle>(root, "Toggle_RemPassWord"));
            Button(root, "QuitBtn", panel.QuitProject);
            Button(root, "MinimizeBtn", panel.Minimize);
            Widget<Version>(root, "Version").gameObject.AddComponent<TextMeshProUGUI>();

            // the two ways in, one tab each: the account form (up at the start, so Tab goes through its fields) and the phone form
            var tabs = root.AddComponent<ToggleGroup>();
            var account = Node(root, "zhanghaoObj");
            var phone = Hidden(root, "shoujiLoginObj");
            Tab(root, "ZhangHaoTog", tabs, panel.ZhangHaoOpen).SetIsOnWithoutNotify(true);
            Tab(root, "ShoujiTog", tabs, panel.ShoujiLoginOpen);
            Build.Set(panel, "zhanghaoObj", account);
            Build.Set(panel, "mInputFieldUserName", Input(account, "UserName"));
            Build.Set(panel, "mInputFieldPassword", Input(account, "Password"));
            var auto = Widget<Toggle>(account, "isAuto");
            auto.onValueChanged.AddPersistentListener(panel.SetIsAutoFalse);
            Build.Set(panel, "isAuto", auto);
            Button(account, "ResetPassWordBtn", panel.ResetPassWord);
            Button(account, "LoginBtn", panel.Login);
            Build.Set(panel, "shoujiLoginObj", phone);
            Build.Set(panel, "phoneNumber", Input(phone, "PhoneNumber"));
            Build.Set(panel, "vcode", Input(phone, "VCode"));
            var send = Button(phone, "SendMsgBtn", panel.SendSMS);
            Build.Set(panel, "sendMsgBtn", send);
            Build.Set(panel, "msg", Widget<TextMeshProUGUI>(send.gameObject, "Text"));
            Button(phone, "LoginBtn", panel.LoginPhone);

            // the pop-ups the answers open, over the mask
            Build.Set(panel, "mask", Hidden(root, "mask"));
            Build.Set(panel, "loading", Hidden(root, "loading"));
            var version = Hidden(root, "versionPop");
            Button(version, "UpdateBtn", panel.OnVisionClick);
            Build.Set(panel, "versionPop", version);
            Build.Set(panel, "CheckNet", Hidden(root, "CheckNet"));
            var active = Hidden(root, "ActivePop");
            Build.Set(panel, "textInput", Input(active, "ActiveCode"));
            Button(active, "ActiveBtn", panel.ActivateAccountBtn);
            Button(active, "FreeUseBtn", panel.GetFreeClick);
            Button(active, "UrlBtn", panel.OpenUrl);
            Button(active, "CloseBtn", panel.CloseActivePop);
            Build.Set(panel, "ActivePop", active);
            var freeUse = Hidden(root, "FreeUsePop");
            Button(freeUse, "CloseBtn", panel.CloseFreeUsePop);
            Build.Set(panel, "FreeUsePop", freeUse);
        }

        /// <summary>A child carrying the widget T, as the editor adds one.</summary>
        internal static T Widget<T>(GameObject parent, string name) where T : Component => Node(parent, name).AddComponent<T>();

        /// <summary>A child object.</summary>
        internal static GameObject Node(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>A child object that starts hidden.</summary>
        internal static GameObject Hidden(GameObject parent, string name)
        {
            var child = Node(parent, name);
            child.SetActive(false);
            return child;
        }

        /// <summary>A child input field with its text and placeholder; the prefab wires its end of edit where a handler is given.</summary>
        internal static TMP_InputField Input(GameObject parent, string name, UnityAction<string> endEdit = null)
        {
            var input = Widget<TMP_InputField>(parent, name);
            Build.Text(input);
            input.placeholder = Widget<TextMeshProUGUI>(input.gameObject, "Placeholder");
            if (endEdit != null) input.onEndEdit.AddPersistentListener(endEdit);
            return input;
        }

        static Toggle Tab(GameObject parent, string name, ToggleGroup group, UnityAction<bool> handler)
        {
            var tab = Widget<Toggle>(parent, name);
            tab.group = group;
            tab.onValueChanged.AddPersistentListener(handler);
            return tab;
        }
    }
}
