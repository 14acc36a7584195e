/*
 * Draws one straight wall two ways, as a four-corner quad on the UI overlay in canvas space and as
 * a scaled cube in the world, linked by _boxPoint and the world points in _DrawPoses_WS.
 * PrepareTheDrawingData builds the cube. StartDrawGraphicItem anchors a new wall at the mouse,
 * while the GraphicData overload of InitializedItem rebuilds one from saved points.
 * DrawingGraphicItem then runs each frame, following the mouse until a left click or, after Space,
 * taking typed digits until Enter. UpdateVertexQuadAndModel is the shared last step for the quad,
 * the end point and the cube, and UpdateTheGraphicVertex reprojects the cube back onto the quad.
 */
using System.Text;
using TMPro;
using UnityEngine;

namespace EditorMode.Model.Environment
{
    public class GraphicItem_Walls : GraphicItem_Base
    {
        /// <summary>
        /// Wall thickness in screen units: _ThicknessWS × 0.01 gives world units, which are divided
        /// by _ScreenToWorld. For example, 24 with _ScreenToWorld 0.01 gives 0.24 / 0.01 = 24. It
        /// is recomputed in InitializedItem, in UpdateTheGraphicVertex and on a thickness change.
        /// </summary>
        float _WallThicknessSS;

        /// <summary>
        /// Slot 1 is reused: UpdateVertexQuadAndModel replaces the direction with the thickness
        /// offset, so callers rebuild the direction before each call.
        /// </summary>
        protected Vector2[] _boxPoint; //box[0]是起点、box[1]是线性方向、box[2]是方向的终点

        /// <summary>
        /// Perpendicular of the wall direction in the screen plane; UpdateVertexQuadAndModel then
        /// reshapes it into the world-space thickness offset of the cube.
        /// </summary>
        Vector3 _crossDir;
        
        #region 长度相关
        
        TextMeshProUGUI _arrowText;
        int _arrowIndex;
        Color32 _arrowColor;
        
        #endregion
        
        #region 编辑长度相关
        
        /// <summary>
        /// Added to the start-to-end vector before its components are divided by their absolute
        /// values, so a zero-length wall gives (0.01, 0.01) rather than a division by zero, and the
        /// axis tests then treat it as vertical.
        /// </summary>
        private Vector2 _notZero; //非零
        
        /// <summary>
        /// Holds the digits typed for the wall length. It is created on the first Space press, so a
        /// null builder also means the length edit text was never set up.
        /// </summary>
        StringBuilder _stringBuilder;
        
        /// <summary>
        /// Typed length after parsing; int.TryParse leaves 0 for empty or non-numeric input.
        /// </summary>
        int _endEditLength;
        
        TextMeshProUGUI _lengthEdit_Text;
        
        /// <summary>
        /// Switches DrawingGraphicItem from mouse-following to typed-length mode; Space sets it and
        /// Enter clears it.
        /// </summary>
        bool _isEditingTheLength = false;
        
        #endregion
        
        /// <summary>
        /// 外部数据（反序列化）来初始化图元
        /// </summary>
        public void InitializedItem(GraphicTool t_GraphicTool, Transform t_modelRoot, Color32 t_Color
            , int t_itemIndex, int t_thickness, byte t_wallDir, int t_height)
        {
            base.InitializedItem(t_GraphicTool, t_modelRoot, t_Color, t_itemIndex);
            // Thickness and height are kept in hundredths of a world unit, and the drawing code
            // scales both by 0.01 before use.
            _graphicData._ThicknessWS = t_thickness;
            _graphicData._DirOfSwell = t_wallDir;
            _graphicData._HeightOfWell = t_height;
            _graphicData._GraphicType = "Walls";
        }

        /// <summary>
        /// 外部数据（GraphicData）来初始化图元
        /// </summary>
        public override void InitializedItem(GraphicTool t_GraphicTool, Transform t_modelRoot,
            GraphicData t_graphicData, int t_itemIndex)
        {
            base.InitializedItem(t_GraphicTool, t_modelRoot, t_graphicData, t_itemIndex);
            // Saved world points are projected to the screen and shifted by half the canvas size.
            // Box points therefore live in canvas space centred on the screen middle, the inverse
            // of the half size added before TransformScreenPos2WorldPos.
            _boxPoint[0] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[0]);
            _boxPoint[0] -= _graphicTool._UiCanvasSize_Half;
            _boxPoint[2] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[1]);
            _boxPoint[2] -= _graphicTool._UiCanvasSize_Half;
            // Direction from start to end, reduced below to ±1 on one axis before
            // UpdateVertexQuadAndModel uses it.
            _boxPoint[1] = _boxPoint[2] - _boxPoint[0] + _notZero;
            // Under 1 pixel of horizontal run the wall is treated as vertical; _notZero keeps the
            // y run from being zero.
            if (Mathf.Abs(_boxPoint[1].x) < 1f)
            {
                _boxPoint[1].y /= Mathf.Abs(_boxPoint[1].y);
            }
            else
            {
                _boxPoint[1].x /= Mathf.Abs(_boxPoint[1].x);
            }
            _WallThicknessSS = _graphicData._ThicknessWS * 0.01f / _graphicTool._ScreenToWorld;

            // The quad is created with all four corners on the start point;
            // UpdateVertexQuadAndModel below spreads them out to the real corners.
            _GraphicIndex = _graphicTool._DrawGraphic.CreateTheNewGraphic_Loop(_graphicData._GraphicColor
                , new[] { (Vector3)_boxPoint[0], (Vector3)_boxPoint[0], (Vector3)_boxPoint[0], (Vector3)_boxPoint[0] }
            );

            // Outside editor mode no arrow is added, so _arrowText stays null and the arrow
            // branches in the delete methods and in SetTheGizmosState are skipped.
            if (GlobalConfig.GetPlayMode == PlayMode.EditorMode)
            {
                Add_LengthArrow(_graphicTool._MouseFocusPos);
            }
            
            UpdateVertexQuadAndModel();
        }

        /// <summary>
        /// 绘制图元（这里绘制完成的是图元的坐标数据，模型数据需要通过Name索引数据、或直接绑定数据来更新回来）
        /// </summary>
        public override void StartDrawGraphicItem()
        {
            base.StartDrawGraphicItem();
            // The mouse position is already in canvas space, so half the canvas size is added back
            // to get a screen position for the world lookup.
            _boxPoint[0] = _graphicTool._MouseFocusPos;
            var vec3 = TransformScreenPos2WorldPos(_boxPoint[0] + _graphicTool._UiCanvasSize_Half, 0);
            // Start and end world points begin equal. UpdateVertexQuadAndModel overwrites index 1
            // every frame, so the list must hold two entries before drawing goes on.
            _graphicData._DrawPoses_WS.Add(vec3);
            _graphicData._DrawPoses_WS.Add(vec3);

            _GraphicIndex = _graphicTool._DrawGraphic.CreateTheNewGraphic_Loop(_graphicData._GraphicColor
                , new[] { (Vector3)_boxPoint[0], (Vector3)_boxPoint[0], (Vector3)_boxPoint[0], (Vector3)_boxPoint[0] }
            );
            Add_LengthArrow(_graphicTool._MouseFocusPos);
        }

        /// <summary>
        /// Returns true while drawing should go on. On the Space frame it switches to typed-length
        /// mode and returns at once without moving the end. In that mode mouse clicks are not read,
        /// and only Enter finishes the wall.
        /// </summary>
        public override bool DrawingGraphicItem()
        {
            if (_isEditingTheLength)
            {
                isComplete = UpdateCustomSetWallLength();
            }
            else
            {
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    StartEditerTheWallsLength();
                    return true;
                }

                isComplete = UpdateTheMouseEditerLength();
            }

            return !isComplete;
        }

        /// <summary>
        /// Rebuilds the screen quad from the cube itself. The cube's centre is projected, along
        /// with the points half its z scale along forward and half its x scale along right, so the
        /// quad follows the model's current placement.
        /// </summary>
        public override void UpdateTheGraphicVertex()
        {
            _WallThicknessSS = _graphicData._ThicknessWS * 0.01f / _graphicTool._ScreenToWorld;
            
            _boxPoint[0] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_bindModel.position);
            _boxPoint[1] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_bindModel.position
                 + _bindModel.forward * 0.5f * _bindModel.localScale.z
            );
            _boxPoint[2] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_bindModel.position
                + _bindModel.right * 0.5f *  _bindModel.localScale.x
            );

            // Offsets are taken while all three points are still raw screen positions, because
            // shifting the centre to canvas space first would corrupt them. For example, centre
            // (500, 300), forward point (500, 340) and right point (560, 300) give offsets (0, 40)
            // and (60, 0), and the corners at centre ± both make a 120 × 80 quad.
            _boxPoint[1] -= _boxPoint[0];
            _boxPoint[2] -= _boxPoint[0];
            _boxPoint[0] -= _graphicTool._UiCanvasSize_Half;
            _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_GraphicIndex
                , new []
                { 
                    (Vector3)(_boxPoint[0]+_boxPoint[1]+_boxPoint[2]),
                    (Vector3)(_boxPoint[0]-_boxPoint[1]+_boxPoint[2]),
                    (Vector3)(_boxPoint[0]-_boxPoint[1]-_boxPoint[2]),
                    (Vector3)(_boxPoint[0]+_boxPoint[1]-_boxPoint[2]) });
            
            //更新点位置
            _boxPoint[0] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[0]);
            _boxPoint[0] -= _graphicTool._UiCanvasSize_Half; 
            _boxPoint[2] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[1]);
            _boxPoint[2] -= _graphicTool._UiCanvasSize_Half; 
            // From here on _boxPoint[1] holds a screen offset, not a direction, and the arrow is
            // drawn between the reprojected saved end points.
            UpdateTheIndex_LengthArrow(_boxPoint[0], _boxPoint[2]);
        }

        /// <summary>
        /// Before the base delete, the arrow is collapsed to a span from half the canvas size to
        /// that plus one and hidden together with its text. Any typed length text is also hidden
        /// and cleared.
        /// </summary>
        public override void DeleteGraphicItem()
        {
            if (_arrowText != null)
            {
                _graphicTool._DrawGizmos.UpdateUIVertexQuad_LengthArrow(_arrowIndex, _graphicTool._ScreenToWorld
                    , _arrowText, _graphicTool._UiCanvasSize_Half, _graphicTool._UiCanvasSize_Half + Vector2.one, 0);
                _graphicTool._DrawGizmos.UpdateUIVertexQuad(_arrowIndex, false);
                _arrowText.gameObject.SetActive(false);
            }
            if (_stringBuilder != null)
            {
                _lengthEdit_Text.gameObject.SetActive(false);
                _stringBuilder.Clear();
            }
            base.DeleteGraphicItem();
        }

        /// <summary>
        /// Performs the same cleanup as DeleteGraphicItem, but after the base call and without
        /// resetting the arrow geometry.
        /// </summary>
        public override void DestroyImmediateGraphicItem()
        {
            base.DestroyImmediateGraphicItem();
            if (_arrowText != null) _arrowText.gameObject.SetActive(false);
            if (_stringBuilder != null)
            {
                _lengthEdit_Text.gameObject.SetActive(false);
                _stringBuilder.Clear();
            }
            if (_arrowText != null) _graphicTool._DrawGizmos.UpdateUIVertexQuad(_arrowIndex, false);
        }

        /// <summary>
        /// Unparsable values become 0 through int.TryParse. Thickness and direction fall through to
        /// a redraw, height returns after resizing the cube, and unknown keys are ignored.
        /// </summary>
        public override void SetGraphicValue(string t_type, string t_value)
        {
            switch (t_type)
            {
                case "墙厚":
                    int.TryParse(t_value, out _graphicData._ThicknessWS);
                    _WallThicknessSS = _graphicData._ThicknessWS * 0.01f / _graphicTool._ScreenToWorld;
                    break;
                case "方向":
                    // The value is used as the z of the cross product in UpdateVertexQuadAndModel,
                    // so its sign picks the side the thickness grows toward and 0 gives no
                    // thickness.
                    int.TryParse(t_value, out _graphicData._DirOfSwell);
                    break;
                // Height only changes the cube: y scale is the height in metres and the centre
                // sits at half of it, so the base stays at y = 0. _HeightOfWell is updated
                // here too.
                case "墙高":
                
                    int.TryParse(t_value, out var value);
                    _graphicData._HeightOfWell = value;
                    var v = value * 0.01f;
                    
                    var wallPos = _bindModel.position;
                    wallPos.y = v * 0.5f;
                    _bindModel.position = wallPos;
                    
                    wallPos = _bindModel.localScale;
                    wallPos.y = v;
                    _bindModel.localScale = wallPos;
                    
                    return;
                default:
                    return;
            }

            // A wall still being drawn is redrawn by the next frame's update, which reads the new
            // values, so only a finished wall is redrawn here.
            if (!isComplete)
                return;
            
            _boxPoint[0] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[0]);
            _boxPoint[0] -= _graphicTool._UiCanvasSize_Half; 
            _boxPoint[2] = (Vector2)GameGizmos.Instance.MainCamera.WorldToScreenPoint(_graphicData._DrawPoses_WS[1]);
            _boxPoint[2] -= _graphicTool._UiCanvasSize_Half; 
            
            // _boxPoint[1] still holds the last thickness offset, so the direction is rebuilt from
            // the end points and snapped to its larger axis before the redraw.
            _boxPoint[1] = _boxPoint[2] - _boxPoint[0] + _notZero;
            if (Mathf.Abs(_boxPoint[1].x) > Mathf.Abs(_boxPoint[1].y))
            {
                _boxPoint[1].y = 0;
                _boxPoint[1].x /= Mathf.Abs(_boxPoint[1].x);
            }
            else
            {
                _boxPoint[1].x = 0;
                _boxPoint[1].y /= Mathf.Abs(_boxPoint[1].y);
            }

            UpdateVertexQuadAndModel();
        }

        /// <summary>
        /// Sets up the per-wall state before any drawing. This includes three box points, an empty
        /// world point list with capacity two if none was loaded, and a cube with its own copy of
        /// the build material on the graphic model layer under the model root.
        /// </summary>
        protected override void PrepareTheDrawingData()
        {
            base.PrepareTheDrawingData();
            _boxPoint = new Vector2[3];

            _graphicData._DrawPoses_WS ??= new() { Capacity = 2 };

            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            var meshRenderer = cube.GetComponent<MeshRenderer>();
            _sharedMaterial = new Material(_graphicTool._BuildMaterial);
            meshRenderer.sharedMaterial = _sharedMaterial;
            cube.layer = _graphicTool._GraphicModelLayer;
            _bindModel = cube.transform;
            _bindModel.SetParent(_modelRoot);
            _bindModel.gameObject.name = $"直墙{_itemIndex}";
            _notZero = new Vector2(0.01f, 0.01f);
            isComplete = false;
            // The cube's BoxCollider is removed right away, so the wall model has no collider.
            Object.DestroyImmediate(cube.GetComponent<BoxCollider>());
            if (GlobalConfig.GetPlayMode == PlayMode.EditorMode)
            {
                Initialized_LengthArrow();
            }
        }

        //----------------------------------------------
        /// <summary>
        /// 坐标转换和锚定
        /// </summary>
        bool UpdateTheMouseEditerLength()
        {
            // Each frame the wall follows the mouse along whichever axis has the larger run. The
            // end is locked to the start's row or column, then GetTheAlignedPointByX or
            // GetTheAlignedPointByY may move it and report whether it aligned. For example, start
            // (0, 0) and mouse (50, -20) give (50.01, -19.99), so the direction is (1, 0) and the
            // end is (50, 0).
            _boxPoint[1] = _graphicTool._MouseFocusPos - _boxPoint[0] + _notZero;
            _boxPoint[2] = _graphicTool._MouseFocusPos;
            if (Mathf.Abs(_boxPoint[1].x) > Mathf.Abs(_boxPoint[1].y))
            {
                _boxPoint[1].y = 0;
                _boxPoint[1].x /= Mathf.Abs(_boxPoint[1].x);

                _boxPoint[2].y = _boxPoint[0].y;
                _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByX(0, _GraphicIndex
                    , ref _boxPoint[2], ref _graphicTool._AlignedPos);
            }
            else
            {
                _boxPoint[1].x = 0;
                _boxPoint[1].y /= Mathf.Abs(_boxPoint[1].y);

                _boxPoint[2].x = _boxPoint[0].x;
                _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByY(0, _GraphicIndex
                    , ref _boxPoint[2], ref _graphicTool._AlignedPos);
            }
            
            UpdateVertexQuadAndModel();
            // The click is checked after the update, so a completed wall keeps this frame's end
            // point.
            if (Input.GetMouseButtonDown(0))
            {
                isComplete = true;
            }

            return isComplete;
        }

        /// <summary>
        /// Needs _boxPoint[0] and _boxPoint[2] as start and end in canvas space and _boxPoint[1] as
        /// a unit axis direction. The direction crossed with (0, 0, _DirOfSwell) gives the
        /// perpendicular, so (1, 0) with direction 1 gives (0, -1). Scaled by _WallThicknessSS,
        /// this becomes the thickness offset, and the quad corners are start, end, end + offset and
        /// start + offset.
        /// </summary>
        void UpdateVertexQuadAndModel()
        {
            _crossDir = Vector3.Cross(_boxPoint[1], Vector3.forward * _graphicData._DirOfSwell);
            _boxPoint[1] = _WallThicknessSS * _crossDir;
            // The tool's focus point is set to the final end point, so it reflects any axis lock
            // or alignment.
            _graphicTool._MouseFocusPos = _boxPoint[2];
            _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_GraphicIndex
                , new[]
                {
                    (Vector3)_boxPoint[0], (Vector3)_boxPoint[2],
                    (Vector3)(_boxPoint[2]+_boxPoint[1]), (Vector3)(_boxPoint[0]+_boxPoint[1])
                });

            if (GlobalConfig.GetPlayMode == PlayMode.EditorMode)
            {
                UpdateTheIndex_LengthArrow(_boxPoint[0], _boxPoint[2]);
            }

            // Only the end world point is rewritten; the start stays where drawing or loading put
            // it.
            _graphicData._DrawPoses_WS[1] = TransformScreenPos2WorldPos(_boxPoint[2] + _graphicTool._UiCanvasSize_Half, 0);
            
            //将点位置通过交叉积等轴测投影变成模型
            _crossDir.z =_crossDir.y;
            _crossDir.y = 0;
            _crossDir *= _graphicData._ThicknessWS * 0.01f;
            // The centre is the midpoint of the end points plus half the thickness offset, so the
            // cube lies on the same side as the quad's thickness.
            var bindPos = (_graphicData._DrawPoses_WS[0]
                 + _graphicData._DrawPoses_WS[1] + _crossDir) * 0.5f;
            bindPos.y = 0.5f * _graphicData._HeightOfWell * 0.01f;
            _bindModel.position = bindPos;
            
            // Scale is the start-to-end span plus the thickness as positive sizes, with y set to
            // the full height. For example, points (0, 0, 0) and (3, 0, 0), offset (0, 0, -0.24)
            // and height 280 give centre (1.5, 1.4, -0.12) and scale (3, 2.8, 0.24).
            var bindScale = _graphicData._DrawPoses_WS[1] - _graphicData._DrawPoses_WS[0];
            _crossDir.y = bindPos.y*2;
            _crossDir.x = Mathf.Abs(_crossDir.x);
            _crossDir.z = Mathf.Abs(_crossDir.z);
            bindScale += _crossDir;
            _bindModel.localScale = bindScale;
        }

        /// <summary>
        /// Shows or hides the arrow quad and its text together, and does nothing when no arrow was
        /// added.
        /// </summary>
        public override void SetTheGizmosState(bool t_state)
        {
            if (_arrowText == null) return;

            _graphicTool._DrawGizmos.UpdateUIVertexQuad(_arrowIndex, t_state);
            _arrowText.enabled = t_state;
        }
        
        void Initialized_LengthArrow()
        {
            _arrowColor = new Color32(150, 0, 150, 255);
        }
        
        /// <summary>
        /// Takes a text from the tool and creates the arrow gizmo at the given point; later arrow
        /// updates address the returned index.
        /// </summary>
        void Add_LengthArrow(Vector3 pos1)
        {
            _arrowText = _graphicTool.GetTheGizmosText();
            _arrowIndex = _graphicTool._DrawGizmos.CreateTheNewGraphic_LengthArrow(_arrowColor, pos1);
        }

        void UpdateTheIndex_LengthArrow(Vector3 pos1, Vector3 pos2)
        {
            _graphicTool._DrawGizmos.UpdateUIVertexQuad_LengthArrow(_arrowIndex, _graphicTool._ScreenToWorld
                , _arrowText, pos1, pos2, _graphicData._DirOfSwell);
        }
        //----------------------------------

        void InitializedEditLengthPart()
        {
            // Borrows a second gizmo text for the typed length, 150 wide with font size 20. The
            // builder's 6 is only an initial capacity, not a limit.
            _lengthEdit_Text = _graphicTool.GetTheGizmosText();
            _lengthEdit_Text.fontSize = 20;
            _lengthEdit_Text.rectTransform.sizeDelta = new Vector2(150 ,_lengthEdit_Text.rectTransform.sizeDelta.y);
            _stringBuilder = new StringBuilder(6);
        }

        /// <summary>
        /// Starts typed-length entry with an empty buffer and the text placed 30 units above the
        /// arrow text, which StartDrawGraphicItem has already created.
        /// </summary>
        void StartEditerTheWallsLength()
        {
            if (_stringBuilder == null)
            {
                InitializedEditLengthPart();
            }

            if (_stringBuilder.Length != 0)
            {
                _stringBuilder.Clear();
            }

            _lengthEdit_Text.text = "";
            _isEditingTheLength = true;
            _lengthEdit_Text.rectTransform.anchoredPosition = _arrowText.rectTransform.anchoredPosition + Vector2.up * 30;
        }

        /// <summary>
        /// Reads digits each frame and finishes only on Enter. The typed value is in thousandths of
        /// a world unit: the end moves from the start along the current larger axis by value ×
        /// 0.001 / _ScreenToWorld screen units. For example, 3000 with _ScreenToWorld 0.01 gives
        /// 300 units, which is 3 world units. Empty input gives a zero-length wall before
        /// alignment.
        /// </summary>
        bool UpdateCustomSetWallLength()
        {
            UpdateKeyCodeInput_LengthEdit();
            if (Input.GetKeyUp(KeyCode.KeypadEnter) ||
                Input.GetKeyUp(KeyCode.Return))
            {
                _isEditingTheLength = false;
                int.TryParse(_stringBuilder.ToString(), out _endEditLength);
                // The direction comes from the current mouse-drawn end, so the typed length keeps
                // the side the wall was being dragged toward.
                _boxPoint[1] = _boxPoint[2] - _boxPoint[0] + _notZero;
                //计算终点
                if (Mathf.Abs(_boxPoint[1].x) > Mathf.Abs(_boxPoint[1].y))
                {
                    _boxPoint[1].y = 0;
                    _boxPoint[1].x /= Mathf.Abs(_boxPoint[1].x);
                
                    _boxPoint[2].y = _boxPoint[0].y;
                    var plus = _boxPoint[1].x < 0 ? -0.001f : 0.001f;
                    plus /= _graphicTool._ScreenToWorld;
                    _boxPoint[2].x = _boxPoint[0].x + plus * _endEditLength;
                    _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByX(0, _GraphicIndex
                        , ref _boxPoint[2], ref _graphicTool._AlignedPos);
                }
                else
                {
                    _boxPoint[1].x = 0;
                    _boxPoint[1].y /= Mathf.Abs(_boxPoint[1].y);
                
                    _boxPoint[2].x = _boxPoint[0].x;
                    var plus = _boxPoint[1].y < 0 ? -0.001f : 0.001f;
                    plus /= _graphicTool._ScreenToWorld;
                    _boxPoint[2].y = _boxPoint[0].y + plus * _endEditLength;
                    _graphicTool._IsAlignedPoint = _graphicTool._DrawGraphic.GetTheAlignedPointByY(0, _GraphicIndex
                        , ref _boxPoint[2], ref _graphicTool._AlignedPos);
                }

                UpdateVertexQuadAndModel();
                // Once the length is applied, the edit text is parked at minus the full canvas
                // size.
                _lengthEdit_Text.rectTransform.anchoredPosition = _graphicTool._UiCanvasSize_Half * -2;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Appends each digit released this frame from the top row or the keypad. If several are
        /// released in one frame, they go in ascending order, not press order. Delete removes the
        /// last digit, and the text is refreshed only when the buffer changed.
        /// </summary>
        void UpdateKeyCodeInput_LengthEdit()
        {
            bool getCode = false;
            if (Input.GetKeyUp(KeyCode.Alpha0) || Input.GetKeyUp(KeyCode.Keypad0))
            {
                getCode = true;
                _stringBuilder.Append('0');
            }

            if (Input.GetKeyUp(KeyCode.Alpha1) || Input.GetKeyUp(KeyCode.Keypad1))
            {
                getCode = true;
                _stringBuilder.Append('1');
            }

            if (Input.GetKeyUp(KeyCode.Alpha2) || Input.GetKeyUp(KeyCode.Keypad2))
            {
                getCode = true;
                _stringBuilder.Append('2');
            }

            if (Input.GetKeyUp(KeyCode.Alpha3) || Input.GetKeyUp(KeyCode.Keypad3))
            {
                getCode = true;
                _stringBuilder.Append('3');
            }

            if (Input.GetKeyUp(KeyCode.Alpha4) || Input.GetKeyUp(KeyCode.Keypad4))
            {
                getCode = true;
                _stringBuilder.Append('4');
            }

            if (Input.GetKeyUp(KeyCode.Alpha5) || Input.GetKeyUp(KeyCode.Keypad5))
            {
                getCode = true;
                _stringBuilder.Append('5');
            }

            if (Input.GetKeyUp(KeyCode.Alpha6) || Input.GetKeyUp(KeyCode.Keypad6))
            {
                getCode = true;
                _stringBuilder.Append('6');
            }

            if (Input.GetKeyUp(KeyCode.Alpha7) || Input.GetKeyUp(KeyCode.Keypad7))
            {
                getCode = true;
                _stringBuilder.Append('7');
            }

            if (Input.GetKeyUp(KeyCode.Alpha8) || Input.GetKeyUp(KeyCode.Keypad8))
            {
                getCode = true;
                _stringBuilder.Append('8');
            }

            if (Input.GetKeyUp(KeyCode.Alpha9) || Input.GetKeyUp(KeyCode.Keypad9))
            {
                getCode = true;
                _stringBuilder.Append('9');
            }

            if (Input.GetKeyUp(KeyCode.Delete))
            {
                if (_stringBuilder.Length == 0)
                    return;
                getCode = true;
                _stringBuilder.Remove(_stringBuilder.Length - 1, 1);
            }

            if (getCode)
            {
                _lengthEdit_Text.text = _stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Appends the header, then x, y and z with two decimals separated by spaces, to the
        /// inherited _OperateDate builder; nothing is written before the header.
        /// </summary>
        void EditVec3ToOperateDate(string t_Header, Vector3 t_vec3)
        {
            _OperateDate.Append(t_Header);
            _OperateDate.Append(t_vec3.x.ToString("f2"));
            _OperateDate.Append(" ");
            _OperateDate.Append(t_vec3.y.ToString("f2"));
            _OperateDate.Append(" ");
            _OperateDate.Append(t_vec3.z.ToString("f2"));
        }
    }
}
