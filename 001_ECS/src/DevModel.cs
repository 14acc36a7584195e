/*
 * Device records for a scene. Each DevModel carries identifiers, area and floor, child devices,
 * reactive status and selection flags, a path-search node and a block of live values, and finds
 * its scene object from a path the first time it is read. PathFindNode stores search costs and a
 * parent device, keeping F equal to G plus H. WayPoint holds a position with wall, goods and
 * working flags.
 */
using SyvoZo;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
[Serializable]

public class DevModel  

{
    [Header("设备类型")]
    public int DeviceType;
    public string ModelPath;
    private GameObject mObj;
    public GameObject Obj 
    { 
        get
        {
            // Unity's bool check is false for both null and destroyed objects, so a destroyed
            // reference is looked up again. If Find returns null, every read searches the scene
            // again.
            if (!mObj)
            {
                mObj = GameObject.Find(ModelPath);
            }
            return mObj;
        }
        set => mObj = value;
    }
    [Header("真实Id")]
    public string RealCode = "Undefined";
    [Header("蓝桥自编Id")]
    public string PlcCode = "Undefined";
    [Header("设备名称")]
    public string DeviceName = "Undefined";
    [Header("子节点")]
    public List<DevModel> ChildNodes = new List<DevModel>();

    [Header("设备设备区域")]
    public int Area = -1;
    [Header("设备楼层")]
    public int Floor = -1;
    public DevStatusReactiveProperty state = new DevStatusReactiveProperty(DevStatus.运行);
    public PathFindNode PathFindNode = new PathFindNode();
    public BoolReactiveProperty Selected = new BoolReactiveProperty(false);
    [SerializeField]
    public DevDynamicModel DynamicModel = new DevDynamicModel();


}
public class PathFindNode
{
    [HideInInspector]
    public float F;
    [HideInInspector]
    public float G;
    [HideInInspector]
    public float H;
    /// <summary> 父节点 </summary>
    public DevModel Parent;
    /// <summary>
    /// 更新父节点
    /// </summary>
    /// <param name="parent">父节点</param>
    /// <param name="g">当前节点的G</param>
    public void UpdateParent(DevModel parent, float g)
    {
        Parent = parent;
        G = g;
        // H is not changed here, so it must be set before this call. For example, H 4 and g 6 give
        // F 10.
        F = G + H;
    }

}
[Serializable]
public class DevDynamicModel : SubscribeModel
{
    public bool IsDoingTask;
    public StringReactiveProperty PalletNo = new StringReactiveProperty("--");
    public StringReactiveProperty ExtraPalletNo = new StringReactiveProperty("--");

    public StringReactiveProperty Auto = new StringReactiveProperty("自动");

    public StringReactiveProperty LocationPosition = new StringReactiveProperty("--");
}
[Serializable]
public class WayPoint
{
    /// <summary>
    /// A value of -1 on every axis marks a point that has not been set. GetPosition returns
    /// (-1,-1,-1) without checking.
    /// </summary>
    public float x = -1;
    public float y = -1;
    public float z = -1;
    public bool IsWall;
    [SerializeField]
    private bool mIsWorking = false;
    public bool IsPutGoods;

    public Vector3 GetPosition() 
    {
        return new Vector3(x, y, z);
    }
    public void SetWorkingState(bool value) 
    {
        if (mIsWorking != value)
        {
            mIsWorking = value;
        }
    }
    public bool WorkingState() 
    {
        return mIsWorking;

    }
}
