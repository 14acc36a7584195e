/*
 * Turns a mouse drag into a rubber-band selection of interactable entities. OnInitialized caches
 * the canvas scale, the interactions system and a four-vertex loop graphic. OnEnterState hooks the
 * mouse and camera events, and OnExitState unhooks them and hides the box. A drag start clears the
 * current selection and pins one corner, and each drag step moves the opposite corner. The drag
 * end projects sample points of every interactable entity to canvas units and selects each entity
 * with at least one point inside; Left Alt suppresses or cancels the box, and in AnimatorEditor
 * mode no box is drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ECS
{
    public class BoxSelectedState : IBaseState
    {
        /// <summary>
        /// ECS交互系统的物项集
        /// </summary>
        ECS.InteractionsSystem _interactionsSystem;

        #region 绘制选取框的变量
        /// <summary>
        /// 绘制选取框的工具类
        /// </summary>
        DrawGraphic _drawGizmos;

        /// <summary>
        /// 选取框线条的颜色
        /// </summary>
        Color32 _boxColor;

        /// <summary>
        /// 选取框的图形引索
        /// </summary>
        int _graphicIndex;

        /// <summary>
        /// 起始绘制位置
        /// </summary>
        Vector3 _startDrawPos;

        /// <summary>
        /// 当前鼠标焦点位置
        /// </summary>
        Vector3 _MouseFocusPos;

        /// <summary>
        /// UI画布大小的一半
        /// </summary>
        Vector2 _uiCanvasSize_Half;

        /// <summary>
        /// UI画布缩放系数的反
        /// </summary>
        float _uiCanvasScale_R;
        #endregion

        /// <summary>
        /// 是否正在绘制选取框
        /// </summary>
        bool _isDrawingBox;

        /// <summary>
        /// 选取到的ECSEntity物项引索列表
        /// </summary>
        List<uint> _selectedEntitys;

        #region ************实现IBaseState************
        public void OnInitialized()
        {
            // The resolution listener is registered here rather than in OnEnterState, so it stays
            // active while other states run and OnExitState does not remove it.
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.ChangeResolvingPower, Event_TheUICanvasIsChange);
            // Must run before the half-size line below, because it sets _uiCanvasScale_R; if that
            // value were still 0, the half canvas size would collapse to zero.
            Event_TheUICanvasIsChange(null);        //调用UI画布分辨率改变事件

            _interactionsSystem = Singleton<ECS.Coordinator>.Instance.GetSystem<InteractionsSystem>();

            _boxColor = new Color32(0, 255, 0, 255);
            _uiCanvasSize_Half = new Vector2(Screen.width * _uiCanvasScale_R, Screen.height * _uiCanvasScale_R) * 0.5f;

            #region 绘制选取框
            _drawGizmos = GameGizmos.Instance.GraphicTool._DrawGizmos;
            _startDrawPos = _uiCanvasSize_Half;
            // The loop graphic is created once with all four vertices on one point; later drags
            // only move those vertices, so _graphicIndex is kept for the state's lifetime.
            _graphicIndex = _drawGizmos.CreateTheNewGraphic_Loop(_boxColor, new Vector3[] { _startDrawPos, _startDrawPos, _startDrawPos, _startDrawPos });

            // This call gets false here, on exit, and when a drag ends or is cancelled, and gets
            // true only when a drag starts, so the box stays hidden outside a drag.
            _drawGizmos.UpdateUIVertexQuad(_graphicIndex, false);
            #endregion

            // Reused across drags: it is cleared at each drag start rather than reallocated.
            _selectedEntitys = new List<uint>(100);
        }

        public void OnEnterState(params string[] t_Value)
        {
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.MouseStartDrag, Event_MouseStartDrag);
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.MouseDraging, Event_MouseDraging);
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.MouseEndDrag, Event_MouseEndDrag);

            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.MouseClick, Event_MouseClickNullEntity);
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.TheCameraFinishesSwitching, Event_SwitchTheWindows);
        }

        public void OnUpdateState()
        {
            // The raycaster is advanced every frame while this state is active;
            // Event_SwitchTheWindows disables it after a camera switch.
            Singleton<StatesManager>.Instance.SortRaycaster.OnUpdate();
        }

        public void OnFixedUpdateState()
        {

        }

        public void OnExitState()
        {
            // Hides the box so a drag cut short by leaving the state leaves no outline behind.
            _drawGizmos.UpdateUIVertexQuad(_graphicIndex, false);
            Singleton<EventManager>.Instance.RemoveListener(EventManager.EventEnum.MouseStartDrag, Event_MouseStartDrag);
            Singleton<EventManager>.Instance.RemoveListener(EventManager.EventEnum.MouseDraging, Event_MouseDraging);
            Singleton<EventManager>.Instance.RemoveListener(EventManager.EventEnum.MouseEndDrag, Event_MouseEndDrag);
            Singleton<EventManager>.Instance.RemoveListener(EventManager.EventEnum.TheCameraFinishesSwitching, Event_SwitchTheWindows);
            Singleton<EventManager>.Instance.RemoveListener(EventManager.EventEnum.MouseClick, Event_MouseClickNullEntity);
        }

        public StatesManager.E_StateType GetStateType()
        {
            return StatesManager.E_StateType.State_BoxSelected;
        }

        public void ApplyTheState(params string[] t_Value)
        {

        }

        /// <summary>
        /// 触发点击的
        /// </summary>
        public void Call_OnClickTheEntity(TransformComponent t_TransComp)
        {
            // Any play mode other than Editor and AnimatorEditor ignores the click.
            switch (GlobalConfig.GetPlayMode)
            {
                case PlayMode.Editor:
                    Singleton<ECS.Coordinator>.Instance.GetSystem<InteractionsSystem>().OnEvent_MouseClick(t_TransComp);
                    break;
                case PlayMode.AnimatorEditor:
                    Singleton<ECS.Coordinator>.Instance.GetSystem<MotionSimulationSystem>().Call_ClickTheEntity(t_TransComp);
                    CameraVideo.CameraVideoSystem.ChoseCameraEntity(t_TransComp);
                    break;
            }
        }

        /// <summary>
        /// 选择物项数量发生变化时的回调
        /// </summary>
        public void Event_OnSelectdNumChanged(int t_entitysNum)
        {

        }
        #endregion

        /// <summary>
        /// 检查并设置框内的所有模型
        /// </summary>
        private void CheckAndSetTheAllModelsOfInTheBox()
        {
            // Midpoint of the two corners, both in canvas units relative to the canvas centre.
            // Example: start (-100, 50) and mouse (100, -50) give centre (0, 0).
            Vector3 boxCenter = _startDrawPos + _MouseFocusPos;
            boxCenter *= 0.5f;
            // halfW takes the vertical distance and halfH the horizontal one, and the call below
            // passes halfH first and halfW second, so the rectangle test gets the x extent then
            // the y extent. With the example, halfW = 50 and halfH = 100.
            float halfW = boxCenter.y - _startDrawPos.y;
            // Absolute values let the drag go in any direction from the start corner.
            if (halfW < 0)
            {
                halfW = -halfW;
            }
            float halfH = boxCenter.x - _startDrawPos.x;
            if (halfH < 0)
            {
                halfH = -halfH;
            }
            // Shifts the centre back to the bottom-left origin that TransformWorldPos2ScreenPos
            // returns. On a 1920×1080 canvas at scale 1, centre (0, 0) becomes (960, 540).
            boxCenter = Add_Vec(boxCenter, _uiCanvasSize_Half);

            // Scans every entity known to the interactions system. Each hit appends its owner ID
            // to a list that was emptied when the drag began.
            foreach (var entity in _interactionsSystem.Entities.Values)
            {
                if (entity.CanInteractions == false)
                {
                    continue;
                }

                if (entity == null)
                {
                    continue;
                }

                // A single projected point inside the box is enough to select the entity.
                if (IsContainsEntityInTheBox_OnePoint(entity.Owner.ModelTrans, entity, boxCenter, halfH, halfW))
                {
                    _selectedEntitys.Add(entity.Owner.ID);
                }
            }
        }

        /// <summary>
        /// 判断点集是否全部在矩形内
        /// </summary>
        private bool IsContainsEntityInTheBox_AllPoint(Transform t_modelTrans, TransformComponent t_transformC, Vector2 t_ractCenter, float t_halfLength, float t_halfWidth)
        {
            // Unlike the one-point test, the offset here is not halved, and only the four points
            // with a negated y component are tested; the entity passes only if each of them
            // projects inside the rectangle.
            Vector3 r_offsetPos = t_modelTrans.forward * t_transformC.GetTheModelsSize().z
                            + t_modelTrans.right * t_transformC.GetTheModelsSize().x
                            + t_modelTrans.up * t_transformC.GetTheModelsSize().y;

            if (!GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(-r_offsetPos.x, -r_offsetPos.y, r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return false;
            }

            if (!GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(r_offsetPos.x, -r_offsetPos.y, r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return false;
            }

            if (!GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(r_offsetPos.x, -r_offsetPos.y, -r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return false;
            }

            if (!GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(-r_offsetPos.x, -r_offsetPos.y, -r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断点集是至少一个点集在矩形内
        /// </summary>
        private bool IsContainsEntityInTheBox_OnePoint(Transform t_modelTrans, TransformComponent t_transformC, Vector2 t_ractCenter, float t_halfLength, float t_halfWidth)
        {
            Vector3 r_offsetPos = t_modelTrans.forward * t_transformC.GetTheModelsSize().z
                            + t_modelTrans.right * t_transformC.GetTheModelsSize().x
                            + t_modelTrans.up * t_transformC.GetTheModelsSize().y;
            // The summed, size-scaled axis vectors are halved, so the sampled points spread half
            // the model size around its position.
            r_offsetPos *= 0.5f;

            // The position itself is tried first, then eight points built by flipping the signs of
            // the offset's world x, y and z components: four with y negated, then four with y
            // kept. The first hit returns true.
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(-r_offsetPos.x, -r_offsetPos.y, r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(r_offsetPos.x, -r_offsetPos.y, r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(r_offsetPos.x, -r_offsetPos.y, -r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(-r_offsetPos.x, -r_offsetPos.y, -r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }

            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(-r_offsetPos.x, r_offsetPos.y, r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(r_offsetPos.x, r_offsetPos.y, r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(r_offsetPos.x, r_offsetPos.y, -r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }
            if (GlobalMath.IsPointInTheRectangle(TransformWorldPos2ScreenPos(t_modelTrans.position + new Vector3(-r_offsetPos.x, r_offsetPos.y, -r_offsetPos.z)), t_ractCenter, t_halfLength, t_halfWidth))
            {
                return true;
            }

            // False only when the position and all eight points fall outside; points behind the
            // camera project to float.MaxValue and so always miss.
            return false;
        }

        /// <summary>
        /// 转换三维世界坐标为二维屏幕坐标
        /// </summary>
        /// <param name="t_worldPos">世界坐标</param>
        /// <returns>屏幕中心为原点的屏幕坐标</returns>
        protected Vector2 TransformWorldPos2ScreenPos(Vector3 t_worldPos)
        {
            // WorldToScreenPoint gives pixels with a bottom-left origin. Multiplying by the
            // inverse canvas scale turns them into canvas units. A point behind the camera maps
            // far off screen so no box contains it. Otherwise the depth is dropped by the
            // Vector2 cast.
            Vector3 r_screenPos = GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_worldPos);
            if (r_screenPos.z < 0f)
            {
                return new Vector2(float.MaxValue, float.MaxValue);
            }
            return (Vector2)r_screenPos * _uiCanvasScale_R;
        }

        /// <summary>
        /// 合并坐标
        /// </summary>
        protected Vector3 Add_Vec(Vector3 t_Vec3, Vector2 t_Vec2)
        {
            // Only x and y are added, and z of t_Vec3 passes through unchanged. Vector3 is a
            // struct, so the caller's value is not modified.
            t_Vec3.x += t_Vec2.x;
            t_Vec3.y += t_Vec2.y;
            return t_Vec3;
        }

        #region ************ 事件 ************
        /// <summary>
        /// 切换窗口事件
        /// </summary>
        private void Event_SwitchTheWindows(object t_obj)
        {
            // After a camera switch the raycaster is disabled, while OnUpdateState keeps calling
            // OnUpdate on it each frame.
            Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
        }

        /// <summary>
        /// 鼠标开始拖拽的事件
        /// </summary>
        private void Event_MouseStartDrag(object t_obj)
        {
            //按下Alt键时不绘制选取框
            if (Input.GetKey(KeyCode.LeftAlt))
            {
                // With Alt held nothing starts. If Alt is released while still dragging,
                // Event_MouseDraging calls back into this method and the box starts from that
                // mouse position.
                return;
            }

            if (GlobalConfig.GetPlayMode == PlayMode.AnimatorEditor)
            {
                return;
            }

            // Clears the existing selection first, so a box drag replaces it rather than adding to
            // it. In Editor mode this also records a NullSelected history entry when something was
            // selected.
            Event_MouseClickNullEntity(null);

            _selectedEntitys.Clear();
            _drawGizmos.UpdateUIVertexQuad(_graphicIndex, true);
            // Mouse pixels times the inverse canvas scale, minus half the canvas, give canvas
            // units centred on the screen. Example: at scale 0.5 on 1920×1080, mouse (960, 540)
            // becomes (1920, 1080) minus (1920, 1080), which is (0, 0).
            _startDrawPos.x = Input.mousePosition.x * _uiCanvasScale_R - _uiCanvasSize_Half.x;
            _startDrawPos.y = Input.mousePosition.y * _uiCanvasScale_R - _uiCanvasSize_Half.y;
            _startDrawPos.z = 0f;
            // All four vertices start on the pressed point, so the box shows as a dot until the
            // first drag step.
            _drawGizmos.UpdateUIVertexQuad_Loop(_graphicIndex, new Vector3[] { _startDrawPos, _startDrawPos, _startDrawPos, _startDrawPos });
            _isDrawingBox = true;
        }

        /// <summary>
        /// 鼠标正在拖拽的事件
        /// </summary>
        private void Event_MouseDraging(object t_obj)
        {
            // In AnimatorEditor mode no box is drawn, matching Event_MouseStartDrag.
            if (GlobalConfig.GetPlayMode == PlayMode.AnimatorEditor)
            {
                return;
            }

            if (_isDrawingBox == true)
            {
                // Pressing Alt mid-drag cancels the box, and Event_MouseEndDrag then returns
                // without selecting.
                if (Input.GetKey(KeyCode.LeftAlt))
                {
                    _isDrawingBox = false;
                    _drawGizmos.UpdateUIVertexQuad(_graphicIndex, false);
                    return;
                }
            }
            else
            {
                // Not drawing and Alt released: a drag that began with Alt held, or was cancelled
                // by it, starts its box here at the current mouse position.
                if (Input.GetKey(KeyCode.LeftAlt) == false)
                {
                    Event_MouseStartDrag(t_obj);
                    return;
                }
                return;
            }

            // The moving corner uses the same centred canvas units as _startDrawPos.
            _MouseFocusPos.x = Input.mousePosition.x * _uiCanvasScale_R - _uiCanvasSize_Half.x;
            _MouseFocusPos.y = Input.mousePosition.y * _uiCanvasScale_R - _uiCanvasSize_Half.y;
            _MouseFocusPos.z = 0f;
            // The vertices run around the rectangle: start corner, the start row at mouse x, the
            // mouse corner, then the start column at mouse y. This gives a closed loop for any
            // drag direction.
            _drawGizmos.UpdateUIVertexQuad_Loop(_graphicIndex, new Vector3[] { _startDrawPos, new Vector3(_MouseFocusPos.x, _startDrawPos.y, 0), _MouseFocusPos, new Vector3(_startDrawPos.x, _MouseFocusPos.y, 0) });
        }

        /// <summary>
        /// 鼠标结束拖拽的事件
        /// </summary>
        private void Event_MouseEndDrag(object t_obj)
        {
            // Skips drags that never drew a box: those begun with Alt held, those in
            // AnimatorEditor mode, and those cancelled by Alt.
            if (_isDrawingBox == false)
            {
                return;
            }

            _drawGizmos.UpdateUIVertexQuad(_graphicIndex, false);

            // The last drag-step position in _MouseFocusPos serves as the far corner of the
            // selection rectangle.
            CheckAndSetTheAllModelsOfInTheBox();

            // An empty box changes nothing more. The old selection was already cleared at drag
            // start, and no history entry is saved for the box.
            if (_selectedEntitys.Count != 0)
            {
                // The IDs are handed over in one array, and then the gizmo refresh and the history
                // snapshot follow the selection change.
                _interactionsSystem.AddEntityToSelected(_selectedEntitys.ToArray());
                Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();

                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.SelectedEntity, null, null);
            }

            _isDrawingBox = false;
        }

        /// <summary>
        /// UI画布分辨率改变时的事件
        /// </summary>
        private void Event_TheUICanvasIsChange(object t_obj)
        {
            // Only the x component of the canvas scale is used, for both axes. Example: scale 0.5
            // gives R = 2, and a 1920×1080 screen gives half size (1920, 1080).
            _uiCanvasScale_R = 1 / GlobalData.UICanvasScale.x;
            _uiCanvasSize_Half = new Vector2(Screen.width * _uiCanvasScale_R, Screen.height * _uiCanvasScale_R) * 0.5f;
        }

        /// <summary>
        /// 点击空物项时的事件
        /// </summary>
        private void Event_MouseClickNullEntity(object t_obj)
        {
            switch (GlobalConfig.GetPlayMode)
            {
                case PlayMode.Editor:
                    // With nothing selected it returns early, so no NullSelected history entry is
                    // recorded for an empty selection.
                    if (_interactionsSystem.selectedEntities.Count == 0)
                    {
                        return;
                    }
                    // The history entry is saved while the selection still holds the entities,
                    // before they are removed.
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.NullSelected, null, null);
                    _interactionsSystem.RemoveAllEntityFromSelected();
                    break;
                case PlayMode.AnimatorEditor:
                    // In AnimatorEditor mode it clears the chosen camera entity instead of the
                    // selection.
                    CameraVideo.CameraVideoSystem.ChoseCameraEntity(null);
                    break;
            }
        }
        #endregion
    }
}
