/*
 * Lets the user draw a closed outline of axis-aligned segments on a UI canvas and turns it into a
 * wall mesh and a floor mesh under a model root. Drawing starts in StartDrawGraphicItem and is
 * then polled through DrawingGraphicItem. That call either follows the mouse with axis locking and
 * snapping, or takes a typed length after Space; each placed corner is stored in world space and
 * gets a length arrow. Once the outline ends, CreateWallsOfFacades offsets every corner by the
 * wall thickness to get an outer loop, stores both outlines relative to the centroid, and rebuilds
 * the walls and floor. UpdateTheGraphicVertex re-projects the stored world points so the overlay
 * follows the camera, and SetGraphicValue changes thickness, direction or height afterward.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



namespace EditorMode.Model.Environment
{
    public class GraphicItem_Facades: GraphicItem_Base
    {
        /// <summary>
        /// Scratch points in centred canvas coordinates: [0] is the last placed corner, [1] the
        /// offset from it to the cursor, and [2] the candidate next corner after axis locking and
        /// snapping.
        /// </summary>
        protected Vector2[] _boxPoint;
        /// <summary>
        /// Canvas position of the first corner; the cursor snaps to it within 10 units so the loop
        /// can close.
        /// </summary>
        private Vector2 _graphicStartPoint;


        /// <summary>
        /// Outer outline in world space, one point per corner, filled from the second canvas loop.
        /// </summary>
        protected Vector3[] _drawPoses_WS_Outside;
        /// <summary>
        /// Inner and outer outlines relative to _bindModel.position, the centroid fixed on the
        /// first build; these feed the wall vertices and the floor triangulation.
        /// </summary>
        protected Vector3[] _drawPoses_OS_Inside;
        protected Vector3[] _drawPoses_OS_Outside;
        // Graphic Item Main Part.


        private MeshFilter _facadesMeshF;
        /// <summary>
        /// Replaced by a new Mesh on every rebuild and assigned to _facadesMeshF.
        /// </summary>
        private Mesh _facadesMesh;
        private MeshCollider _facadesCollider;

        /// <summary>
        /// Floor object and its material copy are created lazily by GenerateFloorMesh and destroyed
        /// together on delete.
        /// </summary>
        private GameObject _floorObj;
        private Material _floorMaterial;
        // Graphic Item Model Part.

        
        private List<int> _arrowIndexes;
        /// <summary>
        /// Arrow i and text i measure the segment from corner i to corner i+1. The last one follows
        /// the cursor while drawing and spans back to corner 0 once the loop is closed. Both lists
        /// stay null outside editor mode.
        /// </summary>
        private List<TMPro.TextMeshProUGUI> _arrowTexts;
        private Color32 _arrowColor;
        // Graphic Item Auxiliary Length Gizmos.

        private float _WallThicknessSS;
        /// <summary>
        /// Index of the outer loop in the graphic list; -1 until the first CreateWallsOfFacades.
        /// </summary>
        private int _graphicIndex_Other;
        private Vector3 _drawDir_WS;
        // Graphic Item Other Data.

        //..................Edit_Length_InputField.Part.....................
        private StringBuilder _stringBuilder;
        /// <summary>
        /// Length typed after Space, parsed from _stringBuilder; an empty or unparseable entry
        /// yields 0.
        /// </summary>
        private int _endEditLength;
        private TMPro.TextMeshProUGUI _lengthEdit_Text;
        /// <summary>
        /// While true, DrawingGraphicItem routes input to the typed-length handler instead of the
        /// mouse.
        /// </summary>
        private bool _isEditingTheLength;
        //..................................................................





















        #region 初始 更新 销毁
        public void InitializedItem(GraphicTool t_GraphicTool, Transform t_modelRoot, Color32 t_Color, int t_itemIndex, int t_thickness, int t_wallDir, int t_height)
        {
            // Thickness and height are in hundredths of a world unit (see CreateWallsOfFacades and
            // the height case in SetGraphicValue). The direction multiplies the wall offset, and
            // its sign picks the segment order in GenerateFacadesMesh_Vertices.
            base.InitializedItem(t_GraphicTool, t_modelRoot, t_Color, t_itemIndex);


            this._graphicData._ThicknessWS = t_thickness;
            this._graphicData._DirOfSwell = t_wallDir;
            this._graphicData._HeightOfWell = t_height;

            _graphicData._GraphicType = "Facades";
        }

        /// <summary>
        /// Rebuilds a stored item: each saved world corner is projected to the canvas, shifted into
        /// centred coordinates and given an arrow in editor mode. The whole set then becomes a
        /// closed loop and the walls are built at once. _boxPoint[0] serves only as scratch here,
        /// so _boxPoint must already be allocated by PrepareTheDrawingData.
        /// </summary>
        public override void InitializedItem(GraphicTool t_GraphicTool, Transform t_modelRoot, GraphicData t_graphicData, int t_itemIndex)
        {
            base.InitializedItem(t_GraphicTool, t_modelRoot, t_graphicData, t_itemIndex);

            Vector3[] _drawPoses_Temp = new Vector3[_graphicData._DrawPoses_WS.Count];
            for (int i = 0; i < _graphicData._DrawPoses_WS.Count; i++)
            {
                _boxPoint[0] = TransformWorldPos2ScreenPos(_graphicData._DrawPoses_WS[i]);
                // Canvas graphics use coordinates centred on the canvas: with a half size of (960,
                // 540), screen point (1000, 600) becomes (40, 60).
                _drawPoses_Temp[i] = _boxPoint[0] - _graphicTool._UiCanvasSize_Half;
                if(GlobalConfig.GetPlayMode == PlayMode.Editor)
                    Add_LengthArrow(_drawPoses_Temp[i]);
            }


            // Created directly as a loop, unlike interactive drawing, because the stored outline
            // is already closed.
            _GraphicIndex = _graphicTool._DrawGraphic.CreateTheNewGraphic_Loop(_graphicData._GraphicColor, _drawPoses_Temp);
            _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_GraphicIndex, _drawPoses_Temp);


            // _graphicIndex_Other is still -1 here, so this takes the first-build path that fixes
            // the model origin.
            CreateWallsOfFacades();
        }


        /// <summary>
        /// Begins interactive drawing at the cursor. The first corner is stored in world space, and
        /// a two-point line with both ends on the start is created so its cursor end can move each
        /// frame.
        /// </summary>
        public override void StartDrawGraphicItem()
        {
            base.StartDrawGraphicItem();

            _boxPoint[0] = _graphicTool._MouseFocusPos;
            _graphicStartPoint = _graphicTool._MouseFocusPos;

            // Canvas points go back to screen space by adding the half canvas size before
            // conversion.
            _graphicData._DrawPoses_WS.Add(TransformScreenPos2WorldPos(_graphicStartPoint + _graphicTool._UiCanvasSize_Half, 0));


            _GraphicIndex = _graphicTool._DrawGraphic.CreateTheNewGraphic_VariableArray(_graphicData._GraphicColor, new Vector3[] { _boxPoint[0], _boxPoint[0] });
            Add_LengthArrow(_boxPoint[0]);
        }


        /// <summary>
        /// Returns true while drawing continues and false once a committed point ends the drawing.
        /// Releasing Space switches to typed-length entry for the segment under construction; from
        /// then until Enter, mouse handling is skipped.
        /// </summary>
        public override bool DrawingGraphicItem()
        {
            if (_isEditingTheLength)
            {
                isComplete = UpdateCustomSetWallLength();
                return !isComplete;
            }

            if (Input.GetKeyUp(KeyCode.Space))
            {
                StartEditerTheWallsLength();
                return true;
            }
            isComplete = UpdateTheMouseEditerLength();
            return !isComplete;
        }

        public override void UpdateTheGraphicVertex()
        {
            var t_vertInfo = _graphicTool._DrawGraphic.graphicList[_GraphicIndex];
            int i = 0;
            // 非收尾绘制时。
            if (!isComplete)
            {
                for (; i < _graphicData._DrawPoses_WS.Count; i++)
                {
                    t_vertInfo.poses[i] = GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[i]);
                    t_vertInfo.poses[i] = Add_Vec(t_vertInfo.poses[i], -_graphicTool._UiCanvasSize_Half);
                }

                // Start and last corner are re-read from the projection so that snapping and axis
                // locking stay correct after the camera moves.
                _graphicStartPoint = t_vertInfo.poses[0];
                _boxPoint[0] = t_vertInfo.poses[i - 1];
                _graphicTool._DrawGraphic.UpdateTheNewPointTOVariableArray_AllPoint(_graphicData._DrawPoses_WS.Count);
                var t_vertInfo_Temp = _graphicTool._DrawGraphic.graphicList[_GraphicIndex];
                // The last arrow is left out because UpdateTheMouseEditerLength keeps it on the
                // cursor.
                for (i = 0; i < _arrowIndexes.Count - 1; i++)
                {
                    UpdateTheIndex_LengthArrow(i, t_vertInfo_Temp.poses[i], t_vertInfo_Temp.poses[i + 1]);
                }
            }
            else
            {   // 收尾时。
                // 操作 绘制的线段。
                for (; i < _graphicData._DrawPoses_WS.Count; i++)
                {
                    t_vertInfo.poses[i] = GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[i]);
                    t_vertInfo.poses[i] = Add_Vec(t_vertInfo.poses[i], -_graphicTool._UiCanvasSize_Half);
                }
                // The outer loop is re-projected from the saved world outline, not recomputed from
                // the thickness.
                var t_vertInfo_Temp = _graphicTool._DrawGraphic.graphicList[_graphicIndex_Other];
                // 操作 绘制的线段 墙壁。
                for (i = 0; i < _graphicData._DrawPoses_WS.Count; i++)
                {
                    t_vertInfo_Temp.poses[i] = GameGizmos.Instance.MainCamera.WorldToScreenPoint(_drawPoses_WS_Outside[i]);
                    t_vertInfo_Temp.poses[i] = Add_Vec(t_vertInfo_Temp.poses[i], -_graphicTool._UiCanvasSize_Half);
                }

                _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_GraphicIndex);
                _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_graphicIndex_Other);

                // After completion every arrow is refreshed, including the closing one back to
                // corner 0.
                UpdateTheAll_LengthArrow();
            }
        }


        /// <summary>
        /// Shows or hides all length arrows and their texts. When the arrows were never created, as
        /// outside editor mode, the call does nothing.
        /// </summary>
        public override void SetTheGizmosState(bool t_state)
        {
            if (_arrowIndexes == null)
                return;
            
            for (int i = 0; i < _arrowIndexes.Count; i++)
            {
                _graphicTool._DrawGizmos.UpdateUIVertexQuad(_arrowIndexes[i], t_state);
                _arrowTexts[i].enabled = t_state;
            }
        }

        /// <summary>
        /// Soft delete: hides the graphics and releases the arrows and the length editor. Only for
        /// a completed item does it then hide the outer loop and destroy the model and floor.
        /// </summary>
        public override void DeleteGraphicItem()
        {
            _ActiveState = false;
            _graphicTool._DrawGraphic.UpdateUIVertexQuad(_GraphicIndex, false);

            for (int i = 0; i < _arrowTexts.Count; i++)
            {
                _arrowTexts[i].gameObject.SetActive(false);
                // Each arrow is redrawn as a one-unit segment starting at the point given by the
                // half canvas size before it is hidden.
                UpdateTheIndex_LengthArrow(i, _graphicTool._UiCanvasSize_Half, _graphicTool._UiCanvasSize_Half + Vector2.one);
                _graphicTool._DrawGizmos.UpdateUIVertexQuad(_arrowIndexes[i], false);
            }
            _arrowIndexes.Clear();
            _arrowTexts.Clear();

            if (_stringBuilder != null)
            {
                _lengthEdit_Text.gameObject.SetActive(false);
                _stringBuilder.Clear();
            }
            
            _graphicData._DrawPoses_WS.Clear();
            // The outer loop and the floor are built only once the outline ends, so an unfinished
            // item stops here.
            if (!isComplete)
                return;

            _graphicTool._DrawGraphic.UpdateUIVertexQuad(_graphicIndex_Other, false);
            GameObject.Destroy(_bindModel.gameObject);            
            if (_floorObj != null)
            {
                GameObject.Destroy(_floorMaterial);
                GameObject.Destroy(_floorObj);
            }
        }

        /// <summary>
        /// Deletion that uses DestroyImmediate, so the floor and its material are gone before the
        /// call returns. It also drops the length editor, so the next Space recreates it, and
        /// resets the outer loop index to -1.
        /// </summary>
        public override void DestroyImmediateGraphicItem()
        {
            base.DestroyImmediateGraphicItem();

            foreach (var item in _arrowIndexes)
            {
                _graphicTool._DrawGizmos.UpdateUIVertexQuad(item, false);
            }
            _arrowIndexes.Clear();

            foreach (var item in _arrowTexts)
            {
                item.gameObject.SetActive(false);
            }
            _arrowTexts.Clear();
            if (_stringBuilder != null)
            {
                _lengthEdit_Text.gameObject.SetActive(false);
                _stringBuilder.Clear();
                _stringBuilder = null;
            }
            
            if(_graphicIndex_Other > -1)
            {
                _graphicTool._DrawGraphic.UpdateUIVertexQuad(_graphicIndex_Other, false);
                _graphicIndex_Other = -1;
            }

            if(_floorObj != null)
            {
                GameObject.DestroyImmediate(_floorMaterial);
                GameObject.DestroyImmediate(_floorObj);
            }
        }

        /// <summary>
        /// Applies an edited property by key; a value that int.TryParse rejects becomes 0.
        /// Thickness and direction changes rebuild the walls only for a completed item, since no
        /// outer loop exists before that. The height case changes only the model's y scale.
        /// </summary>
        public override void SetGraphicValue(string t_type, string t_value)
        {
            switch (t_type)
            {
                case "墙厚":
                    int.TryParse(t_value, out this._graphicData._ThicknessWS);
                    if (!isComplete)
                        return;
                    CreateWallsOfFacades();
                    break;
                case "方向":
                    int.TryParse(t_value, out this._graphicData._DirOfSwell);
                    if (!isComplete)
                        return;
                    CreateWallsOfFacades();
                    break;
                case "墙高":
                    int t;
                    int.TryParse(t_value, out t);
                    this._graphicData._HeightOfWell = t;
                    // Height is stored in hundredths: 300 becomes a y scale of 3. The mesh is
                    // not rebuilt, because wall vertices span y 0 to 1.
                    float v = t * 0.01f;
                    Vector3 s = _bindModel.localScale;
                    s.y = v;

                    _bindModel.localScale = s;
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Allocates per-item drawing state: the scratch points, the world point list (kept if
        /// already present) and the arrows in editor mode. It also creates an empty model object
        /// with its own material copy, scaled in y by the height. The flags are reset so the item
        /// starts in mouse-drawing mode with no outer loop.
        /// </summary>
        protected override void PrepareTheDrawingData()
        {
            base.PrepareTheDrawingData();

            _boxPoint = new Vector2[3];
            if (_graphicData._DrawPoses_WS == null)
                _graphicData._DrawPoses_WS = new List<Vector3>(4);

            if (GlobalConfig.GetPlayMode == PlayMode.Editor)
                Initialized_LengthArrow();

            var t_newModel = new GameObject(string.Format("厂房{0}", _graphicTool.Call_GetTheGraphicNum()));
            t_newModel.layer = _graphicTool._GraphicModelLayer;

            MeshRenderer t_meshRenderer = t_newModel.AddComponent<MeshRenderer>();
            _sharedMaterial = new Material(_graphicTool._BuildMaterial);
            t_meshRenderer.sharedMaterial = _sharedMaterial;

            _facadesMeshF = t_newModel.AddComponent<MeshFilter>();

            _bindModel = t_newModel.transform;
            _bindModel.position = Vector3.zero;
            _bindModel.localScale = new Vector3(1, _graphicData._HeightOfWell * 0.01f, 1);
            _bindModel.SetParent(_modelRoot);


            _isEditingTheLength = false;
            isComplete = false;
            _graphicIndex_Other = -1;
        }

        #endregion 初始 更新 销毁


        #region 鼠标编辑绘制阶段
        /// <summary>
        /// One frame of mouse drawing. The candidate corner is locked to the dominant axis from the
        /// last corner: from (0,0) with the cursor at (100,30), x wins and the candidate becomes
        /// (100,0). It then snaps to the start corner within 10 units, which clears alignment, or
        /// else to alignment with earlier corners. A left click commits the candidate; otherwise
        /// the line end and the last arrow follow it. Returns true when the commit ends the
        /// drawing.
        /// </summary>
        private bool UpdateTheMouseEditerLength()
        {
            bool t_drawOverState = false;

            _boxPoint[2] = _graphicTool._MouseFocusPos;
            _boxPoint[1] = _boxPoint[2] - _boxPoint[0];
            if (Mathf.Abs(_boxPoint[1].x) > Mathf.Abs(_boxPoint[1].y))
            {// X方向绘制墙体。
                _boxPoint[2].y = _boxPoint[0].y;
                _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByX(0, _GraphicIndex, ref _boxPoint[2], 
                    ref _graphicTool._AlignedPos, 10f);
            }
            else
            {
                _boxPoint[2].x = _boxPoint[0].x;
                _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByY(0, _GraphicIndex, ref _boxPoint[2], 
                    ref _graphicTool._AlignedPos, 10f);
            }
            _graphicTool._MouseFocusPos = _boxPoint[2];    // 更新鼠标焦点 在关联辅助线上。


            _graphicTool._IsAtatchPoint = _graphicTool._DrawGraphic.IsTheNearestPoint_XY(_boxPoint[2], _graphicStartPoint, 10f);
            if (_graphicTool._IsAtatchPoint)
            {// 吸附到起点。
                _graphicTool._MouseFocusPos = _graphicStartPoint;
                _boxPoint[2] = _graphicStartPoint;
                _graphicTool._IsAlignedPoint = false;
            }
            else
            {
                // Only checked when not snapping to the start, so closing the loop takes priority
                // over alignment.
                CheckAlignedPointByXY(ref _boxPoint[2]);
                if (_graphicTool._IsAlignedPoint)
                    _graphicTool._MouseFocusPos = _boxPoint[2];
            }
            if (Input.GetMouseButtonDown(0))
            {
                t_drawOverState = AddTheNewFacadesPoint();
            }
            else
            {
                _graphicTool._DrawGraphic.UpdateTheNewPointTOVariableArray_LastPoint(_boxPoint[2]);
                UpdateTheIndex_LengthArrow(_arrowIndexes.Count - 1, _boxPoint[0], _boxPoint[2]);
            }
            
            return t_drawOverState;
        }

        /// <summary>
        /// 获取 线段关联点 保证可以进行绘制。
        /// </summary>
        private Vector2 CheckAlignedPointByXY(ref Vector2 checkPoint)
        {
            var t_vertInfo = _graphicTool._DrawGraphic.graphicList[_GraphicIndex];
            // vertexNum / 4 - 2 points are tested: with 20 vertices, only points 0 to 2. The first
            // match wins and is recorded as the aligned position.
            int t_indexNum = t_vertInfo.vertexNum / 4 - 2;
            bool t_useState = false;
            int i = 0;
            for (; i < t_indexNum; i++)
            {
                t_useState = _graphicTool._DrawGraphic.IsAlignedPointByXY(ref checkPoint, t_vertInfo.poses[i], 10f);
                if (t_useState)
                {
                    _graphicTool._IsAlignedPoint = t_useState;
                    _graphicTool._AlignedPos = t_vertInfo.poses[i];
                    break;
                }
            }
            // When nothing matches, i equals t_indexNum and that point is returned.
            return t_vertInfo.poses[i];
        }

        /// <summary>
        /// Commits the candidate as the new last corner. If the line graphic reports the drawing
        /// finished, the walls are built and no world point or arrow is added. Otherwise the new
        /// corner gets an arrow for the next segment and is stored in world space.
        /// </summary>
        private bool AddTheNewFacadesPoint()
        {
            _boxPoint[0] = _boxPoint[2];
            bool t_drawOverState = _graphicTool._DrawGraphic.AddTheNewPointTOVariableArray(_boxPoint[2]);

            if (t_drawOverState)
            {
                CreateWallsOfFacades();
                return t_drawOverState;
            }

            Add_LengthArrow(_boxPoint[0]);
            _graphicData._DrawPoses_WS.Add(TransformScreenPos2WorldPos(_boxPoint[2] + _graphicTool._UiCanvasSize_Half, 0));

            return t_drawOverState;
        }
        #endregion 鼠标编辑绘制阶段


        #region 自定义编辑绘制阶段
        /// <summary>
        /// The arrow lists start with room for 4 segments, or for every stored point when a loaded
        /// outline has more than 2.
        /// </summary>
        private void Initialized_LengthArrow()
        {
            int t_capacity = 4;
            if (_graphicData._DrawPoses_WS.Count > 2)
                t_capacity = _graphicData._DrawPoses_WS.Count;
            _arrowIndexes = new List<int>(t_capacity);
            _arrowTexts = new List<TMPro.TextMeshProUGUI>(t_capacity);

            _arrowColor = new Color32(250, 50, 50, 255);
        }

        /// <summary>
        /// Takes a gizmo text at font size 20 and a new arrow starting at pos1; both lists grow
        /// together so their indices stay matched.
        /// </summary>
        private void Add_LengthArrow(Vector3 pos1)
        {
            var t_text = _graphicTool.GetTheGizmosText();
            t_text.fontSize = 20;
            
            var t_index = _graphicTool._DrawGizmos.CreateTheNewGraphic_LengthArrow(_arrowColor, pos1);

            _arrowTexts.Add(t_text);
            _arrowIndexes.Add(t_index);
        }

        /// <summary>
        /// Both arrow lists must already hold an entry at t_index.
        /// </summary>
        private void UpdateTheIndex_LengthArrow(int t_index, Vector3 pos1, Vector3 pos2)
        {
            _graphicTool._DrawGizmos.UpdateUIVertexQuad_LengthArrow(
                _arrowIndexes[t_index],
                _graphicTool._ScreenToWorld,
                _arrowTexts[t_index],
                pos1,
                pos2,
                _graphicData._DirOfSwell
                );
        }

        /// <summary>
        /// Draws arrow i from corner i to i+1 and the last arrow back to corner 0; with 4 arrows:
        /// 0→1, 1→2, 2→3, 3→0. At least one arrow must exist.
        /// </summary>
        private void UpdateTheAll_LengthArrow()
        {
            var t_vertInfo = _graphicTool._DrawGraphic.graphicList[_GraphicIndex];
            int i = 0;
            for (; i < _arrowIndexes.Count - 1; i++)
            {
                UpdateTheIndex_LengthArrow(i, t_vertInfo.poses[i], t_vertInfo.poses[i + 1]);
            }
            UpdateTheIndex_LengthArrow(i, t_vertInfo.poses[i], t_vertInfo.poses[0]);
        }

        /// <summary>
        /// Created on the first Space press; the text is widened to 150 so the typed digits fit.
        /// </summary>
        private void InitializedEditLengthPart()
        {
            _lengthEdit_Text = _graphicTool.GetTheGizmosText();
            _lengthEdit_Text.fontSize = 20;
            _lengthEdit_Text.rectTransform.sizeDelta = new Vector2(150, _lengthEdit_Text.rectTransform.sizeDelta.y);
            _stringBuilder = new StringBuilder(6);
        }

        /// <summary>
        /// Clears any previous entry and shows the empty editor 30 units above the last arrow's
        /// label, the one measuring the segment under construction.
        /// </summary>
        private void StartEditerTheWallsLength()
        {
            if(_stringBuilder == null)
            {
                InitializedEditLengthPart();
            }
            if(_stringBuilder.Length != 0)
                _stringBuilder.Clear();
            _lengthEdit_Text.text = "";

            _isEditingTheLength = true;
            _lengthEdit_Text.rectTransform.anchoredPosition = _arrowTexts[_arrowTexts.Count - 1].rectTransform.anchoredPosition + Vector2.up * 30;
        }

        /// <summary>
        /// On Enter, turns the typed number into a segment along the axis the cursor last favoured,
        /// pointing the way the cursor was offset. Each typed unit is 0.001 world units, converted
        /// to canvas units by dividing by _ScreenToWorld: 2500 with 0.01 gives 2500 × 0.001 / 0.01
        /// = 250 canvas units. The point is aligned and committed like a click, and the editor is
        /// then moved out of view to minus the full canvas size.
        /// </summary>
        private bool UpdateCustomSetWallLength()
        {
            bool t_drawOverState = false;

            UpdateKeyCodeInput_LengthEdit();

            if (Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return))
            {
                _isEditingTheLength = false;
                // An empty entry parses to 0 and commits a zero-length segment at the last corner.
                int.TryParse(_stringBuilder.ToString(), out _endEditLength);


                // _boxPoint[2] still holds the cursor candidate from the last mouse frame before
                // Space, which supplies the axis and the sign.
                _boxPoint[1] = _boxPoint[2] - _boxPoint[0];
                if (Mathf.Abs(_boxPoint[1].x) > Mathf.Abs(_boxPoint[1].y))
                {// X方向绘制墙体。
                    _boxPoint[2].y = _boxPoint[0].y;

                    float t_normalDir = _boxPoint[1].x < 0 ? -0.001f : 0.001f;
                    t_normalDir /= _graphicTool._ScreenToWorld;

                    _boxPoint[2].x = _boxPoint[0].x + t_normalDir * _endEditLength;
                    _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByX(0, _GraphicIndex, ref _boxPoint[2], 
                        ref _graphicTool._AlignedPos, 10f);
                }
                else
                {// Y方向绘制墙体。
                    _boxPoint[2].x = _boxPoint[0].x;

                    float t_normalDir = _boxPoint[1].y < 0 ? -0.001f : 0.001f;
                    t_normalDir /= _graphicTool._ScreenToWorld;

                    _boxPoint[2].y = _boxPoint[0].y + t_normalDir * _endEditLength;
                    _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByY(0, _GraphicIndex, ref _boxPoint[2], 
                        ref _graphicTool._AlignedPos, 10f);
                }
                _graphicTool._MouseFocusPos = _boxPoint[2];    // 更新鼠标焦点 在关联辅助线上。

                UpdateTheIndex_LengthArrow(_arrowIndexes.Count - 1, _boxPoint[0], _boxPoint[2]);
                t_drawOverState = AddTheNewFacadesPoint();

                _lengthEdit_Text.rectTransform.anchoredPosition = _graphicTool._UiCanvasSize_Half * -2;
            }

            return t_drawOverState;
        }

        /// <summary>
        /// Appends any digit released this frame, from the top row or the keypad. Several digits in
        /// one frame are added in 0-to-9 order, not press order. Delete removes the last digit; on
        /// an empty entry it ends the method without touching the text.
        /// </summary>
        private void UpdateKeyCodeInput_LengthEdit()
        {
            bool t_AddNumState = false;
            if (Input.GetKeyUp(KeyCode.Alpha0) || Input.GetKeyUp(KeyCode.Keypad0))
            {
                t_AddNumState = true;
                _stringBuilder.Append('0');
            }
            if (Input.GetKeyUp(KeyCode.Alpha1) || Input.GetKeyUp(KeyCode.Keypad1))
            {
                t_AddNumState = true;
                _stringBuilder.Append('1');
            }
            if (Input.GetKeyUp(KeyCode.Alpha2) || Input.GetKeyUp(KeyCode.Keypad2))
            {
                t_AddNumState = true;
                _stringBuilder.Append('2');
            }
            if (Input.GetKeyUp(KeyCode.Alpha3) || Input.GetKeyUp(KeyCode.Keypad3))
            {
                t_AddNumState = true;
                _stringBuilder.Append('3');
            }
            if (Input.GetKeyUp(KeyCode.Alpha4) || Input.GetKeyUp(KeyCode.Keypad4))
            {
                t_AddNumState = true;
                _stringBuilder.Append('4');
            }
            if (Input.GetKeyUp(KeyCode.Alpha5) || Input.GetKeyUp(KeyCode.Keypad5))
            {
                t_AddNumState = true;
                _stringBuilder.Append('5');
            }
            if (Input.GetKeyUp(KeyCode.Alpha6) || Input.GetKeyUp(KeyCode.Keypad6))
            {
                t_AddNumState = true;
                _stringBuilder.Append('6');
            }
            if (Input.GetKeyUp(KeyCode.Alpha7) || Input.GetKeyUp(KeyCode.Keypad7))
            {
                t_AddNumState = true;
                _stringBuilder.Append('7');
            }
            if (Input.GetKeyUp(KeyCode.Alpha8) || Input.GetKeyUp(KeyCode.Keypad8))
            {
                t_AddNumState = true;
                _stringBuilder.Append('8');
            }
            if (Input.GetKeyUp(KeyCode.Alpha9) || Input.GetKeyUp(KeyCode.Keypad9))
            {
                t_AddNumState = true;
                _stringBuilder.Append('9');
            }
            if (Input.GetKeyUp(KeyCode.Delete))
            {
                if (_stringBuilder.Length == 0)
                    return;
                t_AddNumState = true;
                _stringBuilder.Remove(_stringBuilder.Length - 1, 1);
            }
            if (t_AddNumState)
                _lengthEdit_Text.text = _stringBuilder.ToString();
        }
        #endregion 自定义编辑绘制阶段


        /// <summary>
        /// Builds the outer loop and the meshes from the current inner loop. The signed thickness
        /// in canvas units is thickness × 0.01 / _ScreenToWorld × direction: 24 with 0.01 and
        /// direction -1 gives -24. Each corner is offset using its two neighbours, wrapping at both
        /// ends. The first call creates the outer loop and fixes the model origin; later calls
        /// update that loop in place and keep the origin.
        /// </summary>
        public void CreateWallsOfFacades()
        {
            _WallThicknessSS = _graphicData._ThicknessWS * 0.01f / _graphicTool._ScreenToWorld * _graphicData._DirOfSwell;
            if (GlobalConfig.GetPlayMode == PlayMode.Editor)
                UpdateTheAll_LengthArrow();


            var t_verInfo = _graphicTool._DrawGraphic.graphicList[_GraphicIndex];
            var t_pos = new Vector3[t_verInfo.poses.Length];
            // The previous neighbour of corner 0 is the last corner.
            t_pos[0] = GetOtherPointOfSwell(t_verInfo.poses[t_verInfo.poses.Length - 1], t_verInfo.poses[1], t_verInfo.poses[0], _WallThicknessSS);
            int i = 1;
            for (; i < t_verInfo.poses.Length - 1; i++)
            {
                t_pos[i] = GetOtherPointOfSwell(t_verInfo.poses[i - 1], t_verInfo.poses[i + 1], t_verInfo.poses[i], _WallThicknessSS);
            }
            // The next neighbour of the last corner is corner 0.
            t_pos[i] = GetOtherPointOfSwell(t_verInfo.poses[i - 1], t_verInfo.poses[0], t_verInfo.poses[i], _WallThicknessSS);



            if (_graphicIndex_Other < 0)
            {
                this._graphicIndex_Other = _graphicTool._DrawGraphic.CreateTheNewGraphic_Loop(this._graphicData._GraphicColor, t_pos);
                _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_graphicIndex_Other);

                _drawPoses_WS_Outside = new Vector3[t_verInfo.poses.Length];

                _drawPoses_OS_Inside = new Vector3[t_verInfo.poses.Length];
                _drawPoses_OS_Outside = new Vector3[t_verInfo.poses.Length];
                TranslateScreenPointToWorldPoint(true);
            }
            else
            {
                _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_graphicIndex_Other, t_pos);

                TranslateScreenPointToWorldPoint(false);
            }

            GenerateFacadesWall();
        }

        /// <summary>
        /// Offsets pos1, whose neighbours are pos0 and pos2, by the thickness along the
        /// perpendicular of the difference of the two unit edge directions. At a corner with edges
        /// toward (-1,0) and (0,1) the difference is (1,1) and its cross with forward is (1,-1).
        /// The point therefore moves by (t,-t) and stays t from both edges. On a straight run the
        /// difference is (2,0), and halving it keeps the offset length at t.
        /// </summary>
        private Vector3 GetOtherPointOfSwell(Vector3 pos0, Vector3 pos2, Vector3 pos1, float t_swellThickness)
        {
            Vector3 t_nomaled_0 = pos0 - pos1;
            Vector3 t_nomaled_2 = pos2 - pos1;

            t_nomaled_0.Normalize();
            t_nomaled_2.Normalize();

            Vector3 t_nomaledDir = t_nomaled_2 - t_nomaled_0;

            // x·y near zero means the difference lies on an axis, which happens when the two edges
            // are collinear.
            if (Mathf.Abs(t_nomaledDir.x * t_nomaledDir.y) < 0.001f)
            {
                t_nomaledDir *= 0.5f;
            }

            return (Vector3.Cross(t_nomaledDir, Vector3.forward) * t_swellThickness) + pos1;
        }

        /// <summary>
        /// Triangulates the outer outline, relative to the model origin, into a fresh floor mesh.
        /// The floor object, its layer, parent and material copy are created on the first call;
        /// later calls swap only the mesh. It is placed at the model's position so it lines up with
        /// the walls.
        /// </summary>
        private void GenerateFloorMesh()
        {
            Mesh t_mesh0 = new Mesh();
            var t_triangulator = new Triangulator(_drawPoses_OS_Outside);
            t_mesh0.SetVertices(_drawPoses_OS_Outside);
            t_mesh0.SetTriangles(t_triangulator.Triangulate(), 0);
            t_mesh0.RecalculateNormals();

            if(_floorObj == null)
            {
                _floorObj = new GameObject(_bindModel.name + "地板");
                _floorObj.layer = _graphicTool._GraphicModelLayer;
                _floorObj.transform.SetParent(_modelRoot);

                MeshRenderer t_meshRenderer = _floorObj.AddComponent<MeshRenderer>();
                _floorMaterial = new Material(_graphicTool._FloorMaterial);
                t_meshRenderer.sharedMaterial = _floorMaterial;

                var t_meshFilter = _floorObj.AddComponent<MeshFilter>();
                t_meshFilter.sharedMesh = t_mesh0;
            }
            else
            {
                var t_meshFilter = _floorObj.GetComponent<MeshFilter>();
                t_meshFilter.sharedMesh = t_mesh0;
            }

            _floorObj.transform.position = _bindModel.position;
        }


        /// <summary>
        /// Replaces the wall mesh with a new one on each rebuild, then rebuilds the floor.
        /// </summary>
        private void GenerateFacadesWall()
        {
            _facadesMesh = new Mesh();
            GenerateFacadesWall_Sides();



            _facadesMeshF.sharedMesh = _facadesMesh;

            GenerateFloorMesh();
        }

        private void GenerateFacadesWall_Sides()
        {
            GenerateFacadesMesh_Vertices();
            GenerateFacadesMesh_Triangles();
            _facadesMesh.RecalculateNormals();
        }

        /// <summary>
        /// Each segment gets a block of 16 vertices: four each for the inner face, top, outer face
        /// and bottom, so each face keeps its own normals. With a negative direction the segments
        /// run backward (0 to last, then i to i-1), which mirrors the winding of every quad.
        /// </summary>
        private void GenerateFacadesMesh_Vertices()
        {
            Vector3[] t_verts = new Vector3[_drawPoses_OS_Inside.Length * 4 * 4];
            int i = 0;

            if(_graphicData._DirOfSwell < 0)
            {
                 SetTheTorusVerts(ref t_verts, i, _drawPoses_OS_Inside.Length - 1);

                for (i = 1; i < _drawPoses_OS_Inside.Length; i++)
                {
                    SetTheTorusVerts(ref t_verts, i, i - 1);
                }
            }
            else
            {
                for (; i < _drawPoses_OS_Inside.Length - 1; i++)
                {
                    SetTheTorusVerts(ref t_verts, i, i + 1);
                }

                SetTheTorusVerts(ref t_verts, i, 0);   
            }

            _facadesMesh.SetVertices(t_verts);
        }
        
        /// <summary>
        /// Fills block a for the segment from corner a to a1. Offsets 0-3 are inner bottom a and
        /// a1, then inner top a and a1; offsets 4-7 are inner top a and a1, then outer top a and
        /// a1. Offsets 8-11 are outer bottom a and a1, then outer top a and a1; offsets 12-15 are
        /// inner bottom a and a1, then outer bottom a and a1. The top sits at y 1, which the
        /// model's y scale turns into the height.
        /// </summary>
        private void SetTheTorusVerts(ref Vector3[] t_verts,int a, int a1)
        {
            Vector3 t_pos = _drawPoses_OS_Inside[a];
            t_verts[a * 16] = t_pos;
            t_pos.y = 1;
            t_verts[a * 16 + 2] = t_pos;

            t_pos = _drawPoses_OS_Inside[a1];
            t_verts[a * 16 + 1] = t_pos;
            t_pos.y = 1;
            t_verts[a * 16 + 3] = t_pos;



            t_pos = _drawPoses_OS_Inside[a];
            t_pos.y = 1;
            t_verts[a * 16 + 4] = t_pos;


            t_pos = _drawPoses_OS_Inside[a1];
            t_pos.y = 1;
            t_verts[a * 16 + 5] = t_pos;



            t_pos = _drawPoses_OS_Outside[a];
            t_pos.y = 1;
            t_verts[a * 16 + 6] = t_pos;
            

            t_pos = _drawPoses_OS_Outside[a1];
            t_pos.y = 1;
            t_verts[a * 16 + 7] = t_pos;



            t_pos = _drawPoses_OS_Outside[a];
            t_verts[a * 16 + 8] = t_pos;
            t_pos.y = 1;
            t_verts[a * 16 + 10] = t_pos;

            t_pos = _drawPoses_OS_Outside[a1];
            t_verts[a * 16 + 9] = t_pos;
            t_pos.y = 1;
            t_verts[a * 16 + 11] = t_pos;


            t_pos = _drawPoses_OS_Inside[a];
            t_verts[a * 16 + 12] = t_pos;

            t_pos = _drawPoses_OS_Inside[a1];
            t_verts[a * 16 + 13] = t_pos;

            t_pos = _drawPoses_OS_Outside[a];
            t_verts[a * 16 + 14] = t_pos;

            t_pos = _drawPoses_OS_Outside[a1];
            t_verts[a * 16 + 15] = t_pos;
        }

        /// <summary>
        /// Index buffer of 8 triangles (24 indices) per segment, matching the 16-vertex blocks.
        /// </summary>
        private void GenerateFacadesMesh_Triangles()
        {
            int i = 0;

            int[] t_triangles = new int[_drawPoses_OS_Inside.Length * 4 * 2 * 3];

            for (i=0;i < _drawPoses_OS_Inside.Length; i++)
            {
                SetTheTorusTriangles(ref t_triangles, i);
            }
            _facadesMesh.SetTriangles(t_triangles, 0);
        }

        /// <summary>
        /// The 24 indices form triangles in consecutive threes, not in the groups of four they are
        /// written in. Inner face: (0,1,3), (2,0,3). Top: (4,5,7), (7,6,4). Outer face: (8,10,9),
        /// (9,10,11). Bottom: (12,14,13), (15,13,14). All are offset by a*16.
        /// </summary>
        private void SetTheTorusTriangles(ref int[] t_triangles, int a)
        {
            t_triangles[a * 24] = a * 16;
            t_triangles[a * 24 + 1] = a * 16 + 1;
            t_triangles[a * 24 + 2] = a * 16 + 3;
            t_triangles[a * 24 + 3] = a * 16 + 2;


            t_triangles[a * 24 + 4] = a * 16;
            t_triangles[a * 24 + 5] = a * 16 + 3;
            t_triangles[a * 24 + 6] = a * 16 + 4;
            t_triangles[a * 24 + 7] = a * 16 + 5;

            t_triangles[a * 24 + 8] = a * 16 + 7;
            t_triangles[a * 24 + 9] = a * 16 + 7;
            t_triangles[a * 24 + 10] = a * 16 + 6;
            t_triangles[a * 24 + 11] = a * 16 + 4;

            t_triangles[a * 24 + 12] = a * 16 + 8;
            t_triangles[a * 24 + 13] = a * 16 + 10;
            t_triangles[a * 24 + 14] = a * 16 + 9;
            t_triangles[a * 24 + 15] = a * 16 + 9;

            t_triangles[a * 24 + 16] = a * 16 + 10;
            t_triangles[a * 24 + 17] = a * 16 + 11;
            t_triangles[a * 24 + 18] = a * 16 + 12;
            t_triangles[a * 24 + 19] = a * 16 + 14;

            t_triangles[a * 24 + 20] = a * 16 + 13;
            t_triangles[a * 24 + 21] =a * 16 + 15;
            t_triangles[a * 24 + 22] = a * 16 + 13;
            t_triangles[a * 24 + 23] = a * 16 + 14;
        }

        /// <summary>
        /// The first build fixes the model origin at the centroid and stores both outlines relative
        /// to it. Later builds only recompute the outer outline, in world space and relative to
        /// that same origin.
        /// </summary>
        private void TranslateScreenPointToWorldPoint(bool t_FirstCreate)
        {
            if (t_FirstCreate)
            {
                // The centroid becomes the model position, and the later-build branch subtracts
                // that position.
                Vector3 t_createOffset = GetCenterPointOfDrawPoses_WS();

                var t_vertInfo = _graphicTool._DrawGraphic.graphicList[_graphicIndex_Other];

                for (int i = 0; i < _drawPoses_WS_Outside.Length; i++)
                {
                    _drawPoses_WS_Outside[i] = TransformScreenPos2WorldPos(Add_Vec(t_vertInfo.poses[i], _graphicTool._UiCanvasSize_Half), 0);

                    _drawPoses_OS_Outside[i] = _drawPoses_WS_Outside[i] - t_createOffset;
                    // The inner outline comes from the stored world corners and is set only here,
                    // so later thickness or direction changes move only the outer one.
                    _drawPoses_OS_Inside[i] = _graphicData._DrawPoses_WS[i] - t_createOffset;
                    _bindModel.position = t_createOffset;
                }
            }
            else
            {
                var t_vertInfo = _graphicTool._DrawGraphic.graphicList[_graphicIndex_Other];
                for (int i = 0; i < _drawPoses_WS_Outside.Length; i++)
                {
                    _drawPoses_WS_Outside[i] = TransformScreenPos2WorldPos(Add_Vec(t_vertInfo.poses[i], _graphicTool._UiCanvasSize_Half), 0);
                    _drawPoses_OS_Outside[i] = _drawPoses_WS_Outside[i] - _bindModel.position;
                }
            }
        }

        /// <summary>
        /// Averages the stored world corners; on the first build the result becomes the model
        /// origin.
        /// </summary>
        private Vector3 GetCenterPointOfDrawPoses_WS()
        {
            Vector3 t_centerPoint = Vector3.zero;
            for (int i = 0; i < _graphicData._DrawPoses_WS.Count; i++)
            {
                t_centerPoint += _graphicData._DrawPoses_WS[i];
            }
            t_centerPoint /= _graphicData._DrawPoses_WS.Count;

            return t_centerPoint;
        }
    }
}
