/*
 * Keeps the editor's placed models and the current selection. Models are cloned from the "Scence1"
 * asset group, wrapped in the BaseModel subclass named by the prefab's ModelData, given a running
 * ID and placed at the factory height reported by GraphicTool. Selecting a model moves its object
 * to outlineLayer; deselecting moves it back to modelLayer. Each selection change asks
 * DragMoveManager to refresh the transform gizmos. OnInitialized must run first, as it creates
 * both lists and stores the managers.
 */
using System.Collections.Generic;

using UnityEngine;


using EditorMode.UI;

namespace EditorMode.Model
{

    public class ModelManager : BaseModelManager
    {
        public List<BaseModel> _Models
        {
            get;
            protected set;
        }
        public DragMoveManager _DragMoveManager;
        public UIManager _UIManager;

        private List<BaseModel> _selectedModels;

        public void OnInitialized(UIManager t_uiManager, DragMoveManager t_dragMgr, TransformGizmos t_transformGizmos)
        {
            _DragMoveManager = t_dragMgr;
            _UIManager = t_uiManager;
            base.OnInitialized(t_transformGizmos);
            _Models = new List<BaseModel>(2);
            _selectedModels = new List<BaseModel>(2);
        }

        public override BaseModel Call_CreateTheModel(string t_modelName)
        {
            // The selection is cleared, and the new model is announced through an event rather
            // than added to _selectedModels here.
            BaseModel model = Call_CloneTheModel(t_modelName);
            ResetTheSelectedModels();
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.SwitchSelectedModel, model);
            return model;
        }

        public override BaseModel Call_CloneTheModel(ModelData t_modelData)
        {
            return Call_CloneTheModel(t_modelData._Name);
        }

        public BaseModel Call_CloneTheModel(string t_modelName)
        {
            GameObject model = Singleton<AssetLoader>.Instance.Clone("Scence1", t_modelName);
            SetModelObjLayerMask(model, modelLayer);
            model.transform.position = GetTheBirthPointOfTheModel();
            model.transform.SetParent(transform);

            ModelData modelData = model.GetComponent<ModelData>();
            // The wrapper type is created by name from GameEntry's assembly. An unknown name
            // yields null, and the Initialized call below then throws.
            BaseModel baseModel = (BaseModel)GameEntry.Instance._Assembly.CreateInstance(modelData._ClassName);
            baseModel.Initialized(this, model, modelData);
            // IDs come from a running counter and are not reused after removal.
            baseModel._ID = _allCreateNum;
            _allCreateNum++;

            _Models.Add(baseModel);
            return baseModel;
        }

        public BaseModel Call_CloneTheModel(BaseModel t_sourceModel)
        {
            // The source's configuration is copied onto a fresh clone of the same prefab.
            BaseModel baseModel = Call_CloneTheModel(t_sourceModel._ModelData);
            baseModel.ReadTheConfigDataAndSetTheModel(t_sourceModel.GetTheConfigDataFromTheModel());
            return baseModel;
        }

        public void Call_RemoveModel(BaseModel _model)
        {
            for (int i = _Models.Count - 1; i > -1; i--)
            {
                BaseModel tempModel = _Models[i];
                if (IsTheSameModel(_model, tempModel))
                {
                    _model._IsSelected = false;
                    _Models.RemoveAt(i);
                    break;
                }
            }
            // The object is destroyed even when no matching model was found in the list.
            GameObject.DestroyImmediate(_model.selfObj);
            _model = null;
        }

        public override void Call_ClearAllModels()
        {
            // The base clear runs first, then every model clears its own info, and the list is
            // emptied.
            base.Call_ClearAllModels();
            foreach(BaseModel model in _Models)
            {
                model.Call_ClearTheModelsInfo();
            }
            _Models.Clear();
        }

        public void RemoveSelectedModel(BaseModel t_Model)
        {
            // Only the first match is removed, and its object is returned to the normal model
            // layer.
            for (int i = _selectedModels.Count - 1; i > -1; i--)
            {
                BaseModel tempModel = _selectedModels[i];
                if (IsTheSameModel(t_Model, tempModel))
                {
                    t_Model._IsSelected = false;
                    SetModelObjLayerMask(tempModel.selfObj, modelLayer);
                    _selectedModels.RemoveAt(i);
                    break;
                }
            }
            _DragMoveManager.Call_UpdateTransformGizmos_RemoveModels();
        }

        public override void ResetTheSelectedModels()
        {
            // Returning early skips the gizmo refresh when nothing is selected.
            if (_selectedModels.Count == 0) return;
            foreach (BaseModel model in _selectedModels)
            {
                model._IsSelected = false;
                SetModelObjLayerMask(model.selfObj, modelLayer);
            }
            _selectedModels.Clear();
            _DragMoveManager.Call_UpdateTransformGizmos_RemoveModels();
        }

        public List<BaseModel> GetTheSelectedModels()
        {
            return _selectedModels;
        }

        public void AddTheSelectedModel(BaseModel t_Model)
        {
            // There is no duplicate check; adding the same model twice lists it twice.
            t_Model._IsSelected = true;
            _selectedModels.Add(t_Model);
            _DragMoveManager.Call_UpdateTransformGizmos_AddModels();
            SetModelObjLayerMask(t_Model.selfObj, outlineLayer);
        }

        public void AddTheSelectedModels(BaseModel[] t_Models)
        {
            foreach(BaseModel model in t_Models)
            {
                AddTheSelectedModel(model);
            }
            // The gizmos are refreshed once per added model and once more after the loop.
            _DragMoveManager.Call_UpdateTransformGizmos_AddModels();
        }

        public void ReplaceTheSelectedModel(BaseModel t_Model, int t_index)
        {
            // An out-of-range index replaces nothing, but the gizmos are still refreshed.
            if (t_index < _selectedModels.Count)
            {
                //不管是不是相同的模型都要删除先前的模型
                SetModelObjLayerMask(_selectedModels[t_index].selfObj, modelLayer);
                _selectedModels[t_index]._IsSelected = false;
                //替换后
                t_Model._IsSelected = true;
                _selectedModels[t_index] = t_Model;
                SetModelObjLayerMask(t_Model.selfObj, outlineLayer);
            }
            _DragMoveManager.Call_UpdateTransformGizmos_AddModels();
        }

        protected Vector3 GetTheBirthPointOfTheModel()
        {
            // Spawn point sits directly above the origin at the factory height: a Facades height
            // of 300 gives (0,3,0), and no Facades gives (0,5,0).
            return _UIManager._GraphicTool.Call_GetHeightOfTheFactory() * Vector3.up;
        }
    }
}
