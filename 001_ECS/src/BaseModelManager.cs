/*
 * Base for the managers of one model kind. OnInitialized must run first: it stores the gizmos and
 * looks up the Model and Outline layer indices that BaseModel's hover handlers use. _allCreateNum
 * counts created models and is reset by Call_ClearAllModels.
 */
using UnityEngine;

/// <summary>
/// 一类场景模型（模型、设备、货物）的管理器基类：创建、克隆、清除、选中层级
/// </summary>
public abstract class BaseModelManager : MonoBehaviour
{
    public TransformGizmos _TransformGizmos;
    public int modelLayer;
    public int outlineLayer;
    //创建过的模型数量，用作模型编号
    protected int _allCreateNum;

    public virtual void OnInitialized(TransformGizmos t_transformGizmos)
    {
        _TransformGizmos = t_transformGizmos;
        modelLayer = LayerMask.NameToLayer("Model");
        outlineLayer = LayerMask.NameToLayer("Outline");
        _allCreateNum = 0;
    }

    public virtual void OnEnter() { }

    public abstract BaseModel Call_CreateTheModel(string t_modelName);

    public abstract BaseModel Call_CloneTheModel(ModelData t_modelData);

    public virtual void Call_ClearAllModels()
    {
        _allCreateNum = 0;
    }

    public virtual void ResetTheSelectedModels() { }

    public void SetModelObjLayerMask(GameObject t_modelObj, int t_layer)
    {
        Singleton<PoolsManager>.Instance.SetModelObjLayerMask(t_modelObj, t_layer);
    }

    public bool IsTheSameModel(BaseModel t_model1, BaseModel t_model2)
    {
        // Models match only when they share the same GameObject instance.
        return t_model1.selfObj.GetInstanceID() == t_model2.selfObj.GetInstanceID();
    }
}
