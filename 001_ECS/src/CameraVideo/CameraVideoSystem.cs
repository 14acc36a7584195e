/*
 * Keeps the project's camera-path sequences in a static cache keyed by uid, loads them from JSON
 * files in the camera video directory, and writes them back when the project is saved. Each
 * sequence holds an ordered list of camera points whose positions are stored in hundredths of a
 * world unit. Each point gets a scene entity, and a line renderer joins the points. Editing works
 * on the sequence in currentUid and the point in currentCameraIndex, with a copied backup in
 * CurrentData that CancelSaveData restores. Playback and recording go through OnPlayUid, CameraAni
 * and the sequence's _State. OnInit must run first so that project load and save events reach the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ECS;
using Newtonsoft.Json;
using SyvoZo;
using UI;
using UI.UIEvents;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace CameraVideo
{
    /// <summary>
    /// All state is static, so one set of selection, playback and cache values serves the whole
    /// application. A project load replaces the cache but leaves currentUid, CurrentData and
    /// OnPlayUid as they were.
    /// </summary>
    public static class CameraVideoSystem
    {
        /// <summary>
        /// Fetched lazily from the Coordinator by each method that needs it, so it stays null until
        /// first use.
        /// </summary>
        private static InteractionsSystem _interactionsSystem;

        //当前选中的视频序列的Uid
        private static string currentUid;

        //当前视频数据的备份
        private static CameraVideoData CurrentData;

        //当前选中的视频的路径
        private static string currentPath;

        //当前正在播放的视频序列的Uid
        private static string OnPlayUid;

        //缓存的所有视频数据
        private static Dictionary<string, CameraVideoData> m_CameraDataDic = new Dictionary<string, CameraVideoData>();
        /// <summary>
        /// One line renderer per sequence uid. Entries are created by UpdateLineRenderer or
        /// ClearLineRenderer and destroyed with their GameObject in OnDestroyCamera and
        /// RemoveCameraVideoData.
        /// </summary>
        private static Dictionary<string, LineRenderer> m_LineRenderer = new Dictionary<string, LineRenderer>();
        /// <summary>
        /// Holds the position and rotation subscriptions of the single camera point bound by
        /// BindEvent. Clearing it before each bind means only one point mirrors its transform into
        /// its data at a time.
        /// </summary>
        private static CompositeDisposable mDisposable = new CompositeDisposable();
        /// <summary>
        /// Holds the PathName subscription of the sequence last passed to BindDataEvent, and is
        /// cleared on each new bind.
        /// </summary>
        private static CompositeDisposable mDataDisposable = new CompositeDisposable();

        /// <summary>
        /// Registers the project lifecycle handlers. Load and create both tear down camera entities
        /// and line renderers before reading the sequence files, so objects from the previous scene
        /// do not remain beside the new cache. A plain save writes every sequence (allSave is
        /// true). Save-by-file-name passes its argument to SaveData(object), which stamps that name
        /// as the project of every sequence.
        /// </summary>
        public static void OnInit()
        {
            //保存项目的监听
            EventManager.Instance.Register(EventManager.EventEnum.SaveTheProject, _ => { SaveData(true); });
            //场景读取项目时的监听
            EventManager.Instance.Register(EventManager.EventEnum.CompleteLoadSceneProject, _ =>
            {
                OnDestroyCamera();
                OnLoadProject();
            });
            EventManager.Instance.Register(EventManager.EventEnum.SaveTheProjectByFileName, a => { SaveData(a); });
            //场景创建项目时的监听
            EventManager.Instance.Register(EventManager.EventEnum.CompleteCreateSceneProject, _ =>
            {
                OnDestroyCamera();
                OnLoadProject();
            });
            try
            {
                // Deletes the Captures folder under the working directory at startup, together
                // with its contents. A failure is only logged, so initialization continues.
                if (Directory.Exists(Environment.CurrentDirectory + "/Captures/"))
                {
                    Directory.Delete(Environment.CurrentDirectory + "/Captures/", true);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        //场景卸载时销毁场景内的相机物体
        private static void OnDestroyCamera()
        {
            // A renderer whose object Unity has already destroyed compares equal to null and is
            // skipped.
            foreach (var line in m_LineRenderer.Values)
            {
                if (line != null)
                {
                    UnityEngine.Object.Destroy(line.gameObject);
                }
            }

            m_LineRenderer.Clear();

            if (_interactionsSystem == null)
            {
                _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
            }

            if (_interactionsSystem.Entities.Count == 0)
            {
                return;
            }

            // Camera point entities are those created with ModelTableID "65" by AddCameraData.
            // ToList takes a snapshot first, so DestroyEntity runs over a fixed list rather than
            // the live collection.
            var entities = _interactionsSystem.Entities.Values.Where(x => x.Owner.ModelTableID == "65").ToList();
            if (entities != null && entities.Count > 0)
            {
                for (var i = 0; i < entities.Count; i++)
                {
                    Coordinator.Instance.DestroyEntity(entities[i].Owner);
                }
            }
        }

        //加载项目预备
        public static void OnLoadProject()
        {
            OnReadConfig();
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        private static void OnReadConfig()
        {
            // A missing directory is created and nothing is loaded, since a new directory holds no
            // files.
            if (!Directory.Exists(GlobalData._CameraVideoPath))
            {
                Directory.CreateDirectory(GlobalData._CameraVideoPath);
                return;
            }

            var directoryInfo = new DirectoryInfo(GlobalData._CameraVideoPath);
            var infos = directoryInfo.GetFileSystemInfos();
            // The cache is replaced as a whole. The scene objects of earlier points were already
            // destroyed by OnDestroyCamera in the load and create handlers.
            m_CameraDataDic = new Dictionary<string, CameraVideoData>();
            foreach (var fileInfo in infos)
            {
                //检查文件是什么类型
                if (fileInfo is DirectoryInfo)
                {
                    continue; //表示该项是个文件夹，只处理文件
                }

                Console.WriteLine(fileInfo.FullName);
                try
                {
                    // Each file must hold one serialized sequence. It is kept only if parsing
                    // yields an object, its uid is not cached yet, and its ProjName matches the
                    // current scene name; on duplicate uids the first file read wins. A file whose
                    // ProjName is null throws inside Equals and lands in the catch alongside
                    // unreadable files.
                    var cameraData =
                        JsonConvert.DeserializeObject<CameraVideoData>(File.ReadAllText(fileInfo.FullName));
                    if (cameraData != null && !m_CameraDataDic.ContainsKey(cameraData.uid) &&
                        cameraData.ProjName.Equals(GlobalConfig.SceneName.Value))
                    {
                        // Selection and state are reset, so a sequence saved while edited or
                        // recording starts out unselected and Idle.
                        cameraData._Selected.Value = false;
                        cameraData._State.Value = CameraVideoState.Idle;
                        m_CameraDataDic.Add(cameraData.uid, cameraData);
                    }
                }
                catch (Exception)
                {
                    Debug.Log("读取文件失败：" + fileInfo.FullName);
                }
            }
        }

        /// <summary>
        /// Reports whether no sequence is playing, recording, changed or otherwise busy. A null or
        /// empty cache counts as all idle.
        /// </summary>
        public static bool IsAllIdle()
        {
            if (m_CameraDataDic == null)
            {
                return true;
            }

            foreach (var videoData in m_CameraDataDic.Values)
            {
                if (videoData._State.Value != CameraVideoState.Idle)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Decides whether uid may be selected. It returns true when every sequence is Idle, or
        /// when the first non-Idle sequence met while enumerating is uid itself. Any other non-Idle
        /// sequence found first gives false. Unlike IsAllIdle, a null cache yields false.
        /// </summary>
        public static bool IsChoseAllIdle(string uid)
        {
            if (m_CameraDataDic == null)
            {
                return false;
            }

            foreach (var videoData in m_CameraDataDic.Values)
            {
                if (videoData._State.Value != CameraVideoState.Idle)
                {
                    if (videoData.uid.Equals(uid))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Positions are stored in hundredths of a world unit, so (150, 200, -320) becomes (1.5,
        /// 2.0, -3.2). The move always takes 0.5 and starts with RecordOrigin, like the other
        /// camera moves here.
        /// </summary>
        public static void MoveToCameraPos(CameraData data)
        {
            if (data == null)
            {
                return;
            }

            CameraAni.Instance.RecordOrigin();
            Vector3 pos = new Vector3(data.Position.x / 100.0f, data.Position.y / 100.0f, data.Position.z / 100.0f);
            CameraAni.Instance.MoveOnTarget(pos, data.Rotation, 0.5f, null);
        }

        /// <summary>
        /// 根据uid 播放相机动画序列
        /// </summary>
        /// <param name="uid"></param>
        public static bool PlayCameraPathList(string uid)
        {
            // Returns false for an empty uid, an unknown uid or a sequence with no points. On
            // success the sequence turns Play and OnPlayUid names it, so OnCompleteAni can later
            // reset it.
            if (string.IsNullOrEmpty(uid))
            {
                return false;
            }

            if (!m_CameraDataDic.ContainsKey(uid))
            {
                return false;
            }

            CameraVideoData data = m_CameraDataDic[uid];
            if (data.CameraDataList.Count <= 0)
            {
                return false;
            }

            // RecordOrigin is called before the path starts, as before every camera move in this
            // class.
            CameraAni.Instance.RecordOrigin();
            //填入计算好的移动过程
            List<AnimationData> pathData = new List<AnimationData>();
            // Keyframe times come from the points: the first keyframe gets a fixed 0.5 and each
            // later one gets the NextTime of the point before it. With NextTime values 3, 4, 5 the
            // times are 0.5, 3, 4, so the last point's NextTime is not used in playback.
            for (int i = 0; i < data.CameraDataList.Count; i++)
            {
                var d = data.CameraDataList[i];
                AnimationData nextAni = new AnimationData();
                nextAni.pos = new Vector3(d.Position.x / 100.0f, d.Position.y / 100.0f, d.Position.z / 100.0f);
                nextAni.rotation = d.Rotation;
                if (i == 0)
                {
                    nextAni.time = 0.5f;
                }
                else if (i > 0 && i < data.CameraDataList.Count)
                {
                    nextAni.time = data.CameraDataList[i - 1].NextTime;
                }

                pathData.Add(nextAni);
            }

            // The completion callback goes through OnCompleteAni, which returns the sequence to
            // Idle. The Play state is set only after the path has been handed to CameraAni.
            CameraAni.Instance.PlayOnAniPath(pathData, () => { OnCompleteAni(); });
            data._State.Value = CameraVideoState.Play;
            OnPlayUid = uid;
            return true;
        }

        /// <summary>
        /// 根据摄像机动画序列开始录制
        /// </summary>
        /// <param name="uid"></param>
        public static bool StartRecording(string uid, Resolution resolution)
        {
            Debug.Log("开始录制：" + uid);
            if (string.IsNullOrEmpty(uid))
            {
                return false;
            }

            if (!m_CameraDataDic.ContainsKey(uid))
            {
                return false;
            }

            // The path line and camera models are hidden before recording, so they are not
            // rendered into the capture. This happens before the empty-list check, so a false
            // return for a sequence without points still leaves them hidden.
            ShowOrCloseLine(uid, false);
            CameraVideoData data = m_CameraDataDic[uid];
            ShowOrhideCameraVideoData(data, false);
            if (data.CameraDataList.Count <= 0)
            {
                return false;
            }

            CameraAni.Instance.RecordOrigin();
            //填入计算好的移动过程
            List<AnimationData> pathData = new List<AnimationData>();
            // Keyframes are built as in PlayCameraPathList, plus one extra keyframe repeating the
            // last point with that point's own NextTime. With NextTime 3, 4, 5 the times are 0.5,
            // 3, 4, 5, summing to 12.5, while GetAllTime reports 12.
            for (int i = 0; i < data.CameraDataList.Count; i++)
            {
                var d = data.CameraDataList[i];
                AnimationData nextAni = new AnimationData();
                nextAni.pos = new Vector3(d.Position.x / 100.0f, d.Position.y / 100.0f, d.Position.z / 100.0f);
                nextAni.rotation = d.Rotation;
                if (i == 0)
                {
                    nextAni.time = 0.5f;
                }
                else if (i > 0 && i < data.CameraDataList.Count)
                {
                    nextAni.time = data.CameraDataList[i - 1].NextTime;
                }

                pathData.Add(nextAni);

                if (i == data.CameraDataList.Count - 1)
                {
                    AnimationData lastAni = new AnimationData();
                    lastAni.pos = new Vector3(d.Position.x / 100.0f, d.Position.y / 100.0f, d.Position.z / 100.0f);
                    lastAni.rotation = d.Rotation;
                    lastAni.time = data.CameraDataList[i].NextTime;
                    pathData.Add(lastAni);
                }
            }

            Debug.Log("计算完成，执行相机脚本");
            // The completion callback is OnCompleteAniRecording, which picks up the output file.
            // The state becomes Recording and OnPlayUid names the sequence for pause and
            // completion.
            CameraAni.Instance.PlayOnAniPathRecording(pathData, resolution, () => { OnCompleteAniRecording(); });
            data._State.Value = CameraVideoState.Recording;
            OnPlayUid = uid;
            return true;
        }

        /// <summary>
        /// 停止录制
        /// </summary>
        public static void StopRecording()
        {
            // Only tells CameraAni to stop; nothing here changes the sequence state or OnPlayUid.
            CameraAni.Instance.StopRecording();
        }

        /// <summary>
        /// 暂停录制
        /// </summary>
        /// <param name="isPaused"></param>
        public static void PausedRecording(bool isPaused)
        {
            // Acts on the sequence in OnPlayUid. While paused, the path line and camera models are
            // shown and the state is PausedRecording. Resuming hides them again and returns to
            // Recording before CameraAni is told.
            if (string.IsNullOrEmpty(OnPlayUid))
            {
                return;
            }

            if (!m_CameraDataDic.ContainsKey(OnPlayUid))
            {
                return;
            }

            CameraVideoData data = m_CameraDataDic[OnPlayUid];
            if (data.CameraDataList.Count <= 0)
            {
                return;
            }

            ShowOrCloseLine(OnPlayUid, isPaused);
            ShowOrhideCameraVideoData(data, isPaused);
            if (isPaused)
            {
                data._State.Value = CameraVideoState.PausedRecording;
            }
            else
            {
                data._State.Value = CameraVideoState.Recording;
            }

            CameraAni.Instance.OnPauseRecording(isPaused);
        }

        //执行摄像机动画序列完毕，开始导出视频
        public static async void OnCompleteAniRecording()
        {
            // Runs as the recording completion callback. It keeps CameraAni's output file path in
            // currentPath for SaveMp4 or CancelSaveRecording, marks the sequence
            // RecordingComplete, and shows the line and models that StartRecording hid.
            if (string.IsNullOrEmpty(OnPlayUid))
            {
                return;
            }

            if (!m_CameraDataDic.ContainsKey(OnPlayUid))
            {
                return;
            }

            CameraVideoData data = m_CameraDataDic[OnPlayUid];
            if (data.CameraDataList.Count <= 0)
            {
                return;
            }

            currentPath = CameraAni.Instance.filepath;
            data._State.Value = CameraVideoState.RecordingComplete;

            ShowOrCloseLine(OnPlayUid, true);
            ShowOrhideCameraVideoData(data, true);
        }

        //取消保存视频
        public static void CancelSaveRecording()
        {
            // Requires the recorded file to still exist. The sequence in OnPlayUid goes back to
            // Idle while the file itself stays on disk.
            if (string.IsNullOrEmpty(currentPath))
            {
                return;
            }

            if (!File.Exists(currentPath))
            {
                return;
            }

            if (!m_CameraDataDic.ContainsKey(OnPlayUid))
            {
                return;
            }

            m_CameraDataDic[OnPlayUid]._State.Value = CameraVideoState.Idle;
        }

        //保存视频
        public static bool SaveMp4(string path)
        {
            // Returns false when no recorded file exists. An empty target path is treated as a
            // cancel and still returns true.
            if (string.IsNullOrEmpty(currentPath))
            {
                return false;
            }

            if (!File.Exists(currentPath))
            {
                return false;
            }

            if (string.IsNullOrEmpty(path))
            {
                CancelSaveRecording();
                return true;
            }

            //拷贝当前文件到指定文件夹
            File.Copy(currentPath, path, true);
            if (string.IsNullOrEmpty(OnPlayUid))
            {
                return false;
            }

            if (!m_CameraDataDic.ContainsKey(OnPlayUid))
            {
                return false;
            }

            CameraVideoData data = m_CameraDataDic[OnPlayUid];
            if (data.CameraDataList.Count <= 0)
            {
                return false;
            }

            data._State.Value = CameraVideoState.Idle;
            return true;
        }

        public static void StopCameraPathAni()
        {
            // The playing sequence is set to Idle first, then CameraAni's playback is closed.
            OnCompleteAni();
            CameraAni.Instance.ClosePlay();
        }

        //执行摄像机动画序列完毕
        public static void OnCompleteAni()
        {
            // Completion callback of PlayCameraPathList and part of StopCameraPathAni. It sets the
            // sequence Idle but leaves OnPlayUid set.
            if (string.IsNullOrEmpty(OnPlayUid))
            {
                return;
            }

            if (!m_CameraDataDic.ContainsKey(OnPlayUid))
            {
                return;
            }

            CameraVideoData data = m_CameraDataDic[OnPlayUid];
            if (data.CameraDataList.Count <= 0)
            {
                return;
            }

            data._State.Value = CameraVideoState.Idle;
        }

        //移动相机到目标点
        public static void MoveToCameraPos(string uid, int index, Action onFinish = null)
        {
            // Moves to one point of any sequence, using the duration that point gets in playback:
            // 0.5 for index 0, otherwise the previous point's NextTime. For example, index 2 with
            // NextTime 3, 4, 5 takes 4. The point is flagged selected; an index at or past the end
            // does nothing, and onFinish is passed on to CameraAni.
            if (string.IsNullOrEmpty(uid))
            {
                return;
            }

            if (m_CameraDataDic == null)
            {
                return;
            }

            if (m_CameraDataDic.ContainsKey(uid))
            {
                CameraVideoData data = m_CameraDataDic[uid];
                if (data.CameraDataList != null && data.CameraDataList.Count > index)
                {
                    var cameraData = data.CameraDataList[index];
                    cameraData._Selected.Value = true;
                    float time = index > 0 ? data.CameraDataList[index - 1].NextTime : 0.5f;
                    CameraAni.Instance.RecordOrigin();
                    Vector3 pos = new Vector3(cameraData.Position.x / 100.0f, cameraData.Position.y / 100.0f, cameraData.Position.z / 100.0f);
                    CameraAni.Instance.MoveOnTarget(pos, cameraData.Rotation, time, onFinish);
                }
            }
        }

        //移动相机到目标点
        public static void MoveToCameraPos(int index)
        {
            // Same move within the selected sequence, but always 0.5 and without a completion
            // callback.
            if (string.IsNullOrEmpty(currentUid))
            {
                return;
            }

            if (m_CameraDataDic == null)
            {
                return;
            }

            if (m_CameraDataDic.ContainsKey(currentUid))
            {
                CameraVideoData data = m_CameraDataDic[currentUid];
                if (data.CameraDataList != null && data.CameraDataList.Count > index)
                {
                    var cameraData = data.CameraDataList[index];
                    cameraData._Selected.Value = true;
                    CameraAni.Instance.RecordOrigin();
                    Vector3 pos = new Vector3(cameraData.Position.x / 100.0f, cameraData.Position.y / 100.0f, cameraData.Position.z / 100.0f);
                    CameraAni.Instance.MoveOnTarget(pos, cameraData.Rotation, 0.5f, null);
                }
            }
        }

        /// <summary>
        /// The subscriptions write the entity's transform back into the point's data, with Position
        /// going to Position and EulerAngles to Rotation. isFrist is raised, so the first
        /// ChangedCurrentData call after binding is swallowed instead of marking the sequence
        /// Changed.
        /// </summary>
        public static void BindEvent(CameraData data)
        {
            mDisposable.Clear();
            isFrist = true;
            data.transformComponent.Position.Subscribe(a => { data.Position = a; }).AddTo(mDisposable);
            isFrist = true;
            data.transformComponent.EulerAngles.Subscribe(a => { data.Rotation = a; }).AddTo(mDisposable);
        }

        /// <summary>
        /// Any PathName notification marks the bound sequence Changed. ChoseCameraVideoData writes
        /// back the state it saved before binding, which undoes the effect of a notification
        /// delivered during the bind.
        /// </summary>
        public static void BindDataEvent(CameraVideoData data)
        {
            mDataDisposable.Clear();
            data.PathName.Subscribe(_ => { data._State.Value = CameraVideoState.Changed; }).AddTo(mDataDisposable);
        }

        /// <summary>
        /// Reacts to an entity picked through its transform. Only camera point entities
        /// (ModelTableID "65") of the selected sequence count. Every other point model in that
        /// sequence goes to the "Model" layer, the matching one goes to "Outline", and the UI
        /// receives its index. currentCameraIndex is not updated here.
        /// </summary>
        public static void ChoseCameraEntity(TransformComponent component)
        {
            if (component == null)
            {
                return;
            }

            var entity = component.Owner;
            if (entity != null)
            {
                var obj = entity;
                if (obj == null)
                {
                    return;
                }

                if (obj.ModelTableID != "65")
                {
                    return;
                }

                if (string.IsNullOrEmpty(currentUid))
                {
                    return;
                }

                if (!m_CameraDataDic.ContainsKey(currentUid))
                {
                    return;
                }

                CameraVideoData data = m_CameraDataDic[currentUid];
                for (int i = 0; i < data.CameraDataList.Count; i++)
                {
                    var ObjData = data.CameraDataList[i];
                    int index = i;
                    if (ObjData.CameraObj == null)
                    {
                        continue;
                    }

                    if (ObjData.CameraObj.ID != obj.ID)
                    {
                        // Points without an entity are skipped above, so this loop only touches
                        // existing models.
                        ObjData.CameraObj.ModelTrans.gameObject.layer = LayerMask.NameToLayer("Model");
                    }
                    else
                    {
                        //将物体设置为高亮
                        entity.ModelTrans.gameObject.layer = LayerMask.NameToLayer("Outline");
                        Architecture<UIArch>.Interface.SendEvent(new OnChoseCameraDataEvent() { index = index });
                    }
                }
            }
        }

        /// <summary>
        /// Finds the point in the selected sequence whose entity matches, stores its index in
        /// currentCameraIndex and sends it to the UI.
        /// </summary>
        private static void ChoseCameraEntity(object entity)
        {
            if (entity is Entity)
            {
                var obj = entity as Entity;

                if (obj == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(currentUid))
                {
                    return;
                }

                if (!m_CameraDataDic.ContainsKey(currentUid))
                {
                    return;
                }

                CameraVideoData data = m_CameraDataDic[currentUid];
                for (int i = 0; i < data.CameraDataList.Count; i++)
                {
                    var ObjData = data.CameraDataList[i];
                    int index = i;
                    if (ObjData.CameraObj.ID == obj.ID)
                    {
                        currentCameraIndex = index;
                        Architecture<UIArch>.Interface.SendEvent(new OnChoseCameraDataEvent() { index = currentCameraIndex });
                    }
                }
            }
        }

        /// <summary>
        /// Set by BindEvent and cleared by the next ChangedCurrentData call, which then returns
        /// without marking anything.
        /// </summary>
        private static bool isFrist;

        /// <summary>
        /// Index of the point being edited in the selected sequence. ChangeNextTime writes to that
        /// point, and ChoseCameraData uses this index to find the previous point to deselect. It is
        /// reset to 0 when a sequence is selected.
        /// </summary>
        private static int currentCameraIndex = 0;

        //当当前视频序列变动时锁定保存
        public static void ChangedCurrentData()
        {
            // Marks the selected sequence Changed, except directly after BindEvent. With no
            // selected sequence, the method returns before isFrist is checked, so the flag stays
            // raised.
            if (string.IsNullOrEmpty(currentUid))
            {
                return;
            }

            if (isFrist)
            {
                isFrist = false;
                return;
            }

            if (m_CameraDataDic != null && m_CameraDataDic.ContainsKey(currentUid))
            {
                m_CameraDataDic[currentUid]._State.Value = CameraVideoState.Changed;
            }
        }

        /// <summary>
        /// Returns a new list of the cached uids, so callers can keep it while sequences are added
        /// or removed. It returns null only if the cache itself is null.
        /// </summary>
        public static List<string> GetList()
        {
            if (m_CameraDataDic != null)
            {
                return new List<string>(m_CameraDataDic.Keys);
            }

            return null;
        }

        /// <summary>
        /// 取消选择摄像机序列并将场景内物体设置为空状态
        /// </summary>
        /// <param name="uid"></param>
        public static bool CloseCameraVideoData(string uid)
        {
            // Leaves the click-selected state even for an empty or unknown uid, and always returns
            // true. For a cached uid it resets the sequence to Idle, deselects it and its points,
            // clears the entity selection, drops the CurrentData backup and currentUid, and hides
            // the line and camera models. The panel title is cleared in every case.
            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(StatesManager.E_StateType.State_ClickSelected);

            if (string.IsNullOrEmpty(uid))
            {
                return true;
            }

            if (m_CameraDataDic?.ContainsKey(uid) == true)
            {
                CameraVideoData videoData = m_CameraDataDic[uid];
                if (videoData._State.Value != CameraVideoState.Idle)
                {
                    videoData._State.Value = CameraVideoState.Idle;
                }

                foreach (var data in videoData.CameraDataList)
                {
                    data._Selected.Value = false;
                }

                if (_interactionsSystem == null)
                {
                    _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
                }

                if (_interactionsSystem.selectedEntities.Count != 0)
                {
                    _interactionsSystem.RemoveAllEntityFromSelected();
                }

                CurrentData = null;
                currentUid = "";
                videoData._Selected.Value = false;
                ShowOrCloseLine(uid, false);
                ShowOrhideCameraVideoData(videoData, false);
            }

            Architecture<UIArch>.Interface.SendEvent(new UpdateModelIFPanelTitleStr()
            {
                Title = string.Empty
            });
            return true;
        }

        /// <summary>
        /// Toggles an existing line. When none exists, showing builds one through
        /// UpdateLineRenderer, which only draws for two or more points; hiding does nothing.
        /// </summary>
        private static void ShowOrCloseLine(string uid, bool isShow)
        {
            if (m_LineRenderer == null)
            {
                return;
            }

            if (m_LineRenderer.ContainsKey(uid))
            {
                m_LineRenderer[uid].gameObject.SetActive(isShow);
            }
            else
            {
                if (isShow)
                {
                    UpdateLineRenderer(uid);
                }
            }
        }

        /// <summary>
        /// 取消选择摄像机序列并将场景内物体设置为空状态
        /// </summary>
        /// <param name="videoData"></param>
        public static void CloseCameraVideoData(CameraVideoData videoData)
        {
            // Performs the same clean-up as the uid overload, found by value through
            // ContainsValue, but leaves the sequence state as it is. The models are hidden before
            // the line.
            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(StatesManager.E_StateType.State_ClickSelected);

            if (m_CameraDataDic.ContainsValue(videoData))
            {
                foreach (var data in videoData.CameraDataList)
                {
                    data._Selected.Value = false;
                }

                videoData._Selected.Value = false;
                if (_interactionsSystem == null)
                {
                    _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
                }

                if (_interactionsSystem.selectedEntities.Count != 0)
                {
                    _interactionsSystem.RemoveAllEntityFromSelected();
                }

                CurrentData = null;
                currentUid = "";
                ShowOrhideCameraVideoData(videoData, false);
                ShowOrCloseLine(videoData.uid, false);
            }

            Architecture<UIArch>.Interface.SendEvent(new UpdateModelIFPanelTitleStr()
            {
                Title = string.Empty
            });
        }

        //显示或隐藏相机物体
        private static void ShowOrhideCameraVideoData(CameraVideoData data, bool isShow)
        {
            // Points without an entity get one through AddCameraData(CameraData) before their
            // model is shown or hidden, so even hiding a sequence creates its missing entities.
            if (data.CameraDataList == null || data.CameraDataList.Count == 0)
            {
                return;
            }

            foreach (var d in data.CameraDataList)
            {
                if (d.CameraObj == null)
                {
                    AddCameraData(d);
                    d.Rotation = d.Rotation;
                }

                d.CameraObj.ModelTrans.gameObject.SetActive(isShow);
            }
        }

        //显示或隐藏相机物体
        public static void ShowOrHideCameraVideoData(bool isShow)
        {
            // Variant for the selected sequence; it returns when none is selected.
            if (string.IsNullOrEmpty(currentUid))
            {
                return;
            }

            CameraVideoData data = m_CameraDataDic[currentUid];
            if (data.CameraDataList == null || data.CameraDataList.Count == 0)
            {
                return;
            }

            foreach (var d in data.CameraDataList)
            {
                if (d.CameraObj == null)
                {
                    AddCameraData(d);
                    d.Rotation = d.Rotation;
                }

                d.CameraObj.ModelTrans.gameObject.SetActive(isShow);
            }
        }

        //选择位置坐标
        public static bool ChoseCameraVideoData(string uid)
        {
            // Selecting first closes any current selection, which resets that sequence to Idle.
            // The drag-move state is entered before the IsChoseAllIdle check, so a refused
            // selection (false) still leaves that state entered and the previous selection closed.
            if (m_CameraDataDic != null)
            {
                if (!string.IsNullOrEmpty(currentUid))
                {
                    CloseCameraVideoData(currentUid);
                }

                if (m_CameraDataDic.ContainsKey(uid))
                {
                    Singleton<StatesManager>.Instance.Call_EnterTheTargetState(StatesManager.E_StateType.State_DragMove);
                    CameraVideoData data = m_CameraDataDic[uid];
                    if (!IsChoseAllIdle(uid))
                    {
                        return false;
                    }

                    data._Selected.Value = true;
                    currentUid = uid;
                    currentCameraIndex = 0;
                    // The state is saved here and written back at the end, because showing models
                    // and binding PathName can change it. A sequence in Recording keeps its line
                    // and models hidden.
                    CameraVideoState state = data._State.Value;
                    if (data._State.Value != CameraVideoState.Recording)
                    {
                        ShowOrhideCameraVideoData(data, true);
                        ShowOrCloseLine(uid, true);
                    }

                    // This copy is the backup that CancelSaveData restores from, taken at
                    // selection time and refreshed by SaveData(bool).
                    CurrentData = data.Copy();
                    BindDataEvent(data);
                    Architecture<UIArch>.Interface.SendEvent(new UpdateModelIFPanelTitleStr()
                    {
                        Title = data.PathName.Value
                    });
                    data._State.Value = state;
                    return true;
                }
            }

            return false;
        }

        public static void CancelChoseCameraData(string uid, int index)
        {
            // Acts only when the interaction system has a selection. It records a NullSelected
            // entry in the operation history, clears the selection, unflags the point and drops
            // its transform subscriptions. An index past the end does nothing.
            CameraVideoData data = GetCameraVideoData(uid);
            if (data == null)
            {
                return;
            }

            if (data.CameraDataList.Count > index)
            {
                if (_interactionsSystem == null)
                {
                    _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
                }

                if (_interactionsSystem.selectedEntities.Count == 0)
                {
                    return;
                }

                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.NullSelected, null, null);
                _interactionsSystem.RemoveAllEntityFromSelected();
                data.CameraDataList[index]._Selected.Value = false;
                mDisposable.Clear();
            }
        }

        public static void UpdateLineRenderer()
        {
            // Redraws the path line of the selected sequence, if one is selected.
            if (!string.IsNullOrEmpty(currentUid))
            {
                UpdateLineRenderer(currentUid);
            }
        }

        //选择摄像机点位
        public static bool ChoseCameraData(string uid, int index)
        {
            // Switching to a different index first deselects the previous point of the sequence in
            // currentUid. The point's entity then joins the interaction selection once, the point
            // is flagged, becomes currentCameraIndex and has its transform bound. The point must
            // already have an entity.
            CameraVideoData data = GetCameraVideoData(uid);
            if (data == null)
            {
                return false;
            }

            if (currentCameraIndex != index)
            {
                CancelChoseCameraData(currentUid, currentCameraIndex);
            }

            if (data.CameraDataList.Count > index)
            {
                if (_interactionsSystem == null)
                {
                    _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
                }

                var itemData = data.CameraDataList[index];
                if (!_interactionsSystem.selectedEntities.ContainsKey(itemData.CameraObj.ID))
                {
                    _interactionsSystem.AddEntityToSelected(itemData.CameraObj.ID);
                }

                itemData._Selected.Value = true;
                currentCameraIndex = index;
                BindEvent(itemData);
                return true;
            }

            return false;
        }

        public static CameraVideoData GetCameraVideoData(string uid)
        {
            // Returns null for an uncached uid or a null cache.
            if (m_CameraDataDic?.ContainsKey(uid) == true)
            {
                return m_CameraDataDic[uid];
            }

            return null;
        }

        /// <summary>
        /// 添加一个摄像机视频序列，并返回该序列
        /// </summary>
        /// <returns></returns>
        public static CameraVideoData AddCameraVideoData(out string uid)
        {
            // A fresh GUID string serves as the cache key and later as the JSON file name. The
            // sequence enters the cache before AddCameraData(uid) runs, because that method looks
            // the uid up; the sequence then holds one point placed in front of the camera.
            uid = Guid.NewGuid().ToString();
            GlobalData.isChanged = true;
            //把之前的物体还原
            if (_interactionsSystem == null)
            {
                _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
            }

            if (_interactionsSystem.selectedEntities.Count != 0)
            {
                _interactionsSystem.RemoveAllEntityFromSelected();
            }

            var CameraVideoData = new CameraVideoData();
            CameraVideoData.uid = uid;
            m_CameraDataDic.Add(uid, CameraVideoData);
            CameraVideoData.CameraDataList = new List<CameraData>();
            AddCameraData(uid);
            // Four random digits are appended to the existing PathName value. The Changed state
            // marks the new sequence as unsaved.
            CameraVideoData.PathName.Value += MathUtil.GetRandomCodeOnlyNum(4);
            CameraVideoData._State.Value = CameraVideoState.Changed;
            return CameraVideoData;
        }

        //保存摄像机视频序列文件
        public static void SaveData(object projName)
        {
            // Called with the file name from SaveTheProjectByFileName. Every cached sequence gets
            // that ProjName and is written as its uid plus ".json", replacing any existing file;
            // OnReadConfig later keeps only files whose ProjName equals the scene name. The backup
            // in CurrentData is dropped, and an uncached currentUid makes the method return before
            // writing anything.
            if (!Directory.Exists(GlobalData._CameraVideoPath))
            {
                Directory.CreateDirectory(GlobalData._CameraVideoPath);
            }

            if (!string.IsNullOrEmpty(currentUid))
            {
                if (!m_CameraDataDic.ContainsKey(currentUid))
                {
                    return;
                }

                m_CameraDataDic[currentUid].ProjName = projName.ToString();
                CurrentData = null;
            }

            //保存所有的文件
            foreach (var key in m_CameraDataDic.Keys)
            {
                var cameraVideoData = m_CameraDataDic[key];
                cameraVideoData.ProjName = projName.ToString();
                var json = JsonConvert.SerializeObject(cameraVideoData);
                Debug.Log(json);
                if (File.Exists(GlobalData._CameraVideoPath + key + ".json"))
                {
                    File.Delete(GlobalData._CameraVideoPath + key + ".json");
                }

                File.WriteAllText(GlobalData._CameraVideoPath + key + ".json", json);
            }
        }

        //保存摄像机视频序列文件
        public static void SaveData(bool allSave = false)
        {
            // With a sequence selected, it is stamped with the scene name, serialized before being
            // set Idle, and written to disk. The backup is then refreshed, so a later
            // CancelSaveData reverts to this saved version. With allSave false the method stops
            // there; otherwise, or when nothing is selected, every sequence is written, including
            // the selected one again.
            if (!Directory.Exists(GlobalData._CameraVideoPath))
            {
                Directory.CreateDirectory(GlobalData._CameraVideoPath);
            }

            if (!string.IsNullOrEmpty(currentUid))
            {
                if (!m_CameraDataDic.ContainsKey(currentUid))
                {
                    return;
                }

                CameraVideoData data = m_CameraDataDic[currentUid];
                data.ProjName = GlobalConfig.SceneName.Value;
                var json = JsonConvert.SerializeObject(data);
                data._State.Value = CameraVideoState.Idle;
                if (File.Exists(GlobalData._CameraVideoPath + currentUid + ".json"))
                {
                    File.Delete(GlobalData._CameraVideoPath + currentUid + ".json");
                }

                File.WriteAllText(GlobalData._CameraVideoPath + currentUid + ".json", json);
                CurrentData = m_CameraDataDic[currentUid].Copy();
                if (!allSave)
                {
                    return;
                }
            }

            //保存所有的文件
            foreach (var key in m_CameraDataDic.Keys)
            {
                var cameraVideoData = m_CameraDataDic[key];
                cameraVideoData.ProjName = GlobalConfig.SceneName.Value;
                var json = JsonConvert.SerializeObject(cameraVideoData);
                Debug.Log(json);
                if (File.Exists(GlobalData._CameraVideoPath + key + ".json"))
                {
                    File.Delete(GlobalData._CameraVideoPath + key + ".json");
                }

                File.WriteAllText(GlobalData._CameraVideoPath + key + ".json", json);
            }
        }

        /// <summary>
        /// 取消保存当前选中的序列
        /// 还原数据
        /// </summary>
        public static void CancelSaveData()
        {
            // Does nothing without a backup. It rolls the selected sequence back to CurrentData:
            // points past the backup's count are destroyed and removed, and the rest get their
            // NextTime, Position and Rotation back and are deselected.
            if (CurrentData == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(currentUid))
            {
                CameraVideoData data = m_CameraDataDic[currentUid];
                ShowOrCloseLine(currentUid, false);
                for (int i = 0; i < data.CameraDataList.Count; i++)
                {
                    var d = data.CameraDataList[i];
                    if (CurrentData.CameraDataList.Count <= i)
                    {
                        if (d.CameraObj != null)
                        {
                            Coordinator.Instance.DestroyEntity(d.CameraObj);
                        }

                        // The decrement keeps the loop on the same index after RemoveAt shifts the
                        // list. With 5 points against a 3-point backup, the original points 3 and
                        // 4 are both removed in turn at index 3.
                        data.CameraDataList.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        d.NextTime = CurrentData.CameraDataList[i].NextTime;
                        d._Selected.Value = false;
                        d.Position = CurrentData.CameraDataList[i].Position;
                        d.Rotation = CurrentData.CameraDataList[i].Rotation;
                    }
                }

                // The name is restored and the entity selection cleared. The first point is then
                // flagged and announced to the UI as index 0, which requires at least one point in
                // the list.
                data.PathName.Value = CurrentData.PathName.Value;
                if (_interactionsSystem == null)
                {
                    _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
                }

                if (_interactionsSystem.selectedEntities.Count != 0)
                {
                    _interactionsSystem.RemoveAllEntityFromSelected();
                }

                data.CameraDataList[0]._Selected.Value = true;
                Architecture<UIArch>.Interface.SendEvent(new OnChoseCameraDataEvent() { index = 0 });
                Architecture<UIArch>.Interface.SendEvent(new UpdateModelIFPanelTitleStr()
                {
                    Title = data.PathName.Value
                });
                // ClearLineRenderer empties the renderer before UpdateLineRenderer refills it, so
                // a rollback to fewer than two points leaves an empty line rather than the old
                // path.
                ClearLineRenderer(currentUid);
                UpdateLineRenderer(currentUid);
                ShowOrCloseLine(currentUid, true);
                ShowOrhideCameraVideoData(CurrentData, true);
                data._State.Value = CameraVideoState.Idle;
            }
        }

        //移除当前点位数据
        public static bool RemoveCameraVideoData(string uid)
        {
            // Deletes a sequence completely: its point entities, cache entry, path line object and
            // JSON file. It returns false for an unknown uid, and currentUid and OnPlayUid are not
            // cleared.
            if (m_CameraDataDic.ContainsKey(uid))
            {
                foreach (var d in m_CameraDataDic[uid].CameraDataList)
                {
                    if (d.CameraObj != null)
                    {
                        Coordinator.Instance.DestroyEntity(d.CameraObj);
                    }
                }

                m_CameraDataDic.Remove(uid);
                if (m_LineRenderer.ContainsKey(uid))
                {
                    UnityEngine.Object.Destroy(m_LineRenderer[uid].gameObject);
                    m_LineRenderer.Remove(uid);
                }

                if (File.Exists(GlobalData._CameraVideoPath + uid + ".json"))
                {
                    File.Delete(GlobalData._CameraVideoPath + uid + ".json");
                }

                return true;
            }

            return false;
        }

        //添加摄像机数据
        public static void AddCameraData(string uid)
        {
            // Places the new point at the world point under the screen centre, truncated to whole
            // units with y fixed at 2. The stored Position is the same in hundredths: Pos.x 3.7
            // and Pos.z -1.2 give entity (3, 2, -1) and Position (300, 200, -100). The sequence is
            // marked Changed and its line redrawn; an unknown uid does nothing.
            if (m_CameraDataDic.ContainsKey(uid))
            {
                CameraVideoData data = m_CameraDataDic[uid];
                data._State.Value = CameraVideoState.Changed;
                Vector3 ScreenPos = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                Debug.Log(ScreenPos);
                Vector3 Pos = GameGizmos.Instance.MainCamera.ScreenToWorldPoint(ScreenPos);
                Debug.Log(Pos);
                CameraData cameraData = new CameraData();
                cameraData.CameraObj = Coordinator.Instance.CreateAndInitializedEntity(
                    new Vector3Int((int)Pos.x, 2, (int)Pos.z),
                    GlobalData.MaxEntity, "65", "摄像机"); //创建"实体类"
                cameraData.transformComponent =
                    ECS.Coordinator.Instance.GetComponent<TransformComponent>(cameraData.CameraObj);
                cameraData.Position = new Vector3Int((int)Pos.x * 100, 200, (int)Pos.z * 100);
                cameraData.Rotation = new Vector3Int(0, 0, 0);
                cameraData.CameraObj.ModelTrans.gameObject.SetActive(true);
                data.CameraDataList.Add(cameraData);
                UpdateLineRenderer(uid);
            }
        }

        //添加摄像机数据
        private static void AddCameraData(CameraData cameraData)
        {
            // Rebuilds a point's entity from stored data. The entity is created at Position
            // divided by 100 in integer math, so (150, 200, -320) gives (1, 2, -3).
            // SetTheModelsPos then receives the full hundredths value, and EulerAngles gets the
            // stored Rotation.
            cameraData.CameraObj = Coordinator.Instance.CreateAndInitializedEntity(
                new Vector3Int(cameraData.Position.x / 100, cameraData.Position.y / 100, cameraData.Position.z / 100),
                GlobalData.MaxEntity, "65", "摄像机"); //创建"实体类"
            cameraData.transformComponent =
                ECS.Coordinator.Instance.GetComponent<TransformComponent>(cameraData.CameraObj);
            cameraData.transformComponent.SetTheModelsPos(cameraData.Position, 1);
            cameraData.transformComponent.EulerAngles.Value = cameraData.Rotation;
            cameraData.CameraObj.ModelTrans.gameObject.SetActive(true);
        }

        /// <summary>
        /// 创建位置显示线段
        /// </summary>
        private static void ClearLineRenderer(string uid)
        {
            // Ensures a renderer exists for a cached uid and empties it. A new one gets the 0.05
            // width and the "Model" layer but no material; an existing one has its positionCount
            // set to 0.
            if (m_CameraDataDic.ContainsKey(uid))
            {
                CameraVideoData data = m_CameraDataDic[uid];
                LineRenderer lineRenderer;
                if (!m_LineRenderer.ContainsKey(uid))
                {
                    var go = new GameObject();
                    lineRenderer = go.AddComponent<LineRenderer>();
                    lineRenderer.startWidth = 0.05f;
                    lineRenderer.endWidth = 0.05f;
                    go.layer = LayerMask.NameToLayer("Model");
                    m_LineRenderer.Add(uid, lineRenderer);
                }
                else
                {
                    lineRenderer = m_LineRenderer[uid];
                    lineRenderer.positionCount = 0;
                }
            }
        }

        /// <summary>
        /// Loaded once from Resources at "Materials/LineMat" and shared by every renderer that
        /// UpdateLineRenderer creates.
        /// </summary>
        static Material m_LineMaterial;

        /// <summary>
        /// 更新位置显示
        /// </summary>
        private static void UpdateLineRenderer(string uid)
        {
            // Draws one vertex per point in list order, but only when the sequence has two or more
            // points; with fewer, an existing renderer keeps its previous vertices. Vertices use
            // integer division of Position by 100, so (150, 200, -320) is drawn at (1, 2, -3).
            if (m_CameraDataDic.ContainsKey(uid))
            {
                CameraVideoData data = m_CameraDataDic[uid];
                if (data.CameraDataList.Count >= 2)
                {
                    LineRenderer lineRenderer;
                    if (!m_LineRenderer.ContainsKey(uid))
                    {
                        var go = new GameObject();
                        lineRenderer = go.AddComponent<LineRenderer>();
                        lineRenderer.startWidth = 0.05f;
                        lineRenderer.endWidth = 0.05f;
                        go.layer = LayerMask.NameToLayer("Model");
                        if (m_LineMaterial == null)
                        {
                            m_LineMaterial = Resources.Load<Material>("Materials/LineMat");
                        }

                        lineRenderer.material = m_LineMaterial;
                        m_LineRenderer.Add(uid, lineRenderer);
                    }
                    else
                    {
                        lineRenderer = m_LineRenderer[uid];
                    }

                    lineRenderer.positionCount = data.CameraDataList.Count;
                    for (int i = 0; i < data.CameraDataList.Count; i++)
                    {
                        var d = data.CameraDataList[i];
                        lineRenderer.SetPosition(i, (Vector3)(d.Position / 100));
                    }
                }
            }
        }

        //改变当前摄像机停留时间
        public static bool ChangeNextTime(int time)
        {
            // Sets the NextTime of the point at currentCameraIndex in the selected sequence.
            // Values of 1 or less are refused, so 2 is the smallest accepted value. An unchanged
            // value returns true without marking the sequence Changed.
            if (time <= 1)
            {
                return false;
            }

            var data = GetCameraVideoData(currentUid);
            if (data == null)
            {
                return false;
            }

            if (currentCameraIndex < 0)
            {
                return false;
            }

            if (data.CameraDataList.Count <= currentCameraIndex)
            {
                return false;
            }

            if (data.CameraDataList[currentCameraIndex].NextTime == time)
            {
                return true;
            }

            data.CameraDataList[currentCameraIndex].NextTime = time;
            data._State.Value = CameraVideoState.Changed;
            return true;
        }

        /// <summary>
        /// 获取总时间
        /// </summary>
        /// <returns></returns>
        public static int GetAllTime(string uid)
        {
            // Sums NextTime over every point, the last included, so 3, 4 and 5 give 12. An unknown
            // uid gives 0.
            var data = GetCameraVideoData(uid);
            if (data != null)
            {
                int time = 0;
                for (int i = 0; i < data.CameraDataList.Count; i++)
                {
                    time += data.CameraDataList[i].NextTime;
                }

                return time;
            }

            return 0;
        }

        //移除摄像机数据
        public static void RemoveCameraData(int index)
        {
            // Removes a point by index from the selected sequence but never goes below one point,
            // so a single-point sequence is left alone. The entity is destroyed and the line
            // redrawn; the sequence state is not changed here.
            if (string.IsNullOrEmpty(currentUid))
            {
                return;
            }

            if (m_CameraDataDic != null && m_CameraDataDic.ContainsKey(currentUid))
            {
                if (m_CameraDataDic[currentUid].CameraDataList == null ||
                    m_CameraDataDic[currentUid].CameraDataList.Count <= 1)
                {
                    return;
                }

                var data = m_CameraDataDic[currentUid].CameraDataList[index];
                Coordinator.Instance.DestroyEntity(data.CameraObj);
                m_CameraDataDic[currentUid].CameraDataList.Remove(data);
                UpdateLineRenderer(currentUid);
            }
        }

        //移除摄像机数据
        public static void RemoveCameraData(CameraData data)
        {
            // Same removal by reference, with the same one-point floor and line redraw.
            if (string.IsNullOrEmpty(currentUid))
            {
                return;
            }

            if (data == null)
            {
                return;
            }

            if (m_CameraDataDic != null && m_CameraDataDic.ContainsKey(currentUid))
            {
                if (m_CameraDataDic[currentUid].CameraDataList == null ||
                    m_CameraDataDic[currentUid].CameraDataList.Count <= 1)
                {
                    return;
                }

                Coordinator.Instance.DestroyEntity(data.CameraObj);
                m_CameraDataDic[currentUid].CameraDataList.Remove(data);
                UpdateLineRenderer(currentUid);
            }
        }
    }
}
