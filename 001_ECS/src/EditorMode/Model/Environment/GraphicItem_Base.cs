/*
 * Provides the shared state and lifecycle for one drawn graphic item, which pairs an outline in
 * the graphic tool's draw surface with a scene model bound to it. An item is set up in one of two
 * ways: fresh with a colour, after which StartDrawGraphicItem and repeated DrawingGraphicItem
 * calls build it, or from existing GraphicData, which prepares resources at once and marks it
 * finished. Most hooks are empty virtuals that derived items fill in. DeleteGraphicItem only hides
 * the outline and model, while DestroyImmediateGraphicItem frees the material, the model and the
 * recorded data. GraphicData is the plain record of the item's type, colour, positions and numeric
 * settings.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EditorMode.Model.Environment {
    /// <summary>
    /// 图元绘制基类
    /// </summary>
    public class GraphicItem_Base {
        /// <summary>
        /// Set by derived classes from the tool when their outline is created; DeleteGraphicItem
        /// passes it back to the tool to switch that outline off.
        /// </summary>
        public int _GraphicIndex { get; protected set; }

        #region 记录器
        /// <summary>
        /// 本次绘制图形的数据
        /// </summary>
        public GraphicData _graphicData = null;
        #region 绑定模型
        /// <summary>
        /// 绑定的管件模型
        /// </summary>
        public Transform _bindModel = null;    
        /// <summary>
        /// 绘图件挂件父级管件
        /// </summary>
        protected Transform _modelRoot = null;
        #endregion
        #region 绘制所需
        /// <summary>
        /// 绘图工具
        /// </summary>
        protected GraphicTool _graphicTool = null;
        /// <summary>
        /// 所用材质
        /// </summary>
        protected Material _sharedMaterial = null;
        /// <summary>
        /// 在绘图队列中的序列
        /// </summary>
        protected int _itemIndex;
        /// <summary>
        /// 操作记录:存储可以还原的减操作
        /// </summary>
        protected StringBuilder _OperateDate = null;
        /// <summary>
        /// 是否绘图完毕：
        /// </summary>
        protected bool isComplete = false;
        /// <summary>
        /// 是否在编辑状态
        /// </summary>
        public bool _ActiveState { get; protected set; }
        #endregion
        #endregion
        #region 功能接口
        /// <summary>
        /// 图元初始化
        /// </summary>
        /// <param name="t_GraphicTool"></param>
        /// <param name="t_modelRoot"></param>
        public virtual void InitializedItem(GraphicTool t_GraphicTool, Transform t_modelRoot, Color32 t_Color, int t_itemIndex) {
            _graphicTool = t_GraphicTool;
            _modelRoot = t_modelRoot;
            _ActiveState = true;
            _itemIndex = t_itemIndex;
            // A fresh record whose position list is not created here.
            _graphicData = new GraphicData();
            _graphicData._GraphicColor = t_Color;

        }

        /// <summary>
        /// 基于已有数据进行初始化
        /// </summary>
        /// <param name="t_GraphicTool"></param>
        /// <param name="t_modelRoot"></param>
        /// <param name="t_graphicData"></param>
        public virtual void InitializedItem(GraphicTool t_GraphicTool, Transform t_modelRoot, GraphicData t_graphicData, int t_itemIndex) {
            _graphicTool = t_GraphicTool;
            _modelRoot = t_modelRoot;
            _ActiveState = true;
            _itemIndex = t_itemIndex;
            // The passed record is kept by reference, so later changes to the item's data also
            // change the caller's object.
            _graphicData = t_graphicData;

            // Resources are prepared here because this path skips StartDrawGraphicItem, and the
            // item counts as finished without any drawing frames.
            PrepareTheDrawingData();
            isComplete = true;
        }
        /// <summary>
        /// 进入图元
        /// </summary>
        public virtual void OnEnterTheItem() {

        }
        /// <summary>
        /// 开始绘制图元：准备数据，初始化材质，初始化顶点
        /// </summary>
        public virtual void StartDrawGraphicItem() {
            // Derived classes rely on this running first so their buffers and model exist before
            // they use them.
            PrepareTheDrawingData();
        }

        /// <summary>
        /// 绘制中：更新顶点，
        /// </summary>
        /// <returns></returns>
        public virtual bool DrawingGraphicItem() {
            // Returning false tells the caller there are no more drawing frames to run.
            return false;
        }

        /// <summary>
        /// 按需开辟资源
        /// </summary>
        protected virtual void PrepareTheDrawingData() {

        }
        /// <summary>
        /// 更新图元顶点坐标：借助模型更新
        /// </summary>
        public virtual void UpdateTheGraphicVertex() {

        }

        /// <summary>
        /// 退出图元
        /// </summary>
        public virtual void OnExitTheItem() {

        }

        public virtual void SetTheGizmosState(bool t_state) {

        }
        /// <summary>
        /// 删除图元
        /// </summary>
        public virtual void DeleteGraphicItem() {
            // Deletion only hides the item; the model, material and data stay allocated until
            // DestroyImmediateGraphicItem runs.
            _graphicTool._DrawGraphic.UpdateUIVertexQuad(_GraphicIndex, false);
            _bindModel.gameObject.SetActive(false);
            _ActiveState = false;
        }

        /// <summary>
        /// 终止Item
        /// </summary>
        public virtual void DestroyImmediateGraphicItem() {
            // The material and the model are destroyed before the data is cleared, and the item
            // cannot be used after this call.
            if (_sharedMaterial != null) GameObject.DestroyImmediate(_sharedMaterial);
            GameObject.DestroyImmediate(_bindModel.gameObject);
            _graphicData._DrawPoses_WS.Clear();
            _graphicData._DrawPoses_WS = null;
            _graphicData = null;
            if (_OperateDate != null) {
                _OperateDate.Clear();
                _OperateDate = null;
            }

        }

        public virtual void SetGraphicValue(string t_type, string t_value) {

        }
        #endregion
        #region Ulitiy
        /// <summary>
        /// 屏幕坐标转换为世界坐标
        /// </summary>
        /// <param name="t_screenPos"></param>
        /// <returns></returns>
        protected Vector3 TransformScreenPos2WorldPos(Vector2 t_screenPos, float t_defaultHight = 0) {
            // The Vector2 becomes a Vector3 with z = 0, and the result's y is then replaced by
            // t_defaultHight, so the point lands on a horizontal plane at that height.
            Vector3 t_result = GameGizmos.Instance.MainCamera.ScreenToWorldPoint(t_screenPos);
            t_result.y = t_defaultHight;
            return t_result;
        }

        protected Vector2 TransformWorldPos2ScreenPos(Vector3 t_worldPos) {
            // The Vector3 from WorldToScreenPoint is narrowed to a Vector2, which drops its z
            // (depth) part.
            return GameGizmos.Instance.MainCamera.WorldToScreenPoint(t_worldPos);
        }

        /// <summary>
        /// Only x and y are added and z is kept; for example (1,2,3) plus (4,5) gives (5,7,3).
        /// </summary>
        protected Vector3 Add_Vec(Vector3 t_Vec3, Vector2 t_Vec2) {
            t_Vec3.x += t_Vec2.x;
            t_Vec3.y += t_Vec2.y;
            return t_Vec3;
        }
        #endregion
    }

    /// <summary>
    /// 图元属性
    /// </summary>
    public class GraphicData {
        /// <summary>
        /// Filled in by derived classes, for example "Box".
        /// </summary>
        public string _GraphicType = null;
        public Color32 _GraphicColor;
        /// <summary>
        /// World-space points; this list is cleared and then set to null when the item is
        /// destroyed.
        /// </summary>
        public List<Vector3> _DrawPoses_WS;
        /// <summary>
        /// 世界空间下的 Line 或 Sphere 厚度
        /// </summary>
        public int _ThicknessWS = 0;
        /// <summary>
        /// 交井方向
        /// </summary>
        public int _DirOfSwell = 0;
        /// <summary>
        /// 交井掉落高度
        /// </summary>
        public int _HeightOfWell = 0;
    }
}
