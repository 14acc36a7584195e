/*
 * Sends gizmo drags and rotations to the selected models and equipment. OnInitialized binds move
 * and rotate callbacks to the TransformGizmos, listens for selection-count changes, and builds a
 * table of drag strategies that share one attach helper and one implicit-match helper. Each
 * selection change picks a strategy by count and equipment name, and that strategy's
 * OnUpdateDragMove then gets every move offset. Rotation always turns all selected objects around
 * the gizmo. The two Call_UpdateTransformGizmos methods put the gizmo at the mean position of the
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EditorMode.UI
{
    public class DragMoveManager
    {
        #region 拖响应方式
        UI.Functions.DragMove_AttachToInterface _attachToInterfaceFunc;
        public UI.Functions.DragMove_ImplictMatch _implictMatchFunc;
        /// <summary>
        /// Indexes chosen in this class: 0 for models or interface modules, 1 by default or for
        /// several selected, 3, 4, 5 and 6 for particular equipment names.
        /// </summary>
        public UI.Functions.DragMove_Base[] _dragMove_Methods;
        protected UI.Functions.DragMove_Base _currDragMoveMethod;
        public TransformGizmos _transformGizmos;
        protected System.Action<Vector3> _moveAction;        //处理拖响应
        protected System.Action<Vector3, int> _rotateAction;

        protected Model.EquipmentManager _equipmentManager;
        protected Model.ModelManager _modelManager;
        #endregion

        #region 拖响应
        delegate void Ret_Action(Vector3 t_offset);
        /// <summary>
        /// Starts as MulModelAttach. After the first non-zero selection change it is replaced by
        /// the current strategy's update.
        /// </summary>
        Ret_Action UpdateTheAttachToModel;
        #endregion

        #region 临时变量

        BaseEquipment _bindModel;

        #endregion

        #region 初始化
        public void OnInitialized(TransformGizmos t_transformGizmos, Model.EquipmentManager t_equipmentMgr, Model.ModelManager t_modelMgr) {
            // A second call returns at once, so callbacks and event listeners are registered only
            // once.
            if (_dragMove_Methods != null)
                return;
            this._transformGizmos = t_transformGizmos;
            this._equipmentManager = t_equipmentMgr;
            this._modelManager = t_modelMgr;
            OnInitializedTheDragMove();
            _dragMove_Methods = new UI.Functions.DragMove_Base[]
            {
                new UI.Functions.DragMove_Base(),
                new UI.Functions.DragMove_InterfaceModel(),
                new UI.Functions.DragMove_MatchModel(),
                new UI.Functions.DragMove_YiZaiJi(),
                new UI.Functions.DragMove_GuiDao(),
                new UI.Functions.DragMove_DuiDuoJi(),
                new UI.Functions.DragMove_LianShiJi(),
                new UI.Functions.DragMove_ReverseMatchModel()
            };

            _attachToInterfaceFunc = new Functions.DragMove_AttachToInterface();
            _implictMatchFunc = new UI.Functions.DragMove_ImplictMatch();

            _attachToInterfaceFunc.OnInitialized(_transformGizmos, _equipmentManager);
            _implictMatchFunc.OnInitialized(_equipmentManager);

            for (int i = 0; i < _dragMove_Methods.Length; i++)
            {
                _dragMove_Methods[i].OnInitialized(_modelManager, _equipmentManager, _attachToInterfaceFunc, _implictMatchFunc);
            }
        }
        #endregion

        #region get
        public UI.Functions.DragMove_Base GetTheDragMoveFunc(BaseModel t_Model)
        {
            ResetTheUpdateMethod(t_Model);
            return _currDragMoveMethod;
        }
        #endregion

        #region reset

        void ResetTheUpdateMethod(BaseModel t_Model)
        {
            // Interface modules always use strategy 0, whatever their name.
            if (t_Model._ModelType == ModelType.ModelType_InterfaceModule)
            {
                _currDragMoveMethod = _dragMove_Methods[0];
                return;
            }
            // The name must match exactly; any other name gets strategy 1.
            switch (t_Model._ModelData._Name)
            {
                case "顶升移载机":
                    _currDragMoveMethod = _dragMove_Methods[3];
                    break;
                case "链式机":
                    _currDragMoveMethod = _dragMove_Methods[6];
                    break;
                case "轨道":
                    _currDragMoveMethod = _dragMove_Methods[4];
                    break;
                case "堆垛机":
                    _currDragMoveMethod = _dragMove_Methods[5];
                    break;
                default:
                    _currDragMoveMethod = _dragMove_Methods[1];
                    break;
            }
        }
        #endregion

        #region 一些响应函数
        void OnInitializedTheDragMove()
        {
            _moveAction += MoveTheAllSelectedModels;
            _rotateAction += RotateTheAllSelectedModels;
            _transformGizmos.Call_BindTrandformEvent(_moveAction, _rotateAction);
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.TheSelectedEntityNumIsChanged, Call_OnSelectdChanged);
            UpdateTheAttachToModel += MulModelAttach;
        }

        void MoveTheAllSelectedModels(Vector3 t_offset)
        {
            UpdateTheAttachToModel(t_offset);
        }

        /// <summary>
        /// Every selected model and piece of equipment turns around the gizmo position by t_Angle
        /// degrees about t_Axis, so the group turns as one piece.
        /// </summary>
        void RotateTheAllSelectedModels(Vector3 t_Axis, int t_Angle)
        {
            List<BaseModel> t_modelList = _modelManager.GetTheSelectedModels();
            List<BaseEquipment> t_equipmentList = _equipmentManager.GetTheSelectedEquipments();
            for (int i = 0; i < t_modelList.Count; i++)
            {
                t_modelList[i].selfObj.transform.RotateAround(_transformGizmos.transform.position, t_Axis, t_Angle);
            }
            for (int i = 0; i < t_equipmentList.Count; i++)
            {
                t_equipmentList[i].selfObj.transform.RotateAround(_transformGizmos.transform.position, t_Axis, t_Angle);
            }
        }

        #endregion

        #region 事件响应
        /// <summary>
        /// The event payload is the number of selected entities as an int. At 0 it returns early,
        /// leaving the last strategy and move handler in place.
        /// </summary>
        public void Call_OnSelectdChanged(object t_modelNum)
        {
            int t_num = (int)t_modelNum;
            switch (t_num)
            {
                case 0:
                    return;
                case 1:
                    // With a single selection, a selected model takes strategy 0; otherwise the
                    // single entity is read as equipment, and its type and name pick the strategy.
                    if (_modelManager.GetTheSelectedModels().Count > 0)
                        _currDragMoveMethod = _dragMove_Methods[0];
                    else//非传送带的拖动功能区分
                    {
                        _bindModel = _equipmentManager.GetTheSelectedEquipments()[0];
                        ResetTheUpdateMethod(_bindModel);
                    }
                    break;
                default:
                    _currDragMoveMethod = _dragMove_Methods[1];
                    break;
            }
            _currDragMoveMethod.OnStartDragMove();
            // Assignment, not +=, so the previous handler, MulModelAttach included, stops getting
            // move offsets.
            UpdateTheAttachToModel = _currDragMoveMethod.OnUpdateDragMove;
        }

        void MulModelAttach(Vector3 t_offset)
        {
            List<BaseModel> t_modelList = _modelManager.GetTheSelectedModels();

            for (int i = 0; i < t_modelList.Count; i++)
            {
                t_modelList[i].selfObj.transform.position += t_offset;
            }
        }


        #endregion

        #region update data

        /// <summary>
        /// The gizmo goes to the mean position of all selected models and equipment. For models at
        /// (0,0,0) and (2,0,4), it goes to (1,0,2).
        /// </summary>
        public void Call_UpdateTransformGizmos_AddModels()
        {
            Vector3 t_point = Vector3.zero;
            List<BaseModel> t_Models = _modelManager.GetTheSelectedModels();
            if (t_Models.Count != 0)
                for (int i = 0; i < t_Models.Count; i++)
                {
                    t_point += t_Models[i].selfObj.transform.position;
                }
            List<BaseEquipment> t_equipments = _equipmentManager.GetTheSelectedEquipments();
            if (t_equipments.Count != 0)
                for (int i = 0; i < t_equipments.Count; i++)
                {
                    t_point += t_equipments[i].selfObj.transform.position;
                }
            _transformGizmos.Call_ResetBindTrandform(t_point / (t_Models.Count + t_equipments.Count));
            if (_transformGizmos.gameObject.activeSelf == false)
                _transformGizmos.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only selected models set the new center here; selected equipment is not counted. With no
        /// model left, the gizmo is hidden.
        /// </summary>
        public void Call_UpdateTransformGizmos_RemoveModels()
        {
            if (_modelManager.GetTheSelectedModels().Count > 0)
            {
                List<BaseModel> t_Models = _modelManager.GetTheSelectedModels();
                Vector3 t_point = Vector3.zero;
                foreach (BaseModel t_model in t_Models)
                {
                    t_point += t_model.selfObj.transform.position;
                }
                _transformGizmos.Call_ResetBindTrandform(t_point / t_Models.Count);
                if (_transformGizmos.gameObject.activeSelf == false)
                    _transformGizmos.gameObject.SetActive(true);
            }
            else
            {
                if (_transformGizmos.gameObject.activeSelf)
                    _transformGizmos.gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
