/*
 * Keeps the editor's equipment objects. Each one's GameObject is cloned through AssetLoader and
 * placed under this manager, and its behaviour and motion objects are built from the class names
 * stored on its EquipmentData component. The result is recorded in _Equipments with an ID from the
 * shared _allCreateNum counter. A second list holds the current selection: selecting moves an
 * object to outlineLayer, deselecting returns it to modelLayer, and each change asks
 * _DragMoveManager to refresh the transform gizmos. OnInitialized must run first, since it sets
 * _DragMoveManager and creates both lists.
 */
using System.Collections.Generic;
using UnityEngine;
using EditorMode.Model;
using EditorMode.UI;

namespace EditorMode.Model
{
    public class EquipmentManager : BaseModelManager
    {
        public List<BaseEquipment> _Equipments { get; protected set; }

        public DragMoveManager _DragMoveManager;

        private List<BaseEquipment> _selectedEquipments;


        /// <summary>
        /// Stores the drag manager, runs the base setup with the gizmos, then creates the lists and
        /// initialises ModelInterfaceManager; every other method here relies on those lists
        /// existing.
        /// </summary>
        public void OnInitialized( DragMoveManager t_dragMgr, TransformGizmos t_transformGizmos )
        {
            _DragMoveManager = t_dragMgr;
            base.OnInitialized(t_transformGizmos);
            Initialized();
        }

        private void Initialized( )
        {
            _Equipments = new List<BaseEquipment>();
            _selectedEquipments = new List<BaseEquipment>(8);

            Singleton<ModelInterfaceManager>.Instance.Initlaztion();
        }

        public override BaseModel Call_CreateTheModel( string t_modelName )
        {
            return Call_CreateTheEquipment(t_modelName);
        }

        /// <summary>
        /// Only the name from t_modelData is used; no other field of it is applied to the new clone
        /// here.
        /// </summary>
        public override BaseModel Call_CloneTheModel( ModelData t_modelData )
        {
            return Call_CloneTheEquipment(t_modelData._Name);
        }

        /// <summary>
        /// 产生设备
        /// </summary>
        /// <param name="eEquipmentName">设备名称</param>
        public BaseEquipment Call_CreateTheEquipment( string t_eEquipmentName )
        {
            BaseEquipment _equipment = Call_CloneTheEquipment(t_eEquipmentName);

            // Equipment whose model name is "辊道机" gets its size z set to 2 right after cloning; x
            // and y keep the cloned size.
            if( _equipment.IsTheModel( "辊道机" ) )
            {
                Vector3 _tempScale = _equipment.Size;
                _tempScale.z = 2;
                _equipment.Call_ResetTheModelSize(_tempScale);
            }

            // A newly created equipment clears the current selection and is then passed with the
            // SwitchSelectedModel event.
            ResetTheSelectedModels();

            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.SwitchSelectedModel, _equipment);

            return _equipment;
        }

        #region 克隆设备
        /// <summary>
        /// 克隆设备
        /// </summary>
        /// <param name="_quipmentName">设备名称</param>
        public BaseEquipment Call_CloneTheEquipment( string t_quipmentName )
        {
            GameObject _equipmentObj = Singleton<AssetLoader>.Instance.Clone("Scence1", t_quipmentName);

            // The clone starts on modelLayer, the unselected layer, under this manager's
            // transform.
            SetModelObjLayerMask(_equipmentObj, modelLayer);
            _equipmentObj.transform.SetParent(transform);

            EquipmentData _equipmentData = _equipmentObj.GetComponent<EquipmentData>();
            // Both classes are instantiated by name from GameEntry's assembly. A name that is not
            // found there makes CreateInstance return null, and the Initialized call below then
            // throws.
            BaseEquipment _equipment = (BaseEquipment)GameEntry.Instance._Assembly.CreateInstance(_equipmentData._ClassName);
            _equipment._EquipmentMotion = (BaseEquipmentMotion)GameEntry.Instance._Assembly.CreateInstance(_equipmentData._MotionClassName);
            _equipment.Initialized(this, _equipmentObj, _equipmentData);
            // The ID is taken before the counter is incremented, so with the counter at 5 this
            // equipment gets ID 5 and the next clone gets 6.
            _equipment._ID = _allCreateNum;
            ++_allCreateNum;

            _Equipments.Add(_equipment);
            return _equipment;
        }

        /// <summary>
        /// 克隆设备
        /// </summary>
        /// <param name="_sourceEquipment">原型设备</param>
        public BaseEquipment Call_CloneTheEquipment( BaseEquipment t_sourceEquipment )
        {
            // Clones by the source's model name, then copies the source's current configuration
            // onto the new object so its settings match the source.
            BaseEquipment _equipment = Call_CloneTheEquipment(t_sourceEquipment._EquipmentData._Name);
            _equipment.ReadTheConfigDataAndSetTheModel( t_sourceEquipment.GetTheConfigDataFromTheModel() );
            return _equipment;
        }
        #endregion

        #region 删除设备
        /// <summary>
        /// 删除设备
        /// </summary>
        public void Call_RemoveEquipment( BaseEquipment t_Equipment )
        {
            // Each interface is cancelled with ModelInterfaceManager before the array is dropped;
            // the loop reads interfaces.Length, so the array must not already be null.
            for( int _i = 0; _i < t_Equipment.interfaces.Length; _i++ )
            {
                Singleton<ModelInterfaceManager>.Instance.CancelEquipmentInterface(t_Equipment.interfaces[_i]);
            }
            t_Equipment.interfaces = null;

            // Searches from the end and stops at the first match by IsTheSameModel, so at most one
            // entry is removed from _Equipments.
            for( int _i = _Equipments.Count - 1; _i > -1; _i-- )
            {
                BaseEquipment _temp = _Equipments[_i];
                if( IsTheSameModel(t_Equipment, _temp) )
                {
                    t_Equipment._IsSelected = false;
                    _Equipments.RemoveAt(_i);
                    break;
                }
            }

            // DestroyImmediate removes the GameObject at once rather than at the end of the frame.
            GameObject.DestroyImmediate(t_Equipment.selfObj);
            t_Equipment = null;
        }

        /// <summary>
        /// 删除所有生产设备
        /// </summary>
        public override void Call_ClearAllModels( )
        {
            // The base clear runs first, then each equipment clears its own info, then all
            // interfaces, the list and the shared pools are reset.
            base.Call_ClearAllModels();

            foreach( BaseEquipment _tempEquipment in _Equipments )
            {
                _tempEquipment.Call_ClearTheModelsInfo();
            }

            Singleton<ModelInterfaceManager>.Instance.ClearTheAllInterface();

            _Equipments.Clear();
            Singleton<PoolsManager>.Instance.Clear();
        }
        #endregion

        /// <summary>
        /// 删除已选设备
        /// </summary>
        public void RemoveSelectedEquipment( BaseEquipment t_Equipment )
        {
            // Deselects one entry: its layer goes back to modelLayer and it leaves the list; the
            // gizmo refresh runs even when no match is found.
            for( int _i = _selectedEquipments.Count - 1; _i > -1; _i-- )
            {
                BaseEquipment _temp = _selectedEquipments[_i];
                if( IsTheSameModel(t_Equipment, _temp) )
                {
                    t_Equipment._IsSelected = false;

                    SetModelObjLayerMask(_temp.selfObj, modelLayer);
                    _selectedEquipments.RemoveAt(_i);
                    break;
                }
            }

            _DragMoveManager.Call_UpdateTransformGizmos_RemoveModels();
        }

        public void ResetTheSelectedModels( )
        {
            // 当没有已选设备时，直接退出
            if( _selectedEquipments.Count == 0 )
            {
                return;
            }

            foreach( var _tempModel in _selectedEquipments )
            {
                _tempModel._IsSelected = false;
                SetModelObjLayerMask(_tempModel.selfObj, modelLayer);
            }
            _selectedEquipments.Clear();
            _DragMoveManager.Call_UpdateTransformGizmos_RemoveModels();
        }

        /// <summary>
        /// 获取已选设备
        /// </summary>
        /// <returns></returns>
        public List<BaseEquipment> GetTheSelectedEquipments( )
        {
            // Returns the live list, not a copy; changes made through it skip the layer and gizmo
            // updates done by the methods here.
            return _selectedEquipments;
        }

        /// <summary>
        /// 增加已选设备
        /// </summary>
        public void AddTheSelectedEquipment( BaseEquipment t_Equipment )
        {
            // There is no duplicate check: adding an equipment that is already selected appends it
            // a second time.
            t_Equipment._IsSelected = true;
            _selectedEquipments.Add(t_Equipment);
            _DragMoveManager.Call_UpdateTransformGizmos_AddModels();

            SetModelObjLayerMask(t_Equipment.selfObj, outlineLayer);
        }

        /// <summary>
        /// 增加已选设备
        /// </summary>
        public void AddTheSelectedEquipments( BaseEquipment[] t_Equipments )
        {
            foreach( var _tempEquipment in t_Equipments )
            {
                AddTheSelectedEquipment(_tempEquipment);
            }
            _DragMoveManager.Call_UpdateTransformGizmos_AddModels();
        }

        /// <summary>
        /// 替换已选设备
        /// </summary>
        public void ReplaceTheSelectedEquipment( BaseEquipment t_Equipment, int t_index )
        {
            // An index at or past the end leaves the selection unchanged, though the gizmos are
            // still refreshed; with 3 selected, index 3 does nothing else. Otherwise the old entry
            // is deselected and put back on modelLayer, and the new one takes its slot on
            // outlineLayer.
            if( t_index < _selectedEquipments.Count )
            {
                SetModelObjLayerMask(_selectedEquipments[t_index].selfObj, modelLayer);

                _selectedEquipments[t_index]._IsSelected = false;
                t_Equipment._IsSelected = true;
                _selectedEquipments[t_index] = t_Equipment;
                SetModelObjLayerMask(t_Equipment.selfObj, outlineLayer);
            }
            _DragMoveManager.Call_UpdateTransformGizmos_AddModels();
        }
    }
}
