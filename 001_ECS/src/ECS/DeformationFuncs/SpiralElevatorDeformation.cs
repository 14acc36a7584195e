/*
 * Builds and positions a spiral elevator model: a rising helical track made of two rectangular
 * rail tubes, a matching panel mesh, a scaled central pillar, and two interface parts at the track
 * ends. OnEnterTheFuncs reads the sizes from SpiralElevator_DefComponent and divides them by 100.
 * Each public Call_Change method updates some of those sizes, rebuilds meshes where needed, and
 * then calls UpdateTheElevatorPos followed by ResetTheAdsorption. In these methods a mesh rebuild
 * is gated by UpdateTheElevatorAngleAndDeltaHigh, because that call sets _deltaHeight, the rise
 * per 22.5 degree step that UpdateTheVertsOfTrack reads.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class SpiralElevatorDeformation : BaseDeformation
    {
        /// <summary>
        /// Fetched once in OnInitialized; ResetTheAdsorption uses it to start a drag move and
        /// auto-bind for the owner.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;
        /// <summary>
        /// Set in OnEnterTheFuncs. Call_ChangeAngle and Call_ChangeAllValue write the total angle
        /// back into it, and UpdateTheElevatorPos reads its _CurveAngle to place and turn the end
        /// interface.
        /// </summary>
        protected SpiralElevator_DefComponent _defComponent;
        /// <summary>
        /// Parent of the two interface parts; UpdateTheElevatorPos gives it the same local position
        /// as the panel.
        /// </summary>
        protected Transform _interfaceRoot;
        protected Transform _interface0;
        protected Transform _interface1;
        protected Transform _panelObj;
        protected Transform _guardBarObj;
        protected Transform _pillarObj;
        /// <summary>
        /// Track mesh holding both rail tubes; InitThisFuncs takes it from the guard bar object's
        /// MeshFilter, and it is rebuilt in place.
        /// </summary>
        protected Mesh _guardBarMesh;
        /// <summary>
        /// Panel mesh, rebuilt after the track with the same start direction and path centre.
        /// </summary>
        protected Mesh _panelMesh;
        protected BoxCollider _pillarCollider;
        /// <summary>
        /// Collider on the guard bar object; its x and z are set to the outer diameter and its y to
        /// the rise plus a full rail height.
        /// </summary>
        protected BoxCollider _trackCollider;
        /// <summary>
        /// Pillar radius plus _vertBeamWidth. The inner rail is centred on this radius with half
        /// width _vertBeamWidth, so its inner face lies on the pillar radius; for example, a radius
        /// of 0.1 places the rail between 0.1 and 0.154.
        /// </summary>
        protected float _circleRadius;
        //轨道的宽度
        protected float _roadWidth;
        /// <summary>
        /// Total swept angle of the helix in degrees, which can exceed 360; its sign picks the turn
        /// direction and the triangle winding.
        /// </summary>
        protected int _curveAngle;
        /// <summary>
        /// Vertical rise from the bottom level of the helix to its top level.
        /// </summary>
        protected float _elevationHight;
        //默认柱子的高度
        protected float _defaultHightOfPillar;
        //当前柱子的高度
        protected float _hightOfPillar;
        //柱子的半径
        protected float _pillarRadius;
        //升降台距离地面的高度
        protected float _heightOfElevator2Ground;
        /// <summary>
        /// Rise per 22.5 degree step; only UpdateTheElevatorAngleAndDeltaHigh sets it, and
        /// UpdateTheVertsOfTrack reads it, so a rebuild that does not set it first uses the value
        /// left by the previous call.
        /// </summary>
        protected float _deltaHeight;
        /// <summary>
        /// UpdateTheVertsOfTrack receives this and _vertBeamHight as a half width and a half height
        /// and doubles them, so a rail is 0.054 wide and 0.4 tall.
        /// </summary>
        protected float _vertBeamWidth;
        protected float _vertBeamHight;
        /// <summary>
        /// Scratch vertex buffer that each rebuild reallocates; the panel build replaces it after
        /// the track mesh has already taken its vertices.
        /// </summary>
        protected Vector3[] t_Verts;

        protected Vector3 t_CenterPos;

        /// <summary>
        /// Angular step of the helix in degrees: 360 / 22.5 gives 16 steps per full turn.
        /// </summary>
        protected float _angleDelta;
        /// <summary>
        /// Lift of the guard bar and interface rails above the panel: 0.8 of the rail half height,
        /// which is 0.16.
        /// </summary>
        protected float _guardBarOffset;
        protected float _panelThickness;
        public override void OnInitialized()
        {
            _vertBeamWidth = 0.027f;
            _vertBeamHight = 0.2f;
            _angleDelta = 22.5f;
            _panelThickness = 0.03F;
            //offset to make interface of high
            _guardBarOffset = _vertBeamHight * 0.8F;
            // This is the only lookup, so OnInitialized must run before any method that ends in
            // ResetTheAdsorption.
            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
            base.OnInitialized();
        }
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            // Returns false when the owner has no definition component, and leaves every size
            // field as it was.
            _defComponent = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(_selfTransC.Owner);
            if (_defComponent == null) { return false; }
            // Stored sizes are divided by 100 before use; for example, a track width of 30 becomes
            // 0.3.
            _roadWidth = _defComponent._TrackWidth.Value * 0.01f;
            _curveAngle = _defComponent._ElevatorTotalAngle;
            // Pillar height comes from the current model size, not from the component.
            _hightOfPillar = _selfTransC.GetTheModelsSize().y;
            _elevationHight = _defComponent._ElevatorHeight.Value * 0.01f;
            _heightOfElevator2Ground = _defComponent._HeightOfElevator2Ground.Value * 0.01f;
            _pillarRadius = _defComponent._PillarRadius.Value * 0.01f;
            _circleRadius = _pillarRadius + _vertBeamWidth;
            return true;
        }
        protected virtual void CreateTheColliderMesh(Transform t_models)
        {
            // Replaces the panel mesh field with a new mesh, rebuilds the mesh of the named track
            // child, and marks the funcs as initialized.
            CheckAndInitThisFuncs();
            _panelMesh = new Mesh();
            _panelMesh.name = "转弯面板";
            Transform t_roadObj = t_models.Find("轨道");
            _guardBarMesh = t_roadObj.GetComponent<MeshFilter>().mesh;
            //一圈的弧度
            float _curveRad = _curveAngle * Mathf.Deg2Rad;
            UpdateTheTrackMesh_VertNumChange(_guardBarMesh, _roadWidth, _circleRadius, _curveAngle, _curveRad);
            _isInited = true;
        }
        protected override void InitThisFuncs()
        {
            // Resolves the model's children by name and caches their meshes and colliders; the
            // interface root must have at least two children, used as start (index 0) and end
            // (index 1).
            Transform t_models = _selfTransC.Owner.ModelTrans;
            _guardBarObj = t_models.Find("护栏");
            // MeshFilter.mesh gives this object its own mesh instance, so the in-place rebuilds do
            // not touch a shared asset.
            _guardBarMesh = _guardBarObj.GetComponent<MeshFilter>().mesh;
            _panelObj = t_models.Find("面板");
            _panelMesh = _panelObj.GetComponent<MeshFilter>().mesh;
            _pillarObj = t_models.Find("柱子");
            _pillarCollider = _pillarObj.GetComponent<BoxCollider>();
            _trackCollider = _guardBarObj.GetComponent<BoxCollider>();
            _interfaceRoot = t_models.Find("接口");
            _interface0 = _interfaceRoot.GetChild(0);
            _interface1 = _interfaceRoot.GetChild(1);
            base.InitThisFuncs();
        }
        /// <summary>
        /// Keeps only the height, as the pillar's default height; Call_ChangeHightOfPillar divides
        /// by it to get the pillar's y scale, so it must be set before that call.
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            _defaultHightOfPillar = t_height;
        }
        /// <summary>
        /// Uses only the y component, as the new pillar height, and returns true unconditionally.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            CheckAndInitThisFuncs();
            Call_ChangeHightOfPillar(t_newsize.y);
            return true;
        }
        public virtual void Call_ChangeRadius(float t_newRadius)
        {
            CheckAndInitThisFuncs();
            // Nothing changes when the new radius is approximately equal to the current one.
            if (Mathf.Approximately(t_newRadius, _pillarRadius)) { return; }
            _circleRadius = t_newRadius + _vertBeamWidth;
            _pillarRadius = t_newRadius;
            // The int overload keeps the current angle and only recomputes _deltaHeight. It fails
            // only for a negative angle; in that case the track is left alone, but the pillar and
            // the parts are still updated.
            if (UpdateTheElevatorAngleAndDeltaHigh(_curveAngle, _elevationHight))
            {
                // At exactly 11328 vertices the mesh is rebuilt with a new triangle list;
                // otherwise only vertex positions are rewritten. The vertex count a rebuild
                // produces depends only on the angle, which this method leaves unchanged.
                if (_guardBarMesh.vertexCount == 11328)
                {
                    UpdateTheTrackMesh_VertNumChange(_guardBarMesh, _roadWidth, _circleRadius, _curveAngle, _elevationHight);
                }
                else
                {
                    UpdateTheTrackMesh_VertNumUnChange(_guardBarMesh, _roadWidth, _circleRadius, _curveAngle, _elevationHight);
                }
            }
            //update elevator and pillar
            var t_Scale = _pillarObj.localScale;
            // Pillar x and z scale is set to the diameter; for example, a radius of 0.1 gives 0.2.
            t_Scale.x = t_Scale.z = t_newRadius * 2;
            _pillarObj.localScale = t_Scale;
            UpdateTheElevatorPos(_hightOfPillar, _elevationHight, _heightOfElevator2Ground, _circleRadius, _roadWidth);
            ResetTheInterfacePartsSize(_roadWidth);
            ResetTheAdsorption();

        }
        public virtual void Call_ChangeRoadWidth(float t_newRoadWidth)
        {
            CheckAndInitThisFuncs();
            if (Mathf.Approximately(t_newRoadWidth, _roadWidth)) { return; }
            //update road mesh
            if (UpdateTheElevatorAngleAndDeltaHigh(_curveAngle, _elevationHight))
            {
                // The mesh is built with the new width before _roadWidth is stored, because the
                // builders take the width as an argument.
                if (_guardBarMesh.vertexCount == 11328)
                {
                    UpdateTheTrackMesh_VertNumChange(_guardBarMesh, t_newRoadWidth, _circleRadius, _curveAngle, _elevationHight);
                }
                else
                {
                    UpdateTheTrackMesh_VertNumUnChange(_guardBarMesh, t_newRoadWidth, _circleRadius, _curveAngle, _elevationHight);
                }
            }
            // Stored only after the rebuild; UpdateTheElevatorPos and ResetTheInterfacePartsSize
            // below need the new value.
            _roadWidth = t_newRoadWidth;


            UpdateTheElevatorPos(_hightOfPillar, _elevationHight, _heightOfElevator2Ground, _circleRadius, _roadWidth);
            ResetTheInterfacePartsSize(_roadWidth);
            ResetTheAdsorption();
        }
        public virtual void Call_ChangeHightOfTheElevator(float t_newHightOfTheElevator)
        {
            CheckAndInitThisFuncs();
            if (Mathf.Approximately(t_newHightOfTheElevator, _elevationHight)) { return; }
            //update road meshtotalangle
            if (UpdateTheElevatorAngleAndDeltaHigh(ref _curveAngle, t_newHightOfTheElevator))
            {
                // The ref overload has already replaced _curveAngle with a total angle that keeps
                // the same remainder modulo 360 but fits the new height. The vertex count can
                // change, so a full rebuild is used. When no fit exists, _curveAngle and the mesh
                // stay as they were, but the new height is still stored.
                UpdateTheTrackMesh_VertNumChange(_guardBarMesh, _roadWidth, _circleRadius, _curveAngle, t_newHightOfTheElevator);
            }
            _elevationHight = t_newHightOfTheElevator;

            UpdateTheElevatorPos(_hightOfPillar, _elevationHight, _heightOfElevator2Ground, _circleRadius, _roadWidth);
            var t_scale = _trackCollider.size;
            // Collider height covers the rise plus a full rail height; for example, 1.0 + 0.4 =
            // 1.4.
            t_scale.y = _elevationHight + _vertBeamHight * 2;
            _trackCollider.size = t_scale;
            ResetTheAdsorption();
        }
        public virtual void Call_ChangeAngle(int t_newAngle)
        {
            CheckAndInitThisFuncs();
            if (t_newAngle == _curveAngle) { return; }
            //update road mesh
            if (UpdateTheElevatorAngleAndDeltaHigh(ref t_newAngle, _elevationHight))
            {
                // The ref overload has widened t_newAngle to the entrance angle plus the whole
                // turns that fit the current height; for example, 180 at height 3 becomes 900. A
                // negative angle gives a negative remainder, fails the check, and is stored
                // unchanged without a rebuild.
                UpdateTheTrackMesh_VertNumChange(_guardBarMesh, _roadWidth, _circleRadius, t_newAngle, _elevationHight);
            }
            _curveAngle = t_newAngle;
            // Written back so that the component holds the widened total angle.
            _defComponent._ElevatorTotalAngle = _curveAngle;

            UpdateTheElevatorPos(_hightOfPillar, _elevationHight, _heightOfElevator2Ground, _circleRadius, _roadWidth);
            ResetTheAdsorption();
        }

        public virtual void Call_ChangeLengthOfToGround(float t_newLength)
        {
            CheckAndInitThisFuncs();
            // Moves the parts only vertically; no mesh is rebuilt.
            if (Mathf.Approximately(t_newLength, _heightOfElevator2Ground)) { return; }
            _heightOfElevator2Ground = t_newLength;
            UpdateTheElevatorPos(_hightOfPillar, _elevationHight, _heightOfElevator2Ground, _circleRadius, _roadWidth);
            ResetTheAdsorption();
        }
        public virtual void Call_ChangeAllValue(float t_newRadius, float t_newRoadWidth, int t_newAngle, int t_newElevatorTotalAngle, float t_newHightOfTheElevator, float t_heightOfElevator2Ground)
        {
            CheckAndInitThisFuncs();


            // Returns early only when the total angle, the width and the radius all match; a
            // change in the two heights alone does not get past this check.
            if (t_newElevatorTotalAngle == _curveAngle && Mathf.Approximately(t_newRoadWidth, _roadWidth)
                 && Mathf.Approximately(t_newRadius, _pillarRadius))
            { return; }
            _circleRadius = t_newRadius + _vertBeamWidth;
            // Refreshes the pillar height from the model size before anything is positioned.
            _hightOfPillar = _selfTransC.GetTheModelsSize().y;
            if (UpdateTheElevatorAngleAndDeltaHigh(t_newElevatorTotalAngle, t_newHightOfTheElevator))
            {
                // t_newElevatorTotalAngle is used as the total angle as given, with no search for
                // a fitting number of turns, and a full rebuild runs whenever it is non-negative.
                UpdateTheTrackMesh_VertNumChange(_guardBarMesh, t_newRoadWidth, _circleRadius, t_newElevatorTotalAngle, t_newHightOfTheElevator);
            }
            _curveAngle = t_newElevatorTotalAngle;
            _defComponent._ElevatorTotalAngle = _curveAngle;
            _roadWidth = t_newRoadWidth;

            _pillarRadius = t_newRadius;
            _heightOfElevator2Ground = t_heightOfElevator2Ground;
            _elevationHight = t_newHightOfTheElevator;
            // This uses the stored elevator height, which now holds t_newHightOfTheElevator.
            UpdateTheElevatorPos(_hightOfPillar, _elevationHight, _heightOfElevator2Ground, _circleRadius, _roadWidth);
            ResetTheInterfacePartsSize(_roadWidth);
            ResetTheAdsorption();
        }
        protected virtual void Call_ChangeHightOfPillar(float t_newHight)
        {
            // Changes of 0.01 or less are ignored. Half of the change lifts the model, while the
            // panel, the interface root and the guard bar move down locally by the same amount, so
            // they keep their height above the pillar's bottom; for example, going from 2.0 to 2.4
            // lifts the model by 0.2.
            float t_deltahight = t_newHight - _hightOfPillar;
            if (Mathf.Abs(t_deltahight) > 0.01f)
            {
                t_deltahight *= 0.5F;
                var t_pos = _panelObj.localPosition;
                // for elevator pillar default is different
                t_pos.y -= t_deltahight;
                _panelObj.localPosition = t_pos;
                _interfaceRoot.localPosition = t_pos;
                t_pos.y += _guardBarOffset;
                // The guard bar sits _guardBarOffset above the panel.
                _guardBarObj.localPosition = t_pos;

                t_pos = _selfTransC.GetTheModelsPos();
                t_pos.y += t_deltahight;
                _selfTransC.SetTheModelsPos(t_pos);
                t_pos = _pillarObj.localScale;
                // The y scale is the ratio to the default height; for example, 2.4 / 2.0 = 1.2.
                t_pos.y = t_newHight / _defaultHightOfPillar;
                _pillarObj.localScale = t_pos;
                _hightOfPillar = t_newHight;
                // Recomputes all part positions from the new pillar height.
                UpdateTheElevatorPos(_hightOfPillar, _elevationHight, _heightOfElevator2Ground, _circleRadius, _roadWidth);

            }
        }
        protected virtual void UpdateTheElevatorPos(float t_highPillar, float t_highElevator, float t_highOfToGround,
        float t_circleRadius, float t_roadWidth)
        {
            Vector3 t_pos = Vector3.zero;

            // The formula treats the pivot as the pillar's middle: down half the pillar to its
            // bottom, up by the gap to the ground, then up half the rise. For example, pillar 2,
            // gap 0.5 and rise 1 give y = -1 + 0.5 + 0.5 = 0.
            t_pos.y = -t_highPillar * 0.5F;
            t_pos.y += t_highOfToGround;
            t_pos.y += t_highElevator * 0.5F;
            _interfaceRoot.localPosition = t_pos;
            _panelObj.localPosition = t_pos;


            // Radii of the track's centre line and of its outer edge; for example, a circle radius
            // of 0.127 and a width of 0.3 give 0.277 and 0.427.
            float _halfTrackWidth = t_circleRadius + t_roadWidth * 0.5F;
            float t_halfWidth = t_circleRadius + t_roadWidth;

            // The start interface sits at the bottom of the rise, half a panel thickness up, on
            // the negative z side at the outer edge, and is turned 180 degrees about y.
            Vector3 t_edgePos = new Vector3(-_halfTrackWidth, (-t_highElevator + _panelThickness) * 0.5F, -t_halfWidth);
            _interface0.localRotation = Quaternion.Euler(0, 180, 0);
            _interface0.localPosition = t_edgePos;

            // Mirrors the start height to the top; for example, rise 1 and thickness 0.03 give
            // -0.485 at the start and 0.515 at the end.
            t_edgePos.y = -t_edgePos.y + _panelThickness;
            // The cases read the component's _CurveAngle, not _curveAngle; for values other than
            // 0, 90, 180 and 270, the end keeps the start's x and z.
            switch (_defComponent._CurveAngle.Value)
            {
                case 0:
                    t_edgePos.z = t_halfWidth;
                    break;
                case 90:
                    t_edgePos.x = t_halfWidth;
                    t_edgePos.z = _halfTrackWidth;
                    break;
                case 270:
                    t_edgePos.x = -t_halfWidth;
                    t_edgePos.z = -_halfTrackWidth;
                    break;
                case 180:
                    t_edgePos.x = -t_edgePos.x;
                    break;
            }
            // The end interface faces along that same component angle.
            _interface1.localRotation = Quaternion.Euler(0, _defComponent._CurveAngle.Value, 0);
            _interface1.localPosition = t_edgePos;
            t_pos.y += _guardBarOffset;
            // The guard bar follows the panel at its fixed lift.
            _guardBarObj.localPosition = t_pos;
        }

        protected int CalculateTotalRotation(int entranceAngle, float height)
        {

            // Finds the smallest number N of extra whole turns such that entranceAngle + N*360
            // degrees climbs the height at a rise per turn between 0.8 and 1.6, and returns that
            // total angle. Returns -1 for a non-positive height, a negative angle, or when no N
            // fits. For example, entrance 180 and height 3 give N from 2 to 3; N = 2 yields 900
            // degrees at 1.2 per turn, so 900 is returned.
            if (height <= 0 || entranceAngle < 0)
            {
                return -1;
            }

            float fixedProgressPerCircle = 0.8f;   // 比率1
            float fixedProgressPerCircle2 = 1.6f;  //比率2

            // 计算总圈数
            float N_min = height / fixedProgressPerCircle2;
            float N_max = height / fixedProgressPerCircle;

            // 从N_min_ceil开始，向上寻找满足条件的N
            int N_min_ceil = Mathf.CeilToInt(N_min - entranceAngle / 360.0f);
            int N_max_floor = Mathf.FloorToInt(N_max - entranceAngle / 360.0f);
            if (N_min_ceil < 0)
            {
                N_min_ceil = 0;
            }
            // A negative upper bound means the height is too small even for the entrance angle
            // alone; for example, entrance 270 at height 0.5 gives floor(0.625 - 0.75) = -1.
            if (N_max_floor < 0)
            {
                return -1;
            }
            for (int N = N_min_ceil; N <= N_max_floor; ++N)
            {
                float total_angle = entranceAngle + N * 360.0f;
                // Rise per full turn for this candidate total angle.
                float max_progress = height * 360.0f / total_angle;

                if (max_progress >= fixedProgressPerCircle && max_progress <= fixedProgressPerCircle2)
                {
                    return (int)total_angle;
                }
            }
            return -1;
        }
        protected void ResetTheInterfacePartsSize(float t_newWidth)
        {
            // Sizes the track collider to the outer diameter and lays out the three children of
            // each interface in the same way: children 0 and 2 are rails at -width/2 and +width/2,
            // and child 1 is the panel between them. For example, width 0.3 and circle radius
            // 0.127 give collider x and z of 0.854 and rail scale (0.054, 0.4, 0.427).
            var t_scale = _trackCollider.size;
            t_scale.x = t_scale.z = (t_newWidth + _circleRadius) * 2;
            _trackCollider.size = t_scale;
            float t_xPos = t_newWidth * 0.5f;
            float t_halfWidth = t_newWidth + _circleRadius;
            var t_tr = _interface0.GetChild(0);
            t_scale.x = _vertBeamWidth * 2;
            t_scale.y = _vertBeamHight * 2;
            t_scale.z = t_halfWidth;
            Vector3 t_pos = Vector3.zero;
            // Rails sit _guardBarOffset above the panel level and extend along -z, centred at half
            // the outer radius.
            t_pos.y = -_panelThickness * 0.5F + _guardBarOffset;
            t_pos.x = -t_xPos;
            t_pos.z = -t_halfWidth * 0.5F;
            t_tr.localPosition = t_pos;
            t_tr.localScale = t_scale;
            var t_tr1 = _interface1.GetChild(0);
            t_tr1.localPosition = t_pos;
            t_tr1.localScale = t_scale;
            // Moves to the centre and to panel level for child 1, whose y scale is left unchanged.
            t_pos.x += t_xPos;
            t_pos.y -= _guardBarOffset;

            t_tr = _interface0.GetChild(1);
            var t_panelScale = t_tr.localScale;
            t_panelScale.x = t_newWidth;
            t_panelScale.z = t_halfWidth;
            t_tr.localPosition = t_pos;
            t_tr.localScale = t_panelScale;
            t_tr1 = _interface1.GetChild(1);
            t_tr1.localPosition = t_pos;
            t_tr1.localScale = t_panelScale;
            // Moves on to +width/2 and back to rail level for child 2.
            t_pos.x += t_xPos;
            t_pos.y += _guardBarOffset;
            t_tr = _interface0.GetChild(2);
            t_tr.localPosition = t_pos;
            t_tr.localScale = t_scale;
            t_tr1 = _interface1.GetChild(2);
            t_tr1.localPosition = t_pos;
            t_tr1.localScale = t_scale;
        }
        private bool UpdateTheElevatorAngleAndDeltaHigh(ref int t_rotateAngle, float t_elevatorHeight)
        {
            // Uses the angle modulo 360 as the entrance angle, replaces the caller's angle with
            // the fitted total, and sets _deltaHeight; on failure both are left untouched. The
            // step rise is height / turns / 16; for example, height 3 over 900 degrees gives 3 /
            // 2.5 / 16 = 0.075.
            int t_newAngle = CalculateTotalRotation(t_rotateAngle % 360, t_elevatorHeight);
            if (t_newAngle < 0)
            {
                return false;
            }
            t_rotateAngle = t_newAngle;
            _deltaHeight = t_elevatorHeight / (t_newAngle / 360.0f) / (360.0f / _angleDelta);
            return true;
        }
        private bool UpdateTheElevatorAngleAndDeltaHigh(int totalAngle, float t_elevatorHeight)
        {
            // Keeps the given total angle and only sets _deltaHeight; a negative angle is
            // rejected.
            if (totalAngle < 0)
            {
                return false;
            }

            _deltaHeight = t_elevatorHeight / (totalAngle / 360.0f) / (360.0f / _angleDelta);
            return true;
        }
        public override void OnResetTheDeformationToDefault()
        {
            // The model size is reset even without a definition component; the component's own
            // reset runs only when one was found.
            _selfTransC.ResetTheModelsDefaultSize();
            if (_defComponent == null) { return; }
            _defComponent.OnResetTheDeformationToDefault();
        }
        protected (Vector3, Vector3) GetTheCircleCenterPos(float _roadWidth, float _circleRadius, float _curveAngle, float t_CurveRad)
        {
            //计算方向和中心
            Vector3 CenterPos = Vector3.zero;
            Vector3 t_dir = Vector3.zero;
            if (Mathf.Abs(_curveAngle) > 180)
            {
                CenterPos.x = _roadWidth + _circleRadius;

                if (Mathf.Abs(_curveAngle) > 270)
                { CenterPos.z = 0; }
                else
                {
                    float t_upSideLength = Mathf.Abs(Mathf.Sin(t_CurveRad));
                    float t_vertical_Length = (_roadWidth + _circleRadius) * (1 + t_upSideLength);
                    CenterPos.z = t_upSideLength - t_vertical_Length * 0.5F;
                }
            }
            else
            {
                if (Mathf.Abs(_curveAngle) > 90)
                {
                    CenterPos.x = (_roadWidth + _circleRadius) * (1 - Mathf.Cos(t_CurveRad));
                    float t_upSideLength = _roadWidth + _circleRadius;
                    CenterPos.z = -t_upSideLength * 0.5F;
                }
                else
                {
                    CenterPos.x = _roadWidth + _circleRadius * (1 - Mathf.Cos(t_CurveRad));
                    float t_vertical_Length = (_roadWidth + _circleRadius) * Mathf.Abs(Mathf.Sin(t_CurveRad));
                    CenterPos.z = -t_vertical_Length * 0.5F;
                }
                CenterPos.x *= 0.5F;
            }
            if (_curveAngle > 0)
            {
                CenterPos.x = -CenterPos.x;
                CenterPos.x += _roadWidth + _circleRadius;
                t_dir = Vector3.left;
            }
            else
            {
                CenterPos.x -= _roadWidth + _circleRadius;
                t_dir = Vector3.right;
            }


            return (t_dir, CenterPos);
        }
        protected (Vector3, Vector3) GetTheCircleCenterPos(float t_heightOfElevator)
        {

            //计算方向和中心
            Vector3 CenterPos = new Vector3(0, -t_heightOfElevator * 0.5F, 0);


            return (Vector3.left, CenterPos);


        }
        public void UpdateTheTrackMesh_VertNumChange(Mesh t_mesh, float _roadWidth, float _circleRadius, int _curveAngle, float highOfElevator)
        {
            // The step count is rounded, so an angle that is not a multiple of 22.5 ends at the
            // nearest step. For example, 900 degrees gives 40 steps, 41 levels, 82 vertices per
            // face, 336 per rail with the caps, 672 in all, and 972 indices per rail.
            int t_VertsPerLevel = Mathf.Abs(Mathf.RoundToInt(_curveAngle / _angleDelta));

            int t_perPlaneIndicNum = t_VertsPerLevel * 2 * 3;
            int t_IndicNum = t_perPlaneIndicNum * 4;
            t_VertsPerLevel += 1;
            int t_perPlaneVertNum = t_VertsPerLevel * 2;


            int t_VertNum = t_perPlaneVertNum * 4;

            var t_circleData = GetTheCircleCenterPos(highOfElevator);
            Vector3 t_dir = t_circleData.Item1;
            Vector3 t_centerPos = t_circleData.Item2;
            // Eight extra vertices per rail hold the start and end caps; the array holds both
            // rails, and the outer rail starts at index t_VertNum.
            t_VertNum += 8;
            t_Verts = new Vector3[t_VertNum * 2];

            //计算网格数据

            Quaternion t_rotate = Quaternion.AngleAxis(_angleDelta * Mathf.Sign(_curveAngle), Vector3.up);
            UpdateTheVertsOfTrack(_circleRadius, t_dir, t_centerPos, t_rotate, 0, t_perPlaneVertNum, t_VertsPerLevel, _vertBeamWidth, _vertBeamHight, ref t_Verts);
            // Both rails start from the same centre and direction and differ only in radius:
            // circle radius for the inner rail, circle radius plus width for the outer one.
            UpdateTheVertsOfTrack(_circleRadius + _roadWidth, t_dir, t_centerPos, t_rotate, t_VertNum, t_perPlaneVertNum, t_VertsPerLevel, _vertBeamWidth, _vertBeamHight, ref t_Verts);

            // Twelve indices cover the two cap quads; the outer rail's triangles start at
            // t_IndicNum and point into its own vertex block.
            t_IndicNum += 12;
            int[] t_triangleList = new int[t_IndicNum * 2];
            UpdateTheIndicesOfTrack(0, 0, t_perPlaneVertNum, t_perPlaneIndicNum, t_VertsPerLevel, _curveAngle > 0, ref t_triangleList);
            UpdateTheIndicesOfTrack(t_IndicNum, t_VertNum, t_perPlaneVertNum, t_perPlaneIndicNum, t_VertsPerLevel, _curveAngle > 0, ref t_triangleList);
            // Clear drops the old triangles before a vertex array of a different length is
            // assigned.
            t_mesh.Clear(false);
            t_mesh.vertices = t_Verts;
            t_mesh.SetTriangles(t_triangleList, 0);
            t_mesh.RecalculateNormals();
            t_mesh.RecalculateBounds();
            // false keeps the mesh readable, which the vertex-only rewrites need later.
            t_mesh.UploadMeshData(false);
            // Passes a signed step so that the panel turns the same way as the track.
            UpdateTheColliderMesh_VertNumChange(_panelMesh, _roadWidth, _circleRadius, _curveAngle, _angleDelta * Mathf.Sign(_curveAngle), t_dir, t_centerPos);

        }
        //更新表面实体的顶点信息
        protected Vector3 UpdateTheVertsOfTrack(float _circleRadius, Vector3 t_dir, Vector3 t_centerPos, Quaternion t_rotate, int t_vertIndexOffset, int t_perPlaneVertNum, int t_levelNum, float t_halfWidth, float t_halfHight, ref Vector3[] t_meshVerts)
        {
            // Each level has four corners of a box around the path radius, with half width
            // t_halfWidth and half height t_halfHight. Every corner is written to two of the four
            // faces (inner, outer, top, bottom), so each face has its own vertices and sharp
            // normals. Face f stores level i at offset + f*perPlane + 2i and 2i+1, and the caps
            // use the 8 slots after the four faces.
            Vector3 t_outPos = t_centerPos;
            t_outPos.x += t_dir.x * (_circleRadius - t_halfWidth);
            t_outPos.y -= t_halfHight;
            Vector3 t_topPos = t_outPos;
            t_topPos.y += t_halfHight + t_halfHight;
            //计算当前第一级垂直方向
            Vector3 t_upDir = t_dir * t_halfWidth * 2;
            //计算所有额顶点信息
            t_meshVerts[t_vertIndexOffset] = t_outPos;
            t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum * 3] = t_outPos;
            t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum] = t_outPos + t_upDir;
            t_meshVerts[t_vertIndexOffset + 0 + t_perPlaneVertNum * 3] = t_outPos + t_upDir;
            t_meshVerts[t_vertIndexOffset + 1] = t_topPos;
            t_meshVerts[t_vertIndexOffset + 0 + t_perPlaneVertNum * 2] = t_topPos;
            // Offset minus the negative per-plane count equals offset plus one face, which is the
            // outer face's first slot.
            t_meshVerts[t_vertIndexOffset - (-t_perPlaneVertNum)] = t_topPos + t_upDir;
            t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum * 2] = t_topPos + t_upDir;
            // Start cap: the four corners of the first level, placed after the faces.
            t_meshVerts[t_vertIndexOffset + 2 + t_perPlaneVertNum * 4] = t_outPos;
            t_meshVerts[t_vertIndexOffset + 3 + t_perPlaneVertNum * 4] = t_topPos;
            t_meshVerts[t_vertIndexOffset + 0 + t_perPlaneVertNum * 4] = t_outPos + t_upDir;
            t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum * 4] = t_topPos + t_upDir;
            int t_vertIdx = t_vertIndexOffset;
            for (int t_i = 1; t_i < t_levelNum; t_i++)
            {
                t_vertIdx += 2;
                // Each further level turns the direction by one step and raises the centre by
                // _deltaHeight, which traces the helix.
                t_dir = t_rotate * t_dir;
                t_upDir = t_dir * t_halfWidth * 2;
                t_centerPos.y += _deltaHeight;
                t_outPos = t_centerPos;

                t_outPos += t_dir * (_circleRadius - t_halfWidth);

                t_outPos.y -= t_halfHight;
                t_topPos = t_outPos;
                t_topPos.y += t_halfHight + t_halfHight;

                //计算所有额顶点信息
                t_meshVerts[t_vertIdx] = t_outPos;
                t_meshVerts[t_vertIdx + 1 + t_perPlaneVertNum * 3] = t_outPos;
                t_meshVerts[t_vertIdx + 1 + t_perPlaneVertNum] = t_outPos + t_upDir;
                t_meshVerts[t_vertIdx + 0 + t_perPlaneVertNum * 3] = t_outPos + t_upDir;
                t_meshVerts[t_vertIdx + 1] = t_topPos;
                t_meshVerts[t_vertIdx + 0 + t_perPlaneVertNum * 2] = t_topPos;
                t_meshVerts[t_vertIdx - (-t_perPlaneVertNum)] = t_topPos + t_upDir;
                t_meshVerts[t_vertIdx + 1 + t_perPlaneVertNum * 2] = t_topPos + t_upDir;
            }


            // End cap from the last level's corners; with a single level these equal the start
            // corners.
            t_meshVerts[t_vertIndexOffset + 4 + t_perPlaneVertNum * 4] = t_outPos;
            t_meshVerts[t_vertIndexOffset + 5 + t_perPlaneVertNum * 4] = t_topPos;
            t_meshVerts[t_vertIndexOffset + 6 + t_perPlaneVertNum * 4] = t_outPos + t_upDir;
            t_meshVerts[t_vertIndexOffset + 7 + t_perPlaneVertNum * 4] = t_topPos + t_upDir;
            // Returns the direction at the last level.
            return t_dir;
        }
        //更新表面实体的索引对应信息
        protected void UpdateTheIndicesOfTrack(int t_triangleIndexOffset, int t_vertIndexOffset, int t_perPlaneVertNum, int t_perPlaneIndicNum, int t_levelNum, bool t_isRightDir, ref int[] t_indeces)
        {
            // For each step, two triangles per face join the level pair (v-2, v-1) to (v, v+1),
            // and the faces lie one t_perPlaneIndicNum block apart. A negative angle sweeps the
            // other way, so the else branch uses the opposite winding. For face 0 and the first
            // step this gives (0,1,2) and (1,3,2) for a positive angle, and (0,2,1) and (1,2,3)
            // otherwise.
            int t_vertIndex = t_vertIndexOffset;
            int t_triIndex = t_triangleIndexOffset;
            if (t_isRightDir)
            {
                for (int t_i = 1; t_i < t_levelNum; t_i++)
                {
                    t_vertIndex += 2;
                    t_triIndex += 6;
                    t_indeces[t_triIndex - 6] = t_vertIndex - 2;

                    t_indeces[t_triIndex - 5] = t_vertIndex - 1;
                    t_indeces[t_triIndex - 4] = t_vertIndex;
                    t_indeces[t_triIndex - 3] = t_vertIndex - 1;
                    t_indeces[t_triIndex - 2] = t_vertIndex + 1;
                    t_indeces[t_triIndex - 1] = t_vertIndex;
                    //计算第二个四边形索引信息
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 6] = t_vertIndex - 2 + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 5] = t_vertIndex - 1 + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 4] = t_vertIndex + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 3] = t_vertIndex - 1 + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 2] = t_vertIndex + 1 + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 1] = t_vertIndex + t_perPlaneVertNum;
                    //计算第三个四边形索引信息
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 6] = t_vertIndex - 2 + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 5] = t_vertIndex - 1 + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 4] = t_vertIndex + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 3] = t_vertIndex - 1 + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 2] = t_vertIndex + 1 + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 1] = t_vertIndex + t_perPlaneVertNum * 2;
                    //计算第四个四边形索引信息
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 6] = t_vertIndex - 2 + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 5] = t_vertIndex - 1 + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 4] = t_vertIndex + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 3] = t_vertIndex - 1 + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 2] = t_vertIndex + 1 + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 1] = t_vertIndex + t_perPlaneVertNum * 3;

                }

                // Cap quads come after the four face blocks: the start cap uses vertices 4P to
                // 4P+3 and the end cap 4P+4 to 4P+7.
                t_vertIndex = t_vertIndexOffset + t_perPlaneVertNum * 4;
                t_triIndex = t_triangleIndexOffset + 6 + t_perPlaneIndicNum * 4;
                t_indeces[t_triIndex - 6] = t_vertIndex;
                t_indeces[t_triIndex - 5] = t_vertIndex + 1;
                t_indeces[t_triIndex - 4] = t_vertIndex + 2;
                t_indeces[t_triIndex - 3] = t_vertIndex + 1;
                t_indeces[t_triIndex - 2] = t_vertIndex + 3;
                t_indeces[t_triIndex - 1] = t_vertIndex + 2;
                t_vertIndex += 4;
                t_triIndex += 6;
                t_indeces[t_triIndex - 6] = t_vertIndex;
                t_indeces[t_triIndex - 5] = t_vertIndex + 1;
                t_indeces[t_triIndex - 4] = t_vertIndex + 2;
                t_indeces[t_triIndex - 3] = t_vertIndex + 1;
                t_indeces[t_triIndex - 2] = t_vertIndex + 3;
                t_indeces[t_triIndex - 1] = t_vertIndex + 2;
            }
            else
            {
                for (int t_i = 1; t_i < t_levelNum; t_i++)
                {
                    t_vertIndex += 2;
                    t_triIndex += 6;
                    t_indeces[t_triIndex - 6] = t_vertIndex - 2;

                    t_indeces[t_triIndex - 5] = t_vertIndex;
                    t_indeces[t_triIndex - 4] = t_vertIndex - 1;
                    t_indeces[t_triIndex - 3] = t_vertIndex - 1;
                    t_indeces[t_triIndex - 2] = t_vertIndex;
                    t_indeces[t_triIndex - 1] = t_vertIndex + 1;
                    //计算第二个四边形索引信息
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 6] = t_vertIndex - 2 + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 5] = t_vertIndex + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 4] = t_vertIndex - 1 + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 3] = t_vertIndex - 1 + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 2] = t_vertIndex + t_perPlaneVertNum;
                    t_indeces[t_triIndex + t_perPlaneIndicNum - 1] = t_vertIndex + 1 + t_perPlaneVertNum;
                    //计算第三个四边形索引信息
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 6] = t_vertIndex - 2 + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 5] = t_vertIndex + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 4] = t_vertIndex - 1 + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 3] = t_vertIndex - 1 + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 2] = t_vertIndex + t_perPlaneVertNum * 2;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 2 - 1] = t_vertIndex + 1 + t_perPlaneVertNum * 2;
                    //计算第四个四边形索引信息
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 6] = t_vertIndex - 2 + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 5] = t_vertIndex + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 4] = t_vertIndex - 1 + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 3] = t_vertIndex - 1 + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 2] = t_vertIndex + t_perPlaneVertNum * 3;
                    t_indeces[t_triIndex + t_perPlaneIndicNum * 3 - 1] = t_vertIndex + 1 + t_perPlaneVertNum * 3;
                }

                // Same two cap quads, with the opposite winding.
                t_vertIndex = t_vertIndexOffset + t_perPlaneVertNum * 4;
                t_triIndex = t_triangleIndexOffset + 6 + t_perPlaneIndicNum * 4;
                t_indeces[t_triIndex - 6] = t_vertIndex;
                t_indeces[t_triIndex - 5] = t_vertIndex + 2;
                t_indeces[t_triIndex - 4] = t_vertIndex + 1;
                t_indeces[t_triIndex - 3] = t_vertIndex + 1;
                t_indeces[t_triIndex - 2] = t_vertIndex + 2;
                t_indeces[t_triIndex - 1] = t_vertIndex + 3;
                t_vertIndex += 4;
                t_triIndex += 6;
                t_indeces[t_triIndex - 6] = t_vertIndex;
                t_indeces[t_triIndex - 5] = t_vertIndex + 2;
                t_indeces[t_triIndex - 4] = t_vertIndex + 1;
                t_indeces[t_triIndex - 3] = t_vertIndex + 1;
                t_indeces[t_triIndex - 2] = t_vertIndex + 2;
                t_indeces[t_triIndex - 1] = t_vertIndex + 3;
            }
        }
        public void UpdateTheTrackMesh_VertNumUnChange(Mesh t_mesh, float _roadWidth, float _circleRadius, int _curveAngle, float highOfElevator)
        {
            // Rewrites only vertex positions and keeps the mesh's triangles, so the new array must
            // have the length those triangles were built for. That length depends only on the
            // angle, and callers in this class use this method only when the angle is unchanged.
            int t_VertsPerLevel = Mathf.Abs(Mathf.RoundToInt(_curveAngle / _angleDelta));


            t_VertsPerLevel += 1;
            int t_perPlaneVertNum = t_VertsPerLevel * 2;


            int t_VertNum = t_perPlaneVertNum * 4;

            var t_circleData = GetTheCircleCenterPos(highOfElevator);
            Vector3 t_dir = t_circleData.Item1;
            Vector3 t_centerPos = t_circleData.Item2;
            t_VertNum += 8;
            t_Verts = new Vector3[t_VertNum * 2];

            //计算网格数据

            Quaternion t_rotate = Quaternion.AngleAxis(_angleDelta * Mathf.Sign(_curveAngle), Vector3.up);
            UpdateTheVertsOfTrack(_circleRadius, t_dir, t_centerPos, t_rotate, 0, t_perPlaneVertNum, t_VertsPerLevel, _vertBeamWidth, _vertBeamHight, ref t_Verts);
            UpdateTheVertsOfTrack(_circleRadius + _roadWidth, t_dir, t_centerPos, t_rotate, t_VertNum, t_perPlaneVertNum, t_VertsPerLevel, _vertBeamWidth, _vertBeamHight, ref t_Verts);

            t_mesh.vertices = t_Verts;
            t_mesh.RecalculateNormals();
            t_mesh.RecalculateBounds();
            t_mesh.UploadMeshData(false);
            // The panel gets the same vertex-only rewrite.
            UpdateTheColliderMesh_VertNumUnChange(_panelMesh, _roadWidth, _circleRadius, _curveAngle, _angleDelta * Mathf.Sign(_curveAngle), t_dir, t_centerPos);

        }
        protected virtual void UpdateTheColliderMesh_VertNumChange(Mesh t_mesh, float _roadWidth, float _circleRadius, int _curveAngle, float _angleDelta, Vector3 t_dir, Vector3 t_centerPos)
        {
            // The _angleDelta parameter arrives signed and shadows the field, so the step count
            // takes its absolute value and the rotation uses it as is. Builds one box along the
            // road's centre line, half as wide as the road, with half height _panelThickness; for
            // example, radius 0.127 and width 0.3 give a panel from 0.127 to 0.427 out.
            int t_VertsPerLevel = Mathf.Abs(Mathf.RoundToInt(_curveAngle / _angleDelta));
            int t_perPlaneIndicNum = t_VertsPerLevel * 2 * 3;
            int t_IndicNum = t_perPlaneIndicNum * 4;
            t_VertsPerLevel += 1;
            int t_perPlaneVertNum = t_VertsPerLevel * 2;


            int t_VertNum = t_perPlaneVertNum * 4;
            t_VertNum += 8;
            t_Verts = new Vector3[t_VertNum];

            //计算网格数据

            Quaternion t_rotate = Quaternion.AngleAxis(_angleDelta, Vector3.up);
            var t_firstDir = UpdateTheVertsOfTrack(_circleRadius + _roadWidth * 0.5F, t_dir, t_centerPos, t_rotate, 0,
            t_perPlaneVertNum, t_VertsPerLevel, _roadWidth * 0.5F, _panelThickness, ref t_Verts);

            t_IndicNum += 12;
            // A single tube, so there is only one index block over one vertex block.
            int[] t_triangleList = new int[t_IndicNum];
            UpdateTheIndicesOfTrack(0, 0, t_perPlaneVertNum, t_perPlaneIndicNum, t_VertsPerLevel, _curveAngle > 0, ref t_triangleList);
            t_mesh.Clear(false);
            t_mesh.vertices = t_Verts;
            t_mesh.SetTriangles(t_triangleList, 0);
            t_mesh.RecalculateNormals();
            t_mesh.RecalculateBounds();
            t_mesh.UploadMeshData(false);

        }
        protected virtual void UpdateTheColliderMesh_VertNumUnChange(Mesh t_mesh, float _roadWidth, float _circleRadius, int _curveAngle, float _angleDelta, Vector3 t_dir, Vector3 t_centerPos)
        {
            // Same layout as the full panel rebuild, but the existing triangles are kept; this
            // works only while the angle, and so the vertex count, is unchanged.
            int t_VertsPerLevel = Mathf.Abs(Mathf.RoundToInt(_curveAngle / _angleDelta));

            t_VertsPerLevel += 1;
            int t_perPlaneVertNum = t_VertsPerLevel * 2;


            int t_VertNum = t_perPlaneVertNum * 4;
            t_VertNum += 8;
            t_Verts = new Vector3[t_VertNum];

            //计算网格数据

            Quaternion t_rotate = Quaternion.AngleAxis(_angleDelta, Vector3.up);
            var t_firstDir = UpdateTheVertsOfTrack(_circleRadius + _roadWidth * 0.5F, t_dir, t_centerPos, t_rotate, 0,
            t_perPlaneVertNum, t_VertsPerLevel, _roadWidth * 0.5F, _panelThickness, ref t_Verts);
            t_mesh.vertices = t_Verts;
            t_mesh.RecalculateNormals();
            t_mesh.RecalculateBounds();
            t_mesh.UploadMeshData(false);
        }
        protected virtual void UpdateTheStartEdge(float _roadWidth, float _circleRadius, Vector3 t_dir, Vector3 t_centerPos)
        {
            // Moves the start interface to the road's centre line along t_dir at its current
            // height, then 0.05 further along its forward axis.
            Vector3 t_AddtivePos = _interface0.forward * 0.05f;
            t_centerPos.y = _interface0.localPosition.y;
            _interface0.localPosition = t_centerPos + t_dir * (_roadWidth * 0.5f + _circleRadius) + t_AddtivePos;

        }
        protected virtual void UpdateTheEndEdge(float _roadWidth, float _circleRadius, Vector3 t_dir, Vector3 t_centerPos, int t_angle)
        {
            // The yaw is set before forward is read, so the 0.05 push follows the new heading.
            t_centerPos.y = _interface1.localPosition.y;
            _interface1.localPosition = t_centerPos + t_dir * (_roadWidth * 0.5f + _circleRadius);

            Vector3 t_eulerAngles = Vector3.zero;
            t_eulerAngles.x = t_eulerAngles.z = 0;
            t_eulerAngles.y = t_angle;
            _interface1.localEulerAngles = t_eulerAngles;
            Vector3 t_AddtivePos = _interface1.forward * 0.05f;
            _interface1.localPosition += t_AddtivePos;
        }
        private void ResetTheAdsorption()
        {
            // The motion path is refreshed first; then a drag start and an auto-bind are called
            // for the owner.
            ResetTheMotionPath();
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }
        private void ResetTheMotionPath()
        {
            var t_motionSimulationSys = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
            // Only an entity already on a motion path is reported as changed.
            if (t_motionSimulationSys.Call_WhetherTheEntityIsInTheMotionPath(_selfTransC.Owner.ID))
            {
                t_motionSimulationSys.Call_TheEntityIsChange(_selfTransC.Owner.ID);
            }
        }
    }
}
