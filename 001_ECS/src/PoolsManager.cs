/*
 * Pools model instances by string key. Getters take a pooled Transform when that key's list has
 * entries, and otherwise create one from a prefab, Resources, Addressables through AssetLoader, or
 * a file imported through FbxImportSystem. PushObj files instances under the inactive PoolRoot and
 * makes a new PoolData on the first push for a key. Initlaztion must run before any other call,
 * because poolDic, poolObj and modelRootObj are created there. New instances default to ModelRoot
 * as parent and usually take the parent's layer across their whole hierarchy.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SyvoZo;
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;
using Newtonsoft.Json;
using UnityEngine.UI;
using System.IO;
using UniRx;
using TriLibCore;
using Unity.Mathematics;
using Crosstales.Common.Util;
using Crosstales.FB;
using _3D.Model;

public class PoolsManager : Singleton<PoolsManager>
{
    /// <summary>
    /// 对象池
    /// </summary>
    public Dictionary<string, PoolData> poolDic;

    /// <summary>
    /// 模型根节点
    /// </summary>
    public Transform modelRootObj;

    /// <summary>
    /// 模型池根节点
    /// </summary>
    public Transform poolObj;


    /// <summary>
    /// Set on every material of a model loaded by GetObjFromCustomModels. Shader.Find returns null
    /// if the shader is not found.
    /// </summary>
    Shader myTargetShader;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Initlaztion()
    {
        // Guard so that a second call does not create duplicate PoolRoot and ModelRoot objects or
        // drop pools that already hold instances; after Clear or a scene change the roots are made again.
        if (poolObj == null)
        {
            // ??= keeps an existing dictionary, so entries still in it survive when the roots are
            // rebuilt.
            poolDic ??= new Dictionary<string, PoolData>();
            poolObj = new GameObject("PoolRoot").transform;
            // Because PoolRoot is inactive, every pooled child is hidden without touching the
            // child's own active flag.
            poolObj.gameObject.SetActive(false);
            modelRootObj = new GameObject("ModelRoot").transform;
            modelRootObj.position = Vector3.zero;
            modelRootObj.rotation = Quaternion.identity;
            // The getters copy this layer onto instances placed under ModelRoot by default.
            modelRootObj.gameObject.layer = LayerMask.NameToLayer("Model");
            myTargetShader = Shader.Find("SepShader/S_BaseStandard");
        }
    }

    /// <summary>
    /// 从对象池中获取模型，这里要注意对象的缩放
    /// </summary>
    /// <param name="prefab">模型预设体</param>
    /// <param name="name">创建模型对象的唯一标识</param>
    /// <param name="t_parentObj">挂载父节点</param>
    /// <returns></returns>
    public Transform GetObjByInstantiate(string name, Transform prefab, Transform t_parentObj = null)
    {
        if (t_parentObj == null)
        {
            t_parentObj = modelRootObj; //默认挂载到模型管理节点
        }
        Transform obj = null;
        //传来的参数 在不在 对象池字典中
        if (poolDic.ContainsKey(name) && poolDic[name].poolList.Count > 0)
        {
            obj = poolDic[name].GetObj(t_parentObj);
            // Pooled instances get the prefab's local rotation and scale back, but not its
            // position.
            obj.transform.localRotation = prefab.transform.localRotation;
            obj.transform.localScale = prefab.transform.localScale;
        }
        else //不存在则给子物体重命名  取出后挂载到父级下
        {
            obj = Object.Instantiate(prefab, t_parentObj, false).transform;
            // The instance is named after the prefab, not after the name key, so
            // PushObj(Transform) will file it under prefab.name.
            obj.name = prefab.name;
            obj.transform.localScale = prefab.transform.localScale;
        }

        //模型层和父级层是否一致，不一致则更改子模型层和父级层一致
        if (t_parentObj.gameObject.layer != obj.gameObject.layer)
        {
            SetModelObjLayerMask(obj.gameObject, t_parentObj.gameObject.layer);
        }
        return obj;
    }

    /// <summary>
    /// 从Resources加载的模型对象中获取，如果对象池中没有则实例化一个将其挂载到ModelRoot
    /// </summary>
    /// <param name="name">模型名称</param>
    /// <param name="t_loadPath">Resources资源路径</param>
    /// <param name="t_isChangeLayer">是否更改父子层级一致</param>
    /// <param name="t_parentObj">调动时候父节点</param>
    /// <returns></returns>
    public Transform GetObjFromResources(string name, string t_loadPath, bool t_isChangeLayer = true, Transform t_parentObj = null)
    {
        if (t_parentObj == null)
        {
            t_parentObj = modelRootObj; //默认挂载到模型管理节点
        }
        Transform obj = null;
        //传来的参数 在不在 对象池字典中
        if (poolDic.ContainsKey(name) && poolDic[name].poolList.Count > 0)
        {
            obj = poolDic[name].GetObj(t_parentObj);
        }
        else //不存在则给子物体重命名  取出后挂载到父级下
        {
            // On a miss the loaded object is renamed to the key, so PushObj(Transform) returns it
            // to the same pool.
            obj = Singleton<ResourcesLoader>.Instance.ResourcesLoadObj<Transform>(t_loadPath);
            obj.name = name;
            obj.transform.SetParent(t_parentObj);
        }

        //是否需要更改父子层级一致
        if (t_isChangeLayer)
        {
            if (t_parentObj.gameObject.layer != obj.gameObject.layer)
            {
                SetModelObjLayerMask(obj.gameObject, t_parentObj.gameObject.layer);
            }
        }
        return obj;
    }
    /// <summary>
    /// 从AssetBundle加载的模型对象中获取，如果对象池中没有则实例化一个将其挂载到ModelRoot
    /// </summary>
    /// <param name="name">模型名称</param>
    /// <param name="t_parentObj">调动时候父节点</param>
    /// <returns></returns>
    public Transform GetObjFromAssetBundle(string name, Transform t_parentObj = null)
    {
        if (t_parentObj == null)
        {
            t_parentObj = modelRootObj; //默认挂载到模型管理节点
        }
        Transform obj = null;
        //传来的参数 在不在 对象池字典中
        if (poolDic.ContainsKey(name) && poolDic[name].poolList.Count > 0)
        {
            obj = poolDic[name].GetObj(t_parentObj);
        }
        else //不存在则给子物体重命名  取出后挂载到父级下
        {
            // As in the Resources getter, a new instance is named after the key.
            obj = Singleton<AssetLoader>.Instance.LoadPerfabFormAddressables(name).transform;
            obj.name = name;
            obj.transform.SetParent(t_parentObj);
        }

        //模型层和父级层是否一致，不一致则更改子模型层和父级层一致
        if (t_parentObj.gameObject.layer != obj.gameObject.layer)
        {
            SetModelObjLayerMask(obj.gameObject, t_parentObj.gameObject.layer);
        }
        return obj;
    }

    /// <summary>
    /// 新创建从AssetBundle加载的模型对象中获取
    /// </summary>
    /// <param name="name">模型名称</param>
    /// <param name="t_parentObj">调动时候父节点</param>
    /// <returns></returns>
    public Transform NewObjFromAssetBundle(string name, Transform t_parentObj = null)
    {
        if (t_parentObj == null)
        {
            t_parentObj = modelRootObj; //默认挂载到模型管理节点
        }

        // Always creates a new instance, even when the pool holds some. Naming it after the key
        // lets a later PushObj(Transform) put it in that key's pool.
        Transform obj = Singleton<AssetLoader>.Instance.LoadPerfabFormAddressables(name).transform;
        obj.name = name;
        obj.transform.SetParent(t_parentObj);
        //模型层和父级层是否一致，不一致则更改子模型层和父级层一致
        if (t_parentObj.gameObject.layer != obj.gameObject.layer)
        {
            SetModelObjLayerMask(obj.gameObject, t_parentObj.gameObject.layer);
        }
        return obj;
    }

    /// <summary>
    /// 从自定义的模型对象中获取，如果对象池中没有则实例化一个将其挂载到ModelRoot
    /// </summary>
    /// <param name="name">模型名称</param>
    /// <param name="t_parentObj">挂载父节点</param>
    /// <returns></returns>
    public Transform GetObjFromCustomModels(string name, Transform t_parentObj = null)
    {
        if (t_parentObj == null)
        {
            t_parentObj = modelRootObj; //默认挂载到模型管理节点
        }
        Transform obj = null;
        //传来的参数 在不在 对象池字典中
        if (poolDic.ContainsKey(name) && poolDic[name].poolList.Count > 0)
        {
            obj = poolDic[name].GetObj(t_parentObj);
            // A pooled custom model is returned as it is, with no layer sync and no scale reset.
            return obj;
        }
        try
        {
            // The file is looked up as name under GlobalData._CustomModelsPath and imported
            // directly under the parent.
            string str = Path.Combine(GlobalData._CustomModelsPath, name);
            AssetLoaderContext tempLoaderContext = UIArch.Interface.GetSystem<FbxImportSystem>().LoadModelFromFileEasy(str, t_parentObj.gameObject);
            obj = tempLoaderContext.RootGameObject.transform;
            obj.name = name;
            var tempRenderer = tempLoaderContext.RootGameObject.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < tempRenderer.Length; i++)
            {
                var tempMaterials = tempRenderer[i].materials;
                for (int j = 0; j < tempMaterials.Length; j++)
                {
                    tempMaterials[j].shader = myTargetShader;
                    // 2001 is one step after Unity's Geometry queue (2000), so these materials
                    // draw after the default opaque objects.
                    tempMaterials[j].renderQueue = 2001;
                }
                tempRenderer[i].materials = tempMaterials;
            }
            //模型层和父级层是否一致，不一致则更改子模型层和父级层一致
            if (t_parentObj != null && obj != null && t_parentObj.gameObject.layer != obj.gameObject.layer)
            {
                SetModelObjLayerMask(obj.gameObject, t_parentObj.gameObject.layer);
            }
            // The root scale is forced to one, whatever the imported file set.
            obj.transform.localScale = Vector3.one;
        }
        catch (Exception e)
        {
            // After a failure, the method returns whatever obj holds: null if the failure came
            // before the root was taken, otherwise a partly prepared instance.
            Debug.LogError("加载模型失败：" + e);
        }
        return obj;
    }

    /// <summary>
    /// 将对象放回对象池
    /// </summary>
    /// <param name="name">模型唯一标识</param>
    /// <param name="obj">模型对象</param>
    public void PushObj(string name, Transform obj)
    {
        //如果有对象池则压入对象池
        if (poolDic.ContainsKey(name))
        {
            // Here the key is the name argument, independent of obj.name.
            poolDic[name].PushObj(obj);
        }
        else //没有则创建对象池
        {
            poolDic.Add(name, new PoolData(obj, poolObj));
        }
    }


    public void PushObj(Transform obj)
    {
        //如果有对象池则压入对象池
        if (poolDic.ContainsKey(obj.name))
        {
            poolDic[obj.name].PushObj(obj);
        }
        else //没有则创建对象池
        {
            poolDic.Add(obj.name, new PoolData(obj, poolObj));
        }
    }

    /// <summary>
    /// 设置模型物体碰撞器的启用
    /// </summary>
    /// <param name="t_enable">是否启用</param>
    /// <param name="t_Obj">模型</param>
    public void Call_SetTheColliderOfObj(bool t_enable, Transform t_Obj)
    {
        // Checks the root collider first. Only if the root has none does it look at the direct
        // children, not deeper ones.
        Collider collider = t_Obj.GetComponent<Collider>();
        if (collider != null)
        {
            if (collider.enabled == t_enable)
            {
                return;
            }
            collider.enabled = t_enable;
        }
        else
        {
            for (int i = 0; i < t_Obj.childCount; i++)
            {
                collider = t_Obj.GetChild(i).gameObject.GetComponent<Collider>();
                if (collider != null)
                {
                    if (collider.enabled == t_enable)
                    {
                        // Returns at the first child collider that is already in the requested
                        // state. For example, with t_enable true and children A (enabled) and B
                        // (disabled), the loop sees A and returns, so B stays disabled.
                        return;
                    }
                    collider.enabled = t_enable;
                }
            }
        }
    }

    public void Clear()
    {
        // PoolRoot and its pooled children are destroyed; the next Initlaztion makes a new inactive
        // PoolRoot, so later pushes are still hidden under the pool root.
        poolDic.Clear();
        if (poolObj != null)
        {
            Object.Destroy(poolObj.gameObject);
        }
        poolObj = null;
    }

    /// <summary>
    /// 设置该模型身上和所有子对象的层级
    /// </summary>
    /// <param name="modelObj">对象</param>
    /// <param name="layerMask">层级</param>
    public void SetModelObjLayerMask(GameObject modelObj, int layerMask)
    {
        // Returning at a node already on the layer also skips that node's whole subtree. For
        // example, a root on layer 0 with a child on layer 5 and a grandchild on layer 0, set to
        // 5, changes the root but leaves the grandchild on layer 0.
        if (modelObj.layer == layerMask)
        {
            return;
        }
        modelObj.layer = layerMask;
        for (int i = 0; i < modelObj.transform.childCount; i++)
        {
            SetModelObjLayerMask(modelObj.transform.GetChild(i).gameObject, layerMask);
        }
    }
}

/// <summary>
/// One key's pool, used first-in, first-out: PushObj appends and GetObj takes from index 0. GetObj
/// on an empty list throws, which is why the manager checks Count before calling it.
/// </summary>
public class PoolData
{
    /// <summary>
    /// 对象池父对象
    /// </summary>
    public Transform fatherObj;
    /// <summary>
    /// 对象池列表
    /// </summary>
    public List<Transform> poolList;




    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="obj">首次按秒对象</param>
    /// <param name="poolObj">对象池物体</param>
    public PoolData(Transform obj, Transform poolObj)
    {
        fatherObj = poolObj; // 将对象池的物体给到父对象
        poolList = new List<Transform>();
        // 放入一个数据
        PushObj(obj);
    }

    /// <summary>
    /// 往里面压对象
    /// </summary>
    /// <param name="obj">模型的transform</param>
    public void PushObj(Transform obj)
    {
        //如果需要压入的对象的父对象是池对象，则退出，所有对象的父对象都是这个对象池。
        if (obj.parent == fatherObj)
        {
            return;
        }
        poolList.Add(obj);
        obj.SetParent(fatherObj); //将对象设置为对象池的子对象

    }
    /// <summary>
    /// 取对象   obj 取出后的父级
    /// </summary>
    public Transform GetObj(Transform parent)
    {
        Transform obj = poolList[0];
        // RemoveAt(0) shifts every remaining entry down by one.
        poolList.RemoveAt(0);
        obj.transform.SetParent(parent);
        return obj;
    }
}
