/*
 * Finds and keeps the equipment that a matching drag strategy snaps to. OnStartDragMove collects
 * the unselected equipment whose IsTheModel check matches the given name and remembers the
 * strategy, whose Call_OnCheckIsInTheModelArea decides containment; it must run before either
 * update call. OnUpdateDragMove_UnMatch scans the candidates in list order and stops at the first
 * hit, while OnUpdateDragMove_Match rechecks only the current one. IsPointInTheRectangle stores
 * the check point's projections in _ProjectionLength, which the strategies read right after a
 * successful check to place the equipment.
 */
using EditorMode.Model;
using System.Collections.Generic;
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_ImplictMatch
    {
        /// <summary>
        /// The candidate tested last; after a scan with no hit it still refers to the final
        /// candidate tried.
        /// </summary>
        public BaseEquipment _MatchEquipment;
        /// <summary>
        /// x is the projection onto the target's right axis and y onto its forward axis, both
        /// measured from the target's center.
        /// </summary>
        public Vector2 _ProjectionLength;
        protected EquipmentManager _equipmentManager;
        protected DragMove_Base _dragMoveFunc;
        private string _implicitMatchModel;
        /// <summary>
        /// Reused across drags; only the first _targetModelNum entries are current, and later
        /// entries may be left over from a larger earlier set.
        /// </summary>
        private List<BaseEquipment> _targetModels;
        private int _targetModelNum;

        public void OnInitialized(EquipmentManager t_equipMgr)
        {
            _equipmentManager = t_equipMgr;
        }

        public void OnStartDragMove(string t_matchName,DragMove_Base t_DragMoveFunc)
        {
            _dragMoveFunc = t_DragMoveFunc;
            _implicitMatchModel = t_matchName;
            _targetModelNum = 0;
            foreach (BaseEquipment equipment in _equipmentManager._Equipments)
            {
                if (equipment.IsTheModel(_implicitMatchModel) && !equipment._IsSelected)
                { _targetModelNum++; }
            }
            // The first drag builds the list at exact capacity. Later drags pad it with null slots
            // when more candidates exist and overwrite it from index 0, and the fill loop uses the
            // same condition as the count loop, so the two stay in step.
            if (_targetModels == null)
            {
                _targetModels = new List<BaseEquipment>(_targetModelNum);

                foreach (BaseEquipment equipment in _equipmentManager._Equipments)
                {
                    if (equipment.IsTheModel(_implicitMatchModel) && !equipment._IsSelected)
                    {
                        _targetModels.Add(equipment);
                    }
                }
            }
            else
            {
                if(_targetModelNum > _targetModels.Count)
                {
                    for(int i = _targetModelNum - _targetModels.Count; i > 0; i--)
                    {
                        _targetModels.Add(null);
                    }
                }
                int t_index = 0;
                foreach (BaseEquipment equipment in _equipmentManager._Equipments)
                {
                    if (equipment.IsTheModel(_implicitMatchModel) && !equipment._IsSelected)
                    {
                        _targetModels[t_index] = equipment;
                        t_index++;
                    }
                }
            }
        }

        public bool OnUpdateDragMove_UnMatch(Vector3 t_CheckPoint)
        {
            return CheckCanBeMatch(t_CheckPoint);
        }

        public bool OnUpdateDragMove_Match(Vector3 t_CheckPoint)
        {
            if (_dragMoveFunc.Call_OnCheckIsInTheModelArea(_MatchEquipment, t_CheckPoint))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected bool CheckCanBeMatch(Vector3 t_CheckPoint)
        {
            // Bounded by _targetModelNum rather than the list length, so leftover entries are
            // never tested.
            for(int i = 0; i < _targetModelNum; i++)
            {
                _MatchEquipment = _targetModels[i];
                if (_dragMoveFunc.Call_OnCheckIsInTheModelArea(_MatchEquipment, t_CheckPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The direction arguments are transform axes of unit length, so the dot products are
        /// distances along them. Bounds are strict, so a point exactly on an edge is outside.
        /// Example: center at the origin, forward +Z with half length 2, right +X with half width
        /// 1, and point (0.5,0,1.5) give y 1.5 and x 0.5, which is inside.
        /// </summary>
        public bool IsPointInTheRectangle(Vector3 t_point, Vector3 t_ractCenter, float t_halfLength, Vector3 t_lengthDir
            , float t_halfWidth, Vector3 t_widthDir)
        {
            t_point -= t_ractCenter;
            _ProjectionLength.y = Vector3.Dot(t_point, t_lengthDir);
            // x is written only when the length test passes, so after a failed length test it
            // keeps an older value.
            if (Mathf.Abs(_ProjectionLength.y) < t_halfLength)
            {
                _ProjectionLength.x = Vector3.Dot(t_point, t_widthDir);
                if (Mathf.Abs(_ProjectionLength.x) < t_halfWidth)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
