/*
 * Drives the editor through Player and the EngineHost frame loop to test camera flight paths end
 * to end. The first test builds a path from the camera's position and saves it as uid.json under
 * GlobalData._CameraVideoPath. It then plays the path through each point back to Idle and deletes
 * it along with its file. The second test writes files into that folder directly and checks what
 * CameraVideoSystem.OnLoadProject keeps and logs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CameraVideo;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Cameras
{
    /// <summary>Job 1: camera flight paths from the editor's path page: key points added and removed, played on the loop,
    /// saved, deleted; the open scene's saved paths read back.</summary>
    public class CameraPathTests
    {
        const string List = "pathInfoView/CameraVideoListScrollView/";
        const string Editor = "pathInfoView/CameraVideoPropertyView/";

        /// <summary>
        /// Presses OK on the message box; the deletes below only take effect after this press.
        /// </summary>
        static void Confirm() => Player.UI.UiRoot.transform.Find("MsgBoxWindow/confirmBtn").GetComponent<Button>().onClick.Invoke();

        // the key that slides the camera sideways, held for some frames
        static void Slide(KeyCode key, int frames)
        {
            Input.SetKey(key, true);
            EngineHost.Run(frames);
            Input.SetKey(key, false);
            EngineHost.Step();
        }

        [Fact]
        public void APathIsBuiltPlayedSavedAndDeletedFromThePathPage()
        {
            Player.OpenEditor();
            var camera = GameGizmos.Instance.MainCamera.transform;
            Player.Find<Toggle>("TitleBar/Modes/SimPathEditorTog").isOn = true;
            Player.Find<Toggle>("TitleBar/AddCamera").isOn = true;
            Player.Press("TitleBar/AddCamera/AddCameraMenu/PathCameraBtn");    // a new path, its first point where the camera is
            // Assert.Single both checks that exactly one path exists and returns its uid.
            var uid = Assert.Single(CameraVideoSystem.GetList());
            var path = CameraVideoSystem.GetCameraVideoData(uid);
            Assert.True(path._Selected.Value);
            Assert.True(Player.Find<Transform>("pathInfoView/CameraVideoPropertyView").gameObject.activeSelf);
            Assert.Equal(path.PathName.Value, Player.Find<TMP_InputField>(Editor + "mCameraNameInputField").text);
            EngineHost.Step();
            var start = camera.position;
            // The camera is moved first so that the points added next differ from the path's first
            // one.
            Slide(KeyCode.D, 60);
            Assert.NotEqual(start, camera.position);
            Player.Press(Editor + "AddPointBtn");
            Player.Press(Editor + "AddPointBtn");
            Player.Press(Editor + "DelPointBtn");                                 // the chosen (last) point, once confirmed
            Confirm();
            // One point came with the path, two were added and one removed, so 1 + 2 - 1 = 2. The
            // first point dates from before the slide and the second from after it.
            Assert.Equal(2, path.CameraDataList.Count);
            Assert.NotEqual(path.CameraDataList[0].Position, path.CameraDataList[1].Position);

            // the first point chosen in the list, its time typed; saved to the scene's camera path file
            EngineHost.Step();
            Player.Press(Editor + "mScroller/Container/CameraPointCell(Clone)/Point0");
            Player.Type(Editor + "mCameraPlayTimeInputField", "2");
            // Typing alone marks the path Changed and shows the unsaved flag; only saving returns
            // it to Idle.
            Assert.Equal(CameraVideoState.Changed, path._State.Value);
            Assert.True(Player.Find<Transform>(Editor + "mUnSaveFlag").gameObject.activeSelf);
            Player.Press(Editor + "SaveBtn");
            Assert.Equal(CameraVideoState.Idle, path._State.Value);
            var file = GlobalData._CameraVideoPath + uid + ".json";
            var saved = JsonConvert.DeserializeObject<CameraVideoData>(File.ReadAllText(file));
            // The typed 2 went to the first point; the second point keeps 10.
            Assert.Equal(new[] { 2, 10 }, saved.CameraDataList.Select(p => p.NextTime));

            // played from its row: the camera flies to the first point (0.5 s), stays its 2 s, then on to the second
            var row = List + "Scroller/Container/CameraVideoCell(Clone)/";
            Player.Press(row + "playBtn");
            Assert.Equal(CameraVideoState.Play, path._State.Value);
            Assert.True(Player.Find<Transform>(row + "stopBtn").gameObject.activeSelf);
            // Stored positions are in hundredths of a unit, so (150, 200, 0) is the world position
            // (1.5, 2, 0).
            Vector3 At(CameraData point) => new Vector3(point.Position.x, point.Position.y, point.Position.z) / 100;
            // Vector3 == tolerates differences under 1e-5, so a camera interpolated onto the point
            // still matches.
            Assert.True(EngineHost.RunUntil(() => camera.position == At(path.CameraDataList[0]), 60));
            Assert.True(EngineHost.RunUntil(() => camera.position == At(path.CameraDataList[1]), 200));
            // Play ends by itself after the last point, and the stop button hides again.
            Assert.True(EngineHost.RunUntil(() => path._State.Value == CameraVideoState.Idle, 60));
            Assert.False(Player.Find<Transform>(row + "stopBtn").gameObject.activeSelf);

            // deleted from its row, once confirmed: its file goes
            Player.Press(row + "DelBtn");
            Confirm();
            Assert.False(File.Exists(file));
            Assert.Empty(CameraVideoSystem.GetList());
            Assert.Null(Player.Find<Transform>(List + "Scroller/Container").GetComponentInChildren<CameraVideoCellView>());
        }

        [Fact]
        public void OnlyThePathsOfTheOpenSceneAreReadEachOnceAndABrokenFileIsSkipped()
        {
            Player.OpenEditor();
            var logs = new List<string>();
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            var scene = GlobalConfig.SceneName.Value;                          // the open scene's name
            // Writes one point per time given, the i-th at (100 * i, 200, 0) with NextTime t.
            string PathJson(string uid, string scene, params int[] nextTimes) => JsonConvert.SerializeObject(new CameraVideoData
            {
                uid = uid, ProjName = scene,
                CameraDataList = nextTimes.Select((t, i) => new CameraData { Position = new Vector3Int(100 * i, 200, 0), NextTime = t }).ToList(),
            });
            var folder = GlobalData._CameraVideoPath;
            // Four files: a; a copy repeating a's uid; b, which names another scene; and c, which
            // is not JSON.
            File.WriteAllText(folder + "a.json", PathJson("a", scene, 3, 4, 5));
            File.WriteAllText(folder + "a-copy.json", PathJson("a", scene, 3, 4, 5));
            File.WriteAllText(folder + "b.json", PathJson("b", scene + "-另一个", 3));
            File.WriteAllText(folder + "c.json", "{ not json");
            // The handler is subscribed only around the load, so unrelated messages are not
            // collected.
            Application.logMessageReceivedThreaded += onLog;
            CameraVideoSystem.OnLoadProject();
            Application.logMessageReceivedThreaded -= onLog;

            // Only a is listed, and only once: b's scene differs, c fails to parse, and the copy
            // repeats a's uid.
            Assert.Equal(new[] { "a" }, CameraVideoSystem.GetList());
            // 12 = 3 + 4 + 5, the times written for a.
            Assert.Equal(12, CameraVideoSystem.GetAllTime("a"));
            Assert.True(CameraVideoSystem.IsAllIdle());
            // Exactly one log line carries that prefix, and it names c.json by its full path; the
            // load carried on past it without throwing.
            Assert.Equal(new[] { "读取文件失败：" + Path.GetFullPath(folder + "c.json") }, logs.Where(l => l.StartsWith("读取文件失败")));
        }
    }
}
