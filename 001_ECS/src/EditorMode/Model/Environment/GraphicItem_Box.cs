/*
 * Draws a rectangle by mouse drag and keeps a cube in the scene matched to it.
 * StartDrawGraphicItem records the anchor point and creates a four-vertex loop that starts
 * collapsed onto that point. Each DrawingGraphicItem frame moves the opposite corner to the mouse,
 * rebuilds the loop, and centres and scales the cube to the dragged area in world units until a
 * left click ends drawing. UpdateTheGraphicVertex works the other way, projecting the cube back to
 * screen space to redraw the outline after the view or model changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EditorMode.Model.Environment {
    /// <summary>
    /// 图元-矩形
    /// </summary>
    public class GraphicItem_Box : GraphicItem_Base {

        /// <summary>
        /// 2D矩形数据
        /// </summary>
        protected Vector2[] _boxPoint = null;

        /// <summary>
        /// World point where the drag began; overDrawPos is reused each frame, first as the end
        /// point and then as the cube's scale.
        /// </summary>
        protected Vector3 startDrawPos;
        protected Vector3 overDrawPos;

        #region 3D空间的矩形
        /// <summary>
        /// 高度方向
        /// </summary>
        private int[] _arrowIndexs = null;
        /// <summary>
        /// These labels are only read in DeleteGraphicItem and nothing in this class assigns them.
        /// </summary>
        private TextMeshProUGUI _arrowText1 = null;
        private TextMeshProUGUI _arrowText2 = null;
        #endregion

        #region 功能接口
        /// <summary>
        /// 图元初始化
        /// </summary>
        /// <param name="t_GraphicTool"></param>
        /// <param name="t_modelRoot"></param>
        public override void InitializedItem(GraphicTool t_GraphicTool, Transform t_modelRoot, Color32 t_Color, int t_itemIndex) {
            base.InitializedItem(t_GraphicTool, t_modelRoot, t_Color, t_itemIndex);
            _graphicData._GraphicType = "Box";
        }

        #region 绘制方法：三部法
        public override void StartDrawGraphicItem() {
            // The base call runs PrepareTheDrawingData, which allocates _boxPoint and creates the
            // cube, so it must come before the indexing below.
            base.StartDrawGraphicItem();
            _boxPoint[0] = _graphicTool._MouseFocusPos;
            // The focus position is offset by half the canvas size before conversion; the fresh
            // cube has a y scale of 1, so the height is 0.5 and its bottom face rests at y = 0.
            startDrawPos = TransformScreenPos2WorldPos(_boxPoint[0] + _graphicTool._UiCanvasSize_Half, _bindModel.localScale.y * 0.5f);

            // All four vertices start on the anchor, giving a zero-size loop until the first
            // drawing frame.
            _GraphicIndex = _graphicTool._DrawGraphic.CreateTheNewGraphic_Loop(_graphicData._GraphicColor, new Vector3[] { _boxPoint[0], _boxPoint[0], _boxPoint[0], _boxPoint[0] });
            isComplete = false;
        }

        public override bool DrawingGraphicItem() {
            _graphicTool.UpdateTheMouseSight_Drawing(_GraphicIndex);
            _boxPoint[2] = _graphicTool._MouseFocusPos;
            // Slot 1 briefly holds the drag vector, end minus start.
            _boxPoint[1] = _boxPoint[2] - _boxPoint[0];
            // The corner order depends on the drag direction so that the winding stays the same; a
            // drag of (+10,-5) has a product of -50 and takes this branch, while (+10,+5) takes
            // the other, and both loops run clockwise.
            if (_boxPoint[1].x * _boxPoint[1].y < 0) {
                _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_GraphicIndex, new Vector3[] {   _boxPoint[0],
                                                                                                    new Vector2(_boxPoint[2].x,_boxPoint[0].y),
                                                                                                    _boxPoint[2],
                                                                                                    new Vector2(_boxPoint[0].x,_boxPoint[2].y) });
            }
            else {
                _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_GraphicIndex, new Vector3[]{ _boxPoint[0],
                                                                                                    new Vector2(_boxPoint[0].x,_boxPoint[2].y),
                                                                                                    _boxPoint[2],
                                                                                                    new Vector2(_boxPoint[2].x,_boxPoint[0].y) });
            }

            // The end point is placed at the same height as the start point.
            overDrawPos = TransformScreenPos2WorldPos(_boxPoint[2] + _graphicTool._UiCanvasSize_Half, startDrawPos.y);
            _bindModel.position = (startDrawPos + overDrawPos) * 0.5f;
            // The drag is scaled to world units: screen x sets the cube's x size and screen y sets
            // its z size, keeping the sign of the drag, while y is fixed at 1.
            _boxPoint[1] *= _graphicTool._ScreenToWorld;
            overDrawPos.x = _boxPoint[1].x;
            overDrawPos.z = _boxPoint[1].y;
            overDrawPos.y = 1;
            _bindModel.localScale = overDrawPos;


            // The click is checked after this frame's update; returning false ends the drawing
            // loop and true asks for another frame.
            if (Input.GetMouseButtonDown(0)) {
                isComplete = true;
                return false;
            }
            return true;
        }

        #endregion
        /// <summary>
        /// 重新修订顶点坐标：UGUI的原因需要进行坐标系转换
        /// </summary>
        public override void UpdateTheGraphicVertex() {
            Vector3 t_worldPos = _bindModel.position;
            // Projects the cube's centre and the points half its depth along forward and half its
            // width along right, which works even when the cube is rotated.
            _boxPoint[0] = GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_worldPos);
            _boxPoint[1] = GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_worldPos + _bindModel.forward * 0.5f * _bindModel.localScale.z) ;
            _boxPoint[2] = GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_worldPos + _bindModel.right * 0.5f * _bindModel.localScale.x);
            // The differences are screen-space half-axes; after the canvas shift, the corners are
            // the centre plus or minus each axis, so a centre of (100,50) with axes (0,20) and
            // (30,0) gives (130,70), (130,30), (70,30) and (70,70).
            _boxPoint[1] -= _boxPoint[0];
            _boxPoint[2] -= _boxPoint[0];
            _boxPoint[0] -= _graphicTool._UiCanvasSize_Half;
            _graphicTool._DrawGraphic.UpdateUIVertexQuad_Loop(_GraphicIndex, new Vector3[]{
                _boxPoint[0]+_boxPoint[1]+_boxPoint[2],
                _boxPoint[0]-_boxPoint[1]+_boxPoint[2],
                _boxPoint[0]-_boxPoint[1]-_boxPoint[2],
                _boxPoint[0]+_boxPoint[1]-_boxPoint[2],
            });
        }

        #region 删除图元
        public override void DeleteGraphicItem() {
            // The arrow labels and arrow slots are hidden only when the labels have been
            // assigned; nothing in this class assigns them.
            if (_arrowText1 != null && _arrowText2 != null && _arrowIndexs != null) {
                _arrowText1.gameObject.SetActive(false);
                _arrowText2.gameObject.SetActive(false);
                _graphicTool._DrawGraphic.UpdateUIVertexQuad(_arrowIndexs[0], false);
                _graphicTool._DrawGraphic.UpdateUIVertexQuad(_arrowIndexs[1], false);
            }

            // Cleared before the base delete.
            _arrowIndexs = null;
            // The base call hides the outline and the cube and clears the active state.
            base.DeleteGraphicItem();
        }
        #endregion
        #endregion

        #region Item工具
        /// <summary>
        /// 准备绘图数据  开辟空间，创建模型
        /// </summary>
        protected override void PrepareTheDrawingData() {
            base.PrepareTheDrawingData();
            // This runs from both StartDrawGraphicItem and the data-based InitializedItem,
            // allocating new buffers and a new cube each time.
            _boxPoint = new Vector2[3];

            _arrowIndexs = new int[2];

            // The new cube has unit scale, which the start height and the drawing frames rely on.
            GameObject t_obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            _bindModel = t_obj.transform;

            // SetParent keeps the cube's world position by default.
            _bindModel.SetParent(_modelRoot);
        }
        #endregion
    }
}
