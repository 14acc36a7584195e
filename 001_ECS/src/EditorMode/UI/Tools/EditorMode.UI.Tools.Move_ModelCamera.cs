/*
 * Drives the perspective main-view camera: a mouse-wheel dolly, hotkey and middle-button panning,
 * an Alt-held orbit around a picked point, and stepwise travel toward a framed target. The event
 * manager's drag events feed Event_StartDrag, Orbit and Event_EndDrag. These share isRoundDrag and
 * the cyan marker sphere roundTargetObj, which shows the orbit pivot. OnInitializedMove has to run
 * first, because it registers those handlers and builds the marker. Most panning steps end with
 * UpdateThePosOfTheFloor, which moves the floor under the camera once the camera has strayed far
 * from it in XZ.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ECS;

namespace EditorMode.UI.Tools
{
    /// <summary>
    /// 主视图的相机。
    /// </summary>
    public class Move_ModelCamera : MoveBase_Camera
    {
        /// <summary>
        /// Supplies selectedEntities, which SetTheSelectedEntitysCenterPos averages.
        /// </summary>
        private ECS.InteractionsSystem _interactionsSystem;
        private float startZ;
        private float currentZoomValue = -28f; //主摄像机相对于主模型的偏移量

        /// <summary>
        /// Scales the Mouse X axis into degrees of yaw per drag event in Orbit. The Y value's
        /// negative sign reverses the pitch direction relative to the mouse.
        /// </summary>
        public float sensitivityX = 8f; //鼠标X轴灵敏度
        public float sensitivityY = -8f; //鼠标Y轴灵敏度
        private float moveSpeed = 0.5f; //Q\E\W\A\S\D控制上下左右移动速度
        /// <summary>
        /// Multiplied by rationSpeed from PlayerPrefs to set the middle-button pan step in Move.
        /// </summary>
        private float rotationSpeed = 1F; //按住鼠标中建拖动移动速度

        /// <summary>
        /// Bit mask of the Floor, Model and Outline layers, built in OnInitializedMove.
        /// Event_StartDrag uses it for its pivot raycast.
        /// </summary>
        private int rayLayer;
        private RaycastHit raycastHit;
        private GameObject roundTargetObj; //环绕目标点展示物
        private Camera sceneCamera;
        /// <summary>
        /// True from a successful Event_StartDrag until Event_EndDrag. Orbit rotates only while it
        /// is set.
        /// </summary>
        private bool isRoundDrag;
        /// <summary>
        /// Single-colour material created in OnInitializedMove and shared by the marker sphere.
        /// </summary>
        private Material targetMat;

        /// <summary>
        /// Both multipliers are reloaded from PlayerPrefs on every OnEnterMove, with 0.5 as the
        /// default. keySpeed scales hotkey moves and rationSpeed scales middle-button panning.
        /// </summary>
        private float keySpeed;
        private float rationSpeed;

        /// <summary>
        /// Binds the camera, registers the three drag handlers and builds the hidden marker sphere.
        /// Each call registers the handlers again and creates another sphere.
        /// </summary>
        public override void OnInitializedMove(Transform t_cameraTrans, ViewWinTool t_viewTool)
        {
            base.OnInitializedMove(t_cameraTrans, t_viewTool);
            // Keeps the camera's initial z and copies it into currentZoomValue.
            startZ = _cameraTrans.position.z;
            currentZoomValue = startZ;

            _interactionsSystem = Singleton<Coordinator> .Instance.GetSystem<InteractionsSystem>();

            rayLayer = (1 << LayerMask.NameToLayer("Floor")) | (1 << LayerMask.NameToLayer("Model")) |
                       (1 << LayerMask.NameToLayer("Outline"));

            // MouseDraging is routed straight to Orbit, so orbiting follows the event manager's
            // drag events rather than OnUpdateMove.
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.MouseStartDrag, Event_StartDrag);
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.MouseDraging, Orbit);
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.MouseEndDrag, Event_EndDrag);

            // The primitive's collider is removed because the sphere is put on the Model layer,
            // which is part of rayLayer. With the collider left on, the next pivot raycast would
            // hit the marker itself.
            roundTargetObj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            Collider t_collider = roundTargetObj.GetComponent<Collider>();
            if (t_collider != null)
            {
                GameObject.DestroyImmediate(t_collider);
            }

            roundTargetObj.layer = LayerMask.NameToLayer("Model");
            // Hidden until an Alt-drag picks a pivot.
            roundTargetObj.SetActive(false);

            targetMat = new Material(Shader.Find("SepShader/S_SingleColor"));
            targetMat.SetColor("_MainColor", Color.cyan);

            MeshRenderer meshRenderer = roundTargetObj.GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                roundTargetObj.AddComponent<MeshRenderer>();
            }

            // Applies the cyan material so the pivot marker shows in a single colour.
            meshRenderer.sharedMaterial = targetMat;
        }

        /// <summary>
        /// Clears any orbit state left from the previous session and reloads the user speed
        /// settings. Unlike the orthographic camera, it does not call the base method.
        /// </summary>
        public override void OnEnterMove()
        {
            isRoundDrag = false;

            keySpeed = PlayerPrefs.GetFloat("KeySpeed", 0.5f);
            rationSpeed = PlayerPrefs.GetFloat("RationSpeed", 0.5f);
        }

        /// <summary>
        /// The base update runs first. Zoom and Move are skipped while the pointer is over UI.
        /// Orbiting is not gated here because it is event-driven.
        /// </summary>
        public override void OnUpdateMove()
        {
            base.OnUpdateMove();
            if (EventSystem.current.IsPointerOverGameObject())
                return;

            Zoom();
            Move();
        }

        /// <summary>
        /// Ends an orbit in progress, so the marker sphere is not left visible after leaving this
        /// mode. Event_EndDrag accepts null.
        /// </summary>
        public override void OnExitMove()
        {
            base.OnExitMove();

            if (isRoundDrag)
            {
                Event_EndDrag(null);
            }
        }

        /// <summary>
        /// Places the marker at the target and sets _targetPos to a point backed off along the
        /// camera's current forward by the width returned for the selection. Example: target
        /// (0,0,0), forward (0,0,1), width 5 gives _targetPos (0,0,-5). Without animation the
        /// camera jumps there and the floor is re-checked. With animation,
        /// IsAndUpdateTheCameraAimToTarget has to be called repeatedly.
        /// </summary>
        public override void SetTheTargetPos(Vector3 t_targetPos, bool t_isAnimToTarget)
        {
            roundTargetObj.transform.position = t_targetPos;
            _targetPos = t_targetPos - _cameraTrans.position;
            _targetPos = t_targetPos - _cameraTrans.forward * _viewToolControl.Call_GetTheMaxWidthOfSelectedEntitys(t_targetPos);
            if (!t_isAnimToTarget)
            {
                _cameraTrans.transform.position = _targetPos;
                UpdateThePosOfTheFloor();
            }
        }

        /// <summary>
        /// Moves the camera a fraction _fixedMoveDelta of the remaining offset on each call and
        /// returns true while still travelling. Since |d|·f &lt; f reduces to |d| &lt; 1 for a
        /// positive f, it snaps to the target and returns false once within one unit. Example: f =
        /// 0.1 and 10 units left gives a 1-unit step.
        /// </summary>
        public override bool IsAndUpdateTheCameraAimToTarget()
        {
            Vector3 t_deltaPos = _targetPos - _cameraTrans.position;
            t_deltaPos *= _fixedMoveDelta;
            if (Vector3.Magnitude(t_deltaPos) < _fixedMoveDelta)
            {
                _cameraTrans.position = _targetPos;
                return false;
            }
            else
            {
                _cameraTrans.position += t_deltaPos;

                UpdateThePosOfTheFloor();
                return true;
            }
        }

        public void SetTheSceneCamera(Camera t_sceneCamera)
        {
            sceneCamera = t_sceneCamera;
        }

        /// <summary>
        /// Averages GetTheModelsPos over all selected entities into _targetPos. With no selection,
        /// _targetPos stays at zero and the division is skipped.
        /// </summary>
        protected void SetTheSelectedEntitysCenterPos()
        {
            _targetPos = Vector3.zero;
            int t_num = 0;
            foreach (var t_entity in _interactionsSystem.selectedEntities.Values)
            {
                _targetPos += t_entity.GetTheModelsPos();
                t_num++;
            }

            if (t_num != 0)
            {
                _targetPos /= t_num;
            }
        }

        /// <summary>
        /// Starts an orbit only while LeftAlt is held. The ray is cast from GameGizmos' main
        /// camera, up to 40 units against rayLayer.
        /// </summary>
        private void Event_StartDrag(object t_obj)
        {
            if (!Input.GetKey(KeyCode.LeftAlt))
            {
                return;
            }

            Ray t_ray = GameGizmos.Instance.MainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(t_ray, out raycastHit, 40f, rayLayer))
            {
                // The marker scales with hit distance at 3% of it, so a hit 20 units away gives
                // 0.6. That matches the fixed size used on a miss.
                roundTargetObj.transform.localScale = Vector3.one * (raycastHit.distance * 0.03f);
                roundTargetObj.transform.position = raycastHit.point;
            }
            else
            {
                // On a miss, the pivot is placed 20 units along the ray.
                roundTargetObj.transform.position = t_ray.origin + t_ray.direction * 20f;
                roundTargetObj.transform.localScale = Vector3.one * 0.6f;
            }

            roundTargetObj.SetActive(true);
            isRoundDrag = true;
        }

        /// <summary>
        /// Handles each drag event. Releasing Alt mid-drag ends the orbit, and pressing Alt
        /// mid-drag starts one. That event only picks the pivot and does not rotate. Otherwise the
        /// camera rotates around the pivot and the scene gizmos are refreshed.
        /// </summary>
        private void Orbit(object t_obj)
        {
            if (isRoundDrag && !Input.GetKey(KeyCode.LeftAlt))
            {
                Event_EndDrag(t_obj);
                return;
            }

            if (!isRoundDrag && Input.GetKey(KeyCode.LeftAlt))
            {
                Event_StartDrag(t_obj);
                return;
            }

            if (!isRoundDrag)
                return;

            if (!Input.GetKey(KeyCode.LeftAlt))
                return;

            // Yaw is about world up, so the horizon stays level. Pitch is about the camera's own
            // right axis after the yaw.
            _cameraTrans.RotateAround(roundTargetObj.transform.position, Vector3.up,
                                      Input.GetAxis("Mouse X") * sensitivityX);
            _cameraTrans.RotateAround(roundTargetObj.transform.position, _cameraTrans.right,
                                      Input.GetAxis("Mouse Y") * sensitivityY);

            _viewToolControl.UpdateTheSceneGizmos();
        }

        /// <summary>
        /// Does nothing unless orbiting, so a stray or repeated end-drag is harmless. It hides the
        /// marker and clears the flag.
        /// </summary>
        private void Event_EndDrag(object t_obj)
        {
            if (!isRoundDrag)
            {
                return;
            }

            roundTargetObj.SetActive(false);
            isRoundDrag = false;
        }

        /// <summary>
        /// Dollies along the camera's local forward by the scroll value times 3, so a scroll of 0.1
        /// moves 0.3 units. There is no distance limit, and the floor is not re-checked.
        /// </summary>
        private void Zoom()
        {
            float t_scroll = Input.GetAxis("Mouse ScrollWheel");

            // 如果滚轮有滚动  
            if (t_scroll != 0)
            {
                _cameraTrans.Translate(Vector3.forward * t_scroll * 3f, Space.Self);
            }
        }

        /// <summary>
        /// Applies all hotkey and middle-button moves for one frame, and does nothing while
        /// LeftControl is held. Several keys can combine in the same frame.
        /// </summary>
        private void Move()
        {
            if (Input.GetKey(KeyCode.LeftControl))
                return;

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_左移动))
            {
                _cameraTrans.Translate(Vector3.right * -moveSpeed * keySpeed, Space.Self);
                UpdateThePosOfTheFloor();
            }

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_右移动))
            {
                _cameraTrans.Translate(Vector3.right * moveSpeed * keySpeed, Space.Self);
                UpdateThePosOfTheFloor();
            }

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_前移动))
            {
                // Forward and back use the camera's forward with y zeroed, so the height is kept.
                // The vector is not normalised, so the step shrinks as the camera tilts. At 45°
                // pitch the step is about 0.707 × 0.5 × keySpeed.
                Vector3 t_dir = _cameraTrans.forward;
                t_dir.y = 0;
                _cameraTrans.Translate(t_dir * moveSpeed * keySpeed, Space.World);
                UpdateThePosOfTheFloor();
            }

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_后移动))
            {
                Vector3 t_dir = _cameraTrans.forward;
                t_dir.y = 0;
                _cameraTrans.Translate(t_dir * -moveSpeed * keySpeed, Space.World);
                UpdateThePosOfTheFloor();
            }
            
            // Middle-button drag pans in the camera plane against the mouse motion, scaled by
            // rotationSpeed × rationSpeed.
            if (Input.GetMouseButton(2))
            {
                _cameraTrans.position -= _cameraTrans.right *
                                         (Input.GetAxis("Mouse X") * rotationSpeed * rationSpeed);
                _cameraTrans.position -= _cameraTrans.up * (Input.GetAxis("Mouse Y") * rotationSpeed * rationSpeed);
                UpdateThePosOfTheFloor();
            }
            
            // Vector3.back × -0.05 is a forward step, so this key moves the camera 0.05 × keySpeed
            // along its local forward and the next key moves it backward. Neither step re-checks
            // the floor.
            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_下降))
            {
                _cameraTrans.Translate(Vector3.back * -0.05f * keySpeed, Space.Self);
            }

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_抬升))
            {
                _cameraTrans.Translate(Vector3.back * 0.05f * keySpeed, Space.Self);
            }
        }

        /// <summary>
        /// Once GlobalMath's XZ distance between the camera and the floor exceeds 100, the floor
        /// jumps under the camera at y = 0. Example: camera x = 150 with the floor at 0 moves the
        /// floor to (150, 0, camera z).
        /// </summary>
        private void UpdateThePosOfTheFloor()
        {
            if (GlobalMath.CalculateTheMaxDistanceOfMHD_XZ(_cameraTrans.position, _viewToolControl._modelFloor.transform.position) > 100f)
            {
                Vector3 t_Pos = _cameraTrans.position;
                t_Pos.y = 0;
                _viewToolControl._modelFloor.transform.position = t_Pos;
            }
        }
    }
}
