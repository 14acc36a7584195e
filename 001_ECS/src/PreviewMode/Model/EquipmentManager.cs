/*
 * Keeps the scene's equipment: each piece is cloned from the "Scence1" assets, put on the "Model"
 * layer, parented under this manager, and wrapped in a BaseEquipment whose class and motion class
 * are created by name from the clone's EquipmentData. OnInitialized must run first, since it
 * creates the list and sets the layer. Removing a piece hands its interfaces back to
 * ModelInterfaceManager before dropping it from the list and destroying its object. Clearing
 * empties the equipment, the interface registry and the PoolsManager pools together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PreviewMode.Model
{
    public class EquipmentManager : BaseModelManager
    {
        /// <summary>
        /// Live equipment in creation order; null until OnInitialized runs.
        /// </summary>
        public List<BaseEquipment> _Equipments { get; protected set; }

        /// <summary>
        /// 初始化配置模型
        /// </summary>
        /// <param name="t_transformGizmos">拖动轴</param>
        public void OnInitialized(TransformGizmos t_transformGizmos)
        {
            modelLayer = LayerMask.NameToLayer("Model");

            Initialized();
        }

        /// <summary>
        /// 场景模型初始化
        /// </summary>
        private void Initialized()
        {
            _Equipments = new List<BaseEquipment>();

            // The interface registry is set up here because removal and clearing later hand
            // interfaces back to it.
            Singleton<ModelInterfaceManager>.Instance.Initlaztion();
        }

        public override BaseModel Call_CreateTheModel(string t_modelName)
        {
            return Call_CreateTheEquipment(t_modelName);
        }

        public override BaseModel Call_CloneTheModel(ModelData t_modelData)
        {
            // Only the name is taken from the ModelData, so its other values are not carried over
            // to the new equipment.
            return Call_CloneTheEquipment(t_modelData._Name);
        }

        /// <summary>
        /// 动态创建配置模型
        /// </summary>
        /// <param name="t_modelName">模型名称</param>
        public BaseEquipment Call_CreateTheEquipment(string t_modelName)
        {
            BaseEquipment _equipment = Call_CloneTheEquipment(t_modelName);
            // The only difference from cloning by name is that the current selection is reset
            // afterwards.
            ResetTheSelectedModels();

            return _equipment;
        }

        public BaseEquipment Call_CloneTheEquipment(string t_modelName)
        {
            GameObject _EquipmentObj = Singleton<AssetLoader>.Instance.Clone("Scence1", t_modelName);
            SetModelObjLayerMask(_EquipmentObj, modelLayer);
            _EquipmentObj.transform.SetParent(transform);
            EquipmentData _equipmentData = _EquipmentObj.GetComponent<EquipmentData>();
            BaseEquipment _equipment = (BaseEquipment)GameEntry.Instance._Assembly.CreateInstance(_equipmentData._ClassName);
            // The motion object is assigned before Initialized, so it is already in place during
            // that call.
            _equipment._EquipmentMotion = (BaseEquipmentMotion)GameEntry.Instance._Assembly.CreateInstance(_equipmentData._MotionClassName);
            _equipment.Initialized(this, _EquipmentObj, _equipmentData);
            _Equipments.Add(_equipment);

            return _equipment;
        }

        public BaseEquipment Call_CloneTheEquipment(BaseEquipment t_sourceEquipment)
        {
            BaseEquipment _cloneEquipment = Call_CloneTheEquipment(t_sourceEquipment._EquipmentData._Name);
            // The new instance comes from the source's prefab name and then takes the
            // configuration read back from the source model.
            _cloneEquipment.ReadTheConfigDataAndSetTheModel(t_sourceEquipment.GetTheConfigDataFromTheModel());

            return _cloneEquipment;
        }

        /// <summary>
        /// 在场景中移除配置模型
        /// </summary>
        public void Call_RemoveEquipment(BaseEquipment t_Equipment)
        {
            for (int i_index = 0; i_index < t_Equipment.interfaces.Length; i_index++)
            {
                Singleton<ModelInterfaceManager>.Instance.CancelEquipmentInterface(t_Equipment.interfaces[i_index]);
            }
            // The interfaces are released first, and the array is emptied afterwards.
            t_Equipment.interfaces = null;
            // Searching from the end, only the first match is removed; the object is destroyed
            // even if no entry matched.
            for (int i = _Equipments.Count - 1; i > -1; i--)
            {
                BaseEquipment _tempModel = _Equipments[i];
                if (IsTheSameModel(t_Equipment, _tempModel))
                {
                    t_Equipment._IsSelected = false;
                    _Equipments.RemoveAt(i);
                    break;
                }
            }
            Object.DestroyImmediate(t_Equipment.selfObj);
            t_Equipment = null;
        }

        public override void Call_ClearAllModels()
        {
            base.Call_ClearAllModels();

            foreach (var VARIABLE in _Equipments)
            {
                // Each equipment clears its own info while still listed, before the list is
                // emptied.
                VARIABLE.Call_ClearTheModelsInfo();
            }
            Singleton<ModelInterfaceManager>.Instance.ClearTheAllInterface();
            _Equipments.Clear();
            Singleton<PoolsManager>.Instance.Clear();
        }
    }
}
