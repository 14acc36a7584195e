using System;
using System.Collections.Generic;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 2: behind no dongle, the login screen checks the version and every way in is refused with the server's word.</summary>
    public class LoginGateTests
    {

        static LoginPanel OpenLogin()
        {
            Prefabs.Make<LoginPanel>("LoginPanel");
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.PanelStack.Clear();
            ui.OpenSystem().Wait();
            ui.PushPanel<LoginPanel>().Wait();
            var login = ui.GetPanel<LoginPanel>();
            foreach (var hidden in new[] { "loading", "mask", "versionPop", "CheckNet", "ActivePop", "FreeUsePop", "zhanghaoObj" })
                login.Get<GameObject>(hidden).SetActive(false);   // the prefab has these closed; the answers open them
            return login;
        }

        [Fact]
        public void EveryWayInIsRefusedWithTheServersMessage()
        {
            Fresh.Scene();
            var tips = new List<string>();
            Application.LogCallback onLog = (text, _, _) => { if (text.StartsWith("[")) tips.Add(text); };
            Application.logMessageReceivedThreaded += onLog;
            try
            {
                Assert.False(DogleJudge.TryGetDogle(out var dongle, JungeCondition.DogCode));
                Assert.StartsWith("未找到加密锁", dongle);

                var login = OpenLogin();                              // no dongle: the version check, then the form
                Assert.True(EngineHost.RunUntil(() => login.Get<GameObject>("zhanghaoObj").activeSelf));
                Assert.False(login.Get<GameObject>("versionPop").activeSelf);   // the server's version is this one
                Assert.False(login.Get<GameObject>("CheckNet").activeSelf);

                login.Get<TMP_InputField>("mInputFieldUserName").text = "planner01";
                login.Get<TMP_InputField>("mInputFieldPassword").text = "secret-9";
                login.Login();
                Assert.True(EngineHost.RunUntil(() => tips.Exists(t => t.StartsWith("[Bottom] 账号或密码错误"))));
                Assert.False(login.Get<GameObject>("loading").activeSelf);
                Assert.Null(GlobalData.Token);

                login.Get<TMP_InputField>("textInput").text = "ABCD1234EFGH5678";
                login.ActivateAccountBtn();
                Assert.True(EngineHost.RunUntil(() => tips.Contains("[Bottom] 激活码无效")));
                login.GetFreeClick();                                 // the account named at login asks for a trial
                Assert.True(EngineHost.RunUntil(() => tips.Contains("[IN] 试用申请未通过")));
                Assert.True(login.Get<GameObject>("FreeUsePop").activeSelf);
                login.Get<TMP_InputField>("phoneNumber").text = "13800138000";
                login.SendSMS();
                Assert.True(EngineHost.RunUntil(() => tips.Contains("[Bottom] 验证码发送失败")));

                login.Get<Button>("mBtnLogin").onClick.Invoke();   // the screen's own fixed password check
                Assert.Contains("[Bottom] 密码错误", tips);
                Assert.DoesNotContain(UIArch.Interface.GetSystem<UISystem>().PanelStack, p => p is ProjectMgrPanel);
            }
            finally { Application.logMessageReceivedThreaded -= onLog; }
        }

        [Fact]
        public void FormChecksRefuseBeforeAskingTheServer()
        {
            Fresh.Scene();
            var tips = new List<string>();
            Application.LogCallback onLog = (text, _, _) => { if (text.StartsWith("[")) tips.Add(text); };
            Application.logMessageReceivedThreaded += onLog;
            try
            {
                var login = OpenLogin();
                login.Login();                                        // empty account
                login.Get<TMP_InputField>("textInput").text = "SHORT";
                login.ActivateAccountBtn();
                login.Get<TMP_InputField>("phoneNumber").text = "1380013800";
                login.SendSMS();
                GlobalData.Loginname = null;
                login.GetFreeClick();
                Assert.Equal(new[] { "[IN] 账号或密码不能为空", "[Bottom] 激活码应为16位", "[Bottom] 手机号格式不正确", "[Bottom] 请先输入账号登录" }, tips);
                Assert.False(login.Get<GameObject>("loading").activeSelf);
            }
            finally { Application.logMessageReceivedThreaded -= onLog; }
        }

        [Fact]
        public void RememberedPasswordIsKeptEncryptedAndFilledAtTheNextStart()
        {
            Fresh.Scene();
            var login = OpenLogin();
            login.Get<Toggle>("isAuto").isOn = true;
            login.Get<TMP_InputField>("mInputFieldUserName").text = "planner01";
            login.Get<TMP_InputField>("mInputFieldPassword").text = "secret-9";
            login.WriteConfig();                                      // as a passed login does
            Assert.Equal(DES.DESEncrypt("secret-9", "CHANGEME", "CHANGEME"), PlayerPrefs.GetString("ZHPassword"));
            Assert.NotEqual("secret-9", PlayerPrefs.GetString("ZHPassword"));

            EngineHost.Reset();                                       // the next start
            var next = OpenLogin();
            Assert.Equal("planner01", next.Get<TMP_InputField>("mInputFieldUserName").text);
            Assert.Equal("secret-9", next.Get<TMP_InputField>("mInputFieldPassword").text);
            Assert.True(next.Get<Toggle>("isAuto").isOn);
            next.SetIsAutoFalse(false);
            EngineHost.Reset();
            Assert.Equal("", OpenLogin().Get<TMP_InputField>("mInputFieldPassword").text);
        }
    }
}
