/*
 * Snaps free interfaces of selected models onto the side edges of models whose match type carries
 * the edge bit. Preparation fills _selectedInfos with selected models holding a free interface
 * slot and _waitCheckInfos with candidates below MaxMatchNum. The parameterless overload uses the
 * whole selection on one layer; the other uses a single model across layers. During the drag,
 * OnCalculateTheNewDragVec3 either searches for a first matching interface and candidate or
 * re-tests that pair and snaps it to the edge. OnOverMatching binds other free interfaces already
 * touching an edge and clears both lists, while CheckTheInterfaceDistanceIsMatch leaves
 * projections in _ProjectionLength for the snapping code.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ECS.AdsorptionFuncs
{
    public class PosToEdgeMatch_Adsorption : IBaseMatch_Adsorption
    {
        private AdsorptionSystem _adsorptionSystem;
        private InteractionsSystem _interactionsSystem;

        private List<AdsorptionSystem.AdsorptionInfo> _waitCheckInfos; //待检测的对象;
        private List<AdsorptionSystem.AdsorptionInfo> _selectedInfos; //当前激活的组件信息;

        protected int _targetMatch;

        private bool _isAttached = false;                            //被吸附剂后，当前件吸附件是否满足移动范围;
        protected Vector2 _ProjectionLength;                            //投影长度
        /// <summary>
        /// Scratch half extents of the target's edge zone, rewritten by every distance check.
        /// </summary>
        private Vector2 _rgvSizeRect;
        /// <summary>
        /// Transform components of the pair last tested; the search and auto-bind overwrite them.
        /// </summary>
        private TransformComponent _selectedTransC;
        private TransformComponent _unselectedTransC;

        private AdsorptionSystem.AdsorptionInfo _tempSelectedAds;       //当前匹配的激活方;
        private int _tempSelectedIndex;                                 //当前匹配的激活方的接口;

        private AdsorptionSystem.AdsorptionInfo _tempUnSelectedAds;     //当前匹配的待激活方;
        private int _tempUnSelectedIndex;                               //当前匹配的待激活方的接口;
        public void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            _waitCheckInfos = new List<AdsorptionSystem.AdsorptionInfo>(5);
            _selectedInfos = new List<AdsorptionSystem.AdsorptionInfo>(30);

            _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();

            // Candidates must carry the edge bit in their self match type.
            _targetMatch = GlobalMath.ModifyBit(0, (int)OverMatchType.Edge, 1);

            _adsorptionSystem = t_adsorptionS;
        }
        public bool OnPreparatMatching()
        {
            _waitCheckInfos.Clear();
            _selectedInfos.Clear();

            _adsorptionSystem._rotateAngle = 0;

            // Any earlier attachment is dropped before the lists are rebuilt.
            _isAttached = false;
            return UpdateTheUnconnectedInterfaces();
        }

        public bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            _waitCheckInfos.Clear();
            _selectedInfos.Clear();

            _adsorptionSystem._rotateAngle = 0;

            _isAttached = false;
            return UpdateTheUnconnectedInterfaces_UnLayer(t_selected);
        }

        public bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            if (_isAttached)
            {
                // Re-tests the same interface and target at the new drag position.
                t_dragVec3 = t_targetPos - t_centerPos;
                Transform _selectedInterface = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_tempSelectedIndex);
                _isAttached = CheckTheInterfaceDistanceIsMatch(_selectedTransC, _selectedInterface.position + t_dragVec3,
                    _selectedInterface.forward, _unselectedTransC);

                if (_isAttached)
                {
                    // Pushes the interface out to the edge on its side: for a target 2 wide x
                    // becomes -1 or 1, while the forward position follows the drag.
                    if (_ProjectionLength.x < 0)
                        _ProjectionLength.x = -_unselectedTransC.GetTheModelsSize().x * 0.5f;
                    else
                        _ProjectionLength.x = _unselectedTransC.GetTheModelsSize().x * 0.5f;

                    Transform _unselectedModel = _unselectedTransC.Owner.ModelTrans;
                    t_targetPos = _unselectedModel.position + _unselectedModel.forward * _ProjectionLength.y + _unselectedModel.right * _ProjectionLength.x;

                    // Only x and z are snapped; the drag keeps its own y.
                    t_dragVec3.x = t_targetPos.x - _selectedInterface.position.x;
                    t_dragVec3.z = t_targetPos.z - _selectedInterface.position.z;

                    t_angle = 0;
                }
                else
                {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect(_tempSelectedAds, _tempUnSelectedAds);

                    // Returns the negated total to undo the rotation, then resets it.
                    t_angle = -_adsorptionSystem._rotateAngle;
                    _adsorptionSystem._rotateAngle = 0;
                }

                return true;
            }

            t_dragVec3 = t_targetPos - t_centerPos;
            if (IsCanAttachByCheck(ref _tempSelectedAds, ref _tempSelectedIndex, t_dragVec3, ref _tempUnSelectedAds))
            {
                Transform _selectedInterface = _tempSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild(_tempSelectedIndex);
                Transform _unselectedModel = _unselectedTransC.Owner.ModelTrans;

                // Turn that makes the interface face across the target's right axis.
                t_angle = GetTheRotateAngleOfAttach(_selectedInterface, _unselectedModel);

                // Predicts the interface position after the turn about the center; an interface 1
                // along x rotated 90 about up ends 1 along -z.
                var _tempSelectedPos = _selectedInterface.position - t_centerPos;
                Vector3 _selectedModelPos = Quaternion.AngleAxis(t_angle, Vector3.up) * _tempSelectedPos;
                _selectedModelPos += t_centerPos;

                // _ProjectionLength comes from the pre-turn check; x is pushed out to the edge as
                // in the attached branch.
                if (_ProjectionLength.x < 0)
                    _ProjectionLength.x = -_unselectedTransC.GetTheModelsSize().x * 0.5f;
                else
                    _ProjectionLength.x = _unselectedTransC.GetTheModelsSize().x * 0.5f;

                t_targetPos = _unselectedModel.position + _unselectedModel.forward * _ProjectionLength.y + _unselectedModel.right * _ProjectionLength.x;

                // The drag carries the turned interface onto the edge point.
                t_dragVec3.x = t_targetPos.x - _selectedModelPos.x;
                t_dragVec3.z = t_targetPos.z - _selectedModelPos.z;

                _adsorptionSystem._rotateAngle += t_angle;

                // The selected model fills the interface's own slot while the target appends, and
                // _tempUnSelectedIndex records where that entry goes.
                _tempSelectedAds._InterfaceLinkedID[_tempSelectedIndex] = _tempUnSelectedAds._AdsorptionComponent.Owner.ID;
                _tempUnSelectedIndex = _tempUnSelectedAds._InterfaceLinkedID.Count;
                _tempUnSelectedAds._InterfaceLinkedID.Add(_tempSelectedAds._AdsorptionComponent.Owner.ID);

                _isAttached = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Binds every free slot of each selected model, skipping the model attached by the drag if
        /// there is one, to the first candidate with room whose edge the interface touches where it
        /// stands. A bound slot stops the candidate loop, and each candidate's Count is rechecked
        /// so it can fill up during the pass. Attachment is cleared at the end.
        /// </summary>
        public void OnAutoBind()
        {
            foreach (var _selected in _selectedInfos)
            {
                if (!_isAttached || _selected._AdsorptionComponent.Owner.ID != _tempSelectedAds._AdsorptionComponent.Owner.ID)
                {
                    for (int i = 0; i < _selected._AdsorptionComponent.InterfaceNum; i++)
                    {
                        if (_selected._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                        {
                            foreach (var _unselected in _waitCheckInfos)
                            {
                                Transform _selectedInterface = _selected._AdsorptionComponent.InterfaceRoot.GetChild(i);
                                _unselectedTransC = _interactionsSystem.Entities[_unselected._AdsorptionComponent.Owner.ID];
                                if (_unselected._InterfaceLinkedID.Count < _unselected._AdsorptionComponent.MaxMatchNum
                                    && IsCanAttachTo(_selectedTransC, _selectedInterface.position, _selectedInterface.forward, _unselectedTransC))
                                {
                                    _selected._InterfaceLinkedID[i] = _unselected._AdsorptionComponent.Owner.ID;
                                    _unselected._InterfaceLinkedID.Add(_selected._AdsorptionComponent.Owner.ID);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            _isAttached = false;
        }

        public bool OnOverMatching()
        {
            if (_isAttached)
            {
                // Auto-bind runs before the clears because it iterates both lists.
                OnAutoBind();

                _selectedInfos.Clear();
                _waitCheckInfos.Clear();

                return true;
            }

            _selectedInfos.Clear();
            _waitCheckInfos.Clear();

            return _isAttached;
        }

        /// <summary>
        /// For each selected model, disconnects links to models outside the selection (walking back
        /// to front), then adds it once if its self match type has the interface bit and a slot
        /// below InterfaceNum is free. Returns false when no selected model or no candidate
        /// qualifies.
        /// </summary>
        private bool UpdateTheUnconnectedInterfaces()
        {
            foreach (var _selectedObj in _interactionsSystem.selectedEntities.Values)
            {
                AdsorptionSystem.AdsorptionInfo _selectedAds = null;
                if (_adsorptionSystem.entitys.TryGetValue(_selectedObj.Owner.ID, out _selectedAds))
                {
                    for (int i = _selectedAds._InterfaceLinkedID.Count - 1; i >= 0; i--)
                    {
                        if (_selectedAds._InterfaceLinkedID[i] < GlobalData.MaxEntity && !_interactionsSystem.selectedEntities.ContainsKey(_selectedAds._InterfaceLinkedID[i]))
                        {
                            _adsorptionSystem.Call_SetInterfaceToDisconnect(_selectedAds, _selectedAds._InterfaceLinkedID[i]);
                        }
                    }

                    if (GlobalMath.IsMatchByBit(_selectedAds._AdsorptionComponent.SelfMatchType, (int)PubEnum.EntMatchType.Interface))
                    {
                        for (int i = _selectedAds._AdsorptionComponent.InterfaceNum - 1; i >= 0; i--)
                        {
                            if (_selectedAds._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                            {
                                _selectedInfos.Add(_selectedAds);
                                break;
                            }
                        }
                    }
                }
            }
            if (_selectedInfos.Count == 0)
                return false;

            // Candidates need the edge bit, the system's model layer and room below MaxMatchNum.
            foreach (var _waitObj in _adsorptionSystem.entitys.Values)
            {
                if (GlobalMath.IsMatchByBit(_waitObj._AdsorptionComponent.SelfMatchType, _targetMatch)
                    && _waitObj._AdsorptionComponent.Owner.ModelTrans.gameObject.layer == _adsorptionSystem.modelLayer //屏蔽不同层级之间的吸附
                    && _waitObj._InterfaceLinkedID.Count < _waitObj._AdsorptionComponent.MaxMatchNum)
                {
                    _waitCheckInfos.Add(_waitObj);
                }
            }

            if (_waitCheckInfos.Count == 0)
                return false;


            return true;
        }
        /// <summary>
        /// Candidates are checked first, so with none the selected model keeps its connections;
        /// otherwise it is cut loose and becomes the only selected entry.
        /// </summary>
        private bool UpdateTheUnconnectedInterfaces_UnLayer(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            _waitCheckInfos.Clear();
            foreach (var _waitObj in _adsorptionSystem.entitys.Values)
            {
                if (GlobalMath.IsMatchByBit(_waitObj._AdsorptionComponent.SelfMatchType, _targetMatch)
                    && _waitObj._InterfaceLinkedID.Count < _waitObj._AdsorptionComponent.MaxMatchNum) //去除层级限制
                {
                    _waitCheckInfos.Add(_waitObj);
                }
            }
            if (_waitCheckInfos.Count == 0)
                return false;

            _adsorptionSystem.Call_RemoveAllTheConnectByInterface(t_selected);

            _selectedInfos.Add(t_selected);
            return true;
        }

        /// <summary>
        /// Yaw turning the interface forward onto the target's right axis or its reverse, whichever
        /// is smaller; forward (0,0,1) against right (1,0,0) gives 90 and -90, and the tie keeps
        /// 90.
        /// </summary>
        private int GetTheRotateAngleOfAttach(Transform _selectedObj, Transform _UnselectedObj)
        {
            Transform _selectedInterface = _selectedObj;
            Transform _UnselectedInterface = _UnselectedObj;

            Vector3 _selectedInterfaceDir = _selectedInterface.forward;
            _selectedInterfaceDir.y = 0;

            Vector3 _UnselectedInterfaceDir = _UnselectedInterface.right;
            _UnselectedInterfaceDir.y = 0;

            int _angle1 = Mathf.RoundToInt(Vector3.SignedAngle(_selectedInterfaceDir, _UnselectedInterfaceDir, Vector3.up));
            int _angle2 = Mathf.RoundToInt(Vector3.SignedAngle(_selectedInterfaceDir, -_UnselectedInterfaceDir, Vector3.up));
            _angle1 = (Mathf.Abs(_angle1) > Mathf.Abs(_angle2)) ? _angle2 : _angle1;
            return _angle1;
        }
        /// <summary>
        /// Tries selected models, then their free slots in index order, then candidates in list
        /// order, returning the first pair that passes at the dragged position; this local
        /// _isAttached hides the field, which stays unchanged.
        /// </summary>
        private bool IsCanAttachByCheck(ref AdsorptionSystem.AdsorptionInfo _selectedInfo, ref int _interfaceIndex, Vector3 t_dragVec3
            , ref AdsorptionSystem.AdsorptionInfo _UnselectedInfo)
        {
            bool _isAttached = false;
            foreach (var _selected in _selectedInfos)
            {
                _selectedTransC = _interactionsSystem.Entities[_selected._AdsorptionComponent.Owner.ID];
                for (int i = 0; i < _selected._AdsorptionComponent.InterfaceNum; i++)
                {
                    if (_selected._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                    {
                        foreach (var _unselected in _waitCheckInfos)
                        {
                            var temp = _selected._AdsorptionComponent.InterfaceRoot.GetChild(i).forward;
                            Vector3 _selectedPos = _selected._AdsorptionComponent.InterfaceRoot.GetChild(i).position + t_dragVec3;
                            _unselectedTransC = _interactionsSystem.Entities[_unselected._AdsorptionComponent.Owner.ID];
                            _isAttached = IsCanAttachTo(_selectedTransC, _selectedPos, temp, _unselectedTransC);

                            if (_isAttached)
                            {
                                _selectedInfo = _selected;
                                _interfaceIndex = i;
                                _UnselectedInfo = _unselected;
                                return _isAttached;
                            }
                        }
                    }
                }
            }

            return _isAttached;
        }
        private bool IsCanAttachTo(TransformComponent t_sourceTransC, Vector3 t_targetPos, Vector3 t_selectedDir, TransformComponent t_targetTransC)
        {
            return CheckTheInterfaceDistanceIsMatch(t_sourceTransC, t_targetPos, t_selectedDir, t_targetTransC);
        }

        /// <summary>
        /// True when the reversed first forward lies within about 14 degrees of the second's right
        /// (dot over 0.97).
        /// </summary>
        private bool CheckTheInterfaceForwardIsMatch(Transform t_interface1, Transform t_interface2)
        {
            return Vector3.Dot(-t_interface1.forward, t_interface2.right) > 0.97f;
        }

        private bool CheckTheInterfaceForwardIsMatch_Bidirectional(Transform t_interface1, Transform t_interface2)
        {
            // Same test, accepting either direction.
            return Mathf.Abs(Vector3.Dot(t_interface1.forward, t_interface2.right)) > 0.97f;
        }
        /// <summary>
        /// Accepts a point beside the target's left or right edge when the interface faces the
        /// target: on the negative right side its forward must point along +right, on the positive
        /// side along -right, each with a dot of at least 0.97.
        /// </summary>
        private bool CheckTheInterfaceDistanceIsMatch(TransformComponent t_sourceTransC, Vector3 t_targetPos,
            Vector3 t_selectedDir, TransformComponent t_targetTransC)
        {
            t_targetPos -= t_targetTransC.Owner.ModelTrans.position;
            _ProjectionLength.x = Vector3.Dot(t_targetPos, t_targetTransC.Owner.ModelTrans.right);
            // _ProjectionLength.x is stored even when the facing test fails; y is set only past
            // it.
            if (_ProjectionLength.x < 0)
            {
                if (Vector3.Dot(t_selectedDir, t_targetTransC.Owner.ModelTrans.right) < 0.97f)
                    return false;
            }
            else if ((Vector3.Dot(t_selectedDir, -t_targetTransC.Owner.ModelTrans.right) < 0.97f))
            {
                return false;
            }


            _ProjectionLength.y = Vector3.Dot(t_targetPos, t_targetTransC.Owner.ModelTrans.forward);

            _rgvSizeRect.x = t_targetTransC.GetTheModelsSize().x;
            // The zone spans half of z minus x along forward and half of x across.
            _rgvSizeRect.y = t_targetTransC.GetTheModelsSize().z - _rgvSizeRect.x;

            _rgvSizeRect *= 0.5f;
            float _offset1 = Mathf.Abs(_ProjectionLength.y) - _rgvSizeRect.y;
            float _offset2 = Mathf.Abs(_ProjectionLength.x) - _rgvSizeRect.x;

            // Example: size x 2, z 10 gives half extents 1 and 4; a point 1.2 to one side and 3
            // ahead passes, since 3 < 4 and 1.2 - 1 = 0.2 < 0.3, provided the height differs by
            // under 1.
            return _offset1 < 0 && _offset2 < 0.3f && Mathf.Abs(t_targetPos.y) < 1;
        }

        /// <summary>
        /// Absolute height difference between two points.
        /// </summary>
        private float CheckTheInterfaceHighDistanceIsMatch(Vector3 t_interface1Pos, Vector3 t_interface2Pos)
        {
            return Mathf.Abs(t_interface1Pos.y - t_interface2Pos.y);
        }
    }
}
