/*
 * Builds a conveying motion path by walking from a clicked unit across linked interfaces. Each
 * step collects directions into the parallel _interfacesDir and _interfacesIndex lists. These are
 * the unit's interfaces whose neighbour is not yet selected, plus extra directions found by
 * proximity matching through the drag-move manager. With no direction the walk ends, with one it
 * continues by itself, and with several it shows clickable arrows and waits. A shelf clicked first
 * starts the path through a matched track and crane, and a shelf reached later ends it the same
 * way; _tempEquipment carries the unit waiting for a direction between these calls.
 */
using System.Collections.Generic;
using System.Linq;
using EditorMode.Model;
using EditorMode.Model.Environment;
using EditorMode.UI.Functions;
using EditorMode.UI.Resource;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EditorMode.UI.LeftTools.SecondLevel_Motion
{
    public class CreateConveyingMotion_ThreeLeftTool : BaseCreateMotion_ThreeLeftTool
    {
        /// <summary>
        /// Chosen directions; a null entry means jumping to the proximity-matched unit rather than
        /// following a link. Both lists start with two slots, are rewritten from index 0 on each
        /// step and only grow, so entries past the current count are stale.
        /// </summary>
        private List<ModelInterface> _interfacesDir;
        private List<int> _interfacesIndex;
        private List<GameObject> _arrowObjs;
        /// <summary>
        /// Drag-move method used by the next proximity match; it must be set before
        /// IsCanMatchByMatchModel(string, BaseEquipment) runs.
        /// </summary>
        private DragMove_Base _currDragMoveMethod;
        /// <summary>
        /// Resource path of the direction arrow loaded for each new arrow.
        /// </summary>
        private string _arrowObjPath = "Model/Arrow";

        public override void OnInitializedUI(MotionPage_SecondLevelTool t)
        {
            base.OnInitializedUI(t);
            _interfacesDir = new List<ModelInterface>(2)
            {
                null,
                null
            };
            _interfacesIndex = new List<int>(2)
            {
                -1,
                -1
            };
            _arrowObjs = new List<GameObject>(2);
        }

        public override void OnUpdateUI()
        {
            base.OnUpdateUI();
        }

        // 当选中可匹配的设备时添加到循环链中
        private void LoopAddTheModelToMotionPath(BaseEquipment t_equipment)
        {
            // Counts the directions found for this step; it is also the next slot SaveTheInterface
            // writes.
            int t_moveDirNum = 0;
            for (int i = 0; i < t_equipment.interfaces.Length; i++)
            {
                ModelInterface t_interface = t_equipment.interfaces[i];
                // Only linked interfaces whose neighbour is not yet selected count, so the walk
                // does not turn back onto units already taken.
                if (t_interface.linkInterface != null && t_interface.linkInterface.selfModel._IsSelected == false)
                {
                    SaveTheInterface(ref t_moveDirNum, t_interface, i);
                }
            }

            // Proximity matching adds to the same count, so the branch below sees both kinds of
            // direction.
            IsCanMatchByMatchModel(t_equipment, ref t_moveDirNum);
            _tempEquipment = t_equipment;
            _equipmentManager.AddTheSelectedEquipment(_tempEquipment);
            // Zero directions ends the walk: arrows are hidden, the unit is appended with no
            // interface and _tempEquipment is cleared. One direction is taken at once as if arrow
            // 0 were clicked; more show one arrow per direction.
            if (t_moveDirNum == 0)
            {
                ResetTheMotionDirObj(0);
                _tempEquipment = t_equipment;
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(_tempEquipment);
                _tempEquipment = null;
            }
            else if (t_moveDirNum == 1)
            {
                Event_OnClickSelecteTheLoopDir(0);
            }
            else
            {
                ResetTheMotionDirObj(t_moveDirNum);
            }
        }

        // 保存接口信息
        private void SaveTheInterface(ref int t_moveDirNum, ModelInterface t_interface, int t_num)
        {
            // Reuses an existing slot when there is one and appends otherwise. For example, with
            // two slots a third direction (count 2) is appended and the count becomes 3.
            if (t_moveDirNum < _interfacesDir.Count)
            {
                _interfacesDir[t_moveDirNum] = t_interface;
                _interfacesIndex[t_moveDirNum] = t_num;
            }
            else
            {
                _interfacesDir.Add(t_interface);
                _interfacesIndex.Add(t_num);
            }

            t_moveDirNum++;
        }

        // 将循环方向的模型重置
        private void ResetTheMotionDirObj(int t_dirNum)
        {
            int i = 0;
            // Creates only the missing arrows: with one arrow and three directions, two are
            // created.
            if (t_dirNum > _arrowObjs.Count)
            {
                i = _arrowObjs.Count;
                for (; i < t_dirNum; i++)
                {
                    CreateTheNewArrowObj(_arrowObjs.Count);
                }
            }

            for (i = 0; i < t_dirNum; i++)
            {
                // A null direction has no interface transform, so the arrow is placed 0.3 units
                // back from the matched unit, along the line from _tempEquipment to it, and faces
                // that unit.
                if (_interfacesDir[i] == null)
                {
                    Vector3 t_dir = _dragMoveManager._implictMatchFunc._MatchEquipment.selfObj.transform.position -
                                    _tempEquipment.selfObj.transform.position;
                    // If the offset's components sum to less than 0.01 in magnitude, the matched
                    // unit's forward axis is used instead of the normalised offset.
                    if (Mathf.Abs(t_dir.x + t_dir.y + t_dir.z) < 0.01f)
                    {
                        t_dir = _dragMoveManager._implictMatchFunc._MatchEquipment.selfObj.transform.forward;
                    }
                    else
                    {
                        t_dir = t_dir.normalized;
                    }

                    _arrowObjs[i].transform.position =
                        _dragMoveManager._implictMatchFunc._MatchEquipment.selfObj.transform.position - t_dir * 0.3f;
                    _arrowObjs[i].transform.rotation = Quaternion.LookRotation(t_dir, Vector3.up);
                }
                else
                {
                    _arrowObjs[i].transform.rotation = _interfacesDir[i].interfaceTrans.rotation;
                    _arrowObjs[i].transform.position = _interfacesDir[i].interfaceTrans.position;
                }

                // An arrow whose parent object is inactive is treated as parked and is moved under
                // the equipment manager to show it.
                if (_arrowObjs[i].transform.parent.gameObject.activeSelf == false)
                {
                    _arrowObjs[i].transform.SetParent(_equipmentManager.transform);
                }
            }

            // Arrows past the needed count go back under the pool root, stopping at the first one
            // already parked; this relies on the shown arrows being a prefix of the list.
            for (; i < _arrowObjs.Count; i++)
            {
                if (_arrowObjs[i].transform.parent.gameObject.activeSelf == false)
                {
                    break;
                }

                _arrowObjs[i].transform.SetParent(poolRootObj.transform);
            }
        }

        // 创建新的箭头对象
        private Transform CreateTheNewArrowObj(int eventIndex)
        {
            var temArrow = Singleton<ResourcesLoader>.Instance.ResourcesLoadObj<GameObject>(_arrowObjPath);
            // The list index is captured before the arrow is added, so clicking arrow k calls
            // Event_OnClickSelecteTheLoopDir(k) and picks direction slot k.
            var temIndex = _arrowObjs.Count;
            Singleton<EventManager>.Instance.AddEventTriggerForObj(
                temArrow,
                EventTriggerType.PointerDown,
                Event_OnClickSelecteTheLoopDir,
                temIndex
            );
            // New arrows start parked under the pool root until ResetTheMotionDirObj shows them.
            temArrow.transform.SetParent(poolRootObj.transform);
            _arrowObjs.Add(temArrow);
            return temArrow.transform;
        }

        // 当选中货架后，将其作为出货路径添加至运动路径中
        private void AddShelvesToMotionPath_OutGoods(BaseEquipment t_equipment)
        {
            // First looks for a "轨道" next to the shelf with drag-move method 2. Only if one is
            // found does it bind method 7 to that track and look for a "堆垛机" next to it.
            _currDragMoveMethod = _dragMoveManager._dragMove_Methods[2];
            string t_theMatchModelName = "轨道";

            if (IsCanMatchByMatchModel(t_theMatchModelName, t_equipment))
            {
                _currDragMoveMethod = _dragMoveManager._dragMove_Methods[7];
                _currDragMoveMethod.SetTheBindEquipment(_dragMoveManager._implictMatchFunc._MatchEquipment);
                t_theMatchModelName = "堆垛机";
                var t_tempBool = IsCanMatchByMatchModel(t_theMatchModelName, _dragMoveManager._implictMatchFunc._MatchEquipment);

                // Nothing is added to the path unless both matches succeed, though _tempEquipment
                // is set to the matched unit either way.
                _tempEquipment = _dragMoveManager._implictMatchFunc._MatchEquipment;
                if (t_tempBool)
                {
                    _equipmentManager.AddTheSelectedEquipment(t_equipment);
                    _equipmentManager.AddTheSelectedEquipment(_dragMoveManager._implictMatchFunc._MatchEquipment);
                    int t_moveDirNum = 0;
                    for (int i = 0; i < t_equipment.interfaces.Length; i++) // 遍历接口数量
                    {
                        ModelInterface t_interface = t_equipment.interfaces[i];
                        if (t_interface.linkInterface != null && t_interface.linkInterface.selfModel._IsSelected == false)
                        {
                            SaveTheInterface(ref t_moveDirNum, t_interface, i);
                        }
                    }

                    _tempEquipment = t_equipment;
                    // The shelf is added at its first free interface (with none when it has no free
                    // one), and the crane after it. The path then carries on from that interface's
                    // neighbour, or offers arrows when there are several.
                    _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(_tempEquipment,
                        t_moveDirNum > 0 ? _interfacesDir[0].interfaceTrans : null,
                        t_moveDirNum > 0 ? _interfacesIndex[0] : -1);
                    _tempEquipment = _dragMoveManager._implictMatchFunc._MatchEquipment;
                    _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(_tempEquipment);

                    // One free interface continues the walk from the shelf's neighbour at once;
                    // otherwise arrows are shown per direction, or hidden when there is none. In
                    // that case _tempEquipment is the crane, which is why
                    // Event_OnClickSelecteTheLoopDir handles a shelf-owned direction by
                    // re-pointing node 0.
                    if (t_moveDirNum == 1)
                    {
                        LoopAddTheModelToMotionPath(_interfacesDir[0].linkInterface.selfModel);
                    }
                    else
                    {
                        ResetTheMotionDirObj(t_moveDirNum);
                    }
                }
            }
        }

        // 当路径到达货架时，将其作为入货终点添加至运动路径中
        private void AddShelvesToMotionPath_IntoGoods(BaseEquipment t_equipment)
        {
            // Uses the same track-then-crane match as the out-goods start.
            _currDragMoveMethod = _dragMoveManager._dragMove_Methods[2];
            string t_theMatchModelName = "轨道";

            if (IsCanMatchByMatchModel(t_theMatchModelName, t_equipment))
            {
                _currDragMoveMethod = _dragMoveManager._dragMove_Methods[7];
                _currDragMoveMethod.SetTheBindEquipment(_dragMoveManager._implictMatchFunc._MatchEquipment);
                t_theMatchModelName = "堆垛机";
                var t_tempBool = IsCanMatchByMatchModel(t_theMatchModelName, _dragMoveManager._implictMatchFunc._MatchEquipment);

                _tempEquipment = _dragMoveManager._implictMatchFunc._MatchEquipment;
                if (t_tempBool)
                {
                    // Here the crane goes in before the shelf, so the shelf becomes the last node.
                    _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(_dragMoveManager._implictMatchFunc._MatchEquipment);
                    _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(t_equipment);
                    _equipmentManager.AddTheSelectedEquipment(t_equipment);
                    _equipmentManager.AddTheSelectedEquipment(_dragMoveManager._implictMatchFunc._MatchEquipment);
                }
            }
            
            // Arrows are hidden whether or not the match succeeded, and no further walk step
            // follows, so the path ends here.
            ResetTheMotionDirObj(0);
            return;
        }
        
        // 通过映射器匹配
        private bool IsCanMatchByMatchModel(BaseEquipment t_equipment, ref int t_moveDirNum)
        {
            // Only two names get a match: a "顶升移载机" looks for a nearby "链式机", and a "链式机" looks
            // for a nearby "顶升移载机". Any other unit returns false with no drag-move method set.
            bool t_tempBool = false;
            _currDragMoveMethod = null;
            string t_theMatchModelName = null;
            switch (t_equipment._EquipmentData._Name)
            {
                case "顶升移载机":
                    _currDragMoveMethod = _dragMoveManager._dragMove_Methods[2];
                    t_theMatchModelName = "链式机";
                    t_tempBool = IsCanMatchByMatchModel(t_theMatchModelName, t_equipment);
                    if (t_tempBool)
                    {
                        // The matched chain unit is recorded as a null direction, so choosing it
                        // makes the walk jump to that unit.
                        SaveTheInterface(ref t_moveDirNum, null, -1);
                    }
                    break;
                
                case "链式机":
                    _currDragMoveMethod = _dragMoveManager._dragMove_Methods[6];
                    t_theMatchModelName = "顶升移载机";
                    _currDragMoveMethod.SetTheBindEquipment(t_equipment);
                    t_tempBool = IsCanMatchByMatchModel(t_theMatchModelName, t_equipment);
                    if (t_tempBool)
                    {
                        // The result is true only if the matched lift transfer has at least one
                        // interface whose neighbour is still unselected. Each such interface is
                        // saved as a direction owned by the matched unit.
                        t_tempBool = false;
                        for (int i = 0; i < _dragMoveManager._implictMatchFunc._MatchEquipment.interfaces.Length; i++)
                        {
                            if (_dragMoveManager._implictMatchFunc._MatchEquipment.interfaces[i].linkInterface != null
                                && _dragMoveManager._implictMatchFunc._MatchEquipment.interfaces[i].linkInterface.selfModel._IsSelected == false)
                            {
                                SaveTheInterface(ref t_moveDirNum, _dragMoveManager._implictMatchFunc._MatchEquipment.interfaces[i], i);
                                t_tempBool = true;
                            }
                        }
                    }
                    break;
            }

            return t_tempBool;
        }

        // 通过模型名匹配接口
        private bool IsCanMatchByMatchModel(string t_matchName, BaseEquipment t_equipment)
        {
            // Starts an implicit match for the model name with _currDragMoveMethod and tests it
            // once at the unit's position. Callers read the found unit from
            // _implictMatchFunc._MatchEquipment afterwards.
            _dragMoveManager._implictMatchFunc.OnStartDragMove(t_matchName, _currDragMoveMethod);
            return _dragMoveManager._implictMatchFunc.OnUpdateDragMove_UnMatch(t_equipment.selfObj.transform.position);
        }

        // 选择物体
        public override void Event_OnClickSelectedTheMotionEquipment(object t_obj)
        {
            if (_isCanEditorThePath == false) return;

            if (_currSelectedMotionPathIndex < 0)
            {
                SepLog.Log(LogCategory.Warning, "请先选中要编辑的路径再选择运动设备！");
                return;
            }

            BaseEquipment t_equipment = (BaseEquipment) t_obj;
            if (t_equipment._ModelType == ModelType.Ceiling)
            {
                return;
            }

            // Each click starts over: selections are cleared, arrows hidden and the path reset
            // before the walk begins at the clicked unit.
            _equipmentManager.ResetTheSelectedModels();
            ResetTheMotionDirObj(0);

            if (_motionPaths[_currSelectedMotionPathIndex]._PathModels.Count > 0)
            {
                _motionPaths[_currSelectedMotionPathIndex].ResetTheMotionPath();
            }

            if (t_equipment._EquipmentData._Name == "货架")
            {
                AddShelvesToMotionPath_OutGoods(t_equipment);
                return;
            }

            LoopAddTheModelToMotionPath(t_equipment);
        }

        // 选择循环方向
        private void Event_OnClickSelecteTheLoopDir(int t_btnIndex)
        {
            // t_btnIndex is a direction slot, coming from an arrow click, or 0 when the step had a
            // single direction.
            if (_interfacesDir[t_btnIndex] == null)
            {
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(_tempEquipment);
                // The walk goes on from the matched unit; this direction has no link to follow.
                LoopAddTheModelToMotionPath(_dragMoveManager._implictMatchFunc._MatchEquipment);
                return;
            }
            else if (_equipmentManager.IsTheSameModel(_interfacesDir[t_btnIndex].selfModel, _tempEquipment))
            {
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(_tempEquipment,
                    _interfacesDir[t_btnIndex].interfaceTrans, _interfacesIndex[t_btnIndex]);
                if (_interfacesDir[t_btnIndex].linkInterface.selfModel._EquipmentData._Name == "货架")
                {
                    AddShelvesToMotionPath_IntoGoods(_interfacesDir[t_btnIndex].linkInterface.selfModel);
                    return;
                }
            }
            else if (_interfacesDir[t_btnIndex].selfModel._EquipmentData._Name == "货架")
            {
                _motionPaths[_currSelectedMotionPathIndex].Call_ReplaceTheTargetNode(
                    _interfacesDir[t_btnIndex].interfaceTrans,
                    _interfacesIndex[t_btnIndex], 0);
            }
            else
            {
                // Otherwise the direction belongs to the matched lift transfer. The waiting unit
                // is added plainly, then the lift transfer is marked selected and added at the
                // chosen interface.
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(_tempEquipment);
                
                _equipmentManager.AddTheSelectedEquipment(_dragMoveManager._implictMatchFunc._MatchEquipment);
                _motionPaths[_currSelectedMotionPathIndex].Call_AddNewModel(
                    _dragMoveManager._implictMatchFunc._MatchEquipment,
                    _interfacesDir[t_btnIndex].interfaceTrans, _interfacesIndex[t_btnIndex]);
            }
            // Every branch that does not return continues the walk from the chosen interface's
            // neighbour.
            LoopAddTheModelToMotionPath(_interfacesDir[t_btnIndex].linkInterface.selfModel);
        }
    }
}
