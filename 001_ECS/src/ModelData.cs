/*
 * Unity component on a scene model that holds its resource-matching name, ID, default size, bound
 * class name, and the colliders and mesh renderers assigned in the inspector.
 */
using UnityEngine;
/// <summary>
/// 模型在场景的配置信息，通过该脚本可以知道模型的类型,用于查找对应的模型资源
/// </summary>
public class ModelData : MonoBehaviour
{
    [Header("模型名称")]
    [Tooltip("用于与资源匹配进而加载")]
    public string _Name;
    [Header("ID")]
    [Tooltip("设备标识")]
    public string _ID;
    [Header("默认尺寸")]
    public Vector3 _DefaultSize;
    [Header("绑定的类名")]
    /// <summary>
    /// 设备绑定的类名
    /// </summary>
    public string _ClassName;
    [Header("碰撞盒")]
    public Collider[] _Colliders;
    [Header("网格渲染器")]
    public MeshRenderer[] _MeshRenderers;
}
