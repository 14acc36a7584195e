using System.Collections.Generic;
using System.IO;
using System.Linq;
using CameraVideo;
using Newtonsoft.Json;
using Tests.Framework;
using TMPro;
using UI.UIEvents;
using UnityEngine;
using Xunit;

namespace Tests.Cameras
{
    /// <summary>Job 1: camera flight paths: key points added and removed, played on the loop, saved and read back, deleted.</summary>
    public class CameraPathTests
    {
        [Fact]
        public void APathIsBuiltPlayedSavedReadBackAndDeletedFromItsViews()
        {
            var camera = CameraScene.Boot().transform;
            var box = CameraScene.MessageBox();
            var list = CameraScene.Window<CameraVideoListScrollView>();
            Prefabs.Fill(list.Get<CameraVideoCellView>("cellViewPrefab"));
            var editor = CameraScene.PropertyView(list.Get<CameraVideoPropertyView>("mCurSelectCameraVideoPropertyView"));
            list.gameObject.SetActive(true);
            editor.gameObject.SetActive(false);
            list.OnEnter(true);

            camera.position = new Vector3(3.5f, 5, -4.5f);
            new GameObject("cameras").AddComponent<UICameraChangeView>().OnAddCameraBtnClick(0);   // a new path, its first point where the camera is
            var uid = Assert.Single(CameraVideoSystem.GetList());
            var path = CameraVideoSystem.GetCameraVideoData(uid);
            var cell = (CameraVideoCellView)list.Scroller.GetCellViewAtDataIndex(0);
            Assert.Same(path, cell.CurModel);
            Assert.True(path._Selected.Value);
            Assert.True(editor.gameObject.activeSelf);
            Assert.Equal(path.PathName.Value, editor.Get<TMP_InputField>("mCameraNameInputField").text);
            camera.position = new Vector3(6.5f, 5, 2.5f);
            editor.OnClickAddCameraPointBtn();
            camera.position = new Vector3(-2.5f, 5, 8.5f);
            editor.OnClickAddCameraPointBtn();
            editor.OnClickDealPathPointBtn();                                    // the chosen (last) point, once confirmed
            CameraScene.Confirm(box);
            Assert.Equal(new[] { new Vector3Int(300, 200, -400), new Vector3Int(600, 200, 200) }, path.CameraDataList.Select(p => p.Position));
            UIArch.Interface.SendEvent(new OnChoseCameraDataEvent { index = 0 });    // the first point clicked in the scene
            var playTime = editor.Get<TMP_InputField>("mCameraPlayTimeInputField");
            Assert.Equal("10", playTime.text);
            playTime.onEndEdit.Invoke("2");
            Assert.Equal(CameraVideoState.Changed, path._State.Value);
            editor.OnClickSaveBtn();
            Assert.Equal(CameraVideoState.Idle, path._State.Value);
            var file = CameraScene.PathFolder + uid + ".json";
            Assert.True(File.Exists(file));

            camera.position = Vector3.zero;
            cell.OnPlayBtnClick();                                               // legs: 0.5 s, then the first point's 2 s
            Assert.Equal(CameraVideoState.Play, path._State.Value);
            Assert.True(cell.Get<GameObject>("stopBtn").activeSelf);
            EngineHost.Run(29);
            Assert.NotEqual(new Vector3(3, 2, -4), camera.position);
            EngineHost.Run(1);
            Assert.Equal(new Vector3(3, 2, -4), camera.position);
            EngineHost.Run(118);
            Assert.Equal(CameraVideoState.Play, path._State.Value);
            EngineHost.Run(3);                                                   // the next leg starts on the frame after
            Assert.Equal(new Vector3(6, 2, 2), camera.position);
            Assert.Equal(CameraVideoState.Idle, path._State.Value);

            list.OnEnter(false);
            EventManager.Instance.TriggerEvent(EventManager.EventEnum.CompleteLoadSceneProject, null);   // the scene opened again
            list.OnEnter(true);
            cell = (CameraVideoCellView)list.Scroller.GetCellViewAtDataIndex(0);
            Assert.NotSame(path, cell.CurModel);
            Assert.Equal(path.PathName.Value, cell.CurModel.PathName.Value);
            Assert.Equal(new[] { (new Vector3Int(300, 200, -400), 2), (new Vector3Int(600, 200, 200), 10) },
                cell.CurModel.CameraDataList.Select(p => (p.Position, p.NextTime)));

            cell.OnDelBtnClick();
            CameraScene.Confirm(box);
            Assert.False(File.Exists(file));
            Assert.Empty(CameraVideoSystem.GetList());
            Assert.Equal(0, list.GetNumberOfCells(list.Scroller));
        }

        [Fact]
        public void OnlyThePathsOfTheOpenSceneAreReadEachOnceAndABrokenFileIsSkipped()
        {
            CameraScene.Boot();
            var logs = new List<string>();
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            var scene = GlobalConfig.SceneName.Value;                          // the open scene's name
            string PathJson(string uid, string scene, params int[] nextTimes) => JsonConvert.SerializeObject(new CameraVideoData
            {
                uid = uid, ProjName = scene,
                CameraDataList = nextTimes.Select((t, i) => new CameraData { Position = new Vector3Int(100 * i, 200, 0), NextTime = t }).ToList(),
            });
            File.WriteAllText(CameraScene.PathFolder + "a.json", PathJson("a", scene, 3, 4, 5));
            File.WriteAllText(CameraScene.PathFolder + "a-copy.json", PathJson("a", scene, 3, 4, 5));
            File.WriteAllText(CameraScene.PathFolder + "b.json", PathJson("b", scene + "-另一个", 3));
            File.WriteAllText(CameraScene.PathFolder + "c.json", "{ not json");
            Application.logMessageReceivedThreaded += onLog;
            CameraVideoSystem.OnLoadProject();
            Application.logMessageReceivedThreaded -= onLog;

            Assert.Equal(new[] { "a" }, CameraVideoSystem.GetList());
            Assert.Equal(12, CameraVideoSystem.GetAllTime("a"));
            Assert.True(CameraVideoSystem.IsAllIdle());
            Assert.Equal(new[] { "读取文件失败：" + Path.GetFullPath(CameraScene.PathFolder + "c.json") }, logs.Where(l => l.StartsWith("读取文件失败")));
        }
    }
}
