/*
 * Configuration set in the Inspector for one piece of equipment: interface transforms, motion
 * class name, resizable axes, and the parts used for scale or repeat lengthening.
 */
using UnityEngine;

/// <summary>
/// 装备数据
/// </summary>
public class EquipmentData : ModelData
{
    [Header("接口")]
    /// <summary>
    /// 装备接口
    /// </summary>
    public Transform[] _InterfaceObjs;

    [Header("绑定的运动类名")]
    public string _MotionClassName;

    [Header("尺寸的修改方向")]
    [Tooltip("影响可以编辑像设备的哪一个方向缩放")]
    public Vector3Int _EditDirOfSize;
    [Header("尺寸的修改类型")]
    [Tooltip("0为缩放比例，1为循环延申")]
    public int _TypeOfEditorSize;

    [Header("比例缩放部分")]
    public Transform _ExtensionObj;
    [Header("循环延申部分")]
    public Transform _RepeatedObj;
    [Header("循环部分的长度")]
    public float _RepeatedLength;
}
