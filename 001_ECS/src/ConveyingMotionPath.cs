/*
 * Records one conveying path as an ordered chain of equipment models, plus, for each node, the
 * interface transform that links it onward and that interface's index. Paths are built by
 * appending through one of the Call_AddNewModel overloads. They are then edited in place by node
 * index with the Call_ReplaceTheTargetNode pair. The reset methods empty them so the same object
 * can be reused under a new numbered name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using EditorMode.Model;

public class ConveyingMotionPath
{
    public string _PathName;
    /// <summary>
    /// The  Interface  of of the Path
    /// </summary>
    public List<Transform> _PathModelInterfaces;
    /// <summary>
    /// Filled only by the three-argument add and its one-argument shortcut, which keep it the same
    /// length as _PathModels and _PathModelInterfaces; -1 marks a node with no outgoing interface.
    /// </summary>
    public List<int> _indexOfInterfaces;
    /// <summary>
    /// The Models of the Path
    /// </summary>
    public List<BaseEquipment> _PathModels;
    /// <summary>
    /// when Path active it to playing
    /// </summary>
    public bool _IsPlayingAnim;
    /// <summary>
    /// Set to 3 by both constructors; nothing in this class changes it.
    /// </summary>
    public int _birthSpeed;

    public ConveyingMotionPath(int t_index)
    {
        _PathName = string.Format("路径{0}", t_index);
        _PathModelInterfaces = new List<Transform>();
        _PathModels = new List<BaseEquipment>();
        _indexOfInterfaces = new List<int>();
        _birthSpeed = 3;
    }

    /// <summary>
    /// t_modelNum only presizes the capacity of the lists; all three still start empty.
    /// </summary>
    public ConveyingMotionPath(string t_name, int t_modelNum)
    {
        _PathName = t_name;
        _PathModelInterfaces = new List<Transform>(t_modelNum);
        _PathModels = new List<BaseEquipment>(t_modelNum);
        _indexOfInterfaces = new List<int>(t_modelNum);
        _birthSpeed = 3;
    }

    public void ReSetTheMotionPath(int t_index)
    {
        _PathName = string.Format("路径{0}", t_index);
        // Only the name is replaced; the lists are emptied in place, so any reference to them held
        // elsewhere sees the cleared state.
        ResetTheMotionPath();
    }

    /// <summary>
    /// 清空路径的数据结构
    /// </summary>
    public void ResetTheMotionPath()
    {
        if (_PathModelInterfaces.Count > 0)
        {
            _PathModelInterfaces.Clear();
        }

        if (_PathModels.Count > 0)
        {
            _PathModels.Clear();
        }

        if (_indexOfInterfaces.Count > 0)
        {
            _indexOfInterfaces.Clear();
        }
    }

    /// <summary>
    ///  调用添加一个新的模型和其接口到路径中
    /// </summary>
    /// <param name="t_modelMgr">模型管理器</param>
    /// <param name="t_equipment">模型数据</param>
    public void Call_AddNewModel(ModelManager t_modelMgr,BaseEquipment t_equipment)
    {
        // The first model has no predecessor to link to, so it is stored without an interface
        // entry.
        if (_PathModels.Count == 0)
        {
            _PathModels.Add(t_equipment);
            return;
        }

        foreach (var item in t_equipment.interfaces)
        {
            if(item.linkInterface == null)
            {
                continue;
            }

            // Finds the new model's interface whose linked interface belongs to the current last
            // model and records only the first match; with no match the model is still appended
            // but no interface is added. This overload never touches _indexOfInterfaces.
            if (t_modelMgr.IsTheSameModel(_PathModels[_PathModels.Count-1],item.linkInterface.selfModel))
            {
                _PathModelInterfaces.Add(item.interfaceTrans);
                break;
            }
        }

        _PathModels.Add(t_equipment);
    }

    /// <summary>
    /// 路径末端的模型：没有出口接口，接口下标为 -1
    /// </summary>
    public void Call_AddNewModel(BaseEquipment t_equipment)
    {
        Call_AddNewModel(t_equipment, null, -1);
    }

    public void Call_AddNewModel(BaseEquipment t_equipment, Transform t_linkInterface, int t_indexOfIntreface)
    {
        _PathModels.Add(t_equipment);
        _PathModelInterfaces.Add(t_linkInterface);
        _indexOfInterfaces.Add(t_indexOfIntreface);
    }

    /// <summary>
    /// t_nodeIndex must be within the current list length, otherwise List indexing throws
    /// ArgumentOutOfRangeException; the model stored at that node is kept.
    /// </summary>
    public void Call_ReplaceTheTargetNode(Transform t_linkInterface,int t_indexOfIntreface,int t_nodeIndex)
    {
        _PathModelInterfaces[t_nodeIndex] = t_linkInterface;
        _indexOfInterfaces[t_nodeIndex] = t_indexOfIntreface;
    }

    public void Call_ReplaceTheTargetNode(BaseEquipment t_equipment, int t_nodeIndex)
    {
        _PathModels[t_nodeIndex] = t_equipment;
    }
}
