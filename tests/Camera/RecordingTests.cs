using System;
using System.Collections.Generic;
using System.IO;
using Crosstales.FB;
using RenderHeads.Media.AVProMovieCapture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Cameras
{
    /// <summary>Job 2: a camera path and the free camera recorded from the editor's path page: the capture under Captures in the
    /// working directory, the movie saved where chosen, the captures cleared at the next start.</summary>
    public class RecordingTests
    {
        const string Editor = "pathInfoView/CameraVideoPropertyView/";
        static readonly string Captures = Path.Combine(Environment.CurrentDirectory, "Captures");

        static CaptureFromCamera Capture => Camera.main.GetComponent<CaptureFromCamera>();

        // the editor, in path editing, with the title bar's camera menu open
        static void CameraMenu()
        {
            Player.OpenEditor();
            Player.Find<Toggle>("TitleBar/Modes/SimPathEditorTog").isOn = true;
            Player.Find<Toggle>("TitleBar/AddCamera").isOn = true;
        }

        [Fact]
        public void ACameraPathIsRecordedIntoCapturesAndTheMovieSavedWhereChosen()
        {
            var tips = new List<string>();
            Application.LogCallback onLog = (text, _, _) => { if (text.StartsWith("[")) tips.Add(text); };
            Application.logMessageReceived += onLog;
            CameraMenu();
            Player.Press("TitleBar/AddCamera/AddCameraMenu/PathCameraBtn");       // a path from where the camera is, chosen
            Player.Press(Editor + "mStartRecordBtn");
            Assert.Equal("[WordAndPicInCenter] 路径未保存、正在播放或录制时无法开始录制", tips[^1]);   // not saved yet
            Application.logMessageReceived -= onLog;
            Player.Press(Editor + "SaveBtn");
            Player.Find<TMP_Dropdown>(Editor + "mResolutionDropdown").value = (int)Resolution._1080P;

            Player.Press(Editor + "mStartRecordBtn");
            var state = Player.Find<TextMeshProUGUI>(Editor + "mRecordStateText");
            Assert.Equal(Captures, Path.GetDirectoryName(Capture.LastFilePath));
            Assert.Contains("1920x1080", Capture.LastFilePath);
            EngineHost.Run(60);
            Assert.Equal("录制中：00:00:01", state.text);
            Player.Press(Editor + "mPauseRecordBtn");
            Assert.Equal("暂停中：00:00:01", state.text);
            EngineHost.Run(60);
            Assert.Equal("暂停中：00:00:01", state.text);                          // the clock holds while paused
            Player.Press(Editor + "mStartRecordBtn");                              // resumed: 0.5 s to the point, 10 s held there
            FileBrowser.Answer = Path.Combine(Application.persistentDataPath, "path.mp4");
            EngineHost.Run(660);
            Assert.True(File.Exists(FileBrowser.Answer), "the movie was not saved where chosen");
            Assert.True(File.Exists(Capture.LastFilePath));

            Player.Restart();                                                      // the next start clears the captures
            Assert.False(Directory.Exists(Captures));
        }

        [Fact]
        public void TheFreeCameraRecordsUntilStoppedAndTheMovieIsSavedWhereChosen()
        {
            CameraMenu();
            Player.Press("TitleBar/AddCamera/AddCameraMenu/FreeCameraBtn");
            var free = Player.UI.UiRoot.transform.Find("FreeCameraView");
            free.Find("StartBtn").GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(120);
            Assert.Equal("录制中:00:00:02", free.Find("mTotalTimeText").GetComponent<TextMeshProUGUI>().text);
            FileBrowser.Answer = Path.Combine(Application.persistentDataPath, "free.mp4");
            free.Find("StopBtn").GetComponent<Button>().onClick.Invoke();
            Assert.True(File.Exists(FileBrowser.Answer));
            Assert.Equal(Captures, Path.GetDirectoryName(Capture.LastFilePath));
        }
    }
}
