/*
 * Lets the user draw AGV paths on the ground plane as chains of axis-aligned segments, building a
 * ribbon mesh for each path and a screen-space preview line for the segment being drawn. Each
 * frame OnUpdateState reads the mouse, forces the live end of the current path onto the horizontal
 * or vertical line through the last committed point, snaps it to coordinates of existing points
 * and redraws the preview, while OnFixedUpdateState picks that axis and latches onto nearby
 * points. A mouse release either starts a new path via CreateTheNewGraphics or commits the live
 * segment via AddTheNewPoint, which extends the mesh with a straight piece, a mitred corner or a
 * ten-step arc. The shared _vertices, _triangles and _uvs lists mirror the mesh of the current
 * path, so AddTheNewPoint and UpdateTheUiLine rely on their last vertex pair being that path's
 * end. OnInitialized has to run first, since it creates these lists, the path list, the materials
 * and the preview graphic.
 */
using DG.Tweening;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every path drawn in this state in _graphicDatas, with _currGraphicIndex naming the one
/// that receives new points.
/// </summary>
public class AgvPathDrawingState : IBaseState
{
    /// <summary>
    /// One drawn path: its ordered points, the mesh built from them and the settings that decide
    /// how turns are shaped.
    /// </summary>
    protected class GraphicData
    {
        /// <summary>
        /// Path nodes on the ground plane; while drawing, the last entry is a live end that follows
        /// the mouse and index Count - 2 is the last committed node, so the list holds at least two
        /// entries from creation on.
        /// </summary>
        public List<Vector3> _Points;
        /// <summary>
        /// For each committed node, the index of the first vertex of its pair in the shared vertex
        /// list; the UpdateTheLastPos_* methods read the last two entries as the start and end pair
        /// of the newest segment.
        /// </summary>
        public List<int> _PointIndexInVert;
        public string _Name;
        /// <summary>
        /// Only paths with this flag set are searched by the snapping and alignment helpers.
        /// </summary>
        public bool _IsUse;
        public Mesh _Mesh;
        /// <summary>
        /// Zero gives mitred right-angle corners in AddTheNewPoint and a straight preview in
        /// UpdateTheUiLine; any other value gives a ten-step arc.
        /// </summary>
        public byte _PathType;
        /// <summary>
        /// Arc radius in world units; the arc centre sits this far from the corner along the new
        /// direction.
        /// </summary>
        public float _Radius;

        public GraphicData(string t_name)
        {
            _Name = t_name;
            _Points = new List<Vector3>(8);
            _PointIndexInVert = new List<int>(8);
            _IsUse = true;
            _Mesh = null;
            //这些数据需要从模型信息读取
            _PathType = 1;//0是直角拐弯,其他是弧形拐弯
            _Radius = 1f;//弧度图的弧度
        }
    }

    /// <summary>
    /// Screen-space preview line; its graphic 0 is rewritten by UpdateTheUiLine while drawing.
    /// </summary>
    private DrawGraphic _drawGraphic;
    private Color32 _uiGraphicColor;
    /// <summary>
    /// Arc preview buffer: slot 0 holds the arc start and slots 1 to 10 the rotated samples.
    /// </summary>
    private Vector3[] uiGraphicPoses;

    private int _floorLayer;
    private RaycastHit raycastHit;
    private Vector3 _mouseFocusPos;
    /// <summary>
    /// Receives the existing point that the cursor was aligned to by the alignment helpers.
    /// </summary>
    private Vector3 _mouseAlignedPos;
    /// <summary>
    /// Offset of each edge vertex from its node: CreateNewMesh and AddTheNewPoint place a pair at
    /// ±0.1, a ribbon 0.2 wide, while the UpdateTheLastPos_* methods use half of it.
    /// </summary>
    private float _planeWidth;
    /// <summary>
    /// Set when OnFixedUpdateState latches the cursor onto an existing point; while set,
    /// OnUpdateState stops reading the mouse and only OnFixedUpdateState refreshes _mouseFocusPos.
    /// </summary>
    private bool _isAtatchPoint;
    private bool _isAlignedPoint;
    /// <summary>
    /// True when the segment being drawn runs along X, false when along Z; chosen by
    /// UpdateTheDrawPathDir from the mouse offset.
    /// </summary>
    private bool _isAlignedX;

    /// <summary>
    /// Shortest segment accepted, measured along the dominant axis; segments shorter than this are
    /// neither committed nor previewed.
    /// </summary>
    private float _minDrawDis;
    private bool _isDrawing;
    private Material _singleDir_Mat;
    private Material _doubleDir_Mat;

    /// <summary>
    /// Working copies of the current path's mesh data; CreateNewMesh clears the vertex and triangle
    /// lists when a path gets its first segment and later edits index them directly, so they
    /// describe only the newest path.
    /// </summary>
    private List<Vector3> _vertices;
    private List<int> _triangles;
    private List<Vector2> _uvs;
    private List<GraphicData> _graphicDatas;
    /// <summary>
    /// Index in _graphicDatas of the path being drawn; also passed as the path to skip when
    /// latching, so a path never latches onto its own points.
    /// </summary>
    private int _currGraphicIndex;

    //初始化状态的函数，在状态机中构建状态时会被调用
    public void OnInitialized()
    {
        _graphicDatas = new List<GraphicData>(4);

        // A bit mask with the single bit of the layer named Axis.
        _floorLayer = 1 << LayerMask.NameToLayer("Axis");
        _planeWidth = 0.1f;
        // Derived from the ribbon width: with _planeWidth 0.1, segments must span at least 0.2.
        _minDrawDis = _planeWidth * 2;
        _vertices = new List<Vector3>(20);
        _triangles = new List<int>(48);
        _uvs = new List<Vector2>(20);

        //初始化渐变线UI的参数
        _uiGraphicColor = new Color32(255, 255, 255, 255);
        //渐变线有22个顶点，11个有效坐标点
        uiGraphicPoses = new Vector3[11];

        //初始化线材质
        Texture2D t_tex2d = Singleton<AssetLoader>.Instance.LoadTextureFormAddressables("单向箭头", ".png");
        // Both materials use the same unlit shader and differ only in their texture; path objects
        // created in AddTheNewPoint get _singleDir_Mat.
        _singleDir_Mat = new Material(Shader.Find("SepShader/S_UnlitTexture"));
        _singleDir_Mat.SetTexture("_MainTex", t_tex2d);
        t_tex2d = Singleton<AssetLoader>.Instance.LoadTextureFormAddressables("双向箭头", ".png");
        _doubleDir_Mat = new Material(Shader.Find("SepShader/S_UnlitTexture"));
        _doubleDir_Mat.SetTexture("_MainTex", t_tex2d);

        //初始化画板UI
        _drawGraphic = GameGizmos.Instance.GraphicTool._DrawGraphic;
        // Without a DrawGraphic the preview graphic is not created here.
        if(_drawGraphic!=null)
        {
            // Creates preview graphic 0 with two placeholder points at the origin, which later
            // preview updates overwrite.
            _drawGraphic.CreateTheNewGraphic_UnLoopVariableArray(_uiGraphicColor, new Vector3[] { Vector3.zero, Vector3.zero });
            _drawGraphic.UpdateUIVertexQuad(0, false);
        }
    }

    //进入状态时调用的函数，状态机发送命令时会被执行
    public void OnEnterState(params string[] t_Value)
    {
        // Raises the camera switch request through the event manager with the argument 1 on
        // entering.
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, 1);
    }

    //状态正常运行期间帧更新的逻辑
    public void OnUpdateState()
    {
        //开始绘制线段后的输入逻辑：刷新终点的位置
        if (!_isAtatchPoint)
        {
            // Mouse position projected by the main camera and flattened to y = 0, so every path
            // point lies on the ground plane.
            _mouseFocusPos = GameGizmos.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);
            _mouseFocusPos.y = 0;

            // While drawing, the live end is rebuilt from the mouse each frame rather than moved.
            if(_isDrawing)
            {
                GraphicData graphicData = _graphicDatas[_currGraphicIndex];
                // Keeps the raw mouse position; the alignment pass that follows may shift
                // _mouseFocusPos by under 0.2 onto one coordinate of another point, skipping the
                // live end itself, and then one coordinate of this copy is replaced so the live
                // segment stays axis-aligned.
                Vector3 _lastPoint = _mouseFocusPos;

                //处理对齐点
                GetTheAlignedPointByXZ(0, _currGraphicIndex, graphicData._Points.Count - 1, ref _mouseFocusPos, ref _mouseAlignedPos);
                // The live end is taken out while aligning, so it never snaps to itself.
                graphicData._Points.RemoveAt(graphicData._Points.Count - 1);
                // Along X, z is pinned to the last committed node and x follows the mouse after
                // snapping to the nearest point x within 0.2; a mouse x of 3.12 snaps to a node at
                // x 3.0 so vertical runs line up.
                if (_isAlignedX)
                {
                    _lastPoint.z = graphicData._Points[graphicData._Points.Count - 1].z;
                    _isAlignedPoint = GetTheAlignedPointByX(0, ref _mouseFocusPos, ref _mouseAlignedPos);
                    _lastPoint.x = _mouseFocusPos.x;
                }
                else
                {
                    // Along Z the roles swap: x is pinned to the last committed node and z follows
                    // the snapped mouse.
                    _lastPoint.x = graphicData._Points[graphicData._Points.Count - 1].x;
                    _isAlignedPoint = GetTheAlignedPointByZ(0, ref _mouseFocusPos, ref _mouseAlignedPos);
                    _lastPoint.z = _mouseFocusPos.z;
                }

                //更新点
                graphicData._Points.Add(_lastPoint);
                // Re-adding restores the list length, so Count - 1 is again the live end before
                // the preview is redrawn.
                UpdateTheUiLine(graphicData, _lastPoint);
            }
            else
            {
                // Before a path is being drawn, the cursor is only aligned to existing points so
                // the first click can start on their lines.
                _isAlignedPoint = GetTheAlignedPointByXZ(0, ref _mouseFocusPos, ref _mouseAlignedPos);
            }            
        }

        //按键输入
        if (Input.GetMouseButtonUp(0))
        {
            // A release while drawing commits the live end; on success a fresh live end is
            // appended at the current mouse position, so the committed node sits at Count - 2.
            if(_isDrawing)
            {
                if(AddTheNewPoint())
                {
                    _graphicDatas[_currGraphicIndex]._Points.Add(_mouseFocusPos);
                }
            }
            else
            {
                // A release while idle starts a new path at the cursor position.
                CreateTheNewGraphics();
            }
        }
    }


    //状态正常运行期间随物理帧更新的逻辑
    public void OnFixedUpdateState()
    {
        if(_isDrawing)
        {
            // Once latched, the mouse is still read here so _mouseFocusPos keeps following it.
            if(_isAtatchPoint)
            {
                _mouseFocusPos = GameGizmos.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                _mouseFocusPos.y = 0;
            }
            else
            {
                //检测下个绘制的线段的首对齐方向
                UpdateTheDrawPathDir();

                // The latch works on the axis across the segment: along X only x is pulled to a
                // nearby node's x, along Z only z.
                if (_isAlignedX)
                {
                    _isAtatchPoint = GetTheNearestPointX(0, _currGraphicIndex, ref _mouseFocusPos);
                }
                else
                {
                    _isAtatchPoint = GetTheNearestPointZ(0, _currGraphicIndex, ref _mouseFocusPos);
                }
            }
        }
        else
        {
            //扩大步长再找点
            if(_isAtatchPoint)
            {
                _mouseFocusPos = GameGizmos.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                _mouseFocusPos.y = 0;
            }

            // Idle: the whole position latches onto the nearest point of another path within 0.2,
            // replacing x, y and z.
            _isAtatchPoint = GetTheNearestPointXZ(0, _currGraphicIndex, ref _mouseFocusPos);
        }        
    }

    //离开状态时调用的函数，状态机发送命令时会被执行
    public void OnExitState()
    {
        
    }
    /// <summary>
    /// Identifies this state to StatesManager as the AGV path drawing state.
    /// </summary>
    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_DrawingAgvPath;
    }

    public void ApplyTheState(params string[] t_Value)
    {
    }

    public void Call_OnClickTheEntity(ECS.TransformComponent t_TransComp)
    {
    }

    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {
        
    }

    //当鼠标绘制点时，判断下个绘制点一定是水平或者垂直方向的，而鼠标吸附到点时，显示的方向不会出现对齐方向和移动方向不一样的情况
    private void UpdateTheDrawPathDir()
    {
        // Compares the mouse with the last committed node (Count - 2, since Count - 1 is the live
        // end) and picks the axis with the larger offset, a tie picking Z; node (0,0,0) and mouse
        // (3,0,1) give |3| > |1|, so the segment runs along X.
        GraphicData graphicData = _graphicDatas[_currGraphicIndex];
        Vector3 lastPoint = graphicData._Points[graphicData._Points.Count - 2];
        Vector2 vec2_1;
        vec2_1.x = _mouseFocusPos.x - lastPoint.x;
        vec2_1.y = _mouseFocusPos.z - lastPoint.z;
        _isAlignedX = Mathf.Abs(vec2_1.x) > Mathf.Abs(vec2_1.y);
    }

    /// <summary>
    /// Scans every in-use path from t_startIndex on, except t_skipIndex, for the point closest to
    /// t_TargetPos by GlobalMath.CalculateTheMinDistanceOfMHD_XZ; minDis shrinks to each better
    /// hit, so the last replacement is the closest one below the starting 0.2. On a hit the whole
    /// target, y included, becomes that point; otherwise it is left as passed in and false is
    /// returned.
    /// </summary>
    private bool GetTheNearestPointXZ(int t_startIndex, int t_skipIndex, ref Vector3 t_TargetPos, float minDis = 0.2f)
    {
        bool isGet = false;
        Vector3 pos = t_TargetPos;
        for (; t_startIndex < _graphicDatas.Count; t_startIndex++)
        {
            if(t_skipIndex != t_startIndex)
            {
                GraphicData graphicData = _graphicDatas[t_startIndex];
                if(graphicData._IsUse)
                {
                    float dis = 0;
                    for(int i = 0;i < graphicData._Points.Count;i++)
                    {
                        dis = GlobalMath.CalculateTheMinDistanceOfMHD_XZ(graphicData._Points[i], t_TargetPos);
                        if(dis < minDis)
                        {
                            minDis = dis;
                            pos = graphicData._Points[i];
                            isGet = true;
                        }
                    }
                }
            }
        }

        if(isGet)
        {
            t_TargetPos = pos;
        }

        return isGet;
    }

    /// <summary>
    /// Snaps only the x of t_TargetPos to the closest point x within minDis, ignoring points of
    /// path t_skipIndex, unused paths and points whose z is within 0.01 of the target's; target
    /// (1.15,0,3) and node (1.0,0,0) differ by 3 in z and 0.15 in x, so x becomes 1.0, while a node
    /// at (1.1,0,3.005) is passed over.
    /// </summary>
    private bool GetTheNearestPointX(int t_startIndex, int t_skipIndex, ref Vector3 t_TargetPos, float minDis = 0.2f)
    {
        bool isGet = false;
        Vector3 pos = t_TargetPos;
        float dis;
        for (; t_startIndex < _graphicDatas.Count; t_startIndex++)
        {
            if (t_skipIndex != t_startIndex)
            {
                GraphicData graphicData = _graphicDatas[t_startIndex];
                if (graphicData._IsUse)
                {
                    for (int i = 0; i < graphicData._Points.Count; i++)
                    {
                        dis = graphicData._Points[i].z - t_TargetPos.z;
                        dis = Mathf.Abs(dis);
                        // Points lying on nearly the same z as the target are not candidates.
                        if(!(dis < 0.01f))
                        {
                            dis = graphicData._Points[i].x - t_TargetPos.x;
                            dis = Mathf.Abs(dis);

                            if (dis < minDis)
                            {
                                minDis = dis;
                                pos.x = graphicData._Points[i].x;
                                isGet = true;
                            }
                        }
                        
                    }
                }
            }
        }
        // Written back even when nothing matched, in which case pos still equals the input.
        t_TargetPos = pos;

        return isGet;
    }

    /// <summary>
    /// Mirror of GetTheNearestPointX with the axes swapped: points whose x is within 0.01 of the
    /// target are passed over, and only z is snapped.
    /// </summary>
    private bool GetTheNearestPointZ(int t_startIndex, int t_skipIndex, ref Vector3 t_TargetPos, float minDis = 0.2f)
    {
        bool isGet = false;
        Vector3 pos = t_TargetPos;
        float dis;
        for (; t_startIndex < _graphicDatas.Count; t_startIndex++)
        {
            if (t_skipIndex != t_startIndex)
            {
                GraphicData graphicData = _graphicDatas[t_startIndex];
                if (graphicData._IsUse)
                {
                    for (int i = 0; i < graphicData._Points.Count; i++)
                    {
                        dis = graphicData._Points[i].x - t_TargetPos.x;
                        dis = Mathf.Abs(dis);
                        if(!(dis < 0.01f))
                        {
                            dis = graphicData._Points[i].z - t_TargetPos.z;
                            dis = Mathf.Abs(dis);

                            if (dis < minDis)
                            {
                                minDis = dis;
                                pos.z = graphicData._Points[i].z;
                                isGet = true;
                            }
                        }                        
                    }
                }
            }
        }
        t_TargetPos = pos;

        return isGet;
    }

    /// <summary>
    /// Aligns the target on one axis with the nearest point of any in-use path, skipping only point
    /// t_skipPointIndex of path t_skipIndex. One shared threshold, starting at minDis, shrinks with
    /// each hit, so only the best axis-and-point survives and the other coordinate is reset to the
    /// input. From (2.05,0,5): node (2,0,1) sets x to 2 with threshold 0.05, then node (7,0,5.02)
    /// wins on z with 0.02, giving (2.05,0,5.02).
    /// </summary>
    private bool GetTheAlignedPointByXZ(int t_startIndex, int t_skipIndex, int t_skipPointIndex,ref Vector3 t_TargetPos, ref Vector3 t_AlignedPos,float minDis = 0.2f)
    {
        Vector2 vec2;
        float maxDis = minDis;
        bool isGet = false;
        Vector3 pos = t_TargetPos;
        for (; t_startIndex < _graphicDatas.Count; t_startIndex++)
        {
            GraphicData graphicData = _graphicDatas[t_startIndex];
            if(graphicData._IsUse)
            {
                for (int i = 0; i < graphicData._Points.Count; i++)
                {
                    //跳过上一段线段的起点
                    if(t_skipIndex == t_startIndex && i == t_skipPointIndex)
                    {
                        // The caller passes the live end's index here, so the cursor is never
                        // aligned to the point it is moving.
                        continue;
                    }

                    // Each point is tested on its nearer axis; when |dx| equals |dz| the z branch
                    // is taken.
                    vec2.x = Mathf.Abs(graphicData._Points[i].x - t_TargetPos.x);
                    vec2.y = Mathf.Abs(graphicData._Points[i].z - t_TargetPos.z);

                    //先对齐距离短的一轴
                    if (vec2.x < vec2.y)
                    {
                        if (vec2.x - maxDis < 0)//比上一个最大距离还要近
                        {
                            maxDis = vec2.x;
                            t_AlignedPos = graphicData._Points[i];
                            pos.x = t_AlignedPos.x;
                            pos.z = t_TargetPos.z;
                            isGet = true;
                        }
                    }
                    else
                    {
                        if (vec2.y - maxDis < 0)//比上一个最大距离还要近
                        {
                            maxDis = vec2.y;
                            t_AlignedPos = graphicData._Points[i];
                            pos.x = t_TargetPos.x;
                            pos.z = t_AlignedPos.z;
                            isGet = true;
                        }
                    }
                }
            }            
        }
        // When isGet is true exactly one coordinate comes from the winning point; with no hit the
        // target is unchanged.
        t_TargetPos = pos;
        return isGet;
    }

    /// <summary>
    /// Same alignment as the overload above with no point skipped; OnUpdateState uses it while no
    /// path is being drawn.
    /// </summary>
    private bool GetTheAlignedPointByXZ(int t_startIndex, ref Vector3 t_TargetPos, ref Vector3 t_AlignedPos, float minDis = 0.2f)
    {
        Vector2 vec2;
        float maxDis = minDis;
        bool isGet = false;
        Vector3 pos = t_TargetPos;
        for (; t_startIndex < _graphicDatas.Count; t_startIndex++)
        {
            GraphicData graphicData = _graphicDatas[t_startIndex];
            if (graphicData._IsUse)
            {
                for (int i = 0; i < graphicData._Points.Count; i++)
                {
                    vec2.x = Mathf.Abs(graphicData._Points[i].x - t_TargetPos.x);
                    vec2.y = Mathf.Abs(graphicData._Points[i].z - t_TargetPos.z);

                    //先对齐距离短的一轴
                    if (vec2.x < vec2.y)
                    {
                        if (vec2.x - maxDis < 0)//比上一个最大距离还要近
                        {
                            maxDis = vec2.x;
                            t_AlignedPos = graphicData._Points[i];
                            pos.x = t_AlignedPos.x;
                            pos.z = t_TargetPos.z;
                            isGet = true;
                        }
                    }
                    else
                    {
                        if (vec2.y - maxDis < 0)//比上一个最大距离还要近
                        {
                            maxDis = vec2.y;
                            t_AlignedPos = graphicData._Points[i];
                            pos.x = t_TargetPos.x;
                            pos.z = t_AlignedPos.z;
                            isGet = true;
                        }
                    }
                }
            }
        }
        t_TargetPos = pos;
        return isGet;
    }

    /// <summary>
    /// Snaps only t_TargetPos.x to the nearest point x among all in-use paths within minDis,
    /// whatever that point's z; t_AlignedPos gets that point. Unlike GetTheNearestPointX it skips
    /// no path and no near-equal z.
    /// </summary>
    private bool GetTheAlignedPointByX(int t_startIndex, ref Vector3 t_TargetPos, ref Vector3 t_AlignedPos, float minDis = 0.2f)
    {
        float dis;
        float maxDis = minDis;
        bool isGet = false;
        float tempX = t_TargetPos.x;
        for (; t_startIndex < _graphicDatas.Count; t_startIndex++)
        {
            GraphicData graphicData = _graphicDatas[t_startIndex];
            if (graphicData._IsUse)
            {
                for (int i = 0; i < graphicData._Points.Count; i++)
                {
                    dis = Mathf.Abs(graphicData._Points[i].x - t_TargetPos.x);

                    //先对齐距离短的一轴
                    if (dis - maxDis < 0)//比上一个最大距离还要近
                    {
                        maxDis = dis;
                        t_AlignedPos = graphicData._Points[i];
                        tempX = t_AlignedPos.x;
                        isGet = true;
                    }
                }
            }
        }
        t_TargetPos.x = tempX;
        return isGet;
    }

    /// <summary>
    /// Z counterpart of GetTheAlignedPointByX: only t_TargetPos.z changes.
    /// </summary>
    private bool GetTheAlignedPointByZ(int t_startIndex, ref Vector3 t_TargetPos, ref Vector3 t_AlignedPos, float minDis = 0.2f)
    {
        float dis;
        float maxDis = minDis;
        bool isGet = false;
        float tempZ = t_TargetPos.z;
        for (; t_startIndex < _graphicDatas.Count; t_startIndex++)
        {
            GraphicData graphicData = _graphicDatas[t_startIndex];
            if (graphicData._IsUse)
            {
                for (int i = 0; i < graphicData._Points.Count; i++)
                {
                    dis = Mathf.Abs(graphicData._Points[i].z - t_TargetPos.z);

                    //先对齐距离短的一轴
                    if (dis - maxDis < 0)//比上一个最大距离还要近
                    {
                        maxDis = dis;
                        t_AlignedPos = graphicData._Points[i];
                        tempZ = t_AlignedPos.z;
                        isGet = true;
                    }
                }
            }
        }
        t_TargetPos.z = tempZ;
        return isGet;
    }

    private void CreateTheNewGraphics()
    {
        _isDrawing = true;
        GraphicData graphicData = new GraphicData("111");
        // A path starts with two equal points: index 0 is the anchor and index 1 the live end that
        // OnUpdateState moves, which the Count - 2 lookups depend on.
        graphicData._Points.Add(_mouseFocusPos);
        graphicData._Points.Add(_mouseFocusPos);
        // Taken before Add, so it is the new path's index.
        _currGraphicIndex = _graphicDatas.Count;
        _graphicDatas.Add(graphicData);
        //初次触发绘制时，默认向x方向发展
        _isAlignedX = true;

        // The preview starts as a zero-length line at the click position in screen coordinates.
        Vector3 screenPos = GameGizmos.Instance.MainCamera.WorldToScreenPoint(_mouseFocusPos);
        _drawGraphic.CreateTheNewGraphic_UnLoopVariableArray(_uiGraphicColor, new Vector3[] { screenPos, screenPos });
    }

    /// <summary>
    /// Builds a path's first quad: a vertex pair across each end, offset by
    /// ±t_widthDir*_planeWidth, joined by triangles (0,1,2) and (1,3,2). UV x runs 0 to 1 across
    /// the width and UV y from 0 to t_lineLength along the path, so a segment of length 3 ends at v
    /// = 3. Nodes 0 and 1 map to the pairs starting at vertices 0 and 2.
    /// </summary>
    private Mesh CreateNewMesh(Vector3 t_startPos,Vector3 t_endPos,float t_lineLength, Vector3 t_widthDir)
    {
        // Reset because the working lists now describe this path; earlier paths keep their own
        // meshes.
        _vertices.Clear();
        _triangles.Clear();

        //起点，在顶点集合的0,1号索引处
        _graphicDatas[_currGraphicIndex]._PointIndexInVert.Add(0);//第一个节点的索引
        _vertices.Add(t_startPos + t_widthDir * _planeWidth);
        _vertices.Add(t_startPos - t_widthDir * _planeWidth);
        _uvs.Add(Vector2.zero);
        _uvs.Add(Vector2.right);

        //终点，在顶点集合的2,3号索引处
        _vertices.Add(t_endPos + t_widthDir * _planeWidth);
        _vertices.Add(t_endPos - t_widthDir * _planeWidth);
        _uvs.Add(new Vector2(0, t_lineLength));
        _uvs.Add(new Vector2(1, t_lineLength));

        _triangles.Add(0);
        _triangles.Add(1);
        _triangles.Add(2);
        _triangles.Add(1);
        _triangles.Add(3);
        _triangles.Add(2);

        //第二个节点的索引
        _graphicDatas[_currGraphicIndex]._PointIndexInVert.Add(2);

        Mesh mesh = new Mesh();
        mesh.SetVertices(_vertices);
        mesh.SetIndices(_triangles, MeshTopology.Triangles, 0);
        mesh.SetUVs(0, _uvs);
        mesh.MarkDynamic();//刚才赋值过也要这个命令声明是更改数据调用的
        // Reading the mesh back leaves the working lists matching it, which the in-place edits in
        // later calls depend on.
        mesh.GetVertices(_vertices);
        mesh.GetTriangles(_triangles,0);

        return mesh;
    }

    //防止距离太过近时尖刺化
    //当距离过近时，计算缩小的平行线的夹角
    //调整顶点坐标：添加延伸点的缩小浮动的坐标
    private void UpdateTheLastPos_Perpendicular(Vector3 t_lastPos)
    {
        // Reshapes the newest segment in place so it ends at t_lastPos: the start pair
        // (second-to-last _PointIndexInVert entry) and end pair (last entry) are moved, UVs
        // extended and the mesh refreshed without touching triangles. Offsets here are
        // 0.5*_planeWidth, 0.05 per side.
        GraphicData graphicData = _graphicDatas[_currGraphicIndex];
        int startIndex = graphicData._PointIndexInVert[graphicData._PointIndexInVert.Count - 2];
        int endIndex = graphicData._PointIndexInVert[graphicData._PointIndexInVert.Count - 1];

        Vector3 lastVec3;
        Vector3 currVec3;
        float currLineLength = 0;

        Vector3 startPos;
        Vector2 currUV;

        // With an earlier segment, the start pair must also respect the incoming direction.
        if (graphicData._Points.Count > 2)
        {
            Vector3 preStartPos = graphicData._Points[graphicData._Points.Count - 3];
            startPos = graphicData._Points[graphicData._Points.Count - 2];
            lastVec3 = startPos - preStartPos;
            currVec3 = t_lastPos - startPos;
            lastVec3 = GetTheNormalOfVector3(lastVec3, _minDrawDis);
            currVec3 = GetTheNormalOfVector3(currVec3, ref currLineLength, _minDrawDis);
            // Both directions were snapped to unit axes, so IsParallel here means the same or the
            // opposite axis.
            if (IsParallel(lastVec3, currVec3))
            {
                // A negative dot product means the path doubles back; nothing is moved then.
                if(lastVec3.x * currVec3.x + lastVec3.z * currVec3.z < 0)
                {
                    //掉头掉回去时，不必要再制作头部
                    return;
                }
                else
                {
                    // Crossing a unit axis with down gives its perpendicular on the ground: +X
                    // gives (0,0,-1) and +Z gives (1,0,0).
                    currVec3 = Vector3.Cross(currVec3, Vector3.down);
                    lastVec3 = currVec3;
                }
            }
            else
            {
                //拐角的形状
                lastVec3 = Vector3.Cross(lastVec3, Vector3.down);
                currVec3 = Vector3.Cross(currVec3, Vector3.down);
                lastVec3 += currVec3;
            }
        }
        else
        {
            // First segment: no incoming direction, so both pairs share one perpendicular.
            startPos = graphicData._Points[graphicData._Points.Count - 2];
            currVec3 = t_lastPos - startPos;
            currVec3 = GetTheNormalOfVector3(currVec3, ref currLineLength, _minDrawDis);
            currVec3 = Vector3.Cross(currVec3, Vector3.down);
            lastVec3 = currVec3;
        }

        //计算移动的偏移量
        lastVec3 *= 0.5f * _planeWidth;
        currVec3 *= 0.5f * _planeWidth;

        //起点坐标
        Vector3 TailPos = graphicData._Points[graphicData._Points.Count - 2];

        //更新各区块的坐标
        _vertices[startIndex] = TailPos + lastVec3;
        _vertices[startIndex + 1] = TailPos - lastVec3;

        _vertices[endIndex] = t_lastPos + currVec3;
        _vertices[endIndex + 1] = t_lastPos - currVec3;

        //累加轴向的长度尺寸
        currUV = _uvs[startIndex];
        currUV.y += currLineLength;
        _uvs[endIndex] = currUV;

        currUV = _uvs[startIndex + 1];
        currUV.y += currLineLength;
        _uvs[endIndex + 1] = currUV;

        //更新网格
        graphicData._Mesh.SetVertices(_vertices);
        graphicData._Mesh.SetUVs(0, _uvs);

        graphicData._Mesh.RecalculateBounds();
    }

    private void UpdateTheLastPos_Curved(Vector3 t_lastPos)
    {
        // Same in-place update as UpdateTheLastPos_Perpendicular; in addition it trims vertices
        // past the end pair when the segments line up, and mitres the start pair only when
        // _PathType is 0.
        GraphicData graphicData = _graphicDatas[_currGraphicIndex];
        int startIndex = graphicData._PointIndexInVert[graphicData._PointIndexInVert.Count - 2];
        int endIndex = graphicData._PointIndexInVert[graphicData._PointIndexInVert.Count - 1];

        Vector3 lastVec3;

        Vector3 currVec3;
        float currLineLength = 0;

        Vector3 startPos;
        Vector2 currUV;

        if (graphicData._Points.Count > 2)
        {
            Vector3 preStartPos = graphicData._Points[graphicData._Points.Count - 3];
            startPos = graphicData._Points[graphicData._Points.Count - 2];
            lastVec3 = startPos - preStartPos;
            currVec3 = t_lastPos - startPos;
            lastVec3 = GetTheNormalOfVector3(lastVec3, _minDrawDis);//竖直或水平担心误差问题
            currVec3 = GetTheNormalOfVector3(currVec3, ref currLineLength, _minDrawDis);//竖直或水平担心误差问题
            // When the segments line up, every vertex after the end pair (past index endIndex + 1)
            // is removed from the working list before the pairs are moved.
            if (IsParallel(lastVec3, currVec3))
            {
                //压缩删除增加的变代表更改方向
                for (int i = _vertices.Count - 1; i >= endIndex + 2; i--)
                {
                    _vertices.RemoveAt(i);
                }

                if (lastVec3.x * currVec3.x + lastVec3.z * currVec3.z < 0)
                {
                    //掉头掉回去时，不必要再制作头部
                    return;
                }
                else
                {
                    currVec3 = Vector3.Cross(currVec3, Vector3.down);
                    lastVec3 = currVec3;
                }
            }
            else
            {
                //清理变浮阵
                if (_vertices.Count < 22 + endIndex)
                {
                    for (int i = 22 + endIndex - _vertices.Count; i >= 0; i--)
                    {
                        _vertices.RemoveAt(i);
                    }
                }

                //当不是直行路径的情况下，弧形是反向而直行路径是连续
                if (graphicData._PathType == 0)
                {
                    // Mitred start offset, computed as in the perpendicular variant.
                    lastVec3 = Vector3.Cross(lastVec3, Vector3.down);
                    currVec3 = Vector3.Cross(currVec3, Vector3.down);
                    lastVec3 += currVec3;
                }
            }
        }
        else
        {
            startPos = graphicData._Points[graphicData._Points.Count - 2];
            currVec3 = t_lastPos - startPos;
            currVec3 = GetTheNormalOfVector3(currVec3, ref currLineLength, _minDrawDis);//竖直或水平担心误差问题
            currVec3 = Vector3.Cross(currVec3, Vector3.down);
            lastVec3 = currVec3;
        }

        //计算移动的偏移量
        lastVec3 *= 0.5f * _planeWidth;
        currVec3 *= 0.5f * _planeWidth;

        //起点坐标
        Vector3 TailPos = graphicData._Points[graphicData._Points.Count - 2];

        //更新各区块的坐标
        _vertices[startIndex] = TailPos + lastVec3;
        _vertices[startIndex + 1] = TailPos - lastVec3;

        _vertices[endIndex] = t_lastPos + currVec3;
        _vertices[endIndex + 1] = t_lastPos - currVec3;

        //累加轴向的长度尺寸
        currUV = _uvs[startIndex];
        currUV.y += currLineLength;
        _uvs[endIndex] = currUV;

        currUV = _uvs[startIndex + 1];
        currUV.y += currLineLength;
        _uvs[endIndex + 1] = currUV;

        //更新网格
        graphicData._Mesh.SetVertices(_vertices);
        graphicData._Mesh.SetUVs(0, _uvs);

        graphicData._Mesh.RecalculateBounds();
    }

    //添加新的轴
    //那么更改原来的轴的uv
    //所以还是需要更改原来轴的坐标以及添加新线段轴的坐标
    private bool AddTheNewPoint()
    {
        // Commits the live end as a node and extends the mesh; returns false, leaving mesh and
        // points unchanged, when the segment is shorter than _minDrawDis or doubles back. The
        // caller appends a new live end only on true.
        GraphicData graphicData = _graphicDatas[_currGraphicIndex];
        Vector3 currVec3;
        float currLineLength = 0;

        //点的数量为2时，需要创建一个线段
        if (graphicData._Points.Count == 2)
        {
            // First segment: index 0 is the anchor and index 1 the live end; the mesh and its
            // GameObject are created here.
            Vector3 Pos1 = graphicData._Points[1];
            Vector3 Pos2 = graphicData._Points[0];
            currVec3 = Pos1 - Pos2;
            currVec3 = GetTheNormalOfVector3(currVec3, ref currLineLength, _minDrawDis);//竖直或水平担心误差问题

            // The length is the dominant axis component only, so (0.15,0,0.05) gives 0.15 and is
            // refused against 0.2.
            if(currLineLength < _minDrawDis)
            {
                return false;
            }

            //错位乘90给面向法线以便计算移动坐标点
            currVec3 = Vector3.Cross(currVec3, Vector3.down);
            //创建首线段
            graphicData._Mesh = CreateNewMesh(Pos2, Pos1, currLineLength, currVec3);

            // The mesh gets a new GameObject on the Model layer with the single-direction
            // material; the object itself is not kept in a field, only the mesh.
            GameObject graphicPref = new GameObject();
            graphicPref.AddComponent<MeshFilter>().mesh = graphicData._Mesh;
            graphicPref.AddComponent<MeshRenderer>().sharedMaterial = _singleDir_Mat;
            graphicPref.layer = LayerMask.NameToLayer("Model");

            return true;
        }

        //最后的线段节点
        Vector3 TailPos = graphicData._Points[graphicData._Points.Count - 1];
        //倒数第二个线段节点
        Vector3 LastPos = graphicData._Points[graphicData._Points.Count - 2];

        // Direction and axis length from the last committed node to the live end.
        currVec3 = TailPos - LastPos;
        currVec3 = GetTheNormalOfVector3(currVec3, ref currLineLength, _minDrawDis);

        //节点间的距离太近时禁止添加点
        if (currLineLength < _minDrawDis)
        {
            return false;
        }

        //添加新节点：创建新线段------------
        Vector3 faceNormal;//拐弯的法线方向

        //获取倒数第二个线段节点的法线
        int preEndIndex = _vertices.Count - 2;
        // The working list ends with this path's last vertex pair, so preEndIndex is its first
        // vertex and preEndIndex - 2 the one before; their difference, snapped to an axis, is the
        // direction of the last built piece. At least four vertices are needed, which
        // CreateNewMesh provides.
        faceNormal = _vertices[preEndIndex] - _vertices[preEndIndex - 2];
        faceNormal = GetTheNormalOfVector3(faceNormal, _minDrawDis);

        //当路径为直行类型时
        if (IsParallel(faceNormal, currVec3))
        {
            //防止某一点重复插入
            if (faceNormal.x * currVec3.x + faceNormal.z * currVec3.z < 0)
            {
                // A segment pointing back along the previous one is refused.
                return false;
            }
            else
            {
                // Straight continuation: the new node's pair is appended after the existing end
                // pair and joined to it; the previous pair stays where it is.
                graphicData._PointIndexInVert.Add(_vertices.Count);
                //获取直角方向坐简化的向量
                currVec3 = Vector3.Cross(currVec3, Vector3.down);
                //区分为上下边坐标
                currVec3 *= _planeWidth;
                //重叠处的坐标点直接更新上一个点的坐标
                _vertices.Add(TailPos + currVec3);
                _vertices.Add(TailPos - currVec3);
                //累加轴向的长度尺寸
                Vector2 uv = _uvs[preEndIndex];
                // UV y continues from the previous pair: a pair at v 3 plus a new length of 2
                // gives 5.
                uv.y += currLineLength;
                _uvs.Add(uv);
                uv = _uvs[preEndIndex + 1];
                uv.y += currLineLength;
                _uvs.Add(uv);

                // Triangles (p,p+1,p+2) and (p+1,p+3,p+2) join the old end pair to the new pair
                // with the same winding as CreateNewMesh.
                _triangles.Add(preEndIndex);
                _triangles.Add(preEndIndex + 1);
                _triangles.Add(preEndIndex + 2);
                _triangles.Add(preEndIndex + 1);
                _triangles.Add(preEndIndex + 3);
                _triangles.Add(preEndIndex + 2);
            }
        }
        //当路径为拐弯类型时
        else
        {
            //添加新的路径节点
            graphicData._PointIndexInVert.Add(_vertices.Count);

            //直角拐弯的路径
            if (graphicData._PathType == 0)
            {
                //获取直角方向坐简化的向量
                faceNormal = Vector3.Cross(faceNormal, Vector3.down);
                currVec3 = Vector3.Cross(currVec3, Vector3.down);
                //拐角处需要计算法线矫正，不然有尖刺的效果
                faceNormal += currVec3;
                // Both offsets use the full _planeWidth; the corner offset is the sum of both
                // perpendiculars, (1,0,-1)*0.1 for +X then +Z, so the previous end pair moves onto
                // the mitre at LastPos.
                faceNormal *= _planeWidth;
                currVec3 *= _planeWidth;
                _vertices[preEndIndex] = LastPos + faceNormal;
                _vertices[preEndIndex + 1] = LastPos - faceNormal;
                _vertices.Add(TailPos + currVec3);
                _vertices.Add(TailPos - currVec3);
                //累加轴向的长度尺寸
                Vector2 uv = _uvs[preEndIndex];
                uv.y += currLineLength;
                _uvs.Add(uv);
                uv = _uvs[preEndIndex + 1];
                uv.y += currLineLength;
                _uvs.Add(uv);

                _triangles.Add(preEndIndex);
                _triangles.Add(preEndIndex + 1);
                _triangles.Add(preEndIndex + 2);
                _triangles.Add(preEndIndex + 1);
                _triangles.Add(preEndIndex + 3);
                _triangles.Add(preEndIndex + 2);
            }
            //弧形拐弯的路径
            else
            {
                //向量的夹角：从旧方向转向到新方向的夹角
                float angle = Vector3.SignedAngle(faceNormal, currVec3, Vector3.up);

                //拿到倒数第二个节点的上下坐标
                faceNormal = Vector3.Cross(faceNormal, Vector3.down) * _planeWidth;
                Vector3 pos1 = LastPos + faceNormal;
                Vector3 pos2 = LastPos - faceNormal;
                //圆心
                Vector3 circle = LastPos + graphicData._Radius * currVec3;
                // The arc centre lies Radius along the new direction from the corner LastPos, and
                // both edge points are made relative to it; for LastPos (0,0,0), +X then +Z and
                // Radius 1 the centre is (0,0,1) and the relative edge points are (0,0,-1.1) and
                // (0,0,-0.9).
                pos1 -= circle;
                pos2 -= circle;

                //每一段的旋转角
                angle /= 10;
                // Each step turns by a tenth of the angle, -9° in the example. After ten steps the
                // live end is replaced by the midpoint of the last pair plus the centre, (1,0,1)
                // in the example, so the next segment starts at the arc's end rather than at the
                // click.
                Quaternion rotation = Quaternion.Euler(0, angle, 0);
                int startPointIndex = preEndIndex;
                //计算uv的差值变化
                float deltaUV = graphicData._Radius * 1.4f / 10;
                // Every step appends a rotated pair, links it to the previous pair with two
                // triangles and raises UV y by deltaUV, 0.14 per step with Radius 1;
                // startPointIndex then advances to the pair just written.
                for (int i = 1; i < 11; i++)
                {
                    pos1 = rotation * pos1;
                    _vertices.Add(pos1 + circle);

                    pos2 = rotation * pos2;
                    _vertices.Add(pos2 + circle);

                    _triangles.Add(startPointIndex);
                    _triangles.Add(startPointIndex + 1);
                    _triangles.Add(startPointIndex + 2);
                    _triangles.Add(startPointIndex + 1);
                    _triangles.Add(startPointIndex + 3);
                    _triangles.Add(startPointIndex + 2);

                    //累加轴向的长度尺寸
                    Vector2 uv = _uvs[startPointIndex];
                    uv.y += deltaUV;
                    _uvs.Add(uv);
                    uv = _uvs[startPointIndex + 1];
                    uv.y += deltaUV;
                    _uvs.Add(uv);

                    //跳2个点
                    startPointIndex += 2;
                }
                //更换下次触发绘制的起点
                graphicData._Points[graphicData._Points.Count - 1] = (pos1 + pos2) * 0.5f + circle;
            }
        }

        //更新网格
        graphicData._Mesh.SetVertices(_vertices);
        // All branches that add geometry end here: the working lists, indices included, are pushed
        // back to the mesh and its bounds recomputed to cover the new vertices.
        graphicData._Mesh.SetUVs(0, _uvs);
        graphicData._Mesh.SetIndices(_triangles, MeshTopology.Triangles, 0);
        graphicData._Mesh.RecalculateBounds();

        return true;
    }

    //向量间的近似矫正
    private Vector3 GetTheNormalOfVector3(Vector3 t_vec3, float minLevel = 0.011f)
    {
        // Snaps a ground vector to the unit axis of its larger component, keeping the sign, with
        // ties going to X; Mathf.Sign returns 1 for 0, so a zero vector comes back as (1,0,0), and
        // (-0.3,0,2) gives (0,0,1).
        t_vec3.y = 0;
        //大的值作为主方向
        if (Mathf.Abs(t_vec3.x) < Mathf.Abs(t_vec3.z))
        {
            t_vec3.x = 0;
            t_vec3.z = Mathf.Sign(t_vec3.z);
        }
        else
        {
            t_vec3.z = 0;
            t_vec3.x = Mathf.Sign(t_vec3.x);
        }

        return t_vec3;
    }

    //向量间的近似矫正
    private Vector3 GetTheNormalOfVector3(Vector3 t_vec3, ref float t_length, float minLevel = 0.011f)
    {
        // Same snapping, and t_length receives the absolute size of the kept component rather than
        // the Euclidean length: (3,0,-0.5) gives (1,0,0) with length 3.
        t_vec3.y = 0;
        //大的值作为主方向
        if (Mathf.Abs(t_vec3.x) < Mathf.Abs(t_vec3.z))
        {
            t_vec3.x = 0;
            t_length = Mathf.Abs(t_vec3.z);
            t_vec3.z = Mathf.Sign(t_vec3.z);
        }
        else
        {
            t_vec3.z = 0;
            t_length = Mathf.Abs(t_vec3.x);
            t_vec3.x = Mathf.Sign(t_vec3.x);
        }

        return t_vec3;
    }

    //从非标准化的向量中拿到模长
    private float GetTheLengthOfAxisVector(Vector3 t_vec3, float minLevel = 0.011f)
    {
        // Treats the vector as lying on one axis: if |x| is below minLevel the length is |z|,
        // otherwise |x|; (0.005,0,-4) gives 4 and (2,0,7) gives 2.
        float len = 0;
        if (Mathf.Abs(t_vec3.x) < minLevel)
        {
            len = Mathf.Abs(t_vec3.z);
        }
        else
        {
            len = Mathf.Abs(t_vec3.x);
        }

        return len;
    }

    private bool IsParallel(Vector3 t_vec1,Vector3 t_vec2)
    {
        // True when both vectors have a non-zero x or both a non-zero z, which for axis-snapped
        // vectors means the same or opposite axis; only otherwise is the 2D cross product tested.
        // (1,0,0) and (-1,0,0) count as parallel, while (1,0,0) and (0,0,1) give cross 1 and do
        // not, so callers still check the dot product to tell a reversal from a continuation.
        bool bothAlongX = Mathf.Abs(t_vec1.x) > 0.000001f && Mathf.Abs(t_vec2.x) > 0.000001f;
        bool bothAlongZ = Mathf.Abs(t_vec1.z) > 0.000001f && Mathf.Abs(t_vec2.z) > 0.000001f;
        //有一轴方向比较特别
        if (bothAlongX || bothAlongZ)
        {
            return true;
        }
        else
        {
            //判断方向一样
            return Mathf.Abs(t_vec1.x * t_vec2.z - t_vec1.z * t_vec2.x) < 0.000001f;
        }
    }

    //只改末端，更新第二组靠近光标
    private void UpdateTheUiLine(GraphicData t_data,Vector3 t_newPoint)
    {
        Vector3 lastVec3;
        float currLineLength = 0;

        Vector3 startPos;
        Vector3 screenPos0;
        Vector3 screenPos1;

        // Recomputes the preview from the last committed node (the anchor while only two points
        // exist) to t_newPoint in screen space, shifted by half the canvas size so coordinates are
        // relative to the canvas centre; a segment shorter than _minDrawDis leaves the previous
        // preview in place.
        if (t_data._Points.Count == 2)
        {
            startPos = t_data._Points[0];
            lastVec3 = t_newPoint - startPos;

            lastVec3 = GetTheNormalOfVector3(lastVec3, ref currLineLength, _minDrawDis);
            if (currLineLength < _minDrawDis)
            {
                return ;
            }

            screenPos0 = GameGizmos.Instance.MainCamera.WorldToScreenPoint(startPos);
            screenPos0.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
            screenPos0.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;

            screenPos1 = GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_newPoint);
            screenPos1.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
            screenPos1.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;

            _drawGraphic.UpdateUIVertexQuad_UnLoopVariableArray(0, new Vector3[2] { screenPos0, screenPos1 });
            return;
        }
        else
        {
            startPos = t_data._Points[t_data._Points.Count - 2];
            lastVec3 = t_newPoint - startPos;
            lastVec3 = GetTheNormalOfVector3(lastVec3, ref currLineLength, _minDrawDis);
            if (currLineLength < _minDrawDis)
            {
                return;
            }
        }

        Vector3 faceNormal;//拐弯的法线方向

        //获取倒数第二个线段节点的法线
        int preEndIndex = _vertices.Count - 2;
        // Same last-piece direction as in AddTheNewPoint, read from the working vertex list, so
        // the preview turns the way the committed mesh would.
        faceNormal = _vertices[preEndIndex] - _vertices[preEndIndex - 2];
        faceNormal = GetTheNormalOfVector3(faceNormal, _minDrawDis);
        //直线的类型时
        if (IsParallel(faceNormal, lastVec3))
        {
            //防止某一点重复插入
            if (faceNormal.x * lastVec3.x + faceNormal.z * lastVec3.z < 0)
            {
                // Doubling back leaves the preview unchanged, matching AddTheNewPoint's refusal.
                return;
            }
            else
            {
                screenPos0 = GameGizmos.Instance.MainCamera.WorldToScreenPoint(startPos);
                screenPos0.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
                screenPos0.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;

                screenPos1 = GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_newPoint);
                screenPos1.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
                screenPos1.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;

                _drawGraphic.UpdateUIVertexQuad_UnLoopVariableArray(0, new Vector3[2] { screenPos0, screenPos1 });
                return;
            }
        }
        //当路径为弧形或者其他类型时
        else
        {
            // Mitred-corner paths preview as a plain straight line from the node to the cursor.
            if (t_data._PathType == 0)//不是弧形通道时
            {
                screenPos0 = GameGizmos.Instance.MainCamera.WorldToScreenPoint(startPos);
                screenPos0.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
                screenPos0.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;

                screenPos1 = GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_newPoint);
                screenPos1.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
                screenPos1.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;

                _drawGraphic.UpdateUIVertexQuad_UnLoopVariableArray(0, new Vector3[2] { screenPos0, screenPos1 });
                return;
            }

            Vector3 worldPos;
            //向量的夹角：从旧方向转向到新方向的夹角
            float angle = Vector3.SignedAngle(faceNormal, lastVec3, Vector3.up);

            //圆心
            Vector3 offset = t_data._Radius * lastVec3;
            // The arc centre is Radius along the new direction from the node, and offset is
            // flipped so centre + offset starts exactly at the node; node (0,0,0), +X then +Z,
            // Radius 1 gives centre (0,0,1) and offset (0,0,-1).
            Vector3 centerPos = startPos + offset;
            //倒数的第二个坐标-即使坐标接近时也会显示渐变线
            //增加几个顶点，以便替换为一段弧线
            offset = -offset;
            screenPos0 = GameGizmos.Instance.MainCamera.WorldToScreenPoint(startPos);
            screenPos0.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
            screenPos0.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;
            uiGraphicPoses[0] = screenPos0;

            // Ten steps of angle/10 fill slots 1 to 10; in the example offset ends at (1,0,0),
            // world (1,0,1). The preview holds only this arc, not any straight run beyond it.
            angle /= 10;
            for (int i = 1; i < 11; i++)
            {
                offset = Quaternion.Euler(0, angle, 0) * offset;

                worldPos = GameGizmos.Instance.MainCamera.WorldToScreenPoint(offset + centerPos);
                worldPos.x -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.x;
                worldPos.y -= GameGizmos.Instance.GraphicTool._UiCanvasSize_Half.y;
                uiGraphicPoses[i] = worldPos;
            }

            // The 11 positions replace graphic 0's points; the shared array is overwritten on
            // every call.
            _drawGraphic.UpdateUIVertexQuad_UnLoopVariableArray(0, uiGraphicPoses);
        }
    }
}
