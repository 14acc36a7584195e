/*
 * The tests drive the login panel with no dongle present, against the login server the tests
 * configure, while a Tips instance records each tip shown. WaitFor waits for tips that arrive
 * after a server request. The first test is refused on every route in: account, activation code,
 * trial and phone. Other tests cover the version pop-up, the checks made before any request, an
 * unreachable server, quitting, Tab focus and the remembered password. Tests that change shared
 * server settings restore them in finally so later tests see the defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 2: behind no dongle, the login screen checks the version and every way in is refused with the server's word.</summary>
    public class LoginGateTests
    {
        /// <summary>
        /// Transform.Find returns null for a missing path, so reading .gameObject then throws and
        /// fails the test.
        /// </summary>
        static GameObject Shown(string path) => Player.Top.transform.Find(path).gameObject;

        [Fact]
        public void EveryWayInIsRefusedWithTheServersMessage()
        {
            using var tips = new Tips();
            Player.Start();                                              // no dongle: the version check, then the account form
            // The dongle check fails, and its out text carries the message.
            Assert.False(DogleJudge.TryGetDogle(out var dongle, JungeCondition.DogCode));
            Assert.StartsWith("未找到加密锁", dongle);
            Assert.True(Shown("zhanghaoObj").activeSelf);
            // The extra assert argument names the object that is wrongly shown.
            foreach (var closed in new[] { "shoujiLoginObj", "versionPop", "CheckNet", "mask", "loading", "ActivePop", "FreeUsePop" })
                Assert.False(Shown(closed).activeSelf, closed);          // the server's version is this one

            Player.Type("zhanghaoObj/UserName", "planner01");
            Player.Type("zhanghaoObj/Password", "secret-9");
            Player.Press("zhanghaoObj/LoginBtn");
            // The loading overlay stays up while the request is pending and is hidden once the
            // refusal arrives.
            Assert.True(Shown("loading").activeSelf);
            tips.WaitFor("[Bottom] 账号或密码错误");
            Assert.False(Shown("loading").activeSelf);
            // A refused login leaves no token.
            Assert.Null(GlobalData.Token);

            ((LoginPanel)Player.Top).LoginComplete(0, "");              // the server's answer for an account not yet activated
            // Answer code 0 opens the activation pop-up together with the mask.
            Assert.True(Shown("ActivePop").activeSelf && Shown("mask").activeSelf);
            Player.Type("ActivePop/ActiveCode", "ABCD1234EFGH5678");
            Player.Press("ActivePop/ActiveBtn");
            tips.WaitFor("[Bottom] 激活码无效");
            Player.Press("ActivePop/FreeUseBtn");                        // the account named at login asks for a trial
            tips.WaitFor("[IN] 试用申请未通过");
            // A refused trial replaces the activation pop-up with the trial pop-up.
            Assert.True(Shown("FreeUsePop").activeSelf);
            Assert.False(Shown("ActivePop").activeSelf);
            Player.Press("FreeUsePop/CloseBtn");
            Assert.False(Shown("FreeUsePop").activeSelf || Shown("mask").activeSelf);

            Player.Find<Toggle>("ShoujiTog").isOn = true;                // the phone tab
            Assert.True(Shown("shoujiLoginObj").activeSelf);
            Assert.False(Shown("zhanghaoObj").activeSelf);
            Player.Type("shoujiLoginObj/PhoneNumber", "13800138000");
            Player.Press("shoujiLoginObj/SendMsgBtn");
            tips.WaitFor("[Bottom] 验证码发送失败");
            // After a failed send the button stays usable, so a code can be asked for again.
            Assert.True(Player.Find<Button>("shoujiLoginObj/SendMsgBtn").interactable);

            // Cleared so only the fixed password check's tip is compared.
            tips.Seen.Clear();
            Player.Press("mBtnLogin");                                   // the screen's own fixed password check
            Assert.Equal(new[] { "[Bottom] 密码错误" }, tips.Seen);
            // No way in succeeded, so no project manager panel was pushed.
            Assert.DoesNotContain(Player.UI.PanelStack, p => p is ProjectMgrPanel);
        }

        [Fact]
        public void ANewerVersionOnTheServerOpensTheUpdatePopUp()
        {
            // Sets the server's version for this product higher than GlobalData.version; finally
            // puts back the running version.
            StandIns.LoginServer.ProductVersions["zhvr001"] = "1.1.2";
            try
            {
                Player.Start();
                Assert.True(Shown("versionPop").activeSelf && Shown("mask").activeSelf);
            }
            finally { StandIns.LoginServer.ProductVersions["zhvr001"] = GlobalData.version; }
        }

        [Fact]
        public void FormChecksRefuseBeforeAskingTheServer()
        {
            Player.Start();
            using var tips = new Tips();
            Player.Press("zhanghaoObj/LoginBtn");                        // empty account
            ((LoginPanel)Player.Top).LoginComplete(0, "");              // the activation pop-up, as the server opens it
            Player.Type("ActivePop/ActiveCode", "SHORT");
            Player.Press("ActivePop/ActiveBtn");
            Player.Press("ActivePop/FreeUseBtn");                        // no account named yet
            Player.Press("ActivePop/CloseBtn");
            Player.Find<Toggle>("ShoujiTog").isOn = true;
            Player.Type("shoujiLoginObj/PhoneNumber", "1380013800");
            Player.Press("shoujiLoginObj/SendMsgBtn");
            Player.Press("shoujiLoginObj/LoginBtn");                     // no code
            // Five refusals in order, one per form, and each comes from a local check. The
            // ten-digit phone number fails the format check, and the phone login fails for lack of
            // a code.
            Assert.Equal(new[] { "[IN] 账号或密码不能为空", "[Bottom] 激活码应为16位", "[Bottom] 请先输入账号登录", "[Bottom] 手机号格式不正确", "[Bottom] 手机号或验证码不能为空" }, tips.Seen);
            // No request was sent, so neither the loading overlay nor the mask appeared.
            Assert.False(Shown("loading").activeSelf || Shown("mask").activeSelf);
        }

        [Fact]
        public void AnUnreachableServerIsToldWhenACodeIsAsked()
        {
            Player.Start();
            using var tips = new Tips();
            // The current mapping is kept so finally can put it back.
            var server = EngineHost.HostMap["api.example:8041"];
            EngineHost.HostMap["api.example:8041"] = "127.0.0.1:9";      // nothing listens: the request gets no response
            try
            {
                Player.Find<Toggle>("ShoujiTog").isOn = true;
                Player.Type("shoujiLoginObj/PhoneNumber", "13800138000");
                Player.Press("shoujiLoginObj/SendMsgBtn");
                tips.WaitFor("[Bottom] 请求失败\n返回登陆界面\n请检查网络");
            }
            finally { EngineHost.HostMap["api.example:8041"] = server; }
        }

        [Fact]
        public void QuittingAsksFirst()
        {
            Player.Start();
            Player.Press("QuitBtn");
            var box = Player.UI.UiRoot.GetComponentInChildren<MsgBoxWindow>();
            Assert.Equal("确定退出程序吗？", box.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            // Pressing quit only opens the box; the quit is requested only after confirming.
            Assert.False(EngineHost.QuitRequested);
            Player.Press("confirmBtn", box);
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void TabTakesTheFocusFromTheAccountToThePassword()
        {
            Player.Start();
            foreach (var field in new[] { "zhanghaoObj/UserName", "zhanghaoObj/Password" })
            {
                // Each pass presses and releases Tab over two engine steps: the first pass focuses
                // the account field, the second the password field.
                Input.SetKey(KeyCode.Tab, true);
                EngineHost.Step();
                Input.SetKey(KeyCode.Tab, false);
                EngineHost.Step();
                Assert.Same(Shown(field), EventSystem.current.currentSelectedGameObject);
                Assert.True(Player.Find<TMPro.TMP_InputField>(field).isFocused, field);
            }
        }

        [Fact]
        public void RememberedPasswordIsKeptEncryptedAndFilledAtTheNextStart()
        {
            Player.Start();
            Player.Find<Toggle>("zhanghaoObj/isAuto").isOn = true;
            Player.Type("zhanghaoObj/UserName", "planner01");
            Player.Type("zhanghaoObj/Password", "secret-9");
            ((LoginPanel)Player.Top).WriteConfig();                      // what a passed login stores (the gate passes none here)
            // The stored value is the password after DES encryption with the panel's key and IV,
            // compared with the same encryption done here.
            Assert.Equal(DES.DESEncrypt("secret-9", "CHANGEME", "CHANGEME"), PlayerPrefs.GetString("ZHPassword"));
            Assert.NotEqual("secret-9", PlayerPrefs.GetString("ZHPassword"));

            Player.Restart();                                            // the next start fills the form
            Assert.Equal("planner01", Player.Find<TMPro.TMP_InputField>("zhanghaoObj/UserName").text);
            Assert.Equal("secret-9", Player.Find<TMPro.TMP_InputField>("zhanghaoObj/Password").text);
            Assert.True(Player.Find<Toggle>("zhanghaoObj/isAuto").isOn);
            // Unticking the box is enough, with no further WriteConfig call, for the next start to
            // leave the password empty.
            Player.Find<Toggle>("zhanghaoObj/isAuto").isOn = false;      // unticked, it is forgotten
            Player.Restart();
            Assert.Equal("", Player.Find<TMPro.TMP_InputField>("zhanghaoObj/Password").text);
        }
    }
}
