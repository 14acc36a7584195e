/*
 * Snaps interface points of dragged entities onto facing interface points of candidate entities,
 * turning the dragged group so that each pair points at each other. OnPreparatMatching() prepares
 * a multi-entity selection and drops links to unselected entities, while
 * OnPreparatMatching(selected) prepares one entity after removing its connections. On each drag
 * update, OnCalculateTheNewDragVec3 searches for the first matching pair, records it in the link
 * lists and returns the turn and offset. Once snapped, it holds the snap while it fits and undoes
 * the turn when it stops fitting, and OnAutoBind afterwards links free interfaces of the other
 * selected entities. In every _InterfaceLinkedID list, the first InterfaceNum entries are
 * per-interface slots holding a partner ID, or GlobalData.MaxEntity when free, and links made by
 * partners are appended after them.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.AdsorptionFuncs
{
    /// <summary>
    /// 正方体和正方体的匹配
    /// </summary>
    public class PosToVerticalCenterMatch_Ads : SpecialMatch_Adsorption
    {
        private InteractionsSystem _interactionsSystem;
        /// <summary>
        /// Dragged entities whose free interface slots are searched, one entry per entity.
        /// </summary>
        private List<AdsorptionSystem.AdsorptionInfo> _selectedInfos;
        /// <summary>
        /// Slot index of the dragged interface in the current snap.
        /// </summary>
        private int _interfaceIndex;
        /// <summary>
        /// Child index of the candidate's interface in the current snap.
        /// </summary>
        private int _tempUnSelectedInterfaceIndex;
        private int _tempUnSelectedDir;
        /// <summary>
        /// Height argument of the fit test for the current snap: half the candidate model's height
        /// minus 0.5.
        /// </summary>
        private float _matchHeight;
        public override void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            _waitCheckInfos = new List<AdsorptionSystem.AdsorptionInfo>(8);
            _adsorptionSystem = t_adsorptionS;

            _selectedInfos = new List<AdsorptionSystem.AdsorptionInfo>(20);
            _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
            // Single-entity matching requires the dragged entity to carry the Interface match
            // type.
            _selfMatch = (int)PubEnum.EntMatchType.Interface;
            _targetMatch = 0.ModifyBit(8, 1);
        }


        /// <summary>
        /// Multi-entity entry point: clears both lists and the rotation total, then returns false
        /// only when no selected entity has a free interface slot.
        /// </summary>
        public override bool OnPreparatMatching()
        {
            _waitCheckInfos.Clear();
            _selectedInfos.Clear();
            _adsorptionSystem._rotateAngle = 0;
            _isAttached = false;
            return UpdateTheUnconnectedInterfaces();
        }
        public override bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            _isAttached = false;
            if (!t_selected._AdsorptionComponent.SelfMatchType.IsMatchByBit(_selfMatch))
            {
                return false;
            }
            _waitCheckInfos.Clear();
            _selectedInfos.Clear();
            // The dragged entity becomes the only source of interfaces. UpdateTheWaitLinkInfos
            // reads it to remove its connections before gathering.
            _tempSelectedAds = t_selected;
            _selectedInfos.Add(t_selected);
            UpdateTheWaitLinkInfos();
            _adsorptionSystem._rotateAngle = 0;
            if (_waitCheckInfos.Count == 0)
            {
                return false;
            }
      
            return true;
        }
        public override bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3,ref int t_angle)
        {
            // While snapped, the stored pair is tested again with the dragged interface shifted by
            // the incoming drag. On a fit, the horizontal drag is cancelled so the entity stays
            // put. Otherwise the link is removed and the summed turn is returned negated.
            if(_isAttached)
            {
                var interfaceTem = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_interfaceIndex);
                var unInterfaceTem =_tempUnSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_tempUnSelectedInterfaceIndex);
                // 0.3 is the distance tolerance, the same one used during the first search.
                _isAttached = IsMatchOfDistanceAndHight(interfaceTem.position + t_dragVec3, unInterfaceTem.position, _matchHeight, 0.3f);
                if(_isAttached)
                {
                    t_dragVec3.x = 0;
                    t_dragVec3.z = 0;
                    t_angle= 0;
                } 
                else
                { 
                    _adsorptionSystem.Call_SetInterfaceToDisconnect(_tempSelectedAds, _tempUnSelectedAds);
                    t_angle = -_adsorptionSystem._rotateAngle;
                    _adsorptionSystem._rotateAngle = 0;
                }
                return true;
            }
            // Unsnapped case: the raw offset from the entity's centre to the pointer target is the
            // shift to test.
            t_dragVec3 = t_targetPos - t_centerPos;
         
            // On a hit, _tempSelectedAds, _tempUnSelectedAds, both interface indices and
            // _matchHeight describe the pair.
            if (IsCanAttachByCheck(ref _tempSelectedAds, t_dragVec3, ref _tempUnSelectedAds))
            {
                var interfaceTem = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_interfaceIndex);
                var unInterfaceTem =_tempUnSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_tempUnSelectedInterfaceIndex);

                // This is the turn that makes the dragged interface face against the candidate
                // interface's forward.
                t_angle = GetTheRotateAngleOfAttach(interfaceTem, unInterfaceTem.forward);
                // The interface is rotated about the entity's centre by that turn, so the drag
                // moves the rotated interface onto the candidate rather than the current one.
                // Example: an interface 1 unit along +x from the centre, turned 90 degrees, lands
                // 1 unit along -z. The drag is then the candidate's position minus that point.
                var newOwnCenterDir = interfaceTem.position - t_centerPos;
                var newInterfaceDir = Quaternion.AngleAxis(t_angle, Vector3.up) * newOwnCenterDir;
                newInterfaceDir += t_centerPos;

                t_dragVec3 = unInterfaceTem.position - newInterfaceDir;
                // Height is left unchanged; only x and z snap.
                t_dragVec3.y = 0;
                // The turn is summed so that detaching can reverse every turn made during the
                // drag.
                _adsorptionSystem._rotateAngle += t_angle;
                // The dragged side fills its slot, while the candidate side appends an entry that
                // counts toward its MaxMatchNum.
                _tempSelectedAds._InterfaceLinkedID[_interfaceIndex] = _tempUnSelectedAds._AdsorptionComponent.Owner.ID;
                _tempUnSelectedAds._InterfaceLinkedID.Add(_tempSelectedAds._AdsorptionComponent.Owner.ID);
                _isAttached = true;
                return true;
            }
            return false;
        }
 
        /// <summary>
        /// After a drop, each other entity in _selectedInfos gets at most one new link. Its free
        /// slots are tried in order against every interface of candidates below MaxMatchNum, at
        /// current positions with no drag offset, and the first fit is written on both sides.
        /// </summary>
        public override void OnAutoBind()
        { 
            _isAttached = false;
            float tempmatchH = 0;
            int j;
            bool isAttached = false;
            foreach (var unSelectedInfo in _selectedInfos)
            {
                if (unSelectedInfo._AdsorptionComponent.Owner.ID != _tempSelectedAds._AdsorptionComponent.Owner.ID)
                {
                   
                    for (int i = 0; (i < unSelectedInfo._AdsorptionComponent.InterfaceNum); i++)
                    {
                        if (unSelectedInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                        {
                            var interfaceTem = unSelectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(i);
                            foreach (var selectedInfo in _waitCheckInfos)
                            {
                                if (selectedInfo._InterfaceLinkedID.Count >= selectedInfo._AdsorptionComponent.MaxMatchNum)
                                    continue;
                                // Height argument for this candidate: half its model height minus
                                // 0.5, so a model 2 high gives 0.5.
                                tempmatchH =_interactionsSystem.Entities[selectedInfo._AdsorptionComponent.Owner.ID].GetTheModelsSize().y * 0.5f - 0.5f; 
                                for (j = 0; j < selectedInfo._AdsorptionComponent.InterfaceRoot.childCount; j++)
                                {
                                    var UnselectedInterfaceTem = selectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(j);
                                    if (IsCanAttachTo(interfaceTem, interfaceTem.position, UnselectedInterfaceTem.position, UnselectedInterfaceTem.forward, tempmatchH))
                                    {
                                        unSelectedInfo._InterfaceLinkedID[i] = selectedInfo._AdsorptionComponent.Owner.ID;
                                        selectedInfo._InterfaceLinkedID.Add(unSelectedInfo._AdsorptionComponent.Owner.ID);
                                        isAttached = true;
                                        break;
                                    }
                                }
                                if (isAttached)
                                    break;
                            }
                        }
                        // A bind ends this entity's slot loop, and the flag is cleared so the next
                        // entity is searched afresh.
                        if (isAttached)
                        { isAttached = false; 
                            break; 
                        } 
                    }

                }
            }
        } 
        /// <summary>
        /// Removes the dragged entity's connections, then gathers candidates below MaxMatchNum.
        /// Unlike multi-entity gathering, no model-layer filter is applied.
        /// </summary>
        protected override void UpdateTheWaitLinkInfos()
        {
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface(_tempSelectedAds);
            foreach (var item in _adsorptionSystem.entitys.Values)
            {
                if (item._AdsorptionComponent.SelfMatchType.IsMatchByBit(_targetMatch) && item._InterfaceLinkedID.Count < item._AdsorptionComponent.MaxMatchNum)
                    _waitCheckInfos.Add(item);
            }
        }
   
        /// <summary>
        /// Search order is dragged entity, then its free slots, then candidate, then candidate
        /// interface. The first pair that fits at the shifted position wins, so list order decides
        /// among several fits. Dragged interfaces are walked up to InterfaceNum, candidate
        /// interfaces up to the child count.
        /// </summary>
        private bool IsCanAttachByCheck(ref AdsorptionSystem.AdsorptionInfo _selectedInfo,Vector3 t_dragVec3,ref AdsorptionSystem.AdsorptionInfo _UnselectedInfo)
        {
            bool result = false;
            float tempMatchHeight = 0;
            int j; ;
            foreach (var selectedInfoTemp in _selectedInfos)
            {
                for (int i = 0; (i < selectedInfoTemp._AdsorptionComponent.InterfaceNum); i++)
                {
                    if (selectedInfoTemp._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                    {
                        foreach (var unSelectedInfo in _waitCheckInfos)
                        {
                            var interfaceTem = selectedInfoTemp._AdsorptionComponent.InterfaceRoot.GetChild(i);
                            // Height argument derived from the candidate model, as in OnAutoBind.
                            tempMatchHeight = _interactionsSystem.Entities[unSelectedInfo._AdsorptionComponent.Owner.ID].GetTheModelsSize().y * 0.5f - 0.5f;
                            for (j = 0; j < unSelectedInfo._AdsorptionComponent.InterfaceRoot.childCount; j++)
                            {
                                var unselectedTem = unSelectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(j);
                                result = IsCanAttachTo(interfaceTem, interfaceTem.position + t_dragVec3,
                                    unselectedTem.position, unselectedTem.forward, tempMatchHeight);
                                if (result)
                                {
                                    _selectedInfo = selectedInfoTemp;
                                    _interfaceIndex = i;
                                    _UnselectedInfo = unSelectedInfo;
                                    _tempUnSelectedInterfaceIndex = j;
                                    _matchHeight = tempMatchHeight;
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Signed yaw, rounded to whole degrees, from the flattened reverse of the interface's
        /// forward to the candidate's direction. Turning by it makes the two face each other. Only
        /// the dragged direction is flattened.
        /// </summary>
        private int GetTheRotateAngleOfAttach(Transform _selectedObj,Vector3 unselectedDir)
        {
            var selectedDir = -_selectedObj.forward;
            selectedDir.y = 0;
            return Mathf.RoundToInt(Vector3.SignedAngle(selectedDir, unselectedDir, Vector3.up));
        }
        /// <summary>
        /// For every selected entity with adsorption data, links to entities outside the selection
        /// are disconnected. Entities that pass IsMatchByBit(1) and still have a free slot are
        /// added once to _selectedInfos.
        /// </summary>
        private bool UpdateTheUnconnectedInterfaces()
        {
            foreach (var item in _interactionsSystem.selectedEntities.Values)
            {
                AdsorptionSystem.AdsorptionInfo info = null;
                if (_adsorptionSystem.entitys.TryGetValue(item.Owner.ID,out info))
                {
                    // Walking backwards keeps the remaining indices valid if a disconnect removes
                    // entries. Values at or above MaxEntity mark free slots and are skipped.
                    for (int i = info._InterfaceLinkedID.Count - 1; i >= 0; i--)
                    {
                        if (info._InterfaceLinkedID[i] < GlobalData.MaxEntity && !_interactionsSystem.selectedEntities.ContainsKey(info._InterfaceLinkedID[i]))
                        {
                            _adsorptionSystem.Call_SetInterfaceToDisconnect(info, info._InterfaceLinkedID[i]);
                        }
                    }
                    if (info._AdsorptionComponent.SelfMatchType.IsMatchByBit(1))
                    {
                        for (int i = info._AdsorptionComponent.InterfaceNum - 1; i >= 0; i--)
                        {
                            if (info._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                            {
                                _selectedInfos.Add(info);
                                break;

                            }
                        }
                    }
                }
            }
            // With no free dragged interface there is nothing to match, so candidates are not
            // gathered.
            if (_selectedInfos.Count == 0)
            {
                return false;
            }
            // Candidates must also sit on the system's model layer and have fewer link entries
            // than MaxMatchNum.
            foreach (var item in _adsorptionSystem.entitys.Values)
            {
                if (item._AdsorptionComponent.SelfMatchType.IsMatchByBit(_targetMatch) && item._AdsorptionComponent.Owner.ModelTrans.gameObject.layer == _adsorptionSystem.modelLayer && item._InterfaceLinkedID.Count < item._AdsorptionComponent.MaxMatchNum)
                    _waitCheckInfos.Add(item);
            }

            // Returns true even when no candidate qualifies.
            return true;
        }
        /// <summary>
        /// Gathers candidates without the layer filter, then frees every slot of t_selected along
        /// with the partner's entry pointing back at it, and adds t_selected as the source of
        /// interfaces. canNoConnet is set in both branches, so false is returned only when there
        /// are no candidates or InterfaceNum is zero.
        /// </summary>
        private bool UpdateTheUnconnectedInterfaces_UnLayer(AdsorptionSystem.AdsorptionInfo t_selected )
        {
            _waitCheckInfos.Clear();
            foreach (var item in _adsorptionSystem.entitys.Values)
            {
                if (item._AdsorptionComponent.SelfMatchType.IsMatchByBit(_targetMatch) && item._InterfaceLinkedID.Count < item._AdsorptionComponent.MaxMatchNum)
                    _waitCheckInfos.Add(item);
            }
            if (_waitCheckInfos.Count == 0)
            {
                return false;
            }
            # region back
            AdsorptionSystem.AdsorptionInfo info = t_selected;
            bool canNoConnet = false;
            for (int i = 0; i < info._AdsorptionComponent.InterfaceNum; i++)
            {
                if (info._InterfaceLinkedID[i] < GlobalData.MaxEntity)
                {
                    AdsorptionSystem.AdsorptionInfo equip = null;
                    if (_adsorptionSystem.entitys.TryGetValue(info._InterfaceLinkedID[i], out equip))
                    {
                        for (int j = 0; j < equip._InterfaceLinkedID.Count; j++)
                        {
                            // On the partner, a matching slot entry is reset to MaxEntity and an
                            // appended entry is removed. Only the first match is touched.
                            if (equip._InterfaceLinkedID[j] == info._AdsorptionComponent.Owner.ID)
                            {
                                if (j < equip._AdsorptionComponent.InterfaceNum)
                                    equip._InterfaceLinkedID[j] = GlobalData.MaxEntity;
                                else
                                    equip._InterfaceLinkedID.RemoveAt(j);
                                break;
                            }
                        }
                    }
                    info._InterfaceLinkedID[i] = GlobalData.MaxEntity;
                    canNoConnet = true;
                }
                else
                {
                    canNoConnet = true;
                }
            }
            if (canNoConnet)
            {
                _selectedInfos.Add(t_selected);
            }
            else
            { return false; }
            #endregion
            return true;
        }
        /// <summary>
        /// A pair fits when the distance and height test passes with tolerance 0.3 and the
        /// interfaces face each other.
        /// </summary>
        private bool IsCanAttachTo(Transform t_interface1,Vector3 t_targetPos, Vector3 t_unselectedPos, Vector3 t_unselectedDir, float t_matchHight)
        {
            return IsMatchOfDistanceAndHight(t_targetPos, t_unselectedPos, t_matchHight, 0.3f) && CheckTheInterfaceForwardIsMatch(t_interface1, t_unselectedDir);
        } 
        private bool CheckTheInterfaceForwardIsMatch(Transform t_interface1, Vector3 t_unselectedDir)
        { 
            // The reversed forward of the dragged interface must lie within about 14 degrees of
            // the candidate's direction, since the arccosine of 0.97 for unit vectors is about
            // 14.1 degrees.
            return Vector3.Dot(-t_interface1.forward, t_unselectedDir) > 0.97f; 
        }
    }
}
