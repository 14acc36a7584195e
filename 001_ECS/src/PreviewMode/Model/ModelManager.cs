/*
 * Keeps the scene's general models: each one is cloned from the "Scence1" assets, put on the
 * "Model" layer, parented under this manager, and wrapped in a BaseModel created by the class name
 * in its ModelData. OnInitialized must run first, since it creates the list and sets the layer. A
 * copy is made by cloning the source's prefab name and applying the configuration read from the
 * source. Clearing lets each model clear its info before the list is emptied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PreviewMode.Model
{
    public class ModelManager : BaseModelManager
    {
        /// <summary>
        /// 脚本中的动态模型
        /// </summary>
        public List<BaseModel> _Models { get; protected set; }

        /// <summary>
        /// 初始化配置模型
        /// </summary>
        /// <param name="t_transformGizmos">拖动轴</param>
        public void OnInitialized(TransformGizmos t_transformGizmos)
        {
            modelLayer = LayerMask.NameToLayer("Model");
            // The capacity of 2 only sizes the list's initial storage.
            _Models = new List<BaseModel>(2);
        }

        public override BaseModel Call_CreateTheModel(string t_modelName)
        {
            return Call_CloneTheModel(t_modelName);
        }

        public override BaseModel Call_CloneTheModel(ModelData t_modelData)
        {
            // Only the name is used, so the other values of the given ModelData are not copied.
            return Call_CloneTheModel(t_modelData._Name);
        }

        /// <summary>
        /// 动态创建模型
        /// </summary>
        /// <param name="t_modelName">模型名称</param>
        public BaseModel Call_CloneTheModel(string t_modelName)
        {
            GameObject _modelObj = Singleton<AssetLoader>.Instance.Clone("Scence1", t_modelName);
            SetModelObjLayerMask(_modelObj, modelLayer);
            _modelObj.transform.SetParent(transform);
            ModelData _modelData = _modelObj.GetComponent<ModelData>();
            BaseModel _model = (BaseModel)GameEntry.Instance._Assembly.CreateInstance(_modelData._ClassName);
            _model.Initialized(this, _modelObj, _modelData);
            _Models.Add(_model);

            return _model;
        }

        public BaseModel Call_CloneTheModel(BaseModel t_sourceModel)
        {
            BaseModel _cloneModel = Call_CloneTheModel(t_sourceModel._ModelData._Name);
            // The copy gets the source's configuration only after it has been fully initialized
            // and listed.
            _cloneModel.ReadTheConfigDataAndSetTheModel(t_sourceModel.GetTheConfigDataFromTheModel());

            return _cloneModel;
        }

        /// <summary>
        /// 在场景中移除配置模型
        /// </summary>
        /// <param name="_model"> 模型</param>
        public void Call_RemoveModel(BaseModel _model)
        {
            // Only the first match from the end is removed; the object is destroyed even if no
            // entry matched.
            for (int i = _Models.Count - 1; i > -1; i--)
            {
                BaseModel _tempModel = _Models[i];
                if (IsTheSameModel(_model, _tempModel))
                {
                    _model._IsSelected = false;
                    _Models.RemoveAt(i);
                    break;
                }
            }
            Object.DestroyImmediate(_model.selfObj);
            _model = null;
        }

        public override void Call_ClearAllModels()
        {
            base.Call_ClearAllModels();

            foreach (var VARIABLE in _Models)
            {
                VARIABLE.Call_ClearTheModelsInfo();
            }
            _Models.Clear();
        }
    }
}
