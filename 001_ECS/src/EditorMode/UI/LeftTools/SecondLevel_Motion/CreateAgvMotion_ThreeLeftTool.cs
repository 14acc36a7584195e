/*
 * Builds and plays motion paths for AGV chain units. Clicking a unit whose model is "agv链机" adds
 * it to the path at its first interface, but only while a path is selected for editing. The first
 * click seeds the path with an empty node and then the unit. A click on a three-node path
 * re-points node 2 instead, and any other click appends. Playing a path needs at least two nodes
 * and a free "顶升agv" unit, which takes node 1 before every node's motion is bound to the path.
 */
using System.Collections.Generic;
using EditorMode.UI.Resource;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EditorMode.UI.LeftTools.SecondLevel_Motion
{
    public class CreateAgvMotion_ThreeLeftTool : BaseCreateMotion_ThreeLeftTool
    {
        protected int[] _pathNodesInterfaceNum;
        private ModelInterface[] _temInterfaces;
        private List<int> _interfacesIndex;

        public override void OnInitializedUI(BaseSecondLevelTool t)
        {
            base.OnInitializedUI(t);
            _pathNodesInterfaceNum = new int[2];
            _temInterfaces = new ModelInterface[2];
            // Holds one entry, 0, which is passed as the interface index with every node this tool
            // adds.
            _interfacesIndex = new List<int> { 0 };
        }

        // 选中目标Model时添加至运动路径中
        public override void Event_OnClickSelectedTheMotionEquipment(object t_obj)
        {
            if (_isCanEditorThePath == false) return;
            if (_currSelectedMotionPathIndex < 0)
            {
                SepLog.Log(LogCategory.Warning, "请先选中要编辑的路径再选择运动设备！");
                return;
            }

            BaseEquipment t_equipment = (BaseEquipment) t_obj;
            if (t_equipment._IsSelected) return;

            if (!t_equipment.IsTheModel("agv链机")) return;

            // On a one-node path the unit goes in twice, first as an empty node and then as
            // itself, both at interface 0. The row's edit state is then toggled, the same as
            // clicking its edit button.
            if (_motionPaths[_currSelectedMotionPathIndex]._PathModels.Count == 1)
            {
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(null,
                    t_equipment.interfaces[0].interfaceTrans, _interfacesIndex[0]);
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(t_equipment,
                    t_equipment.interfaces[0].interfaceTrans, _interfacesIndex[0]);
                _motionPathUIs[_currSelectedMotionPathIndex].Event_OnClickEditorTheMotionPath(null);
            }
            else if (_motionPaths[_currSelectedMotionPathIndex]._PathModels.Count == 3)
            {
                _motionPaths[_currSelectedMotionPathIndex].Call_ReplaceTheTargetNode(
                    t_equipment.interfaces[0].interfaceTrans,
                    _interfacesIndex[0], 2);
            }
            else
            {
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(t_equipment,
                    t_equipment.interfaces[0].interfaceTrans, _interfacesIndex[0]);
            }
        }

        // 播放当前路径
        public override bool Call_PlayTheMotionPath(int t_targetItemIndex)
        {
            if (_motionPaths[t_targetItemIndex]._PathModels.Count < 2)
            {
                SepLog.Log(LogCategory.Warning, "播放失败，路径长度过短！");
                return false;
            }

            BaseEquipment t_equipment = GetTheUselessAgvEquipment();
            if (t_equipment == null)
            {
                SepLog.Log(LogCategory.Warning, "播放失败，未找到空闲的顶升AGV设备！");
                return false;
            }
            
            // Node 1 is where the click handler puts the empty node, so on a path it seeded the
            // free AGV fills that slot.
            _motionPaths[t_targetItemIndex].Call_ReplaceTheTargetNode(t_equipment, 1);
            
            ConveyingMotionPath t_tempMotionPath = _motionPaths[t_targetItemIndex];
            for (int i = 0; i < t_tempMotionPath._PathModels.Count; i++)
            {
                // Binding runs after the replacement, so the AGV now at node 1 is bound too; each
                // node gets the path, its own position in it and this tool.
                t_tempMotionPath._PathModels[i]._EquipmentMotion.BindTheMotionPath(t_tempMotionPath,i,this);
            }

            t_tempMotionPath._IsPlayingAnim = true;
            _motionPaths[t_targetItemIndex] = t_tempMotionPath;
            return true;
        }

        // 获得空闲的顶升Agv设备
        private BaseEquipment GetTheUselessAgvEquipment()
        {
            // Returns the first "顶升agv" in the manager's list order that is not yet on a motion
            // path, or null when none is free.
            BaseEquipment t_tempEquipment=null;
            foreach (var VARIABLE in _equipmentManager._Equipments)
            {
                if (VARIABLE.IsTheModel("顶升agv") &&
                    VARIABLE._EquipmentMotion.Call_IsAddToMotionPath() == false)
                {
                    t_tempEquipment = VARIABLE;
                    break;
                }
            }
            return t_tempEquipment;
        }
    }
}
