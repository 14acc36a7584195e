using System.IO;
using CameraVideo;
using Crosstales.FB;
using Tests.Framework;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Cameras
{
    /// <summary>Job 2: a path and the free camera recorded (start, pause, resume, stop) through the capture, the MP4 saved where chosen; the thumbnail.</summary>
    public class RecordingTests
    {
        [Fact]
        public void RecordingsPauseResumeAndTheirMoviesGoWhereChosen()
        {
            var ani = CameraScene.Boot();
            var camera = ani.transform;
            var saved = Path.Combine(Application.persistentDataPath, "saved");
            Directory.CreateDirectory(saved);
            camera.position = new Vector3(1.5f, 5, 1.5f);
            var path = CameraVideoSystem.AddCameraVideoData(out var uid);
            CameraVideoSystem.ChoseCameraVideoData(uid);
            camera.position = new Vector3(4.5f, 5, 1.5f);
            CameraVideoSystem.AddCameraData(uid);
            CameraVideoSystem.SaveData(false);

            var view = CameraScene.PropertyView(CameraScene.Window<CameraVideoPropertyView>());
            view.gameObject.SetActive(true);
            view.OnEnter(path);                                      // the first point is chosen
            var playTime = view.Get<TMP_InputField>("mCameraPlayTimeInputField");
            playTime.text = "2";
            playTime.onEndEdit.Invoke("2");
            Assert.Equal("00:00:12", view.Get<TextMeshProUGUI>("mCameraAllTimeText").text);
            view.OnClickSaveBtn();
            view.Get<TMP_Dropdown>("mResolutionDropdown").value = (int)Resolution._720P;

            // recording: 0.5 s to the first point, 2 s to the second, 10 s held there
            FileBrowser.Answer = Path.Combine(saved, "path.mp4");
            view.OnClickStartRecordBtn();
            Assert.Equal(CameraVideoState.Recording, path._State.Value);
            var capture = ani.GetComponent<RenderHeads.Media.AVProMovieCapture.CaptureFromCamera>();
            Assert.Equal(RenderHeads.Media.AVProMovieCapture.CaptureBase.Resolution.HD_1280x720, capture.CameraRenderResolution);
            EngineHost.Run(90);
            view.OnClickPauseRecordBtn();
            Assert.Equal(CameraVideoState.PausedRecording, path._State.Value);
            Assert.Equal("暂停中：00:00:01", view.Get<TextMeshProUGUI>("mRecordStateText").text);
            var held = camera.position;
            EngineHost.Run(120);
            Assert.Equal(held, camera.position);
            view.OnClickStartRecordBtn();
            Assert.Equal(CameraVideoState.Recording, path._State.Value);
            EngineHost.Run(60 + 600 - 3);                           // 1 s to go to the second point, 10 s held
            Assert.Equal(CameraVideoState.Recording, path._State.Value);
            Assert.False(File.Exists(FileBrowser.Answer));
            EngineHost.Run(4);                                       // each leg starts on the frame after the last
            Assert.Equal(new Vector3(4, 2, 1), camera.position);
            Assert.True(File.Exists(capture.LastFilePath));
            Assert.True(File.Exists(FileBrowser.Answer));
            Assert.Equal(CameraVideoState.Idle, path._State.Value);

            // the free camera from its window
            var free = CameraScene.Window<FreeCameraView>();
            free.OnEnter();
            var time = free.Get<TextMeshProUGUI>("mTotalTimeText");
            Assert.Equal("录制未开始", time.text);
            free.OnClickStartRecord();
            Assert.Equal(CameraRecordingType.Recording, ani.mCameraVideoState.Value);
            Assert.False(UIArch.Interface.SendQuery(new QueryAPI.QueryFreeCameraRecordIsIdle()).Result);
            EngineHost.Run(120);
            Assert.Equal("录制中:00:00:02", time.text);
            free.OnClickPauseRecord();
            Assert.Equal(CameraRecordingType.Pause, ani.mCameraVideoState.Value);
            EngineHost.Run(120);
            Assert.Equal("录制暂停：00:00:02", time.text);
            free.OnClickStartRecord();
            EngineHost.Run(60);
            Assert.Equal("录制中:00:00:03", time.text);
            FileBrowser.Answer = Path.Combine(saved, "free.mp4");
            free.OnClickStopRecord();
            Assert.True(File.Exists(FileBrowser.Answer));
            Assert.Equal(CameraRecordingType.Idle, ani.mCameraVideoState.Value);
            EngineHost.Run(30);
            Assert.False(free.gameObject.activeSelf);

            var png = Path.Combine(saved, "thumb.png");
            ani.Screenshot(png);
            var bytes = File.ReadAllBytes(png);
            Assert.Equal((448, 264), (BigEndian(bytes, 16), BigEndian(bytes, 20)));
        }

        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }
}
