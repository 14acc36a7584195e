/*
 * Snaps a selected entity's interfaces onto free interfaces of entities whose SelfMatchType
 * matches EntMatchType.Interface, with a height tolerance taken from the selected model's size.
 * Preparation looks up the selected TransformComponent, sets _matchHeight and then runs the base
 * preparation, which removes the selected entity's links and gathers targets with spare
 * MaxMatchNum capacity. During the drag, OnCalculateTheNewDragVec3 either finds a pair, rotates
 * and offsets the drag onto it and links both sides in advance, or re-checks an earlier snap.
 * OnAutoBind links further pairs once the drag ends; links on the selected side are appended to
 * its list, while target links fill the matched slot.
 */
using UnityEngine;
using PubEnum;

namespace ECS.AdsorptionFuncs
{
    /// <summary>
    /// 两物体平面中点到 接口点匹配方式 超过高度不再吸附
    /// 物体只要一个接口一个点（这一个点在地面）
    /// </summary>
    public class VerticalCenterToPosMatch_Ads : SpecialMatch_Adsorption
    {

        private InteractionsSystem _interactionsSystem; //交互系统
        /// <summary>
        /// Component of the selected entity, set in each preparation and read for its model size.
        /// </summary>
        private TransformComponent t_selectedTransC;

        /// <summary>
        /// 选中物体的吸附接口的索引
        /// </summary>
        protected int _selectedInterfaceIndex;
        /// <summary>
        /// 未选中物体的吸附接口的索引
        /// </summary>
        protected int _unselectedInterfaceIndex;

        /// <summary>
        /// Largest vertical gap allowed between paired interfaces, recomputed on each preparation.
        /// </summary>
        float _matchHeight;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            base.OnInitialized(t_adsorptionS);
            _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
            // The entity's own match bits come from GlobalMath.ModifyBit; targets are recognised
            // by the Interface match type.
            _selfMatch = GlobalMath.ModifyBit(0, 8, 1);
            _targetMatch = (int)EntMatchType.Interface;
        }

        /// <summary>
        /// 开始进行匹配前
        /// </summary>
        public override bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            // A null entry ends preparation before any base step runs, so no links are removed.
            t_selectedTransC = _interactionsSystem.Entities[t_selected._AdsorptionComponent.Owner.ID];

            if (t_selectedTransC == null)
                return false;

            // Computed as half the model height minus 0.5. For example, a height of 3 gives 1.0,
            // while heights of 1 or less give 0 or below, which the strict less-than height test
            // never passes.
            _matchHeight = t_selectedTransC.GetTheModelsSize().y * 0.5f - 0.5f;

            // The base step runs last, so _matchHeight is already set when candidates are tested.
            return base.OnPreparatMatching(t_selected);
        }

        /// <summary>
        /// 检测引导线是否能吸附 能吸附的返回真
        /// </summary>
        public override bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            //如果已经路过一次了
            if (_isAttached)
            {


                Transform t_selectedTrans = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_selectedInterfaceIndex);
                Transform t_unselectedTrans = _tempUnSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_unselectedInterfaceIndex);

                // The parameter is reused to hold the selected interface's position after the
                // drag, no longer the drag centre.
                t_centerPos = t_selectedTrans.position + t_dragVec3;

                // Uses the same XZ radius of 0.3 as the search, with the height limit derived from
                // the model.
                _isAttached = IsMatchOfDistanceAndHight(t_centerPos, t_unselectedTrans.position, _matchHeight, 0.3f);

                //仍然匹配则保持吸附，否则断开
                if (_isAttached)
                {
                    // All three axes are zeroed here, so the snapped entity stays fully still.
                    t_dragVec3 = Vector3.zero;
                    t_angle = 0;
                }
                else
                {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect(_tempSelectedAds, _tempUnSelectedAds);

                    // The negated total rotation lets the caller undo the snap's turn, and the
                    // accumulator is reset.
                    t_angle = -_adsorptionSystem._rotateAngle;
                    _adsorptionSystem._rotateAngle = 0;
                }

                return true;
            }

            //开始检查
            t_dragVec3 = t_targetPos - t_centerPos;
            // The incoming drag has just been replaced by the target minus the centre, so pairs
            // are tested where the pointer would put the entity.
            if (IsCanAttachByCheck(t_dragVec3))
            {
                Transform t_selectedTrans = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_selectedInterfaceIndex);
                Transform t_unselectedTrans = _tempUnSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_unselectedInterfaceIndex);


                //获取对应的接口朝向进行修正
                t_angle = GetTheRotateAngleOfAttach(t_selectedTrans.forward, t_unselectedTrans);

                //旋转中心到选中吸附的向量
                Vector3 t_SeToSE = t_selectedTrans.position - t_centerPos;

                ///把选中物的向量进行根据世界Y轴旋转
                t_SeToSE = Quaternion.AngleAxis(t_angle, Vector3.up) * t_SeToSE;

                // Rotates the selected interface about the centre around world Y and returns it to
                // world space before measuring.
                t_SeToSE += t_centerPos;

                //获取被选中吸附点的位置和主物体吸附点的位置的向量用以表示最短移动距离

                t_dragVec3 = t_unselectedTrans.position - t_SeToSE;
                // Vertical movement is dropped, so the snap only shifts the entity horizontally.
                t_dragVec3.y = 0;

                // Summed so that a later break can undo the rotation.
                _adsorptionSystem._rotateAngle += t_angle;

                //把吸附关系提前post
                _tempSelectedAds._InterfaceLinkedID.Add(_tempUnSelectedAds._AdsorptionComponent.Owner.ID);
                // The selected side appends the partner ID, so its list grows with each link,
                // while the partner's slot at the matched index is overwritten.
                _tempUnSelectedAds._InterfaceLinkedID[_unselectedInterfaceIndex] = _tempSelectedAds._AdsorptionComponent.Owner.ID;
                _isAttached = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 进行自动绑定
        /// </summary>
        public override void OnAutoBind()
        {
            // Cleared first, so a later OnOverMatching without a new snap does nothing.
            _isAttached = false;
            {
                Transform t_selectedTrans;  //选中的transform
                Transform t_waitTrans;

                // Runs over every child of InterfaceRoot and uses current positions, with no drag
                // offset and no free-slot test on the selected side.
                for (int i = 0; i < _tempSelectedAds._AdsorptionComponent.InterfaceRoot.childCount; i++)
                {
                    t_selectedTrans = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(i);
                    foreach (AdsorptionSystem.AdsorptionInfo t_waitInfo in _waitCheckInfos)
                    {
                        //Owner.ID为最后一个值表示没连接
                        for (int j = 0; j < t_waitInfo._AdsorptionComponent.InterfaceNum; j++)
                        {
                            if (t_waitInfo._InterfaceLinkedID[j] == GlobalData.MaxEntity)
                            {
                                t_waitTrans = t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j);

                                if (IsCanAttachTo(t_selectedTrans.position, t_selectedTrans.forward,
                                    t_waitTrans.position, t_waitTrans.forward, _matchHeight))
                                {
                                    _tempSelectedAds._InterfaceLinkedID.Add(t_waitInfo._AdsorptionComponent.Owner.ID);
                                    t_waitInfo._InterfaceLinkedID[j] = _tempSelectedAds._AdsorptionComponent.Owner.ID;
                                    // Leaves only the target's interface loop, so one selected
                                    // interface can still link to one slot in each other
                                    // candidate, and each link appends another ID to the selected
                                    // list.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 只更新未被交互监听后的吸附信息
        /// </summary>
        protected override void UpdateTheWaitLinkInfos()
        {
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface(_tempSelectedAds);

            foreach (AdsorptionSystem.AdsorptionInfo t_adsorption in _adsorptionSystem.entitys.Values)
            {
                // Uses the same filter as the base version.
                if ((GlobalMath.IsMatchByBit(t_adsorption._AdsorptionComponent.SelfMatchType, _targetMatch)) &&
                        t_adsorption._InterfaceLinkedID.Count < t_adsorption._AdsorptionComponent.MaxMatchNum)
                {
                    _waitCheckInfos.Add(t_adsorption);
                }
            }


        }

        #region 吸附匹配算法相关
        /// <summary>
        /// 检查吸附操作是否能成功
        /// </summary>
        private bool IsCanAttachByCheck(Vector3 t_dragVec3)
        {
            bool t_isResult = false;

            {
                Transform t_selectedTrans;  //选中的transform
                Transform t_waitTrans;

                // The first matching pair in child, candidate and slot order is taken;
                // _tempSelectedAds stays the prepared entity.
                for (int i = 0; i < _tempSelectedAds._AdsorptionComponent.InterfaceRoot.childCount; i++)
                {
                    t_selectedTrans = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(i);
                    foreach (AdsorptionSystem.AdsorptionInfo t_waitInfo in _waitCheckInfos)
                    {
                        //Owner.ID为最后一个值表示没连接
                        for (int j = 0; j < t_waitInfo._AdsorptionComponent.InterfaceNum; j++)
                        {
                            if (t_waitInfo._InterfaceLinkedID[j] == GlobalData.MaxEntity)
                            {
                                t_waitTrans = t_waitInfo._AdsorptionComponent.InterfaceRoot.GetChild(j);

                                // The drag is added only to the selected side; the target is
                                // tested where it stands.
                                t_isResult = IsCanAttachTo(t_selectedTrans.position + t_dragVec3, t_selectedTrans.forward,
                                    t_waitTrans.position, t_waitTrans.forward, _matchHeight);

                                if (t_isResult)
                                {
                                    // The indices and partner are stored for the re-check and the
                                    // linking in OnCalculateTheNewDragVec3.
                                    _selectedInterfaceIndex = i;
                                    _unselectedInterfaceIndex = j;
                                    _tempUnSelectedAds = t_waitInfo;
                                    return t_isResult;
                                }
                            }
                        }
                    }
                }
            }


            return t_isResult;
        }

        private bool IsCanAttachTo(Vector3 t_selectedPos, Vector3 t_selectedDir, Vector3 t_unselectedPos, Vector3 t_unselectedDir, float t_matchHight)
        {
            // All three must hold: an XZ value under 0.3, a height gap under t_matchHight, and
            // interfaces facing opposite ways.
            return CheckTheInterfaceDistanceIsMatch(t_unselectedPos,
                    t_selectedPos, 0.3f) && CheckTheInterfaceHighDistanceIsMatch(t_unselectedPos,
                    t_selectedPos) < t_matchHight && CheckTheInterfaceForwardIsMatch(t_selectedDir, t_unselectedDir);
        }

        /// <summary>
        /// 检查上下能接口朝向是否匹配  超过97%即认为是匹配的 匹配返回真 反正返回False
        /// </summary>
        private bool CheckTheInterfaceForwardIsMatch(Vector3 t_selectedDir, Vector3 t_unselectedDir)
        {
            // The directions are unit length, so a dot above 0.97 means the selected interface
            // points within about 14 degrees of the reverse of the target's.
            return Vector3.Dot(t_selectedDir, -t_unselectedDir) > 0.97f;
        }
        /// <summary>
        /// 获取物体的接口的转向角度
        /// </summary>
        private int GetTheRotateAngleOfAttach(Vector3 t_selectedDir, Transform _UnselectedObj)
        {
            //当前接口与当前物体中心的横向量
            t_selectedDir.y = 0;
            // Both directions are flattened to the XZ plane with the partner's negated, so the
            // result is the yaw that turns the selected interface to face it, rounded to whole
            // degrees.
            Vector3 t_OtherForward = -_UnselectedObj.forward;
            t_OtherForward.y = 0;

            //把横向量根据世界Y轴旋转相应的角度与另一接口相匹配
            return Mathf.RoundToInt(Vector3.SignedAngle(t_selectedDir, t_OtherForward, Vector3.up));
        }
        #endregion
    }
}
