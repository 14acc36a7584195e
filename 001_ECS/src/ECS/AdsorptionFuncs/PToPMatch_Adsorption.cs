/*
 * Snaps a dragged group of entities onto free attachment points, called interfaces, of other
 * entities by pairing the child transforms of each InterfaceRoot. OnPreparatMatching fills two
 * candidate lists: moving candidates go into _selectedInfos and stationary ones into
 * _waitCheckInfos. It also resets the shared _rotateAngle on the AdsorptionSystem and returns
 * false when either list is empty. During a drag, OnCalculateTheNewDragVec3 either finds a pair
 * and rewrites the drag offset and rotation, or checks that an earlier snap still holds and undoes
 * it otherwise. OnOverMatching then links further aligned pairs through OnAutoBind, storing each
 * partner's entity ID in a link slot, with GlobalData.MaxEntity marking a free slot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ECS.AdsorptionFuncs
{
    /// <summary>
    /// 点对点的匹配方式
    /// </summary>
    public class PToPMatch_Adsorption : IBaseMatch_Adsorption
    {
        /// <summary>
        /// Shared system whose entity table, link lists and cumulative _rotateAngle this matcher
        /// reads and writes.
        /// </summary>
        private AdsorptionSystem _adsorptionSystem;    //吸附组件系统
        /// <summary>
        /// Supplies the current selection; only the parameterless preparation path reads it.
        /// </summary>
        private InteractionsSystem _interactionsSystem; //交互组件系统

        /// <summary>
        /// Entities that may receive a snap; each appears at most once per preparation because the
        /// filling loops break after the first free interface.
        /// </summary>
        private List<AdsorptionSystem.AdsorptionInfo> _waitCheckInfos; //等待检测的实体信息
        /// <summary>
        /// Entities that move with the drag; each had at least one free interface when it was
        /// added, except t_selected on the single-entity path.
        /// </summary>
        private List<AdsorptionSystem.AdsorptionInfo> _selectedInfos;  //可移动实体信息

        /// <summary>
        /// Set once a pair is snapped and linked; it switches OnCalculateTheNewDragVec3 from
        /// searching to re-checking and makes OnOverMatching run OnAutoBind.
        /// </summary>
        private bool _isAttached;   //表示是否在匹配过程中吸附了

        /// <summary>
        /// 临时选中的物体的吸附组件容器
        /// </summary>
        private AdsorptionSystem.AdsorptionInfo _tempSelectedAds;
        /// <summary>
        /// 选中物体的吸附接口的索引
        /// </summary>
        private int _tempSelectedIndex;
        /// <summary>
        /// 临时未选中的物体的吸附组件容器
        /// </summary>
        private AdsorptionSystem.AdsorptionInfo _tempUnSelectedAds;
        /// <summary>
        /// 未选中物体的吸附接口的索引
        /// </summary>
        private int _tempUnSelectedIndex;

        /// <summary>
        /// 初始化时获取吸附系统实例
        /// </summary>
        public void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            // These are initial capacities only; the lists grow if more entities qualify.
            _waitCheckInfos = new List<AdsorptionSystem.AdsorptionInfo>(100);
            _selectedInfos = new List<AdsorptionSystem.AdsorptionInfo>(50);
            _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
            _adsorptionSystem = t_adsorptionS;
        }

        /// <summary>
        /// 开始进行匹配前
        /// </summary>
        public bool OnPreparatMatching()
        {
            // Both lists are rebuilt on every preparation, so candidates from a previous drag
            // never take part.
            _selectedInfos.Clear();
            _waitCheckInfos.Clear();

            // Runs before the emptiness test below because it both breaks links to unselected
            // entities and fills the two lists.
            UpdateTheUnconnectedInterfaces();
            // The cumulative rotation starts at zero, so a later undo that negates _rotateAngle
            // reverses only the rotation applied during this drag.
            _adsorptionSystem._rotateAngle = 0;
            _isAttached = false;

            //其中一个类型数量为0，都匹配不了
            if (_waitCheckInfos.Count == 0 || _selectedInfos.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 开始进行匹配前
        /// </summary>
        public bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            // Reset before the early return, so a rejected selection never leaves an earlier snap
            // state active.
            _isAttached = false;
            //自己不支持点对点匹配直接不进入匹配的循环
            if (!GlobalMath.IsMatchByBit(t_selected._AdsorptionComponent.SelfMatchType, (int)PubEnum.EntMatchType.Interface))
                return false;

            _selectedInfos.Clear();
            _waitCheckInfos.Clear();

            // Unlike the parameterless path, this one drops every link of t_selected and ignores
            // layer and selection state when collecting targets.
            UpdateTheUnconnectedInterfaces_UnLayer(t_selected);
            _adsorptionSystem._rotateAngle = 0;

            //其中一个类型数量为0，都匹配不了
            if (_waitCheckInfos.Count == 0 || _selectedInfos.Count == 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 检测引导线是否能吸附 能吸附的返回真
        /// </summary>
        public bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            //如果已经路过一次了
            if (_isAttached)
            {
                // The re-check compares the drag centre with the target position, not the two
                // interfaces, using the same XZ limit of 0.3 and height limit of 1.0.
                _isAttached = CheckTheInterfaceDistanceIsMatch(t_centerPos, t_targetPos);
                if (_isAttached)
                {
                    // Zeroing x and z holds the snapped group in place while the pointer stays
                    // near; y keeps the value passed in.
                    t_dragVec3.x = 0;
                    t_dragVec3.z = 0;
                    t_angle = 0;
                }
                else
                {
                    // Leaving the snap range breaks the link that was written in advance between
                    // the two entities.
                    _adsorptionSystem.Call_SetInterfaceToDisconnect(_tempSelectedAds, _tempUnSelectedAds);

                    // Returns the negated total rotation so the caller can turn the group back.
                    // For example, a snap that rotated 90 yields -90 here, and the accumulator
                    // goes back to 0.
                    t_angle = -_adsorptionSystem._rotateAngle;
                    _adsorptionSystem._rotateAngle = 0;
                }

                // Returns true in both branches, because the caller always receives a changed drag
                // or angle.
                return true;
            }

            //开始检查
            if (IsCanAttachByCheck(ref _tempSelectedAds, ref _tempSelectedIndex, t_dragVec3, ref _tempUnSelectedAds, ref _tempUnSelectedIndex))
            {
                // On success the ref fields hold the pair. Children are fetched by interface
                // index, so the code assumes InterfaceRoot child order matches the
                // _InterfaceLinkedID order.
                Transform t_selectedObj = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_tempSelectedIndex);
                Transform t_adsObj = _tempUnSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_tempUnSelectedIndex);

                //获取对应的接口朝向进行修正
                t_angle = GetTheRotateAngleOfAttach(t_selectedObj, t_adsObj);

                //旋转中心到选中吸附的向量
                Vector3 t_SeToSE = t_selectedObj.position - t_centerPos;

                ///把选中物的向量进行根据世界Y轴旋转
                t_SeToSE = Quaternion.AngleAxis(t_angle, Vector3.up) * t_SeToSE;

                // The selected interface is rotated about the drag centre by t_angle around world
                // Y, then shifted back to world space. For example, centre (0,0,0), interface at
                // (1,0,0) and angle 90 give (0,0,-1).
                t_SeToSE += t_centerPos;

                //获取被选中吸附点的位置和主物体吸附点的位置的向量用以表示最短移动距离

                t_dragVec3.x = t_adsObj.position.x - t_SeToSE.x;
                // The drag becomes the XZ offset that lands the rotated selected interface exactly
                // on the target interface; the y of t_dragVec3 keeps its incoming value.
                t_dragVec3.z = t_adsObj.position.z - t_SeToSE.z;



                // Accumulated so that a later disconnect can undo every rotation applied during
                // this drag.
                _adsorptionSystem._rotateAngle += t_angle;

                //把吸附关系提前post
                _tempSelectedAds._InterfaceLinkedID[_tempSelectedIndex] = _tempUnSelectedAds._AdsorptionComponent.Owner.ID;
                // Links are written both ways before the drop is confirmed, so OnAutoBind and
                // later scans see both slots as taken.
                _tempUnSelectedAds._InterfaceLinkedID[_tempUnSelectedIndex] = _tempSelectedAds._AdsorptionComponent.Owner.ID;
                // From now on, calls only re-check this snap instead of searching again.
                _isAttached = true;
                return true;
            }

            // With no pair in range, the caller's drag and angle are left unchanged.
            return false;
        }

        /// <summary>
        /// 进行自动绑定
        /// </summary>
        public void OnAutoBind()
        {
            // Holds only the result of the latest pair test.
            bool t_isAdsorbed = false;

            foreach (AdsorptionSystem.AdsorptionInfo t_selectedInfo in _selectedInfos)
            {
                for (int i = 0; i < t_selectedInfo._AdsorptionComponent.InterfaceNum; i++)
                {
                    // Only free slots of moving entities are considered; a value of MaxEntity
                    // marks a slot as free.
                    if (t_selectedInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                    {
                        foreach (AdsorptionSystem.AdsorptionInfo t_waitInfo in _waitCheckInfos)
                        {
                            for (int j = 0; j < t_waitInfo._AdsorptionComponent.InterfaceNum; j++)
                            {
                                // The selected slot is tested again because an earlier pass of
                                // this loop may have just linked it, which stops one interface
                                // from binding to several partners.
                                if (t_waitInfo._InterfaceLinkedID[j] == GlobalData.MaxEntity &&
                                    t_selectedInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                                {
                                    // If either side's InterfaceType has its low bit clear,
                                    // interfaces facing either way along the same axis are
                                    // accepted; otherwise they must face each other.
                                    if (IsByteEven(t_selectedInfo._AdsorptionComponent.InterfaceType) ||
                                        IsByteEven(t_waitInfo._AdsorptionComponent.InterfaceType))
                                    {
                                        t_isAdsorbed = IsCanAttachTo_Bidirectional(
                                            t_selectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(i),
                                            t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j));
                                    }
                                    else
                                    {
                                        t_isAdsorbed = IsCanAttachTo(
                                            t_selectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(i),
                                            t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j));
                                    }

                                    if (t_isAdsorbed)
                                    {
                                        // No drag offset is applied here, so pairs are tested at
                                        // their current, dropped positions.
                                        t_selectedInfo._InterfaceLinkedID[i] = t_waitInfo._AdsorptionComponent.Owner.ID;
                                        t_waitInfo._InterfaceLinkedID[j] = t_selectedInfo._AdsorptionComponent.Owner.ID;

                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 结束匹配
        /// </summary>
        public bool OnOverMatching()
        {
            // Auto-binding runs only after a snap happened during the drag; without a snap nothing
            // is linked and false is returned.
            if (_isAttached)
            {
                OnAutoBind();
                return true;
            }
            return _isAttached;
        }

        /// <summary>
        /// 获取在吸附系统的组件没有链接上接口的实体容器
        /// </summary>
        private void UpdateTheUnconnectedInterfaces()
        {
            // _selectedInfos is not cleared here; the caller clears both lists first.
            _waitCheckInfos.Clear();

            //对于所有连接着交互选定物的全部断开生成可自由移动的物体的数组
            foreach (TransformComponent t_SelectedEntity in _interactionsSystem.selectedEntities.Values)
            {
                AdsorptionSystem.AdsorptionInfo t_adsorption = null;
                // Selected entities without adsorption info are skipped.
                if (_adsorptionSystem.entitys.TryGetValue(t_SelectedEntity.Owner.ID, out t_adsorption))
                {
                    //强制断开连接
                    for (int i = t_adsorption._InterfaceLinkedID.Count - 1; i >= 0; i--)
                    {
                        //没有被系统选中
                        if (t_adsorption._InterfaceLinkedID[i] < GlobalData.MaxEntity)
                        {
                            // Runs backwards over the link list and treats IDs below MaxEntity as
                            // real links. Links to other selected entities are kept; only links to
                            // entities outside the selection are broken.
                            if (!_interactionsSystem.selectedEntities.ContainsKey(t_adsorption._InterfaceLinkedID[i]))
                            {
                                _adsorptionSystem.Call_SetInterfaceToDisconnect(t_adsorption, t_adsorption._InterfaceLinkedID[i]);
                            }
                        }
                    }

                    //只有可自由移动的才添加到可移动的数组中
                    if (GlobalMath.IsMatchByBit(t_adsorption._AdsorptionComponent.SelfMatchType,
                        (int)PubEnum.EntMatchType.Interface))
                    {
                        //有一个接口可以匹配即认为这个实体可以自由匹配
                        for (int i = t_adsorption._AdsorptionComponent.InterfaceNum - 1; i >= 0; i--)
                        {
                            // Checked after the disconnects above, so an interface freed a moment
                            // ago already counts as free.
                            if (t_adsorption._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                            {
                                // Added once, on the first free interface found from the highest
                                // index down.
                                _selectedInfos.Add(t_adsorption);
                                break;
                            }
                        }
                    }

                }
            }

            //获取没有链接物体的接口实体容器
            foreach (AdsorptionSystem.AdsorptionInfo t_adsorption in _adsorptionSystem.entitys.Values)
            {
                //位于可见层且有接口存在则可以添加
                if (t_adsorption._AdsorptionComponent.InterfaceType != 0 &&
                    t_adsorption._AdsorptionComponent.Owner.ModelTrans.gameObject.layer ==
                     _adsorptionSystem.modelLayer)
                {
                    //有一个接口可以匹配即认为这个实体可以自由匹配
                    for (int i = 0; i < t_adsorption._AdsorptionComponent.InterfaceNum; i++)
                    {
                        // A target needs a non-zero InterfaceType, a model on the system's
                        // modelLayer and at least one free interface.
                        if (t_adsorption._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                        {
                            _waitCheckInfos.Add(t_adsorption);
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 只更新未被交互监听后的吸附信息
        /// </summary>
        private void UpdateTheUnconnectedInterfaces_UnLayer(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            //对于所有连接着交互选定物的全部断开生成可自由移动的物体的数组
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface(t_selected);
            // t_selected becomes the only moving candidate; it is added without checking for a
            // free interface.
            this._selectedInfos.Add(t_selected);

            //获取没有链接物体的接口实体容器
            foreach (AdsorptionSystem.AdsorptionInfo t_adsorption in _adsorptionSystem.entitys.Values)
            {
                // Every other entity with a free interface becomes a target, whatever its layer or
                // InterfaceType.
                if (t_adsorption._AdsorptionComponent.Owner.ID != t_selected._AdsorptionComponent.Owner.ID)
                {
                    //有一个接口可以匹配即认为这个实体可以自由匹配
                    for (int i = 0; i < t_adsorption._AdsorptionComponent.InterfaceNum; i++)
                    {
                        if (t_adsorption._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                        {
                            _waitCheckInfos.Add(t_adsorption);
                            break;
                        }
                    }
                }
            }


        }


        /// <summary>
        /// 获取物体的接口的转向角度
        /// </summary>
        /// <returns>The rotate angle of attach.</returns>
        /// <param name="_selectedObj">Selected interface.</param>
        /// <param name="_UnselectedObj">Unselected interface.</param>
        private int GetTheRotateAngleOfAttach(Transform _selectedObj, Transform _UnselectedObj)
        {
            //当前接口与当前物体中心的横向量
            Vector3 t_selfForward = _selectedObj.forward;
            // Both directions are flattened onto the XZ plane, so only yaw is compared.
            t_selfForward.y = 0;
            // Negated because a matching partner faces the opposite way. For example, selected
            // forward (0,0,1) and partner forward (1,0,0) give a target of (-1,0,0) and a result
            // of -90.
            Vector3 t_OtherForward = -_UnselectedObj.forward;
            t_OtherForward.y = 0;

            //把横向量根据世界Y轴旋转相应的角度与另一接口相匹配
            return Mathf.RoundToInt(Vector3.SignedAngle(t_selfForward, t_OtherForward, Vector3.up));
        }

        /// <summary>
        /// 检查吸附操作是否能成功
        /// </summary>
        private bool IsCanAttachByCheck(ref AdsorptionSystem.AdsorptionInfo _selectedObj, ref int _interfaceIndex,
                                               Vector3 t_dragVec3, ref AdsorptionSystem.AdsorptionInfo _UnselectedObj,
                                               ref int _otherInterfaceIndex)
        {
            // Stays false when no pair is found, which is what the final return reports.
            bool t_isResult = false;

            // The first matching pair in list and index order wins, and the search returns at
            // once.
            foreach (AdsorptionSystem.AdsorptionInfo t_selectedInfo in _selectedInfos)
            {
                //对于可移动的物体遍历它的接口进行符合计算 如果自己有挂载束 则使用 双向匹配模式
                if (IsByteEven(t_selectedInfo._AdsorptionComponent.InterfaceType))
                {
                    // For a moving entity with an even InterfaceType, every free interface is
                    // tried against every free target interface.
                    for (int i = 0; i < t_selectedInfo._AdsorptionComponent.InterfaceNum; i++)
                    {
                        if (t_selectedInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                        {
                            foreach (AdsorptionSystem.AdsorptionInfo t_waitInfo in _waitCheckInfos)
                            {
                                for (int j = 0; j < t_waitInfo._AdsorptionComponent.InterfaceNum; j++)
                                {
                                    if (t_waitInfo._InterfaceLinkedID[j] == GlobalData.MaxEntity)
                                    {
                                        // The selected interface is tested at its position shifted
                                        // by the pending drag.
                                        t_isResult = IsCanAttachTo(
                                               t_selectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(i), t_dragVec3,
                                               t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j));

                                        if (t_isResult)
                                        {
                                            _selectedObj = t_selectedInfo;
                                            _interfaceIndex = i;
                                            _UnselectedObj = t_waitInfo;
                                            _otherInterfaceIndex = j;

                                            return t_isResult;
                                        }

                                    }
                                }
                            }

                        }
                    }
                }
                //按正常匹配
                else
                {
                    for (int i = 0; i < t_selectedInfo._AdsorptionComponent.InterfaceNum; i++)
                    {
                        if (t_selectedInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                        {
                            foreach (AdsorptionSystem.AdsorptionInfo t_waitInfo in _waitCheckInfos)
                            {
                                //判断对方是否为双向模式
                                if (IsByteEven(t_waitInfo._AdsorptionComponent.InterfaceType))
                                {
                                    // For a target with an even InterfaceType, every free
                                    // interface pair is again tried.
                                    for (int j = 0; j < t_waitInfo._AdsorptionComponent.InterfaceNum; j++)
                                    {
                                        if (t_waitInfo._InterfaceLinkedID[j] == GlobalData.MaxEntity)
                                        {
                                            t_isResult = IsCanAttachTo(
                                               t_selectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(i), t_dragVec3,
                                               t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j));

                                            if (t_isResult)
                                            {
                                                _selectedObj = t_selectedInfo;
                                                _interfaceIndex = i;
                                                _UnselectedObj = t_waitInfo;
                                                _otherInterfaceIndex = j;

                                                return t_isResult;
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    // When both types are odd, interfaces split into halves by
                                    // index. A lower-half interface pairs only with the other
                                    // entity's upper half, and the reverse. For example, with 4
                                    // interfaces each, i 0–1 try j 2–3 and i 2–3 try j 0–1. With 3
                                    // interfaces, t_num is 1, so only index 0 counts as lower.
                                    int t_num = t_selectedInfo._AdsorptionComponent.InterfaceNum / 2;

                                    //上侧只能于对方的下侧连接 ，有侧只能于左侧连接
                                    if (i < t_num)
                                    {
                                        // t_num is reused to hold the target's half point.
                                        t_num = t_waitInfo._AdsorptionComponent.InterfaceNum / 2;

                                        for (int j = t_num; j < t_waitInfo._AdsorptionComponent.InterfaceNum; j++)
                                        {
                                            if (t_waitInfo._InterfaceLinkedID[j] == GlobalData.MaxEntity)
                                            {
                                                t_isResult = IsCanAttachTo(
                                                   t_selectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(i), t_dragVec3,
                                                   t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j));

                                                if (t_isResult)
                                                {
                                                    _selectedObj = t_selectedInfo;
                                                    _interfaceIndex = i;
                                                    _UnselectedObj = t_waitInfo;
                                                    _otherInterfaceIndex = j;

                                                    return t_isResult;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The same split is applied to the target; only its
                                        // indices below the half point are tried.
                                        t_num = t_waitInfo._AdsorptionComponent.InterfaceNum / 2;

                                        for (int j = 0; j < t_num; j++)
                                        {
                                            if (t_waitInfo._InterfaceLinkedID[j] == GlobalData.MaxEntity)
                                            {
                                                t_isResult = IsCanAttachTo(
                                                    t_selectedInfo._AdsorptionComponent.InterfaceRoot.GetChild(i), t_dragVec3,
                                                    t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j));

                                                if (t_isResult)
                                                {
                                                    _selectedObj = t_selectedInfo;
                                                    _interfaceIndex = i;
                                                    _UnselectedObj = t_waitInfo;
                                                    _otherInterfaceIndex = j;

                                                    return t_isResult;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only when no pair matched, so it returns false.
            return t_isResult;
        }

        /// <summary>
        /// Tests two interfaces at their current positions and requires them to face each other.
        /// </summary>
        private bool IsCanAttachTo(Transform t_interface1, Transform t_interface2)
        {
            return CheckTheInterfaceDistanceIsMatch(t_interface1.position,
                t_interface2.position) && CheckTheInterfaceForwardIsMatch(t_interface1, t_interface2);
        }
        /// <summary>
        /// Uses the same distance test but accepts interfaces facing the same way or opposite ways.
        /// </summary>
        private bool IsCanAttachTo_Bidirectional(Transform t_interface1, Transform t_interface2)
        {
            return CheckTheInterfaceDistanceIsMatch(t_interface1.position,
                        t_interface2.position) && CheckTheInterfaceForwardIsMatch_Bidirectional(t_interface1, t_interface2);
        }

        /// <summary>
        /// Works like the two-transform test, but first shifts the first interface by the pending
        /// drag.
        /// </summary>
        private bool IsCanAttachTo(Transform t_interface1, Vector3 t_dragVec3, Transform t_interface2)
        {
            return CheckTheInterfaceDistanceIsMatch(t_interface1.position + t_dragVec3,
                             t_interface2.position) && CheckTheInterfaceForwardIsMatch(t_interface1, t_interface2);
        }
        /// <summary>
        /// Drag-shifted variant that uses the either-way facing test.
        /// </summary>
        private bool IsCanAttachTo_Bidirectional(Transform t_interface1, Vector3 t_dragVec3, Transform t_interface2)
        {
            return CheckTheInterfaceDistanceIsMatch(t_interface1.position + t_dragVec3,
                             t_interface2.position) && CheckTheInterfaceForwardIsMatch_Bidirectional(t_interface1, t_interface2);
        }
        /// <summary>
        /// 检查上下能接口朝向是否匹配 
        /// 双向模式为双向，接着模式超过97%即认为是匹配的 匹配返回真 反正返回False
        /// </summary>
        /// <param name="t_interface1"></param>
        /// <param name="t_interface2"></param>
        private bool CheckTheInterfaceForwardIsMatch(Transform t_interface1, Transform t_interface2)
        {
            // forward vectors are unit length, so a dot product above 0.97 means the second
            // interface points within about 14 degrees of the reverse of the first.
            return Vector3.Dot(-t_interface1.forward, t_interface2.forward) > 0.97f;
        }

        private bool CheckTheInterfaceForwardIsMatch_Bidirectional(Transform t_interface1, Transform t_interface2)
        {
            // The absolute value accepts both alignments: a dot near 1 (same way) or near -1
            // (opposite).
            return Mathf.Abs(Vector3.Dot(t_interface1.forward, t_interface2.forward)) > 0.97f;
        }

        /// <summary>
        /// 检查两个接口是否相匹配
        /// </summary>
        private bool CheckTheInterfaceDistanceIsMatch(Vector3 t_interface1Pos, Vector3 t_interface2Pos)
        {
            // Both conditions must hold: the horizontal value from
            // GlobalMath.CalculateDistanceSquareXZ is below 0.3 and the vertical gap is below 1.0.
            return GlobalMath.CalculateDistanceSquareXZ(t_interface1Pos,
                    t_interface2Pos) < 0.3f && CheckTheInterfaceHighDistanceIsMatch(t_interface1Pos,
                    t_interface2Pos) < 1.0f;
        }

        /// <summary>
        /// 检查接口间的高度距离是否匹配
        /// </summary>
        private float CheckTheInterfaceHighDistanceIsMatch(Vector3 t_interface1Pos, Vector3 t_interface2Pos)
        {
            // Takes the absolute difference of the heights, so argument order does not matter.
            return Mathf.Abs(t_interface1Pos.y - t_interface2Pos.y);
        }


        /// <summary>
        /// 检验数字是否为偶数（表示能双向移动） 暂时使用位运算直接检测最后一位
        /// </summary>
        /// <returns><c>true</c>, if byte even was ised, <c>false</c> otherwise.</returns>
        /// <param name="number">Number.</param>
        private bool IsByteEven(byte number)
        {
            // Tests only the lowest bit, so 0, 2 and 4 count as even and 1 and 3 as odd.
            return (number & 0x01) == 0;
        }
    }
}
