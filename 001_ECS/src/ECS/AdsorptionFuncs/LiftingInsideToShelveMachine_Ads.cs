/*
 * Snaps a dragged model whose table ID is "47" onto a cell 1.3 units wide along one side of a
 * model whose table ID is "34". OnPreparatMatching breaks the selected model's existing
 * connections and gathers the candidate models. On each drag step, OnCalculateTheNewDragVec3
 * either searches them through IsCanAttachByCheck or, once attached, checks that the dragged
 * center stays within 0.8 of the stored touch point. The chosen candidate, its definition and
 * transform components, and the touch point are kept in fields between calls, so the attached
 * branch depends on the last successful search. Each applied rotation is added to the adsorption
 * system's shared _rotateAngle and handed back as a negative angle on release.
 */
using UnityEngine;

namespace ECS.AdsorptionFuncs
{
    public class LiftingInsideToShelveMachine_Ads : SpecialMatch_Adsorption
	{
        private InteractionsSystem _interactionsSystem;
        /// <summary>
        /// Definition component of the candidate last examined by IsCanAttachByCheck; its track
        /// query decides whether a grid cell may be used.
        /// </summary>
        private RgvShelves_DefComponent _rgvShelvesDefC;
        /// <summary>
        /// Transform component of that candidate, read for its model size.
        /// </summary>
        private TransformComponent t_shelveTransC;

        /// <summary>
        /// World point where the selected model was last snapped; the attached branch measures
        /// drift against it.
        /// </summary>
        private Vector3 t_touchPos;

        public override void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            base.OnInitialized(t_adsorptionS);
            _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
        }
        public override bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            // Every new drag starts detached, even when the selected model is rejected just below.
            _isAttached = false;

            // Selected models with another table ID return false before the wait list is touched.
            if (t_selected._AdsorptionComponent.Owner.ModelTableID != "47")
                return false;

            _waitCheckInfos.Clear();
            _tempSelectedAds = t_selected;

            // Disconnects the selected model first, then fills _waitCheckInfos; false follows when
            // no candidate qualifies.
            UpdateTheWaitLinkInfos();

            _adsorptionSystem._rotateAngle = 0;
            if (_waitCheckInfos.Count == 0)
                return false;

            return true;
        }

        public override bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            if (_isAttached)
            {
                _isAttached = CheckTheInterfaceDistanceIsMatch(t_centerPos + t_dragVec3, t_touchPos, 0.8f);
                if (_isAttached)
                {
                    // Zero drag and zero angle hold the model exactly where the snap placed it.
                    t_dragVec3 = Vector3.zero;
                    t_angle = 0;
                }
                else
                {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect(_tempSelectedAds, _tempUnSelectedAds);

                    // The negated total undoes the snap rotation, e.g. a 90 snap returns -90, and
                    // the shared total goes back to 0.
                    t_angle = -_adsorptionSystem._rotateAngle;
                    _adsorptionSystem._rotateAngle = 0;
                }

                // True in both branches, so a release still uses up this drag step and the search
                // runs on the next call.
                return true;
            }

            t_dragVec3 = t_targetPos - t_centerPos;
            if (IsCanAttachByCheck(ref t_angle, t_dragVec3))
            {
                Transform _selectedModel = _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans;
                // The drag carries the model's position straight onto the touch point; y is zeroed
                // so its height is kept.
                t_dragVec3 = t_touchPos - _selectedModel.position;
                t_dragVec3.y = 0f;

                _adsorptionSystem._rotateAngle += t_angle;

                // Registers the interface at the touch point, then each model records the other's
                // ID in its link list.
                _adsorptionSystem.Call_AddTheNewInterface_MultiDirRgvShelves(_tempUnSelectedAds, _tempSelectedAds, t_touchPos);
                _tempSelectedAds._InterfaceLinkedID.Add(_tempUnSelectedAds._AdsorptionComponent.Owner.ID);
                _tempUnSelectedAds._InterfaceLinkedID.Add(_tempSelectedAds._AdsorptionComponent.Owner.ID);
                _isAttached = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Breaks every connection of the selected model, then adds each model with table ID "34"
        /// whose InterfaceNum is not 20 as a candidate.
        /// </summary>
        protected override void UpdateTheWaitLinkInfos()
        {
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface(_tempSelectedAds);

            foreach (var modelAds in _adsorptionSystem.entitys.Values)
            {
                if(modelAds._AdsorptionComponent.Owner.ModelTableID == "34")
                {
                    if(modelAds._AdsorptionComponent.InterfaceNum != 20)
                    {
                        _waitCheckInfos.Add(modelAds);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the pair of child groups behind link entry index (20 or above), returns each
        /// group's children to the pool at unit scale, destroys the groups, compacts the link list,
        /// and lowers InterfaceNum by 2.
        /// </summary>
        private void RemoveLiftingModelInterfaceByIndex(AdsorptionSystem.AdsorptionInfo t_shelveAds, int index)
        {
            // Entry 20 maps to children 0 and 1 of InterfaceRoot, entry 21 to children 2 and 3.
            int t_num = index - 20;
            t_num *= 2;

            int t_length = t_shelveAds._InterfaceLinkedID.Count - 20;
            t_length *= 2;

            int i;
            Transform TBeltGroup = t_shelveAds._AdsorptionComponent.InterfaceRoot.GetChild(t_num + 1);
            i = TBeltGroup.childCount - 1;
            for (; i >= 0; i--)
            {
                Transform temp = TBeltGroup.GetChild(i);
                temp.localScale = Vector3.one;
                PoolsManager.Instance.PushObj(temp);
            }
            Object.Destroy(TBeltGroup.gameObject);

            TBeltGroup = t_shelveAds._AdsorptionComponent.InterfaceRoot.GetChild(t_num);
            i = TBeltGroup.childCount - 1;
            for (; i >= 0; i--)
            {
                Transform temp = TBeltGroup.GetChild(i);
                temp.localScale = Vector3.one;
                PoolsManager.Instance.PushObj(temp);
            }
            Object.Destroy(TBeltGroup.gameObject);

            // Example: index 21 with 23 entries gives t_num 2 and t_length 6, so entries 2 to 5
            // take the values of 4 to 7, then slots 6 and 7 become MaxEntity before entry 21 is
            // removed.
            i = t_num;
            if (t_length < 20)
            {
                for (; i < t_length; i++)
                {
                    t_shelveAds._InterfaceLinkedID[i] = t_shelveAds._InterfaceLinkedID[i + 2];
                }
            }
            t_shelveAds._InterfaceLinkedID[i] = GlobalData.MaxEntity;
            t_shelveAds._InterfaceLinkedID[i + 1] = GlobalData.MaxEntity;
            t_shelveAds._InterfaceLinkedID.RemoveAt(index);
            t_shelveAds._AdsorptionComponent.InterfaceNum -= 2;
        }

        /// <summary>
        /// Walks the candidates and stops at the first where the moved model's position lands on a
        /// free grid cell; on success it writes t_touchPos and the rotation into _rotateAngle.
        /// </summary>
        private bool IsCanAttachByCheck(ref int _rotateAngle, Vector3 t_dragVec3)
        {
            bool t_bool = false;
            Transform t_shelveModelTrans,  _selectedModel =  _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans;
            Vector3 t_shelveModelPos;
            float t_foward, t_right;
            Vector3 _adsorptionPos = _selectedModel.position + t_dragVec3;
            Vector2 _rgvSizeRect;

            foreach (var t_shelveInfo in _waitCheckInfos)
            {
                t_shelveModelTrans = t_shelveInfo._AdsorptionComponent.Owner.ModelTrans;
                // These shared fields are rewritten for each candidate, so after a failed search
                // they describe the last one checked.
                _tempUnSelectedAds = t_shelveInfo;
                _rgvShelvesDefC = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(_tempUnSelectedAds._AdsorptionComponent.Owner);
                t_shelveTransC = _interactionsSystem.Entities[t_shelveInfo._AdsorptionComponent.Owner.ID];

                _rgvSizeRect.x = t_shelveTransC.GetTheModelsSize().x * 0.5f;
                // Half the z size less 0.75 is how far along forward the touch point sits from the
                // center.
                _rgvSizeRect.y = t_shelveTransC.GetTheModelsSize().z * 0.5f - 0.75f;
                t_shelveModelPos = t_shelveModelTrans.position;
                t_foward = Vector3.Dot(_adsorptionPos - t_shelveModelPos, t_shelveModelTrans.forward);

                // Equivalent to |t_foward| < half the z size: z size 8 gives _rgvSizeRect.y 3.25
                // and accepts |t_foward| below 4.
                if (Mathf.Abs(t_foward) - _rgvSizeRect.y < 0.75f)
                {
                    int gridIndex = 2, offset = 0;
                    t_right = Vector3.Dot(_adsorptionPos - t_shelveModelPos, t_shelveModelTrans.right);

                    // With gridIndex still 2 this reads |t_right| < half width - 3.25; for x size
                    // 10 the point must lie within 1.75 of the center along right.
                    if (Mathf.Abs(t_right) - _rgvSizeRect.x + 1.3f * (gridIndex + 1) < 0.65f)
                    {
                        // Both branches add the half width, so t_right becomes a distance from the
                        // left edge.
                        if (t_right > 0)
                            t_right += _rgvSizeRect.x;
                        else
                            t_right = _rgvSizeRect.x + t_right;

                        // Example: half width 5 and t_right 1 give 6, so gridIndex is floor(6 /
                        // 1.3) = 4.
                        gridIndex = Mathf.FloorToInt(t_right / 1.30f);

                        // A track in any cell from two below to two above ends the whole search
                        // with false, without trying the remaining candidates.
                        offset = -2;
                        for (; offset < 3; offset++)
                        {
                            if (_rgvShelvesDefC.Call_IsTrackOnTheShelves(gridIndex + offset, 1))
                            {
                                return t_bool;
                            }
                        }


                        // The cell center lies gridIndex * 1.3 + 0.65 from the left edge, 0.85
                        // right of center for gridIndex 4 and half width 5, and on the forward
                        // side the point came from.
                        t_touchPos = t_shelveModelPos + t_shelveModelTrans.right * (gridIndex * 1.3f + 0.65f - _rgvSizeRect.x) +
                            t_shelveModelTrans.forward * (_rgvSizeRect.y * Mathf.Sign(t_foward));

                        if (CheckCanBeMatchAtThisGrid(t_touchPos, _tempUnSelectedAds))
                        {
                            t_bool = true;

                            _rotateAngle = GetTheRotateAngleOfAttach(_selectedModel.forward, t_shelveModelTrans.right);
                            break;
                        }
                    }
                }
            }
            return t_bool;
        }

        /// <summary>
        /// Rejects the cell when any model linked at entry 20 or above stands within 2.6 of the
        /// point.
        /// </summary>
        private bool CheckCanBeMatchAtThisGrid(Vector3 t_checkPos, AdsorptionSystem.AdsorptionInfo t_shelveAds)
        {
            var tempAds = t_shelveAds;
            for (int i = 20; i < t_shelveAds._InterfaceLinkedID.Count; i++)
            {
                _adsorptionSystem.entitys.TryGetValue(t_shelveAds._InterfaceLinkedID[i], out tempAds);
                if (CheckTheInterfaceDistanceIsMatch(tempAds._AdsorptionComponent.Owner.ModelTrans.position, t_checkPos, 2.6f))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True when the two forward axes are nearly perpendicular, with a dot product under 0.03
        /// in magnitude.
        /// </summary>
        private bool CheckTheInterfaceForwardIsMatch_Bidirectional(Transform t_interface1, Transform t_interface2)
        {
            return Mathf.Abs(Vector3.Dot(t_interface1.forward, t_interface2.forward)) < 0.03f;
        }

        /// <summary>
        /// Flattens both directions and returns the rounded signed yaw about up, e.g. forward
        /// (0,0,1) to right (1,0,0) gives 90.
        /// </summary>
        private int GetTheRotateAngleOfAttach(Vector3 t_selectedDir, Vector3 t_unselectedDir)
        {
            t_selectedDir.y = 0;
            t_unselectedDir.y = 0;
            return Mathf.RoundToInt(Vector3.SignedAngle(t_selectedDir, t_unselectedDir, Vector3.up));
        }
    }
} 
