/*
 * Runs a 2D plan editor that turns mouse and keyboard input into Facades and Walls items, with
 * point snapping, axis alignment, a cursor square and a measuring line. The caller runs
 * OnInitializedUI once, then OnEnterUI, OnUpdateUI every frame, and OnExitUI. Per-frame work goes
 * through the del_UpdateTool delegate, which Event_ChangeBuildType points at either the drawing
 * handler or the idle handler. Mouse positions are converted to canvas units centred on the screen
 * using _uiCanvasScale_R and _UiCanvasSize_Half, and _ScreenToWorld turns canvas units into world
 * units from the orthographic camera size. A UI region wires three input fields to the current
 * item and records operation steps in a small fixed-size array.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


namespace EditorMode.Model.Environment
{
    public class GraphicTool:MonoBehaviour
    {
        [Header("图形绘制类")]
        public DrawGraphic _DrawGraphic;
        [Header("绘制辅助部件")]
        public DrawGraphic _DrawGizmos;
        [Header("地板材质")]
        public Material _FloorMaterial;

        public Vector2 _UiCanvasSize_Half;
        /// <summary>
        /// World units per canvas unit: half the camera's view height divided by half the canvas
        /// height. For example, size 10 over a half-height of 540 gives about 0.0185.
        /// </summary>
        public float _ScreenToWorld;

        public Color32 _graphicColor;
        public int _GraphicModelLayer;
        public Material _BuildMaterial;

        /// <summary>
        /// Holds every item created or loaded, in order; each item is given its position in this
        /// list as its index. DeleteTheGraphicItem leaves deleted items in the list, so readers
        /// filter on _ActiveState.
        /// </summary>
        private List<GraphicItem_Base> _graphics;
        /// <summary>
        /// True while _graphicItem is still being drawn with the mouse.
        /// </summary>
        private bool _isDrawing;
        /// <summary>
        /// The item being drawn, or the most recently created or loaded one; input-field edits and
        /// the Delete key act on it.
        /// </summary>
        private GraphicItem_Base _graphicItem;
        private Transform _builderRoot;
        private string _buildType;
        /// <summary>
        /// The per-frame handler called by UpdateGraphicTool. It starts as the idle handler and is
        /// switched by Event_ChangeBuildType.
        /// </summary>
        private Action del_UpdateTool;
        /// <summary>
        /// The reciprocal of the UI canvas scale, used to turn screen pixels into canvas units.
        /// </summary>
        private float _uiCanvasScale_R;

        [HideInInspector]
        public Vector2 _MouseFocusPos;
        public float _MouseSightSize;
        public Color32 _MouseSightColor;

        private DrawAlignedLine _AlignedLine;
        public bool _IsAtatchPoint;
        public bool _IsAlignedPoint;
        public Vector2 _AlignedPos;
        [Header("用于标识长度的文本(需要锚点在中心)")]
        public TextMeshProUGUI _TextMeshPro;
        private List<TextMeshProUGUI> _gizmosTexts;

        private int _mouseSightIndex;
        public void OnInitializedUI()
        {
            // The subscription keeps the canvas conversion and line widths in step with resolution
            // changes.
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.ChangeResolvingPower, Event_TheUICanvasIsChange);
            // Starting at 1 lets _ScreenToWorld be computed from raw screen size until the call
            // below applies the real canvas scale.
            _uiCanvasScale_R = 1f;
            _UiCanvasSize_Half = new Vector2(Screen.width * _uiCanvasScale_R, Screen.height * _uiCanvasScale_R) * 0.5f;
            _ScreenToWorld = GameGizmos.Instance.MainCamera.orthographicSize / _UiCanvasSize_Half.y;

            // LayerMask.NameToLayer returns -1 when no layer named "Building" exists.
            _GraphicModelLayer = LayerMask.NameToLayer("Building");
            InitializedGraphicTool();
            Event_TheUICanvasIsChange(null);
        }
        public void OnEnterUI()
        {
            // The build UI is looked up lazily on first entry, because OnEnterTheBuildUI and
            // Event_ChangeBuildType read _editorUIObj and the input fields.
            if (_editorUIObj == null) OnInitializedTheBuildUI();
            if (GlobalConfig.GetPlayMode == PlayMode.Editor) Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, CameraType.EditorModeCamera);
            _DrawGizmos.UpdateUIVertexQuad(_mouseSightIndex, true);
            _graphicItem = null;
            _DrawGraphic.enabled = true;
            foreach (GraphicItem_Base item in _graphics)
            {
                item.SetTheGizmosState(true);
            }
            // This resets the build type to none, so no item starts until a build button is
            // pressed.
            OnEnterTheBuildUI();
            // Recomputed because the camera size may have changed while this UI was inactive.
            _ScreenToWorld = GameGizmos.Instance.MainCamera.orthographicSize / _UiCanvasSize_Half.y;
            UpdateGraphicsWhenChange();
        }
        public void OnUpdateUI()
        {
            UpdateGraphicTool();
            // Scroll-wheel zoom: each wheel unit changes the orthographic size by 10, and a
            // positive delta widens the view. The size is then clamped to 2–80.
            GameGizmos.Instance.MainCamera.orthographicSize += Input.GetAxis("Mouse ScrollWheel")*10f;
            GameGizmos.Instance.MainCamera.orthographicSize = Mathf.Clamp(GameGizmos.Instance.MainCamera.orthographicSize, 2f, 80f);
            // Recomputed right after zooming so later conversions this frame use the new size.
            _ScreenToWorld = GameGizmos.Instance.MainCamera.orthographicSize / _UiCanvasSize_Half.y;
            if (Input.GetMouseButton(2))
            {
                // Holding the middle button pans the camera on world X and Z against the mouse
                // movement. Speed scales with orthographic size, so panning feels alike at every
                // zoom level.
                GameGizmos.Instance.MainCamera.transform.position -= Vector3.right * Input.GetAxis("Mouse X")* GameGizmos.Instance.MainCamera.orthographicSize*0.1f;
                GameGizmos.Instance.MainCamera.transform.position -= Vector3.forward * Input.GetAxis("Mouse Y")* GameGizmos.Instance.MainCamera.orthographicSize * 0.1f;
            }
            // Active items are refreshed every frame after the camera may have moved or zoomed.
            UpdateGraphicsWhenChange();
        }
        public void OnExitUI()
        {
            // The alignment line is hidden first so it does not remain on screen after exit.
            _AlignedLine.OnDisDrawlignedLine();
            // An item still being drawn is discarded on exit.
            if (_isDrawing)
            {
                _graphics.Remove(_graphicItem);
                _graphicItem.DestroyImmediateGraphicItem();
                _isDrawing = false;
            }
            _DrawGraphic.enabled = false;
            foreach(GraphicItem_Base item in _graphics)
            {
                item.SetTheGizmosState(false);
            }
            // The cursor square on the gizmo drawer is turned off together with the items' gizmos.
            _DrawGizmos.UpdateUIVertexQuad(_mouseSightIndex, false);
            OnExitTheBuildUI();
        }
        public void InitializedGraphicTool()
        {
            _DrawGraphic.InitializedGraphic();
            Initialized_Gizmos();
            _isDrawing = false;
            // The root object is created only once, so re-initialising reuses it. The item list,
            // however, is replaced with an empty one.
            if (_builderRoot == null)
            {
                GameObject obj = new GameObject("BuilderModelRoot");
                _builderRoot = obj.transform;
                _builderRoot.position = Vector3.zero;
                _builderRoot.rotation = Quaternion.identity;
                _builderRoot.localScale = Vector3.one;
            }
            _graphics = new List<GraphicItem_Base>();
            del_UpdateTool = UpdateGraphicTool_UnDrawGraphic;
        }
        public void UpdateGraphicTool()
        {
            // InitializedGraphicTool must have run first; until then the delegate is null and this
            // call throws.
            del_UpdateTool();
        }

        private void UpdateGraphicTool_UnDrawGraphic()
        {
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                // In idle mode, Delete removes the current item by looking up its position in the
                // list.
                if (_graphicItem != null) DeleteTheGraphicItem(_graphics.IndexOf(_graphicItem));
            }
        }
        private void UpdateGraphicTool_DrawGraphic()
        {

            if (_isDrawing)
            {
                // Screen to canvas conversion, centred on the screen. On 1920×1080 with a
                // reciprocal scale of 1, mouse (960,540) becomes (0,0) and (0,0) becomes
                // (-960,-540).
                _MouseFocusPos.x = Input.mousePosition.x * _uiCanvasScale_R - _UiCanvasSize_Half.x;
                _MouseFocusPos.y = Input.mousePosition.y * _uiCanvasScale_R - _UiCanvasSize_Half.y;
                // The item decides when drawing ends: a false return sends the next frame to the
                // idle branch.
                _isDrawing = _graphicItem.DrawingGraphicItem();
                if (Input.GetKeyDown(KeyCode.Delete))
                {
                    // New items are appended, so while drawing, the last entry is the item under
                    // construction.
                    DeleteTheGraphicItem(_graphics.Count-1);
                }
            }
            else
            {
                // Snapping is only computed in this idle branch. While drawing, _MouseFocusPos
                // above is the raw cursor until the item's own drawing code runs.
                UpdateTheMouseSight_UnDraw();
                // Clicks over UI elements are ignored so pressing a button does not start an item.
                // The early return also skips the cursor redraw for that frame.
                if (EventSystem.current.IsPointerOverGameObject()) return;
                if (Input.GetMouseButtonDown(0))
                {
                    // _buildType is set only by Event_ChangeBuildType. Any other value returns
                    // without starting an item.
                    switch (_buildType)
                    {
                        case "Facades":
                            GraphicItem_Facades t_facades = new GraphicItem_Facades();
                            int t_facadesThickness = 20;
                            byte t_facadesWallDir = 1;
                            int t_facadesHeight = 300;
                            // TryParse writes 0 when it fails, so text that is not a number
                            // replaces the defaults of 20, 1 and 300 with 0. byte.TryParse also
                            // fails for values outside 0–255.
                            int.TryParse(_editorInputFields[0].text,out t_facadesThickness);
                            byte.TryParse(_editorInputFields[1].text, out t_facadesWallDir);
                            int.TryParse(_editorInputFields[2].text, out t_facadesHeight);
                            // _graphics.Count is the position the new item will take once it is
                            // added two lines below.
                            t_facades.InitializedItem(this, _builderRoot, _graphicColor, _graphics.Count, t_facadesThickness, t_facadesWallDir, t_facadesHeight);
                            t_facades.StartDrawGraphicItem();
                            _graphicItem = t_facades;
                            _graphics.Add(t_facades);
                            break;
                        case "Walls":
                            GraphicItem_Walls t_walls = new GraphicItem_Walls();
                            int t_wallsThickness = 20;
                            byte t_wallsWallDir = 1;
                            int t_wallsHeight = 300;
                            int.TryParse(_editorInputFields[0].text, out t_wallsThickness);
                            byte.TryParse(_editorInputFields[1].text, out t_wallsWallDir);
                            int.TryParse(_editorInputFields[2].text, out t_wallsHeight);
                            t_walls.InitializedItem(this, _builderRoot, _graphicColor, _graphics.Count, t_wallsThickness, t_wallsWallDir, t_wallsHeight);
                            t_walls.StartDrawGraphicItem();
                            _graphicItem = t_walls;
                            _graphics.Add(t_walls);
                            break;
                        default: return;
                    }
                    // This is reached only for the two known build types, since the default case
                    // returns.
                    _isDrawing = true;
                }
            }
            // The cursor square and alignment line are redrawn every frame in both branches.
            DrawMouseSightAndlignedLine();
        }
        public void UpdateGraphicsWhenChange()
        {
            // Inactive (deleted) items are skipped, and their entries stay in the list.
            for (int i = _graphics.Count - 1; i > -1; i--)
            {
                GraphicItem_Base item = _graphics[i];
                if(item._ActiveState) item.UpdateTheGraphicVertex();
            }
        }
        public void DeleteTheGraphicItem(int itemIndex)
        {
            // The drawing flag is cleared whichever item is deleted, so the tool always falls back
            // to idle.
            if (_isDrawing)
            {
                _isDrawing = false;
            }
            _graphics[itemIndex].DeleteGraphicItem();
        }

        /// <summary>
        /// All items are destroyed and both drawers are emptied. _builderRoot and the pooled gizmo
        /// texts are kept.
        /// </summary>
        public void OnClearData()
        {
            if (_isDrawing)
            {
                _isDrawing = false;
            }
            foreach (GraphicItem_Base item in _graphics)
            {
                item.DestroyImmediateGraphicItem();
            }
            _graphics.Clear();
            _graphicItem = null;
            _DrawGraphic.RemoveAllGraphics();
            _DrawGizmos.RemoveAllGraphics();
        }

        private void Event_TheUICanvasIsChange(object t_obj)
        {
            // For example, a canvas scale of 0.5 gives a reciprocal of 2, so on 1920×1080 the half
            // size becomes (1920,1080). Both drawers' line widths get the same factor.
            _uiCanvasScale_R = 1 / GlobalData.UICanvasScale.x;
            _UiCanvasSize_Half = new Vector2(Screen.width * _uiCanvasScale_R, Screen.height * _uiCanvasScale_R) * 0.5f;
            _DrawGraphic.SetTheGraphicLineWidth(_uiCanvasScale_R);
            _DrawGizmos.SetTheGraphicLineWidth(_uiCanvasScale_R);
        }

        private void Initialized_Gizmos()
        {
            _DrawGizmos.InitializedGraphic();
            _AlignedLine = new DrawAlignedLine();
            _AlignedLine.InitializedAlignedLine(this);
            _AlignedPos = Vector2.zero;
            _gizmosTexts = new List<TextMeshProUGUI>();
            CreateTheNewMouseSight();
        }

        private void CreateTheNewMouseSight()
        {
            
        }

        public void UpdateTheMouseSight_UnDraw()
        {
            _MouseFocusPos.x = Input.mousePosition.x * _uiCanvasScale_R - _UiCanvasSize_Half.x;
            _MouseFocusPos.y = Input.mousePosition.y * _uiCanvasScale_R - _UiCanvasSize_Half.y;
            // Snapping to a point within 20 units takes priority and moves _MouseFocusPos by ref.
            // Axis alignment, with a 10-unit radius, is only tried when no point is hit.
            _IsAtatchPoint = _DrawGraphic.GetTheNearestPoint(0, ref _MouseFocusPos, 20f);
            if (_IsAtatchPoint)
            {
                _IsAlignedPoint = false;
                return;
            }
            _IsAlignedPoint = _DrawGraphic.GetTheAlignedPointByXY(0, ref _MouseFocusPos, ref _AlignedPos, 10f);
        }

        /// <summary>
        /// Same logic as the idle version, but point t_skipIndex is excluded and both radii are 10.
        /// </summary>
        public void UpdateTheMouseSight_Drawing(int t_skipIndex)
        {
            _IsAtatchPoint = _DrawGraphic.GetTheNearestPoint(0, t_skipIndex, ref _MouseFocusPos, 10f);
            if (_IsAtatchPoint)
            {
                _IsAlignedPoint = false;
                return;
            }
            _IsAlignedPoint = _DrawGraphic.GetTheAlignedPointByXY(0, t_skipIndex, ref _MouseFocusPos, ref _AlignedPos, 10f);
        }

        /// <summary>
        /// 鼠标的瞄准符和对齐线
        /// </summary>
        public void DrawMouseSightAndlignedLine()
        {
            // When snapped to a point, the cursor square is drawn in the alignment line's colour
            // and the line is hidden.
            if (_IsAtatchPoint)
            {
                _AlignedLine.OnDisDrawlignedLine();
                _DrawGizmos.UpdateUIVertexQuad_Loop(_mouseSightIndex,_AlignedLine._graphicColor, new Vector3[] { new Vector3(_MouseFocusPos.x - _MouseSightSize, _MouseFocusPos.y + _MouseSightSize, 0),
                                                                        new Vector3(_MouseFocusPos.x + _MouseSightSize, _MouseFocusPos.y + _MouseSightSize, 0),
                                                                        new Vector3(_MouseFocusPos.x + _MouseSightSize, _MouseFocusPos.y - _MouseSightSize, 0),
                                                                        new Vector3(_MouseFocusPos.x - _MouseSightSize, _MouseFocusPos.y - _MouseSightSize, 0)});
            }
            else
            {
                if (_IsAlignedPoint)
                {
                    _AlignedLine.OnDrawAlignedLine(_MouseFocusPos, _AlignedPos);
                }
                else
                {   
                    _AlignedLine.OnDisDrawlignedLine();
                }
                // The corners run top-left, top-right, bottom-right, bottom-left around the focus
                // point, each _MouseSightSize away on both axes.
                _DrawGizmos.UpdateUIVertexQuad_Loop(_mouseSightIndex, _MouseSightColor,new Vector3[] { new Vector3(_MouseFocusPos.x - _MouseSightSize, _MouseFocusPos.y + _MouseSightSize, 0),
                                                                        new Vector3(_MouseFocusPos.x + _MouseSightSize, _MouseFocusPos.y + _MouseSightSize, 0),
                                                                        new Vector3(_MouseFocusPos.x + _MouseSightSize, _MouseFocusPos.y - _MouseSightSize, 0),
                                                                        new Vector3(_MouseFocusPos.x - _MouseSightSize, _MouseFocusPos.y - _MouseSightSize, 0)});
            }
        }

        public int Call_GetTheGraphicNum()
        {
            return _graphics.Count;
        }

        public bool Call_IsTheItemCreatedOfType(string t_itemType)
        {
            foreach (GraphicItem_Base item in _graphics)
            {
                // Only active items count, so a deleted item of the type returns false.
                if (item._ActiveState && item._graphicData._GraphicType == t_itemType) return true;
            }
            return false;
        }

        public float Call_GetHeightOfTheFactory()
        {
            foreach (GraphicItem_Base item in _graphics)
            {
                // The first active Facades item's height is scaled by 0.01; for example, 300 gives
                // 3. If there is none, 5 is returned.
                if (item._ActiveState && item._graphicData._GraphicType == "Facades") return item._graphicData._HeightOfWell*0.01f;
            }
            return 5f;
        }

        /// <summary>
        /// Pooled labels: the first inactive text is reactivated, otherwise _TextMeshPro is cloned
        /// under the gizmo drawer. Callers give a label back by deactivating it.
        /// </summary>
        public TextMeshProUGUI GetTheGizmosText()
        {
            foreach (TextMeshProUGUI text in _gizmosTexts)
            {
                if (!text.gameObject.activeSelf)
                {
                    text.gameObject.SetActive(true);
                    return text;
                }
            }
            GameObject obj = GameObject.Instantiate(_TextMeshPro.gameObject, _DrawGizmos.transform);
            TextMeshProUGUI text1 = obj.GetComponent<TextMeshProUGUI>();
            _gizmosTexts.Add(text1);
            text1.fontSize = 15;
            return text1;
        }

        public List<GraphicData> GetAllGraphicDatas()
        {
            List<GraphicData> list = new List<GraphicData>(_graphics.Count);
            // While drawing, the item under construction is left out, matched by graphic index, so
            // only finished active items are returned.
            if (_isDrawing)
            {
                for (int i = 0; i < _graphics.Count; i++)
                {
                    GraphicItem_Base item = _graphics[i];
                    if (item._ActiveState && item._GraphicIndex != _graphicItem._GraphicIndex) list.Add(item._graphicData);
                }
            }
            else
            {

                for (int i = 0; i < _graphics.Count; i++)
                {
                    GraphicItem_Base item = _graphics[i];
                    if (item._ActiveState) list.Add(item._graphicData);
                }
            }
            return list;
        }
        /// <summary>
        /// Items are appended in array order and entries of unknown type are skipped. _graphicItem
        /// ends up as the last item loaded.
        /// </summary>
        public void CreateGraphicItemFromGraphicDatas(GraphicData[] t_graphicDatas)
        {
            foreach (GraphicData data in t_graphicDatas)
            {
                switch (data._GraphicType)
                {
                    case "Facades":
                        GraphicItem_Facades t_facades = new GraphicItem_Facades();
                        t_facades.InitializedItem(this, _builderRoot, data, _graphics.Count);
                        _graphicItem = t_facades;
                        _graphics.Add(t_facades);
                        break;
                    case "Walls":
                        GraphicItem_Walls t_walls = new GraphicItem_Walls();
                        t_walls.InitializedItem(this, _builderRoot, data, _graphics.Count);
                        _graphicItem = t_walls;
                        _graphics.Add(t_walls);
                        break;
                    default:continue;
                }
            }
            // Vertices are refreshed only in Editor play mode.
            if(GlobalConfig.GetPlayMode == PlayMode.Editor) UpdateGraphicsWhenChange();
        }

        #region UI
        private GameObject _editorUIObj;
        private TMP_InputField[] _editorInputFields;
        private Image _currSelectedBtn;
        private Color _btnDefaultColor;
        private Color _btnPressColor;

        private int _currOperatStepNum;
        private int _maxStepNumSaved;
        private stru_OperationalData[] arr_operationalDatas;


        /// <summary>
        /// Assumes a fixed hierarchy. Child 1 is the input panel, whose children 1–3 each hold a
        /// TMP_InputField as their first child. Child 0 holds the build buttons. The array is sized
        /// childCount − 1 and needs at least three slots.
        /// </summary>
        private void OnInitializedTheBuildUI()
        {
            _editorUIObj = transform.GetChild(1).gameObject;
            _editorInputFields = new TMP_InputField[_editorUIObj.transform.childCount - 1];
            _editorInputFields[0] = _editorUIObj.transform.GetChild(1).GetChild(0).GetComponent<TMP_InputField>();
            _editorInputFields[0].contentType = TMP_InputField.ContentType.IntegerNumber;
            _editorInputFields[0].onEndEdit.AddListener(Event_InputField_Thickness);
            _editorInputFields[1] = _editorUIObj.transform.GetChild(2).GetChild(0).GetComponent<TMP_InputField>();
            _editorInputFields[1].contentType = TMP_InputField.ContentType.IntegerNumber;
            _editorInputFields[1].onEndEdit.AddListener(Event_InputField_Direction);
            _editorInputFields[2] = _editorUIObj.transform.GetChild(3).GetChild(0).GetComponent<TMP_InputField>();
            _editorInputFields[2].contentType = TMP_InputField.ContentType.IntegerNumber;
            _editorInputFields[2].onEndEdit.AddListener(Event_InputField_Height);
            // The unpressed colour is taken from the Walls button so it can be restored later.
            _btnDefaultColor = transform.GetChild(0).GetChild(2).GetComponent<Image>().color;
            _btnPressColor = new Color(0.5f, 1f, 0.5f, 1f);
        }

        private void OnEnterTheBuildUI()
        {
            // -1 falls to the default case, which selects no build type and hides the input panel.
            Event_ChangeBuildType(-1);
            _editorUIObj.SetActive(false);
            _currSelectedBtn = null;
        }
        private void OnExitTheBuildUI()
        {
            if (_currSelectedBtn != null) _currSelectedBtn.color = _btnDefaultColor;
        }

        /// <summary>
        /// 用于切换建造类型的按钮
        /// </summary>
        /// <param name="t_btnIndex">0为立面，1为墙体，其他为取消绘制</param>
        public void Event_ChangeBuildType(int t_btnIndex)
        {
            // The previous button's colour is restored before the new selection is made.
            if (_currSelectedBtn != null) _currSelectedBtn.color = _btnDefaultColor;
            switch (t_btnIndex)
            {
                case 0:
                    _buildType = "Facades";
                    del_UpdateTool = UpdateGraphicTool_DrawGraphic;
                    _currSelectedBtn = transform.GetChild(0).GetChild(1).GetComponent<Image>();
                    _currSelectedBtn.color = _btnPressColor;
                    if (!_editorUIObj.activeSelf) _editorUIObj.SetActive(true);
                    _editorInputFields[0].text = "20";
                    _editorInputFields[1].text = "1";
                    _editorInputFields[2].text = "300";
                    break;
                case 1:
                    _buildType = "Walls";
                    del_UpdateTool = UpdateGraphicTool_DrawGraphic;
                    _currSelectedBtn = transform.GetChild(0).GetChild(2).GetComponent<Image>();
                    _currSelectedBtn.color = _btnPressColor;
                    if (!_editorUIObj.activeSelf) _editorUIObj.SetActive(true);
                    _editorInputFields[0].text = "20";
                    _editorInputFields[1].text = "1";
                    _editorInputFields[2].text = "300";
                    break;
                default:
                    del_UpdateTool = UpdateGraphicTool_UnDrawGraphic;
                    _currSelectedBtn = null;
                    if (_editorUIObj.activeSelf) _editorUIObj.SetActive(false);
                    break;
            }
        }
        private void Event_InputField_Thickness(string t_Value)
        {
            // Edits apply only while a build type is selected and a current item exists. The
            // strings are property keys understood by the item.
            if (_currSelectedBtn == null || _graphicItem == null) return;
            _graphicItem.SetGraphicValue("墙厚", t_Value);

        }
        private void Event_InputField_Direction(string t_Value)
        {
            if (_currSelectedBtn == null || _graphicItem == null) return;
            _graphicItem.SetGraphicValue("方向", t_Value);
        }
        private void Event_InputField_Height(string t_Value)
        {
            if (_currSelectedBtn == null || _graphicItem == null) return;
            _graphicItem.SetGraphicValue("墙高", t_Value);
        }

        private void InitializedOperatData()
        {
            // The counters reset on every call. The five-slot array is created only once and keeps
            // its old entries.
            _maxStepNumSaved = _currOperatStepNum = 0;
            if (arr_operationalDatas == null)
            {
                arr_operationalDatas = new stru_OperationalData[5];
            }
        }

        /// <summary>
        /// Stores a step in a five-slot array. Steps 0–4 fill slots directly. After that, with
        /// nothing saved beyond the current step, step 5 looks for slot stepIndex 0 and overwrites
        /// it, step 6 overwrites 1, and so on. When more steps were saved than the current count,
        /// the slot holding step current+1 is replaced instead. If no slot matches, nothing is
        /// stored but the counter still advances.
        /// </summary>
        public void AddTheOperationalDataOfNewStep(int t_itemIndex, string t_graphicType, string t_data)
        {
            stru_OperationalData newOparatData = new stru_OperationalData
            {
                stepIndex = _currOperatStepNum,
                itemIndex = t_itemIndex,
                graphicType = t_graphicType,
                data = t_data
            };
            if (_currOperatStepNum < arr_operationalDatas.Length)
            {
                arr_operationalDatas[_currOperatStepNum] = newOparatData;
            }
            else
            {
                int stepIndex;
                if (_maxStepNumSaved > _currOperatStepNum) stepIndex = _currOperatStepNum + 1;
                else stepIndex = _currOperatStepNum - arr_operationalDatas.Length;
                for (int i = 0; i < arr_operationalDatas.Length; i++)
                {
                   if (stepIndex == arr_operationalDatas[i].stepIndex)
                    {
                        arr_operationalDatas[i] = newOparatData;
                        break;
                    }
                }
            }
            _currOperatStepNum++;
            // _maxStepNumSaved tracks the highest step count reached and is never lowered here.
            _maxStepNumSaved = Mathf.Max(_currOperatStepNum, _maxStepNumSaved);
        }


        /// <summary>
        /// One recorded step: its sequence number, the item it touched, the item type and a data
        /// string.
        /// </summary>
        private struct stru_OperationalData
        {
            public int stepIndex;
            public int itemIndex;
            //项目类型，比如墙体，线条，立面体等
            public string graphicType;
            public string data;
        }
#endregion
    }
}
