/*
 * Drag behaviour for an equipment that can snap onto a matched equipment named "链式机". During a
 * drag it first tries the base interface snapping, then the implicit match held in
 * DragMove_ImplictMatch. _isAttachToRectLine records whether the dragged equipment is currently
 * snapped. While snapped, its position follows the match's projection; when the match is lost, it
 * returns to the gizmo's pose.
 */
using EditorMode.Model;
using UnityEngine;

// 依载机
namespace EditorMode.UI.Functions {
    /// <summary>
    /// 依载机（只有依载机需要）
    /// 用于确认是否来到了能依载物品的状态
    /// </summary>
    public class DragMove_YiZaiJi : DragMove_InterfaceModel {
        private DragMove_ImplictMatch _implictMatch;
        private string _implicitMatchEquipment = "链式机";
        private bool _isAttachToRectLine;

        public override void OnInitialized(ModelManager t_modelMgr, EquipmentManager t_equipmentMgr, DragMove_AttachToInterface t_AttachToInterface, DragMove_ImplictMatch t_ImplictMatch) {
            base.OnInitialized(t_modelMgr, t_equipmentMgr, t_AttachToInterface, t_ImplictMatch);
            _implictMatch = t_ImplictMatch;
        }

        public override void OnStartDragMove() {
            base.OnStartDragMove();
            _implictMatch.OnStartDragMove(_implicitMatchEquipment, this);
            // Every drag starts unsnapped, even if the previous drag ended snapped.
            _isAttachToRectLine = false;
        }

        protected override bool IsAttraction() {
            // 吸附   _bindEquipment设备连接到 _implictMatch._MatchEquipment设备上
            if (base.IsAttraction()) {
                return true;
            }

            // Snapped: a successful update only moves the position along the target's forward
            // axis. A failed one unsnaps and copies the gizmo's rotation and position. Both
            // branches return true.
            if (_isAttachToRectLine) {
                // 如果已绑定，就更新绑定的轴心点位置与旋转信息
                if (_implictMatch.OnUpdateDragMove_Match(_transformGizmos.transform.position)) {
                    MatchTheEquipmentToTarget();

                    return _isAttachToRectLine;
                } else {
                    _isAttachToRectLine = false;

                    _bindEquipment.selfObj.transform.rotation = _transformGizmos.transform.rotation;
                    _bindEquipment.selfObj.transform.position = _transformGizmos.transform.position;
                }

                return true;

            } else {
                // 如果没有绑定，更新绑定信息
                if (_implictMatch.OnUpdateDragMove_UnMatch(_transformGizmos.transform.position)) {
                    // 校准位置
                    MatchTheEquipmentToTarget();

                    // 校准旋转
                    MatchTheEquipmentRotate();

                    _isAttachToRectLine = true;

                    return _isAttachToRectLine;
                }

                // Stays false when no match is found, so the drag is not treated as attracted.
                return _isAttachToRectLine;
            }
        }

        public override bool Call_OnCheckIsInTheModelArea(BaseEquipment t_targetEquipment, Vector3 t_CheckPoint) {
            // The area is a rectangle centred on the target, with half-extent (target Size.z −
            // dragged Size.x) / 2 along its forward and target Size.x / 2 along its right. For
            // example, Size.z 10 and a dragged Size.x 2 give 4 along forward.
            return _implictMatch.IsPointInTheRectangle(t_CheckPoint,
                t_targetEquipment.selfObj.transform.position,
                (t_targetEquipment.Size.z - _bindEquipment.Size.x) * 0.5f, t_targetEquipment.selfObj.transform.forward,
                t_targetEquipment.Size.x * 0.5f, t_targetEquipment.selfObj.transform.right
            );
        }

        public override bool Call_OnCheckIsInTneModelArea(BaseEquipment t_baseEquipment, BaseEquipment t_targetEquipment) {
            return Call_OnCheckIsInTheModelArea(t_targetEquipment, t_baseEquipment.selfObj.transform.position);
        }

        
        // 对齐车体位置
        private void MatchTheEquipmentToTarget() {
            // Places the dragged object on the target's forward axis at distance
            // _ProjectionLength.y from the target's origin.
            Vector3 _targetPos = _implictMatch._MatchEquipment.selfObj.transform.position
                                 + _implictMatch._MatchEquipment.selfObj.transform.forward *
                                 _implictMatch._ProjectionLength.y;

            _bindEquipment.selfObj.transform.position = _targetPos;
        }

        // 对齐车体角度
        private void MatchTheEquipmentRotate() {
            // 确认方向
            float tempDot = Vector3.Dot(_bindEquipment.selfObj.transform.forward,
                _implictMatch._MatchEquipment.selfObj.transform.right);

            // The dot above is taken before the rotation is overwritten, since it needs the
            // dragged object's old facing. After the target's rotation is copied, a turn of 90 or
            // −90 degrees about the up axis leaves it perpendicular to the target, on the side it
            // faced: a dot of 0.8 gives +90, so its forward ends along the target's right.
            _bindEquipment.selfObj.transform.rotation = _implictMatch._MatchEquipment.selfObj.transform.rotation;

            // 逆时针旋转90度
            if (tempDot < 0.0f) {
                _bindEquipment.selfObj.transform.Rotate(Vector3.up, -90);
            } else {
                _bindEquipment.selfObj.transform.Rotate(Vector3.up, 90);
            }
        }
    }
}
