/*
 * Runs the editor viewport. A perspective camera and two orthographic cameras render into render
 * textures shown by one full-screen RawImage and two small ones. Clicking a small window raises
 * RequestSwitchCamera, which swaps which camera fills the main window. OnInit must run first to
 * find the scene cameras, build the textures and bind events. Update calls the active move
 * helper's per-frame hook. FixedUpdate steps the small-window slide animation and the eased
 * aim-to-target move, and manually renders the two cameras kept disabled in _PostponeRenderCams. A
 * canvas resolution change rebuilds the textures and rescales the grid line width.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using EditorMode.Model.Environment;
using SyvoZo;
using ECS;

namespace EditorMode.UI.Tools
{
    public class ViewWinTool : MonoBehaviour
    {
        [SerializeField]
        private GraphicTool mGraphicTool;

        #region 渲染相关
        [Header("相机渲染相关")]
        //顶视图
        public Camera Ortho_Camera_Top;
        //左视图正交相机
        public Camera Ortho_Camera_Left;
        //透视相机
        public Camera Model_Camera;
        #endregion

        #region 定位按钮相关
        [Header("定位按钮相关")]
        //定位主窗口相机到所选物体
        public Button Aim_MainCamera;
        //定位所有相机到所选物体
        public Button Aim_AllCamera;
        #endregion

        [Header("场景部件相关")]
        //第二相机
        public Camera sceneGizmos_Camera;
        //第二相机使用的RT
        public RawImage sceneGizmos_RImg;
        //视角坐标轴的D面
        public Transform[] _axisFrons;

        public Transform _modelFloor;

        #region 小窗口相机相关
        //场景部件渲染内容的RT
        private RenderTexture sceneGizmos_Texture;
        //XZ面渲染平板材质
        private Material m_orthoGridXZ;
        //YZ面渲染平板材质
        private Material m_orthoGridYZ;
        #endregion
        //由于两个小窗口相机的清理颜色不一样导致画面的渲染在最前，需要顺延渲染
        private Camera[] _PostponeRenderCams;
        //左侧小窗口（切换主界面时切换第二界面使用的切换界面）的文本提示
        private TextMeshProUGUI[] _smallWinTextsInfo;

        /// <summary>
        /// Points at either the model helper or the orthographic helper. Call_SwitchCameraOutPutRT
        /// swaps it using OnExitMove and OnEnterMove, and it is driven from Update and from the aim
        /// step in FixedUpdate.
        /// </summary>
        private MoveBase_Camera _currCameraMoveFunc;
        private Move_ModelCamera _modelCameraMoveFunc;
        /// <summary>
        /// Created once and bound to the top camera by OnInitializedMove; later code passes either
        /// the top or the left camera to its ResetTheCamera.
        /// </summary>
        private Move_OrthographicCamera _orthoCameraMoveFunc;

        //视图输出摄像机的渲染内容
        private RenderTexture fullScreenRT;
        private RenderTexture smallScreenRT;
        private RenderTexture smallScreenRT2;
        //用于输出的三个图像组件
        [SerializeField]
        private RawImage fullScreenImg;
        [SerializeField]
        private RawImage smallScreenImg;
        [SerializeField]
        private RawImage smallScreenImg2;

        [SerializeField]
        private GameObject ctrlBtnParent;

        private Button _slidingBtn;
        private Transform _slidingBtnIcon;
        /// <summary>
        /// The slide frame counter steps by _animMoveDir (+1 or -1) each fixed step. It rises from
        /// 0 past _animMoveFrames when sliding out and falls back to 0 when sliding in.
        /// </summary>
        private bool _isAnimPlaying;
        private int _animMoveFrames;
        private float _animMoveFrames_R;
        private int _currplayedAnimFrames;
        private Vector2 _smallWinDefalutPos;
        private Vector2 _smallWin2DefalutPos;
        private float _animMoveDis;
        private int _animMoveDir;

        /// <summary>
        /// 0 means the perspective camera is in the main window, 1 the top orthographic camera, 2
        /// the left orthographic camera. The small-window clicks pass the same indices.
        /// </summary>
        private int _currMainWinIndex;

        private List<LanguageItem> languageItems;

        /// <summary>
        /// Set when an eased move starts; OnFixedUpdateUI clears it once the active helper reports
        /// the target is reached.
        /// </summary>
        private bool _isAimToTargetPos;
        private Vector3 _aimTargetPos;
        private InteractionsSystem _interactionsSystem;



        #region 公共方法
        /// <summary>
        /// 初始化
        /// </summary>
        public void OnInit()
        {
            OnInitializedUI();
            OnEnterUI();
        }
        /// <summary>
        /// 开启小窗口
        /// </summary>
        public void EnableSmallView(bool value)
        {
            if (value)
            {
                ctrlBtnParent.Show();
            }
            else
            {
                ctrlBtnParent.Hide();
            }
        }
        #endregion
        private void Update()
        {
            OnUpdateUI();
        }
        private void FixedUpdate()
        {
            OnFixedUpdateUI();
        }

        #region 生命周期
        public void OnInitializedUI()
        {
            // On a resolution change, Event_TheUICanvasIsChange rebuilds the render textures and
            // rescales the grid lines.
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.ChangeResolvingPower, Event_TheUICanvasIsChange);
            _PostponeRenderCams = new Camera[2];
            // These scene paths must exist, because GetComponent on a missing object throws.
            Ortho_Camera_Top = GameObject.Find("CameraControl/Ortho_Camera").GetComponent<Camera>();
            Ortho_Camera_Left = GameObject.Find("CameraControl/Ortho_Camera_Left").GetComponent<Camera>();
            Model_Camera = GameObject.Find("CameraControl/Main Camera").GetComponent<Camera>();
            sceneGizmos_Camera = GameObject.Find("CameraControl/Camera").GetComponent<Camera>();
            // Both orthographic cameras start in the small windows, so they are the ones rendered
            // manually.
            _PostponeRenderCams[0] = Ortho_Camera_Top;
            _PostponeRenderCams[1] = Ortho_Camera_Left;
            // _axisFrons is assigned in the Inspector and needs at least three slots.
            _axisFrons[0] = GameObject.Find("SceneGizmos/Quad X").transform;
            _axisFrons[1] = GameObject.Find("SceneGizmos/Quad Y").transform;
            _axisFrons[2] = GameObject.Find("SceneGizmos/Quad Z").transform;

            _modelFloor = GameObject.Find("Floor").transform;

            Transform t_Tmp = GameObject.Find("Floor_Or_XZ").transform;
            if(t_Tmp)
            {
                MeshRenderer t_Mr = t_Tmp.GetComponent<MeshRenderer>();
                if (t_Mr)
                {
                    // sharedMaterial is shared by every renderer that uses it, so the width set
                    // here and on resize applies to all of them.
                    m_orthoGridXZ = t_Mr.sharedMaterial;
                    m_orthoGridXZ.SetFloat("_LineWidthScale", 1.0f);
                }
            }
            t_Tmp = GameObject.Find("Floor_Or_YZ").transform;
            if (t_Tmp)
            {
                MeshRenderer t_Mr = t_Tmp.GetComponent<MeshRenderer>();
                if (t_Mr)
                {
                    m_orthoGridYZ = t_Mr.sharedMaterial;
                    m_orthoGridYZ.SetFloat("_LineWidthScale", 1.0f);
                }
            }

            // Creates the render textures that SetRTToRawImage later hands to the images, and
            // selects the first move helper, so it must come before those steps.
            InitializedCameraControl();

            _smallWinTextsInfo = new TextMeshProUGUI[2];
            _smallWinTextsInfo[0] = smallScreenImg.transform.parent.GetComponentInChildren<TextMeshProUGUI>();
            // Adds a LanguageItem to each small window's caption so the text can be switched by ID
            // when the windows swap cameras. Index 0 is the first small window and index 1 the
            // second.
            LanguageItem t_Obj1 = Unity.VisualScripting.ComponentHolderProtocol.AddComponent<LanguageItem>(_smallWinTextsInfo[0]);

            _smallWinTextsInfo[1] = smallScreenImg2.transform.parent.GetComponentInChildren<TextMeshProUGUI>();
            LanguageItem t_Obj2 = Unity.VisualScripting.ComponentHolderProtocol.AddComponent<LanguageItem>(_smallWinTextsInfo[1]);

            languageItems = new List<LanguageItem>();
            languageItems.Add(t_Obj1);
            languageItems.Add(t_Obj2);

            // Relies on the sliding button being the fourth child of this object.
            _slidingBtn = transform.GetChild(3).GetComponent<Button>();
            _slidingBtnIcon = _slidingBtn.transform.GetChild(0);
            _slidingBtn.onClick.AddListener(Event_ClickSlidingTheSmallViewWin);

            SetRTToRawImage();

            BindViewWinEvent();

            // Needs _PostponeRenderCams and the GameGizmos main camera, which are both set earlier
            // in this method.
            SetThePostponeCameraUnable();

            _currMainWinIndex = 0;
            _animMoveFrames = 15;
            // Stored as a reciprocal so each frame's progress is a multiply: frame 6 of 15 gives
            // 0.4.
            _animMoveFrames_R = 1.0f / _animMoveFrames;
            _currplayedAnimFrames = 0;
            _smallWinDefalutPos = smallScreenImg.rectTransform.anchoredPosition;
            _smallWin2DefalutPos = smallScreenImg2.rectTransform.anchoredPosition;
            // The slide distance is the window width plus a 10 px margin, so a 240-wide window
            // gives 250. Abs keeps it positive.
            _animMoveDis = Mathf.Abs(smallScreenImg.rectTransform.sizeDelta.x) + 10;
            // Starts at -1 so the first click flips it to +1 and slides the windows out.
            _animMoveDir = -1; 
            _isAnimPlaying = false;

            InitializedAimContr();
        }
        public void OnEnterUI()
        {
            SetTheSmallWindowsState(true);
        }

        public void OnUpdateUI()
        {
            _currCameraMoveFunc?.OnUpdateMove();
        }
        public void OnFixedUpdateUI()
        {
            if(_isAnimPlaying)
            {
                PlayTheMoveAnimtor();
            }
            if(_isAimToTargetPos)
            {
                // Stays true while the helper is still stepping, and turns false on the step that
                // snaps the camera onto the target.
                _isAimToTargetPos = _currCameraMoveFunc.IsAndUpdateTheCameraAimToTarget();
            }
            // Runs every fixed step, so the disabled small-window cameras are redrawn at the fixed
            // rate rather than every rendered frame.
            UpdateThePostponeCamera();
        }
        public void OnExitUI()
        {
            SetTheSmallWindowsState(false);
        }
        #endregion

        #region 选择相关
        private void Call_TheSelectedEntityNumIsChange(object t_obj)
        {
            int t_selectedNum = (int)t_obj;
            // The aim buttons are usable only while at least one entity is selected.
            if (t_selectedNum > 0)
            {
                Aim_AllCamera.interactable = true;
                Aim_MainCamera.interactable = true;
            }
            else
            {
                Aim_AllCamera.interactable = false;
                Aim_MainCamera.interactable = false;
            }
        }
        #endregion
        #region 绑定事件
        public void Event_AutoMoveAllCameraToTarget()
        {
            // The average position of the selection, or zero when nothing is selected.
            _aimTargetPos = GetTheSelectedEntitysCenterPos();
            SetTheAllCamerasToTargetPos();
        }

        public void Event_AutoMoveMainCameraToTarget()
        {
            _aimTargetPos = GetTheSelectedEntitysCenterPos();
            // Only the camera in the main window moves, eased over fixed steps through the aim
            // flag.
            _isAimToTargetPos = true;
            _currCameraMoveFunc.SetTheTargetPos(_aimTargetPos, _isAimToTargetPos);
        }

        public void Event_AutoMoveAllCameraToZero()
        {
            _aimTargetPos = Vector3.zero;
            SetTheAllCamerasToTargetPos();
        }

        private void BindViewWinEvent()
        {
            // The last argument is the window index that Event_ClickSwitchViewWin receives.
            Singleton<EventManager>.Instance.AddEventTriggerForObj(smallScreenImg.gameObject, EventTriggerType.PointerDown, Event_ClickSwitchViewWin, 1);
            Singleton<EventManager>.Instance.AddEventTriggerForObj(smallScreenImg2.gameObject, EventTriggerType.PointerDown, Event_ClickSwitchViewWin, 2);

            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.RequestSwitchCamera, Call_SwitchCameraOutPutRT);
        }
        /// <summary>
        /// 将RenderTexture赋予给RawImage用于显示
        /// </summary>
        private void SetRTToRawImage()
        {
            fullScreenImg.texture = fullScreenRT;
            smallScreenImg.texture = smallScreenRT;
            smallScreenImg2.texture = smallScreenRT2;
            sceneGizmos_RImg.texture = sceneGizmos_Texture;
        }

        private void SetTheSmallWindowsState(bool t_state)
        {
            smallScreenImg.gameObject.SetActive(t_state);
            smallScreenImg2.gameObject.SetActive(t_state);
            _slidingBtn.gameObject.SetActive(t_state);
        }

        private void Event_TheUICanvasIsChange(object t_obj)
        {
            CreateTheNewRendertexture();
            // Grid line width is inverse to the canvas scale. A scale of 2 gives 0.4, and a scale
            // of 0.8 gives 1.
            float t_modelrScale = 0.8f / GlobalData.UICanvasScale.x;
            m_orthoGridXZ?.SetFloat("_LineWidthScale", t_modelrScale);
            m_orthoGridYZ?.SetFloat("_LineWidthScale", t_modelrScale);
        }
        #endregion

        #region  自动旋转相机到所选相机位置的方法
        private void InitializedAimContr()
        {
            _isAimToTargetPos = false;
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.TheSelectedEntityNumIsChanged, Call_TheSelectedEntityNumIsChange);
        }
        /// <summary>
        /// Averages GetTheModelsPos over the selection, so (0,0,0) and (2,4,0) give (1,2,0). An
        /// empty selection returns zero instead of dividing by zero.
        /// </summary>
        protected Vector3 GetTheSelectedEntitysCenterPos()
        {
            Vector3 t_position = Vector3.zero;
            int t_num = 0;
            foreach (TransformComponent item in _interactionsSystem.selectedEntities.Values)
            {
                t_position += item.GetTheModelsPos();
                t_num++;
            }
            if(t_num == 0)
            {
                return t_position;
            }
            t_position /= t_num;
            return t_position;
        }

        /// <summary>
        /// Returns the largest per-axis extent of the selection around t_centerPos. For each entity
        /// it takes the absolute offset on each axis and adds the entity's summed size, clamped to
        /// at least 0.5. Example: size (1,2,1) sums to 4 and offset (3,-1,0) gives (7,5,4), so the
        /// result is 7. With no selection it returns 0.
        /// </summary>
        public float Call_GetTheMaxWidthOfSelectedEntitys(Vector3 t_centerPos)
        {
            Vector3 t_entityTmpPos = Vector3.zero;
            float t_tmpLenOfEntity = 0;
            float t_tmpAllLenOfEntity = 0;
            foreach (TransformComponent item in _interactionsSystem.selectedEntities.Values)
            {
                t_entityTmpPos = item.GetTheModelsSize();
                t_tmpAllLenOfEntity = t_entityTmpPos.x + t_entityTmpPos.y + t_entityTmpPos.z;
                t_tmpAllLenOfEntity = Mathf.Max(0.5f, t_tmpAllLenOfEntity);
                t_entityTmpPos = item.GetTheModelsPos() - t_centerPos;
                t_entityTmpPos.x = Mathf.Abs(t_entityTmpPos.x) + t_tmpAllLenOfEntity;
                t_entityTmpPos.y = Mathf.Abs(t_entityTmpPos.y) + t_tmpAllLenOfEntity;
                t_entityTmpPos.z = Mathf.Abs(t_entityTmpPos.z) + t_tmpAllLenOfEntity;
                t_tmpLenOfEntity = Mathf.Max(t_tmpLenOfEntity, t_entityTmpPos.x);
                t_tmpLenOfEntity = Mathf.Max(t_tmpLenOfEntity, t_entityTmpPos.y);
                t_tmpLenOfEntity = Mathf.Max(t_tmpLenOfEntity, t_entityTmpPos.z);
            }
            return t_tmpLenOfEntity;
        }
        /// <summary>
        /// First sets the target on the cameras that sit outside the main window, with animation
        /// off. It then gives the current helper an animated move and raises the aim flag so
        /// FixedUpdate steps it.
        /// </summary>
        private void SetTheAllCamerasToTargetPos()
        {
            switch (_currMainWinIndex)
            {
                case 0:
                    // Each case calls ResetTheCamera with a camera right before a SetTheTargetPos.
                    // In cases 1 and 2 the last ResetTheCamera names the camera now in the main
                    // window, and the closing call to the current helper, which is then the
                    // orthographic one, follows it.
                    _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Top);
                    _orthoCameraMoveFunc.SetTheTargetPos(_aimTargetPos, false);
                    _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Left);
                    _orthoCameraMoveFunc.SetTheTargetPos(_aimTargetPos, false);
                    break;
                case 1:
                    _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Left);
                    _orthoCameraMoveFunc.SetTheTargetPos(_aimTargetPos, false);
                    _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Top);
                    _modelCameraMoveFunc.SetTheTargetPos(_aimTargetPos, false);
                    break;
                case 2:
                    _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Top);
                    _orthoCameraMoveFunc.SetTheTargetPos(_aimTargetPos, false);
                    _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Left);
                    _modelCameraMoveFunc.SetTheTargetPos(_aimTargetPos, false);
                    break;
            }
            _isAimToTargetPos = true;
            _currCameraMoveFunc.SetTheTargetPos(_aimTargetPos, _isAimToTargetPos);
        }
        #endregion

        #region 小窗口切换动画（逻辑已经完成）
        private void PlayTheMoveAnimtor()
        {
            float t_value = _currplayedAnimFrames * _animMoveFrames_R;
            // This is the back ease-in curve. It is 0 at t=0, 1 at t=1 and about -0.1 at t=0.4, so
            // the windows first dip slightly left before sliding right.
            float t_value2 = 2.70158f * t_value * t_value * t_value - 1.70158f * t_value * t_value;
            t_value2 *= _animMoveDis;
            // Both small windows shift by the same offset from the anchored positions stored at
            // start-up.
            smallScreenImg.rectTransform.anchoredPosition = _smallWinDefalutPos + t_value2 * Vector2.right;
            smallScreenImg2.rectTransform.anchoredPosition = _smallWin2DefalutPos + t_value2 * Vector2.right;

            // A forward run draws frames 0 to 15 and stops when the counter reaches 16. A backward
            // run counts down from there and stops at 0. A click during a run reverses it from the
            // current frame.
            _currplayedAnimFrames += _animMoveDir;
            if (_currplayedAnimFrames == 0 || _currplayedAnimFrames > _animMoveFrames)
            {
                _isAnimPlaying = false;
            }
        }

        /// <summary>
        /// 切换主窗口显示界面
        /// </summary>
        /// <param name="t_winIndex">切换相机的序号</param>
        private void Event_ClickSwitchViewWin(int t_winIndex)
        {
            // Clicking the window whose index equals the current main index sends
            // CameraPosEnum.Free instead of that index.
            if(_currMainWinIndex == t_winIndex)
            {
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, (int)CameraPosEnum.Free);
            }
            else
            {
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, t_winIndex);
            }
        }
        private void Event_ClickSlidingTheSmallViewWin()
        {
            _isAnimPlaying = true;
            // Flips the direction. +1 slides the windows out and turns the icon 180 degrees; -1
            // slides them back and resets the icon.
            _animMoveDir = -_animMoveDir;
            if(_animMoveDir == 1)
            {
                _slidingBtnIcon.localEulerAngles = new Vector3(0, 0, 180);
            }
            else
            {
                _slidingBtnIcon.localEulerAngles = Vector3.zero;
            }
        }

        #endregion

        #region 设置相机渲染和移动方法
        /// <summary>
        /// Creates the textures, builds both helpers and makes the perspective camera the main one.
        /// It runs once, from OnInitializedUI.
        /// </summary>
        private void InitializedCameraControl()
        {
            GenerateAndSetOutPutRTOfCamera();

            _modelCameraMoveFunc = new Move_ModelCamera();
            _modelCameraMoveFunc.OnInitializedMove(Model_Camera.transform, this);
            _modelCameraMoveFunc.SetTheSceneCamera(sceneGizmos_Camera);

            _orthoCameraMoveFunc = new Move_OrthographicCamera();
            _orthoCameraMoveFunc.OnInitializedMove(Ortho_Camera_Top.transform,this);

            // GameGizmos.MainCamera is the camera that SetThePostponeCameraUnable keeps enabled
            // and that UpdateTheSceneGizmos copies its rotation from.
            GameGizmos.Instance.MainCamera = Model_Camera;

            _currCameraMoveFunc = _modelCameraMoveFunc;
            _currCameraMoveFunc.OnEnterMove();
        }
        /// <summary>
        /// 生成与设置相机输出的渲染内容
        /// </summary>
        private void GenerateAndSetOutPutRTOfCamera()
        {
            //设置主窗口RT
            fullScreenRT = RenderTexture.GetTemporary(Screen.width, Screen.height, 0, RenderTextureFormat.DefaultHDR);
            // The main-window texture is screen-sized HDR with 2x MSAA.
            fullScreenRT.antiAliasing = 2;
            fullScreenRT.filterMode = FilterMode.Bilinear;
            fullScreenRT.wrapMode = TextureWrapMode.Clamp;
            fullScreenRT.Create();
            Model_Camera.targetTexture = fullScreenRT;
            //设置小窗口1RT
            smallScreenRT = RenderTexture.GetTemporary(Screen.width / 8, Screen.height / 8, 0);
            // The small windows are an eighth of the screen on each side, so 1920x1080 gives
            // 240x135. The second small texture copies the first one's descriptor.
            Ortho_Camera_Top.targetTexture = smallScreenRT;
            //设置小窗口2RT
            smallScreenRT2 = RenderTexture.GetTemporary(smallScreenRT.descriptor);
            Ortho_Camera_Left.targetTexture = smallScreenRT2;

            //设置右下角场景部件RT
            int t_rtSize = Screen.width / 16;
            // The gizmo texture is square at a sixteenth of the screen width, so a 1920-wide
            // screen gives 120x120.
            sceneGizmos_Texture = RenderTexture.GetTemporary(t_rtSize, t_rtSize, 0);
            sceneGizmos_Camera.targetTexture = sceneGizmos_Texture;
            sceneGizmos_Camera.clearFlags = CameraClearFlags.SolidColor;
            // Transparent clear colour so only the axis gizmo shows over the UI.
            sceneGizmos_Camera.backgroundColor = new Color(0, 0, 0, 0);
            sceneGizmos_Camera.rect = new Rect(0, 0, 1, 1);
            sceneGizmos_Camera.orthographic = true;
            sceneGizmos_Camera.stereoTargetEye = StereoTargetEyeMask.None;
            sceneGizmos_Camera.farClipPlane = 20;
            // Narrow orthographic view and short far plane frame the small axis gizmo placed one
            // unit in front of the camera.
            sceneGizmos_Camera.orthographicSize = 0.8f;
            UpdateTheSceneGizmos();
        }
        /// <summary>
        /// 由于窗口的大小更改或内建渲染管线的性质，每次画布变化都会导致渲染内容也发生变化
        /// 即要重新设置相机和RawImage的RT以保证UI画面的匹配
        /// </summary>
        private void CreateTheNewRendertexture()
        {
            fullScreenRT?.Release();
            smallScreenRT?.Release();
            smallScreenRT2?.Release();

            // Unlike the start-up textures, these use the default format without HDR or
            // antialiasing settings.
            fullScreenRT = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);
            smallScreenRT = RenderTexture.GetTemporary(Screen.width / 8, Screen.height / 8, 0);
            smallScreenRT2 = RenderTexture.GetTemporary(smallScreenRT.descriptor);

            // Reapplies the camera-to-texture layout for the current main index, matching the
            // layouts in Call_SwitchCameraOutPutRT.
            switch (_currMainWinIndex)
            {
                case 0:
                    Model_Camera.targetTexture = fullScreenRT;
                    Ortho_Camera_Top.targetTexture = smallScreenRT;
                    Ortho_Camera_Left.targetTexture = smallScreenRT2;
                    break;
                case 1:
                    Model_Camera.targetTexture = smallScreenRT;
                    Ortho_Camera_Top.targetTexture = fullScreenRT;
                    Ortho_Camera_Left.targetTexture = smallScreenRT2;
                    break;
                default:
                    Model_Camera.targetTexture = smallScreenRT2;
                    Ortho_Camera_Top.targetTexture = smallScreenRT;
                    Ortho_Camera_Left.targetTexture = fullScreenRT;
                    break;
            }
            fullScreenImg.texture = fullScreenRT;
            smallScreenImg.texture = smallScreenRT;
            smallScreenImg2.texture = smallScreenRT2;

            // Redraws the disabled small-window cameras into the new textures right away.
            UpdateThePostponeCamera();
        }
        /// <summary>
        /// 切换主要界面使用的phase
        /// </summary>
        /// <param name="t_index"></param>
        private void Call_SwitchCameraOutPutRT(object t_index)
        {
            int t_tmpIndex = (int)t_index;
            // The requested layout is already active, so there is nothing to change.
            if (t_tmpIndex == _currMainWinIndex)
            {
                return;
            }
            //将老的相机渲染关闭防止画面冲突导致ui反馈错误
            if (_currMainWinIndex != 0)
            {
                _PostponeRenderCams[0] = Ortho_Camera_Top;
                _PostponeRenderCams[1] = Ortho_Camera_Left;
                languageItems[0].SetID(1053);
                languageItems[1].SetID(1009);
                Model_Camera.targetTexture = fullScreenRT;
                // Only the camera that was in the main window needs its small texture back; the
                // other one kept its own.
                if (_currMainWinIndex == 1)
                {
                    Ortho_Camera_Top.targetTexture = smallScreenRT;
                }
                else
                {
                    Ortho_Camera_Left.targetTexture = smallScreenRT2;
                }
            }
            _currMainWinIndex = t_tmpIndex;
            // Layout 0 ends here with the model helper, so it skips the orthographic helper swap
            // below.
            if (t_tmpIndex == 0)
            {
                _currCameraMoveFunc.OnExitMove();
                _currCameraMoveFunc = _modelCameraMoveFunc;
                _currCameraMoveFunc.OnEnterMove();

                GameGizmos.Instance.MainCamera = Model_Camera;
                SetThePostponeCameraUnable();
                UpdateTheSceneGizmos();

                return;
            }
            else if(_currMainWinIndex == 1) //主窗口-顶部大窗口，左下角小窗口-透视相机、右下角小窗口-左视图正交相机
            {
                // The top camera takes the full texture and the perspective camera takes its small
                // slot, while the left camera keeps smallScreenRT2.
                Model_Camera.targetTexture = smallScreenRT;
                Ortho_Camera_Top.targetTexture = fullScreenRT;
                
                GameGizmos.Instance.MainCamera = Ortho_Camera_Top;
                // The perspective camera replaces the top camera in the manual-render list, so
                // SetThePostponeCameraUnable disables it and enables top as the main camera.
                _PostponeRenderCams[0] = Model_Camera;
                languageItems[0].SetID(1008);
                languageItems[1].SetID(1009);
                _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Top);
                UpdateTheSceneGizmos();
            }
            else//主窗口-左侧大窗口，左下角小窗口-顶部直接相机、右下角小窗口-透视相机
            {
                Model_Camera.targetTexture = smallScreenRT2;
                Ortho_Camera_Left.targetTexture = fullScreenRT;

                GameGizmos.Instance.MainCamera = Ortho_Camera_Left;
                // Same as layout 1, but the perspective camera takes the left camera's slot in the
                // list and its texture.
                _PostponeRenderCams[1] = Model_Camera;
                languageItems[0].SetID(1053);
                languageItems[1].SetID(1008);
                _orthoCameraMoveFunc.ResetTheCamera(Ortho_Camera_Left);
                UpdateTheSceneGizmos();
            }

            // Both orthographic layouts share one helper, handed over through the exit and enter
            // hooks.
            _currCameraMoveFunc.OnExitMove();
            _currCameraMoveFunc = _orthoCameraMoveFunc;
            _currCameraMoveFunc.OnEnterMove();

            SetThePostponeCameraUnable();
        }
        /// <summary>
        /// 由于左侧小窗口与主窗口的更新方式不一样，导致在渲染顺序时会导致画面覆盖问题
        /// </summary>
        private void SetThePostponeCameraUnable()
        {
            // The main-window camera renders on its own, so it is switched on. The two postponed
            // cameras are switched off and drawn only through Render() calls.
            if(GameGizmos.Instance.MainCamera.enabled == false)
            {
                GameGizmos.Instance.MainCamera.enabled = true;
            }
            if(_PostponeRenderCams[0].enabled||_PostponeRenderCams[1].enabled)
            {
                _PostponeRenderCams[0].enabled = false;
                _PostponeRenderCams[1].enabled = false;
            }
            UpdateThePostponeCamera();
        }
        /// <summary>
        /// 手动更新运行时关闭了渲染在指定时间渲染
        /// </summary>
        private void UpdateThePostponeCamera()
        {
            // FixedUpdate can run before OnInitializedUI has created the list.
            if (_PostponeRenderCams == null)
                return;
            foreach (var item in _PostponeRenderCams)
            {
                item.Render();
            }
        }
        /// <summary>
        /// Aligns the gizmo camera with the main camera's rotation and places it one unit behind
        /// the origin along its view direction. The axis quads get the same rotation, and Render()
        /// redraws the gizmo texture at once.
        /// </summary>
        public void UpdateTheSceneGizmos()
        {
            sceneGizmos_Camera.transform.rotation = GameGizmos.Instance.MainCamera.transform.rotation;
            sceneGizmos_Camera.transform.position = -sceneGizmos_Camera.transform.forward;
            foreach (var item in _axisFrons)
            {
                item.rotation = sceneGizmos_Camera.transform.rotation;
            }
            sceneGizmos_Camera.Render();
        }
        #endregion
    }
}
