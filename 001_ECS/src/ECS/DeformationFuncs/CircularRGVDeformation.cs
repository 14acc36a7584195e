/*
 * Resizes a circular RGV loop model: an outer and an inner track ring, each built from front and
 * back arc meshes plus left and right straight pieces, and a set of shuttles parented under the
 * dock transform. Each shuttle is resized by a roller helper or a chain helper, chosen by _RgvType
 * (0 selects roller). OnEnterTheFuncs records the baseline sizes, and it must run before any Call_
 * method because it fetches _circularRgvDefComponent. Each resize compares the new size with the
 * baseline, moves or stretches the track pieces, rescales the arc vertices and stores the new size
 * as the baseline. UpdateTheRgvPositions then places every shuttle along the loop's centre line at
 * a fixed spacing.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 环形RGV变形功能
    /// </summary>
    public class CircularRGVDeformation : BaseDeformation
    {
        /// <summary>
        /// Used by ResetTheAdsorption to re-snap the entity after the outer track size changes.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;
        protected CircularRGV_DefComponent _circularRgvDefComponent;
        //载货台
        protected Transform _dockObj;
        //轨道
        protected Transform t_F_O_Track, t_B_O_Track, t_F_I_Track, t_B_I_Track, t_L_O_Track, t_R_O_Track, t_L_I_Track, t_R_I_Track;

        /// <summary>
        /// Only front and back pieces keep meshes, because they are the arcs whose vertices are
        /// rescaled; the side pieces are only moved and scaled through their transforms.
        /// </summary>
        protected Mesh t_F_I_TrackMesh, t_F_O_TrackMesh, t_B_I_TrackMesh, t_B_O_TrackMesh;

        /// <summary>
        /// Sized in InitThisFuncs, then reassigned to the array returned by t_mesh.vertices on each
        /// arc rescale.
        /// </summary>
        Vector3[] t_Verts;
        protected ChainRGV_Def _chainRgvDef;
        protected RollerRGV_Def _rollerRgvDef;
        //模型碰撞
        private ModelEvent _rgvColliderEvent;
        //编辑器默认穿梭车长宽
        protected Vector3 _sizeOfBeforeEdit;
        /// <summary>
        /// Shuttle size in model units. Its x, after the 0.5 protrusion is taken off, is the gap
        /// between the outer and inner rings, and its z sets the spacing between shuttles.
        /// </summary>
        protected Vector3 _sizeOfRgvBeforeEdit;
        /// <summary>
        /// Filled by SetTheDeformationPartsLength as (width, height, length) → (x, y, z). It is the
        /// start size for new shuttles and the target size for shuttles being pooled.
        /// </summary>
        protected Vector3 _defaultSizeOfRgv;
        //routingline属性
        private float _lengthOfRgvProtruding;
        /// <summary>
        /// Scratch vector shared by the track, mesh and position methods; it carries no state
        /// between calls.
        /// </summary>
        private Vector3 _vec3;
        private float _trackerHigh = 0.15f;

        public override void OnInitialized()
        {
            base.OnInitialized();
            _chainRgvDef = new ChainRGV_Def();
            _chainRgvDef.OnInitialized();
            _rollerRgvDef = new RollerRGV_Def();
            _rollerRgvDef.OnInitialized();
            // Fetched once per instance from the coordinator and reused by every re-snap.
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();

            // Subtracted from the model's x width in both the baseline and new sizes, so track
            // maths works on the width without the protrusion.
            _lengthOfRgvProtruding = 0.5f;
        }

        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            _rgvColliderEvent = t_entity.ModelTrans.GetComponent<ModelEvent>();
            _dockObj = t_entity.ModelTrans.Find("载货台");
            // Registers the dock's first child, the shuttle present in the model, for collider
            // events.
            _rgvColliderEvent.Call_AddColliderEventToObj(_dockObj.GetChild(0).gameObject);
            _chainRgvDef.OnInitializedThisEntity(t_entity);
            _rollerRgvDef.OnInitializedThisEntity(t_entity);
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            _circularRgvDefComponent = Singleton<Coordinator>.Instance.GetComponent<CircularRGV_DefComponent>(_selfTransC.Owner);
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();
            // Example: a model width of 3.5 gives a baseline track width of 3.0.
            _sizeOfBeforeEdit.x -= _lengthOfRgvProtruding;
            // Component values are scaled by 0.01, so a stored 80 becomes 0.8 model units.
            _sizeOfRgvBeforeEdit.x = _circularRgvDefComponent._SizeOfRgv.Value.x * 0.01f;
            _sizeOfRgvBeforeEdit.y = _circularRgvDefComponent._SizeOfRgv.Value.y * 0.01f;
            _sizeOfRgvBeforeEdit.z = _circularRgvDefComponent._SizeOfRgv.Value.z * 0.01f;
            if (_circularRgvDefComponent._RgvType.Value == 0)
            {
                _rollerRgvDef.OnEnterTheFuncs(t_transC, _sizeOfRgvBeforeEdit);
            }
            else
            {
                _chainRgvDef.OnEnterTheFuncs(t_transC, _sizeOfRgvBeforeEdit);
            }
            return true;
        }

        public override void OnResetTheDeformationToDefault() => _circularRgvDefComponent.OnResetTheDeformationToDefault();

        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // Length maps to z and width to x, matching how the shuttle size vector is read
            // elsewhere.
            _defaultSizeOfRgv.x = t_width;
            _defaultSizeOfRgv.y = t_height;
            _defaultSizeOfRgv.z = t_length;
        }

        protected override void InitThisFuncs()
        {
            Transform t_Trans = _selfTransC.Owner.ModelTrans;
            _dockObj = t_Trans.Find("载货台");
            t_F_O_Track = t_Trans.Find("前外轨道");
            t_F_I_Track = t_Trans.Find("前内轨道");
            t_B_O_Track = t_Trans.Find("后外轨道");
            t_B_I_Track = t_Trans.Find("后内轨道");
            t_L_O_Track = t_Trans.Find("左外轨道");
            t_L_I_Track = t_Trans.Find("左内轨道");
            t_R_O_Track = t_Trans.Find("右外轨道");
            t_R_I_Track = t_Trans.Find("右内轨道");

            MeshFilter t_MeshFilter = t_F_O_Track.GetComponent<MeshFilter>();
            // Reading MeshFilter.mesh gives this filter its own mesh instance, so later vertex
            // edits do not change the shared asset; the reference is kept for those edits.
            t_F_O_TrackMesh = t_MeshFilter.mesh;
            t_MeshFilter.mesh = t_F_O_TrackMesh;

            t_MeshFilter = t_F_I_Track.GetComponent<MeshFilter>();
            t_F_I_TrackMesh = t_MeshFilter.mesh;
            t_MeshFilter.mesh = t_F_I_TrackMesh;

            t_MeshFilter = t_B_O_Track.GetComponent<MeshFilter>();
            t_B_O_TrackMesh = t_MeshFilter.mesh;
            t_MeshFilter.mesh = t_B_O_TrackMesh;

            t_MeshFilter = t_B_I_Track.GetComponent<MeshFilter>();
            t_B_I_TrackMesh = t_MeshFilter.mesh;
            t_MeshFilter.mesh = t_B_I_TrackMesh;

            t_Verts = new Vector3[t_F_I_TrackMesh.vertexCount];
            _rgvColliderEvent = _selfTransC.Owner.ModelTrans.GetComponent<ModelEvent>();
            // Called after all lookups so the track transforms and meshes are cached before the
            // base finishes initialising.
            base.InitThisFuncs();
        }

        public bool Call_SetTheSizeOfRGV(Vector3 t_newsize)
        {
            // A shuttle-width change moves only the inner ring, because the outer ring's baseline
            // stays fixed. Example: outer 3.0 × 6.0, old shuttle x 0.8 → gap (0.8−0.5)×2=0.6 →
            // inner 2.4 × 5.4; new x 1.0 → gap 1.0 → inner 2.0 × 5.0.
            base.Call_SetTheSizeOfEntity(t_newsize);

            //设置内部外部轨道
            if (Mathf.Abs(t_newsize.x - _sizeOfRgvBeforeEdit.x) > 0.01f)
            {
                float t_XORZ = _sizeOfRgvBeforeEdit.x - _lengthOfRgvProtruding;
                t_XORZ *= 2;
                float t_oldInnerLength = _sizeOfBeforeEdit.z - t_XORZ;
                float t_oldInnerWidth = _sizeOfBeforeEdit.x - t_XORZ;

                t_XORZ = t_newsize.x - _lengthOfRgvProtruding;
                t_XORZ *= 2;
                float t_newInnerLength = _sizeOfBeforeEdit.z - t_XORZ;
                float t_newInnerWidth = _sizeOfBeforeEdit.x - t_XORZ;

                SetTheTrackSize(t_newInnerWidth, t_newInnerLength, t_oldInnerWidth, t_oldInnerLength, t_F_I_Track, t_F_I_TrackMesh,
                    t_F_I_Track, t_B_I_TrackMesh, t_L_I_Track, t_R_I_Track);
            }

            //设置穿梭车
            if (_circularRgvDefComponent._RgvType.Value == 0)
            {
                // Before each child, the helper is re-entered with the pre-edit size, so each
                // index is resized from that same old size to t_newsize.
                for (int i = 0; i < _dockObj.childCount; i++)
                {
                    _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _rollerRgvDef.Call_SetTheSizeOfEntity(t_newsize, i);
                }
            }
            else
            {
                for (int i = 0; i < _dockObj.childCount; i++)
                {
                    _chainRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _chainRgvDef.Call_SetTheSizeOfEntity(t_newsize, i);
                }
            }
            //更新
            _sizeOfRgvBeforeEdit = t_newsize;
            // Positions depend on the new shuttle width, which sets the radius, and its length,
            // which sets the spacing.
            UpdateTheRgvPositions();
            return true;
        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);
            float t_distanceX, t_distanceZ;
            t_distanceX = t_newsize.x - _sizeOfBeforeEdit.x;
            t_distanceZ = t_newsize.z - _sizeOfBeforeEdit.z;
            // A change under 0.01 on both axes returns early, with no track edits and no
            // repositioning.
            if (Mathf.Abs(t_distanceX) < 0.01f && Mathf.Abs(t_distanceZ) < 0.01f)
            {
                return true;
            }

            //设置外部轨道
            t_newsize.x -= _lengthOfRgvProtruding;
            // The baseline and adsorption are refreshed only when the outer ring changed; inner
            // ring edits happen inside this call either way.
            if (SetTheExternalTrackSize(t_newsize.x, t_newsize.z, _sizeOfBeforeEdit.x, _sizeOfBeforeEdit.z))
            {
                _sizeOfBeforeEdit = t_newsize;
                ResetTheAdsorption();
            }

            //设置穿梭车位置
            UpdateTheRgvPositions();
            return true;
        }

        public void Call_SetTheRgvNum(int t_newNum)
        {
            // Makes sure the track and dock references are cached before children are counted.
            CheckAndInitThisFuncs();

            //生产穿梭车
            if (t_newNum > _dockObj.childCount)
            {
                if (_circularRgvDefComponent._RgvType.Value == 0)
                {
                    //滚道
                    string t_rgvRoute = "辊道穿梭车";
                    // The loop starts at the child count read once at entry, so each i is the
                    // index of the shuttle just added. The helper enters with the default size and
                    // resizes to the current size, so new shuttles match the existing ones.
                    for (int i = _dockObj.childCount; i < t_newNum; i++)
                    {
                        Transform t_rgv = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_rgvRoute, _dockObj);
                        t_rgv.localRotation = Quaternion.identity;
                        _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRgv);
                        _rollerRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, i);
                        _rgvColliderEvent.Call_AddColliderEventToObj(t_rgv.gameObject);
                        _selfTransC.Call_AddTheNewChildObj(t_rgv);
                    }
                }
                else
                {
                    string t_rgvRoute = "链式穿梭车";
                    for (int i = _dockObj.childCount; i < t_newNum; i++)
                    {
                        Transform t_rgv = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_rgvRoute, _dockObj);
                        t_rgv.localRotation = Quaternion.identity;
                        _chainRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRgv);
                        _chainRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, i);
                        _rgvColliderEvent.Call_AddColliderEventToObj(t_rgv.gameObject);
                        _selfTransC.Call_AddTheNewChildObj(t_rgv);
                    }
                }
                UpdateTheRgvPositions();
                return;
            }

            //销毁穿梭车
            if (_circularRgvDefComponent._RgvType.Value == 0)
            {
                // Runs from the last child down to t_newNum, so the indices stay valid while
                // children are removed. Each shuttle is sized back to the default before it goes
                // to the pool. If t_newNum equals the count, nothing runs.
                for (int i = _dockObj.childCount - 1; i >= t_newNum; i--)
                {
                    _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _rollerRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRgv, i);
                    _rgvColliderEvent.Call_RemoveColliderEventToObj(_dockObj.GetChild(i).gameObject);
                    Singleton<PoolsManager>.Instance.PushObj(_dockObj.GetChild(i));
                }
            }
            else
            {
                for (int i = _dockObj.childCount - 1; i >= t_newNum; i--)
                {
                    _chainRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _chainRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRgv, i);
                    _rgvColliderEvent.Call_RemoveColliderEventToObj(_dockObj.GetChild(i).gameObject);
                    Singleton<PoolsManager>.Instance.PushObj(_dockObj.GetChild(i));
                }
            }
        }

        public void Call_ChangeTheRgvType(int t_type)
        {
            // Material colours are reset before the swap and reapplied after it, so the new
            // shuttles get the entity's materials.
            CheckAndInitThisFuncs();
            AppearanceComponent t_appearanceC = Singleton<Coordinator>.Instance.GetComponent<AppearanceComponent>(_selfTransC.Owner);
            t_appearanceC?.OnResetTheMatColorToDefault();

            //更换穿梭车模式
            string t_rgvName = t_type == 0 ? "辊道穿梭车" : "链式穿梭车";
            // Runs once per existing shuttle. Each pass takes the child at index 0 and copies its
            // local position, world rotation and local scale onto a pooled shuttle of the
            // requested type. It then moves the collider registration to the new shuttle and pools
            // the old one.
            for (int i = _dockObj.childCount - 1; i >= 0; i--)
            {
                Transform t_rgv = _dockObj.GetChild(0);
                _rgvColliderEvent.Call_RemoveColliderEventToObj(t_rgv.gameObject);
                Transform t_newRgv = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_rgvName, _dockObj);
                t_newRgv.localPosition = t_rgv.localPosition;
                t_newRgv.rotation = t_rgv.rotation;
                t_newRgv.localScale = t_rgv.localScale;
                t_newRgv.SetParent(_dockObj);
                _rgvColliderEvent.Call_AddColliderEventToObj(t_newRgv.gameObject);
                if (t_type != 0)
                {
                    _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _rollerRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRgv, 0);
                }
                else
                {
                    _chainRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _chainRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRgv, 0);
                }
                Singleton<PoolsManager>.Instance.PushObj(t_rgv);
            }

            // Second pass over the new shuttles: resizes each from the default size to the current
            // size and registers it as a child object of the entity.
            if (t_type == 0)
            {
                for (int i = 0; i < _dockObj.childCount; i++)
                {
                    _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRgv);
                    _rollerRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, i);
                    _selfTransC.Call_AddTheNewChildObj(_dockObj.GetChild(i));
                }
            }
            else
            {
                for (int i = 0; i < _dockObj.childCount; i++)
                {
                    _chainRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRgv);
                    _chainRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, i);
                    _selfTransC.Call_AddTheNewChildObj(_dockObj.GetChild(i));
                }
            }
            t_appearanceC?.UpdateAndSetThePartsMats();
        }

        /// <summary>
        /// 重新吸附
        /// </summary>
        private void ResetTheAdsorption()
        {
            // Re-snaps the entity by starting a drag move on it and then asking the system to
            // auto-bind.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }

        /// <summary>
        /// 设置轨道尺寸
        /// </summary>
        /// <param name="t_newWidth"></param>
        /// <param name="t_newLength"></param>
        /// <param name="t_oldWidth"></param>
        /// <param name="t_oldLength"></param>
        /// <returns></returns>
        private bool SetTheTrackSize(float t_newWidth, float t_newLength, float t_oldWidth, float t_oldLength,
            Transform t_F_Track, Mesh t_F_TrackMesh, Transform t_B_Track, Mesh t_B_TrackMesh, Transform t_L_Track, Transform t_R_Track)
        {
            // Returns true if either the width or the straight length changed by more than 0.01.
            bool t_result = false;
            float t_distanceXORZ = t_newWidth - t_oldWidth;
            if (Mathf.Abs(t_distanceXORZ) > 0.01f)
            {
                // Arc radius is half the ring width. Both arcs are rescaled before the side pieces
                // move by half the width change. Example: width 2.4 → 3.0 moves the left piece
                // from x −1.2 to −1.5, and the right piece mirrors it to +1.5.
                UpdateMeshVertsPosTheCircularTrack(t_newWidth * 0.5f, t_oldWidth * 0.5f, t_F_TrackMesh);
                UpdateMeshVertsPosTheCircularTrack(t_newWidth * 0.5f, t_oldWidth * 0.5f, t_B_TrackMesh);
                t_distanceXORZ *= 0.5f;
                _vec3 = t_L_Track.localPosition;
                _vec3.x -= t_distanceXORZ;
                t_L_Track.localPosition = _vec3;
                _vec3.x = -_vec3.x;
                t_R_Track.localPosition = _vec3;
                t_result = true;
            }

            // Straight length is length minus width, because each end arc adds one radius.
            // Example: 6.0 × 3.0 gives a straight length of 3.0.
            t_newLength -= t_newWidth;
            t_oldLength -= t_oldWidth;
            float t_distanceZORX = t_newLength - t_oldLength;
            if (Mathf.Abs(t_distanceZORX) > 0.01f)
            {
                // Side pieces grow in z scale by the change in straight length, so their z scale
                // is treated as a length in model units. Front and back arcs then move by half
                // that change, mirrored on z.
                _vec3 = t_L_Track.localScale;
                _vec3.z += t_distanceZORX;
                t_R_Track.localScale = _vec3;
                t_L_Track.localScale = _vec3;
                t_distanceZORX *= 0.5f;
                _vec3 = t_F_Track.localPosition;
                _vec3.z += t_distanceZORX;
                t_F_Track.localPosition = _vec3;
                _vec3.z = -_vec3.z;
                t_B_Track.localPosition = _vec3;
                t_result = true;
            }
            return t_result;
        }

        /// <summary>
        /// 设置外部轨道尺寸
        /// </summary>
        /// <param name="t_newWidth"></param>
        /// <param name="t_newLength"></param>
        /// <param name="t_oldWidth"></param>
        /// <param name="t_oldLength"></param>
        private bool SetTheExternalTrackSize(float t_newWidth, float t_newLength, float t_oldWidth, float t_oldLength)
        {
            // Only the outer result is returned. The inner ring gets the same sizes minus twice
            // the shuttle gap, which keeps the gap between the rings constant.
            bool t_result = SetTheTrackSize(t_newWidth, t_newLength, t_oldWidth, t_oldLength, t_F_O_Track, t_F_O_TrackMesh,
                t_B_O_Track, t_B_O_TrackMesh, t_L_O_Track, t_R_O_Track);

            //设置内部轨道
            float t_XORZ = _sizeOfRgvBeforeEdit.x - _lengthOfRgvProtruding;
            t_XORZ *= 2;
            t_newLength -= t_XORZ;
            t_newWidth -= t_XORZ;
            t_oldLength -= t_XORZ;
            t_oldWidth -= t_XORZ;
            SetTheTrackSize(t_newWidth, t_newLength, t_oldWidth, t_oldLength, t_F_I_Track, t_F_I_TrackMesh, t_B_I_Track, t_B_I_TrackMesh,
                t_L_I_Track, t_R_I_Track);

            return t_result;
        }

        /// <summary>
        /// Scales x and z about the mesh origin. The first half of the vertices goes from radius
        /// old−0.03 to new−0.03, and the rest from old+0.03 to new+0.03, so the 0.06 rail width
        /// stays fixed. Example: r 1.2 → 1.5 gives scales 1.47/1.17≈1.256 and 1.53/1.23≈1.244.
        /// </summary>
        private void UpdateMeshVertsPosTheCircularTrack(float t_newRadius, float t_oldRadius, Mesh t_mesh)
        {
            t_Verts = t_mesh.vertices;
            int t_halfNum = Mathf.RoundToInt(t_Verts.Length * 0.5f);
            float t_offsetOfTop = -0.03f;
            float t_scale = (t_newRadius + t_offsetOfTop) / (t_oldRadius + t_offsetOfTop);
            int i = 0;
            for (; i < t_halfNum; i++)
            {
                _vec3 = t_Verts[i];
                _vec3.x *= t_scale;
                _vec3.z *= t_scale;
                t_Verts[i] = _vec3;
            }
            t_offsetOfTop = 0.03f;
            t_scale = (t_newRadius + t_offsetOfTop) / (t_oldRadius + t_offsetOfTop);
            for (; i < t_Verts.Length; i++)
            {
                _vec3 = t_Verts[i];
                _vec3.x *= t_scale;
                _vec3.z *= t_scale;
                t_Verts[i] = _vec3;
            }
            t_mesh.vertices = t_Verts;
            // Normals and bounds are recalculated after the vertices move. UploadMeshData(false)
            // keeps the CPU copy readable for the next rescale.
            t_mesh.RecalculateNormals();
            t_mesh.RecalculateBounds();
            t_mesh.UploadMeshData(false);
        }

        /// <summary>
        /// 更新Rgv的位置
        /// </summary>
        private void UpdateTheRgvPositions()
        {
            //获取穿梭车末端和前跨轨道中心的距离（设完整的路线长度为X，直线长度为Y, 直线Y的两端都是半径为Z的半圆，总的长度为(Y+兀*Z)*2）
            //获取轨道长度
            float _straightLength = _sizeOfBeforeEdit.z - _sizeOfBeforeEdit.x;
            //获取轨道半径
            float t_Radius = (_sizeOfBeforeEdit.x - (_sizeOfRgvBeforeEdit.x - _lengthOfRgvProtruding)) * 0.5f;
            //获取整个轨道长度
            float _routeLength = CalculateTotalTrackLength(_straightLength, t_Radius);
            //获取两个穿梭车的移动间距
            float _minSpace = _sizeOfRgvBeforeEdit.z * 2.1f;
            //设置穿梭车位置
            //获取半圆的长度
            float t_arcLength = Mathf.PI * t_Radius;
            // One height, taken from child 0, is used for every shuttle on the straights, so the
            // dock needs at least one child here.
            float t_offsetY = _dockObj.GetChild(0).localPosition.y;
            for (int i = 0; i < _dockObj.childCount; i++)
            {
                //RGV移动距离
                float t_rgvDistance = (i * _minSpace) % _routeLength;
                GetPositionAtDistance(t_rgvDistance, _dockObj.GetChild(i), t_offsetY, _straightLength, t_Radius, t_arcLength);
            }
        }

        private float CalculateTotalTrackLength(float t_straightLength, float t_radius)
        {
            float t_arcLength = Mathf.PI * t_radius;
            return (t_straightLength + t_arcLength) * 2;
        }

        void GetPositionAtDistance(float distance, Transform t_rgv, float t_offsetY, float t_straightLength, float t_radius, float arcLength)
        {
            // The route starts mid-way along the left straight at z=0 and heads +z, then follows
            // the front arc, the right straight heading −z, the back arc, and finally the rest of
            // the left straight.
            float halfStraightLength = t_straightLength * 0.5f;

            //第一段直线部分
            if (distance < halfStraightLength)
            {
                //0~直线一半
                t_rgv.localRotation = Quaternion.identity;
                t_rgv.localPosition = new Vector3(-t_radius, t_offsetY, distance);
                return;
            }
            distance -= halfStraightLength;

            //第一个半圆部分
            if (distance < arcLength)
            {
                //直线一半~直线一半加半圆
                float angle = (distance / arcLength) * 180f;
                _vec3 = _dockObj.position + _dockObj.forward * halfStraightLength;
                t_rgv.position = _vec3 - _dockObj.right * t_radius;
                t_rgv.localEulerAngles = Vector3.zero;
                t_rgv.RotateAround(_vec3, _dockObj.up, angle);
                return;
            }
            distance -= arcLength;

            //第二段直线部分
            if (distance < t_straightLength)
            {
                //直线一半加半圆 ~  直线一半+直线一半+半圆
                t_rgv.localEulerAngles = new Vector3(0f, 180f, 0f);
                // Starts at +halfStraightLength and decreases, because this straight runs toward
                // −z with the shuttle turned 180°.
                float t_z = halfStraightLength - distance;
                t_rgv.localPosition = new Vector3(t_radius, t_offsetY, t_z);
                return;
            }
            distance -= t_straightLength;

            //第二个半圆部分
            if (distance < arcLength)
            {
                //直线一半+直线一半+半圆  ~    直线一半+直线一半+半圆+半圆
                float angle = (distance / arcLength) * 180f;
                _vec3 = _dockObj.position - _dockObj.forward * halfStraightLength;
                t_rgv.position = _vec3 + _dockObj.right * t_radius;
                t_rgv.localEulerAngles = new Vector3(0f, 180f, 0f);
                t_rgv.RotateAround(_vec3, _dockObj.up, angle);
                return;
            }
            distance -= arcLength;

            //同第一段
            t_rgv.localPosition = new Vector3(-t_radius, t_offsetY, distance - halfStraightLength);
        }
    }
}
