/*
 * Each connection point registers itself in ModelInterfaceManager's shared list on construction,
 * where linking and lookup find it.
 */
using UnityEngine;

/// <summary>
/// 设备的一个接口（连接点），创建时登记到接口管理器
/// </summary>
public class ModelInterface
{
    public Transform interfaceTrans;
    public BaseEquipment selfModel;
    public ModelInterface linkInterface;

    public ModelInterface()
    {
        Singleton<ModelInterfaceManager>.Instance.AllTheInterfaces.Add(this);
    }
}
