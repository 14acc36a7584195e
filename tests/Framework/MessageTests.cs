/*
 * Runs one test over the framework's message paths: tips sent by text and by language ID, a
 * confirm box with and without a cancel action, and error pop-ups reached through SepLog and by a
 * direct call. Log lines are caught through a threaded log callback so the style tag each tip is
 * logged with can be checked. Player.Start has to run first so that the UI root, the box and the
 * pop-ups exist to be found.
 */
using System.Collections.Generic;
using MainInterfaceUI;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 3: tips, message boxes and the confirm pop-up get their text and style and run the chosen action.</summary>
    public class MessageTests
    {
        /// <summary>
        /// Implements only GetArchitecture, so the SendMsgTipCom calls made on it go through
        /// UIArch.Interface.
        /// </summary>
        class Sender : IController
        {
            public IArchitecture GetArchitecture() => UIArch.Interface;
        }

        [Fact]
        public void TipsBoxesAndPopUpsShowTheirTextAndRunTheChosenAction()
        {
            Player.Start();
            var logs = new List<string>();
            // Adds every logged text to the list. It is hooked on the threaded event so messages
            // from other threads are caught too, and it is unhooked at the end so later tests stop
            // filling this list.
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            Application.logMessageReceivedThreaded += onLog;
            // The true argument includes inactive children, so the toast and the box are found
            // while they are still hidden.
            var toast = Player.UI.UiRoot.GetComponentInChildren<NotificatioManager>(true);
            var box = Player.UI.UiRoot.GetComponentInChildren<MsgBoxWindow>(true);
            var canvasGroup = box.GetComponent<CanvasGroup>();
            Assert.Equal((0f, false), (canvasGroup.alpha, canvasGroup.blocksRaycasts));   // shut until a box is asked for
            var popUps = GameObject.Find("PopWindows").GetComponent<UI_PopWindowsControl>();
            var sender = new Sender();
            int confirmed = 0, cancelled = 0;

            sender.SendMsgTipCom("保存成功", ShowStyleEnum.Center);
            sender.SendMsgTipCom(20116, ShowStyleEnum.IN);             // by language ID
            // Each tip is logged with its style in brackets before the text; the ID 20116 resolves
            // to the text asserted on the next line.
            Assert.Contains("[Center] 保存成功", logs);
            Assert.Contains("[IN] 创建成功", logs);
            Assert.Equal("创建成功", toast.GetComponentInChildren<TextMeshProUGUI>(true).text);

            sender.SendMsgTipCom(() => confirmed++, "确定删除？", () => cancelled++);
            var boxText = box.GetComponentInChildren<TextMeshProUGUI>(true);
            Assert.Equal("确定删除？", boxText.text);
            Assert.Equal((1f, true), (canvasGroup.alpha, canvasGroup.blocksRaycasts));
            // Confirm runs only the confirm action and closes the box, as the alpha dropping back
            // to 0 shows.
            Button(box, "confirmBtn").onClick.Invoke();
            Assert.Equal((1, 0), (confirmed, cancelled));
            Assert.Equal(0, canvasGroup.alpha);
            // The box text comes from language ID 20031, and only a confirm action is passed.
            sender.SendMsgTipCom(() => confirmed++, 20031);
            Button(box, "cancelBtn").onClick.Invoke();
            Assert.Equal((1, 0), (confirmed, cancelled));          // this box was given no cancel action

            SepLog.Log(LogCategory.Error, "读取失败");
            var window = (UI_DoubleSelectionWindow)popUps.doubleSelectionWindow;
            Assert.True(window.gameObject.activeSelf);
            Assert.Equal("读取失败", window.info.text);            // SepLog's custom type keeps the text as is
            popUps.DoubleSelectionWindow("删除后会丢失编辑数据", () => confirmed++, () => cancelled++, PopType.error);
            // With PopType.error the pop-up wraps the text in a colour tag, unlike the SepLog text
            // above.
            Assert.Equal("<color=#ff0000ff>删除后会丢失编辑数据</color>", window.info.text);
            // The group's second button is the cancel: the counts move to (1, 1) and the window
            // hides.
            window.buttonGroup.GetComponentsInChildren<Button>()[1].onClick.Invoke();
            Assert.Equal((1, 1), (confirmed, cancelled));
            Assert.False(window.gameObject.activeSelf);
            Application.logMessageReceivedThreaded -= onLog;
        }

        /// <summary>
        /// Reads one of the box's buttons by its field name, such as confirmBtn or cancelBtn.
        /// </summary>
        static Button Button(MsgBoxWindow box, string field) =>
            box.Get<Button>(field);
    }
}
