/*
 * Reshapes a curved track model from an inner radius, a road width and a signed turn angle read
 * from the owner's CurveTrack_DefComponent, and raises or lowers it by stretching its four legs.
 * OnEnterTheFuncs loads the parameters and finds the panel's MeshCollider, and InitThisFuncs
 * (reached through CheckAndInitThisFuncs) finds the interface, track and leg transforms. Each
 * Call_Change* method rebuilds two rectangular rail meshes and a single-strip collider mesh around
 * the arc centre from GetTheCircleCenterPos, which also resizes the model. The collider pass also
 * places the interfaces and legs at both ends of the arc. Angle changes alter the vertex count and
 * take the VertNumChange path, which rebuilds triangles; the other path rewrites vertices only.
 * The parameter fields are updated only after the meshes are rebuilt, and t_Verts is scratch space
 * that every builder overwrites.
 */
using UnityEngine;
using ECS;

namespace ECS.DeformationFuncs {
	/// <summary> 弯道实体变形变形方法基类 </summary>
	public class CurveModelDeformation : BaseDeformation {
		// 变形块的各部分
		protected Transform t_InterfaceRoot;
		/// <summary>
		/// UpdateTheStartEdge places child 0 of the interface root at the arc's start, and
		/// UpdateTheEndEdge places child 1 at its end.
		/// </summary>
		protected Transform t_interface0;
		protected Transform t_interface1;
		protected Transform t_panel;
		protected Transform t_trackObj;
		/// <summary>
		/// Rear legs stand at the start of the arc and front legs at its end; Call_ChangeHight
		/// gives all four the same local scale.
		/// </summary>
		protected Transform t_rearLeg1;
		protected Transform t_rearLeg2;
		protected Transform t_frontLeg1;
		protected Transform t_frontLeg2;
		
		//轨道是网格体
		protected Mesh t_TrackMesh;
		/// <summary>
		/// Collider geometry generated in place of the default asset; both builder paths write into
		/// it, so it must exist before any Call_Change* runs.
		/// </summary>
		protected Mesh t_ColliderMesh;
		/// <summary>
		/// Set on the panel in OnEnterTheFuncs; its sharedMesh is assigned again after each rebuild
		/// so the collider uses the new geometry.
		/// </summary>
		protected MeshCollider t_collider;

		/// <summary>
		/// Radius of the inner rail's centreline, after the 0.01 scale applied in OnEnterTheFuncs;
		/// the outer rail's centreline is at this radius plus t_RoadWidth.
		/// </summary>
		protected float t_CircleRadius;
		protected float t_RoadWidth;
		/// <summary>
		/// Signed turn angle in whole degrees; its sign picks the start direction (left when
		/// positive, right otherwise), the rotation sense and the triangle winding.
		/// </summary>
		protected int t_CurveAngle;
		/// <summary>
		/// Height last applied by Call_ChangeHight; each new height is compared with this value,
		/// not with the original height.
		/// </summary>
		protected float t_HightOfBeforeEdit;
		
		//气缸模型原本尺寸
		protected float _defaultHighOfLeg;
		protected float _defaultWidthOfHorBar;
		//网格轨道宽
		protected float t_VertBeamWidth;
		//网格轨道高
		protected float t_VertBeamHight;

		//网格顶点信息
		protected Vector3[] t_Verts;

		//圆心位置
		protected Vector3 t_CenterPos;
		//每一段弧的角度
		protected float t_AngleDelta;

		/// <summary> 弯道实体变形功能初始化 </summary>
		public override void OnInitialized() {
			// Both beam values are passed as half-extents, so each rail is 0.054 wide and 0.16
			// tall; the collider strip reuses the 0.08 half-height.
			t_VertBeamWidth = 0.027f;
			t_VertBeamHight = 0.08f;
			// Arc step in degrees: each 7.5° of turn adds one segment, so 90° gives 12 segments
			// and 13 rings of vertices.
			t_AngleDelta = 7.5f;
			base.OnInitialized();
		}
		
		/// <summary> 实体变形功能执行事件 </summary>
		public override bool OnEnterTheFuncs(TransformComponent t_transC) {
			base.OnEnterTheFuncs(t_transC);
			// Nothing can be built without the parameter component, so entry then fails with
			// false.
			CurveTrack_DefComponent t_defC = Singleton<Coordinator>.Instance.GetComponent<CurveTrack_DefComponent>(this._selfTransC.Owner);
			if(t_defC == null)
				return false;
			//宽度和半径单位是米
			t_CircleRadius = t_defC._CircleRadius.Value * 0.01f;
			t_RoadWidth = t_defC._TrackWidth.Value * 0.01f;
			//角度的单位是度
			t_CurveAngle = t_defC._CurveAngle.Value;
			//更改之前的高度
			t_HightOfBeforeEdit = this._selfTransC.GetTheModelsSize().y;

			Transform t_models = _selfTransC.Owner.ModelTrans;
			// The panel is found here rather than in InitThisFuncs, so Call_ChangeHight and the
			// collider refresh in every Call_Change* rely on this method having run.
			t_panel = t_models.Find("面板");
			//初始化碰撞体
			t_collider = t_panel.GetComponent<MeshCollider>();
			//获取共享的碰撞体
			t_ColliderMesh = t_collider.sharedMesh;
			//判断该碰撞体网格是否为默认
			if(t_ColliderMesh.name == "转弯皮带机-皮带")//默认
			{
				//实时创建该碰撞体网格并进行赋值
				CreateTheColliderMesh(t_models);
			}
			// Only a collider still holding the default asset mesh gets a generated one; a
			// collider that already holds a generated mesh keeps it, so entering again does not
			// rebuild it.
			t_collider.sharedMesh = t_ColliderMesh;
			return true;
		}
		
		/// <summary>
		/// Stores a new empty Mesh in t_ColliderMesh before running the full track rebuild, because
		/// that rebuild ends by writing the collider geometry into the field. Transforms are
		/// initialised first because the rebuild also moves the interfaces and legs.
		/// </summary>
		protected virtual void CreateTheColliderMesh(Transform t_models)
		{
			CheckAndInitThisFuncs();
			//实时创建该碰撞体网格并进行赋值
			t_ColliderMesh = new Mesh();
			t_ColliderMesh.name = "转弯面板";
			Transform t_Track = t_models.Find("轨道");
			// MeshFilter.mesh returns an instance owned by this renderer, so later edits leave the
			// shared asset untouched.
			t_TrackMesh = t_Track.GetComponent<MeshFilter>().mesh;

			float t_angleRad = t_CurveAngle * Mathf.Deg2Rad; 
			// Takes the path that rebuilds triangles, because the new collider mesh has none yet.
			UpdateTheTrackMesh_VertNumChange(t_TrackMesh, t_RoadWidth, t_CircleRadius, t_CurveAngle, t_angleRad);
			_isInited = true;
		}
		
		/// <summary> 该功能初始化 </summary>
		protected override void InitThisFuncs() {
			Transform t_models = _selfTransC.Owner.ModelTrans;
			//获取接口节点
			t_InterfaceRoot = t_models.Find("接口");
			// The interface root needs at least two children: index 0 is the start interface and
			// index 1 the end interface.
			t_interface0 = t_InterfaceRoot.GetChild(0);
			t_interface1 = t_InterfaceRoot.GetChild(1);
			//获取模型的其它相关信息
			//获取到轨道的对象
			t_trackObj = t_models.Find("轨道");
			//获取两条腿的尺寸
			t_rearLeg1 = t_models.Find("后腿1");
			t_rearLeg2 = t_models.Find("后腿2");
			t_frontLeg1 = t_models.Find("前腿1");
			t_frontLeg2= t_models.Find("前腿2");

			// Later rebuilds edit this mesh instance in place.
			t_TrackMesh = t_trackObj.GetComponent<MeshFilter>().mesh;

			base.InitThisFuncs();
		}

		/// <summary> 设置该变形块的各部分尺寸 </summary>
		public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height) {
			// Only the length and width are kept; the height argument is ignored.
			_defaultHighOfLeg = t_length;
			_defaultWidthOfHorBar = t_width;
		}

		#region 设置实体
		/// <summary> 设置实体大小 </summary>
		public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize) {
			// Only y is used, because x and z of the model size are set by GetTheCircleCenterPos
			// during mesh rebuilds; the call always reports success.
			Call_ChangeHight(t_newsize.y);
			return true;
		}

		/// <summary> 更改实体半径 </summary>
		/// <param name="t_newRadius"> 弯曲实体新的半径 </param>
		public virtual void Call_ChangeRadius(float t_newRadius) {
			// Finds the transforms first, because the mesh builders move the interfaces and legs.
			CheckAndInitThisFuncs();
			//判断值是否相同
			if(Mathf.Approximately(t_newRadius, t_CircleRadius))
				return;

			// A radius change leaves the segment count unchanged, so the vertex-only path keeps
			// the existing triangles. The new radius is passed as an argument, and t_CircleRadius
			// keeps the old value until the rebuild is done.
			float t_angleRad = t_CurveAngle * Mathf.Deg2Rad; 
			//更新Mesh的信息
			UpdateTheTrackMesh_VertNumUnChange(t_TrackMesh, t_RoadWidth, t_newRadius, t_CurveAngle, t_angleRad);
			//更新当前设置的值
			t_CircleRadius = t_newRadius;
			// Assigning the mesh again makes the collider pick up the rewritten vertices.
			t_collider.sharedMesh = t_ColliderMesh;
		}

		/// <summary> 更改实体宽度 </summary>
		/// <param name="t_newRoadWidth"> 弯曲实体新的宽度 </param>
		public virtual void Call_ChangeRoadWidth(float t_newRoadWidth) {
			CheckAndInitThisFuncs();
			//判断值是否相同
			if(Mathf.Approximately(t_newRoadWidth, t_RoadWidth))
				return;
			// A width change also keeps the vertex count; it moves the outer rail and both edges
			// of the collider strip.
			float t_angleRad = t_CurveAngle * Mathf.Deg2Rad; 
			//更新Mesh的信息
			UpdateTheTrackMesh_VertNumUnChange(t_TrackMesh, t_newRoadWidth, t_CircleRadius, t_CurveAngle, t_angleRad);
			//更新当前设置的值
			t_RoadWidth = t_newRoadWidth;
			t_collider.sharedMesh = t_ColliderMesh;
		}

		/// <summary> 更改实体角度  </summary>
		/// <param name="t_newAngle"> 弯曲实体新的角度 </param>
		public virtual void Call_ChangeAngle(int t_newAngle) {
			// Angles are whole degrees, so exact comparison is used. A new angle changes the ring
			// count (90° gives 13 rings, 45° gives 7), so the path that rebuilds triangles is
			// required.
			CheckAndInitThisFuncs();
			//判断值是否相同
			if(t_newAngle == t_CurveAngle)
				return;

			//弧度值
			float t_angleRad = t_newAngle * Mathf.Deg2Rad;
			//更新Mesh的信息
			UpdateTheTrackMesh_VertNumChange(t_TrackMesh, t_RoadWidth, t_CircleRadius, t_newAngle, t_angleRad);
			//更新当前设置的值
			t_CurveAngle = t_newAngle;
			t_collider.sharedMesh = t_ColliderMesh;
		}

		/// <summary> 更改实体信息 </summary>
		/// <param name="t_newRadius"> 弯曲实体新的半径 </param>
		/// <param name="t_newRoadWidth"> 弯曲实体新的宽度 </param>
		/// <param name="t_newAngle"> 弯曲实体新的角度 </param>
		public virtual void Call_ChangeAllValue(float t_newRadius, float t_newRoadWidth, int t_newAngle) {
			// Returns early only when all three values match; any difference rebuilds through the
			// full path, even when the angle, and so the vertex count, is unchanged.
			CheckAndInitThisFuncs();
			//判断值是否相同
			if(t_newAngle == t_CurveAngle && Mathf.Approximately(t_newRoadWidth, t_RoadWidth) && Mathf.Approximately(t_newRadius, t_CircleRadius))
				return;
			
			//弧度值
			float t_angleRad = t_newAngle * Mathf.Deg2Rad;
			//更新Mesh的信息
			UpdateTheTrackMesh_VertNumChange(t_TrackMesh, t_newRoadWidth, t_newRadius, t_newAngle, t_angleRad);
			//更新当前设置的值
			t_CurveAngle = t_newAngle;
			t_RoadWidth = t_newRoadWidth;
			t_CircleRadius = t_newRadius;
			t_collider.sharedMesh = t_ColliderMesh;
		}

		/// <summary> 变更实体高度 </summary>
		/// <param name="t_newHight"> 实体新的高度 </param>
		protected virtual void Call_ChangeHight(float t_newHight) {
			// Changes of 0.01 or less are ignored and t_HightOfBeforeEdit is left as it was, so
			// small steps add up until their total passes the threshold: 1.000 to 1.006 is
			// skipped, and 1.012 then applies a delta of 0.012. The method does not call
			// CheckAndInitThisFuncs, so the leg, panel and interface transforms must already be
			// found.
			float t_delta = t_newHight - t_HightOfBeforeEdit;
			//判断是否相差0.01得米
			if(Mathf.Abs(t_delta) > 0.01f) {
				// All four legs copy front leg 1's scale. With a default leg height of 0.5, a rise
				// of 0.1 adds 0.2 to scale.y. _defaultHighOfLeg must be set beforehand by
				// SetTheDeformationPartsLength.
				Vector3 t_scale = t_frontLeg1.localScale;
				t_scale.y += t_delta / _defaultHighOfLeg;
				t_frontLeg1.localScale = t_scale;
				t_frontLeg2.localScale = t_scale;
				t_rearLeg1.localScale = t_scale;
				t_rearLeg2.localScale = t_scale;
				t_HightOfBeforeEdit = t_newHight;
				//实体变更了前后腿的高度，位置要重新设置
				t_delta *= 0.5f;
				//面板的位置
				Vector3 t_pos = t_panel.localPosition;
				// The parts above the legs move by half the change, and the whole model moves by
				// the other half; a rise of 0.2 moves the panel up 0.1 locally and the model up
				// 0.1.
				t_pos.y += t_delta;
				// The track and interface root take the panel's whole local position, not only its
				// new y, so the three stay aligned.
				t_trackObj.localPosition = t_pos;
				t_panel.localPosition = t_pos;
				t_InterfaceRoot.localPosition = t_pos;
				//整体的位置
				t_pos = this._selfTransC.GetTheModelsPos();
				t_pos.y += t_delta;
				this._selfTransC.SetTheModelsPos(t_pos);
			}
		}

		/// <summary> 设置实体大小 </summary>
		/// <param name="t_newSize"> 实体新大小 </param>
		protected void UpdateTheModelSize(Vector3 t_newSize) {
			_selfTransC.SetTheModelSize(t_newSize);
		}
		#endregion
		
		#region 实体变形参数设置方法 +public override void OnResetTheDeformationToDefault()
		/// <summary> 初始化各个属性变量值 </summary>
		public override void OnResetTheDeformationToDefault() {
			// Reset is handed to the parameter component; with no component, nothing happens.
			CurveTrack_DefComponent t_defC = Singleton<Coordinator>.Instance.GetComponent<CurveTrack_DefComponent>(this._selfTransC.Owner);
			if(t_defC == null)
				return;
			t_defC.OnResetTheDeformationToDefault();
		}
		#endregion
		
		#region 变形属性方法
		/// <summary> 获得延伸物的中点位置 </summary>
		protected (Vector3, Vector3) GetTheCircleCenterPos(float t_roadWidth, float t_circleRadius, float t_CurveAngle, float t_CurveRad) {
			// Finds the arc centre and start direction that centre the finished arc's bounding box
			// on the model origin, and writes the box's x and z extents into the model size while
			// keeping y. With R = width + radius, a radius of 1, width 0.5 and angle 90 give R
			// 1.5, centre (0.75, 0, -0.75), direction left and size 1.5 by 1.5. The outer rail
			// then runs from (-0.75, -0.75) to (0.75, 0.75).
			Vector3 t_centerPos = Vector3.zero;
			Vector3 t_dir = Vector3.zero;
			//更新Size大小
			Vector3 t_modelSize = this._selfTransC.GetTheModelsSize();
			//右转弯还是左转弯
			if(Mathf.Abs(t_CurveAngle) > 180) {
				//大于180度属于大于半环了,圆环的中心点是和对着的路面中心相同
				t_centerPos.x = t_roadWidth + t_circleRadius;
				// Past 180° the arc crosses a full diameter in x, so the box is 2R wide.
				t_modelSize.x = t_centerPos.x * 2;
				// Past 270° it also crosses a full diameter in z, so the centre sits on the origin
				// in z.
				if(Mathf.Abs(t_CurveAngle) > 270) {
					t_centerPos.z = 0;
					t_modelSize.z = t_modelSize.x;
				}
				else {
					// From 180° to 270°, the z extent is R plus the part past the diameter,
					// R·|sin|; 225° gives about 1.707R, with the centre at about -0.146R in z.
					float t_sin = Mathf.Abs(Mathf.Sin(t_CurveRad));
					t_modelSize.z = (t_roadWidth + t_circleRadius) * (1f + t_sin);
					t_centerPos.z = (t_roadWidth + t_circleRadius) * t_sin - t_modelSize.z * 0.5f;
				}
			}
			else {
				// From 90° to 180°, the z extent is R and the x extent is R(1 - cos); 135° gives
				// about 1.707R.
				if(Mathf.Abs(t_CurveAngle) > 90)
				{
					t_centerPos.x = (t_roadWidth + t_circleRadius) * (1f - Mathf.Cos(t_CurveRad));
					t_modelSize.z = t_roadWidth + t_circleRadius;
					t_centerPos.z = -t_modelSize.z * 0.5f;
				}
				else
				{
					// Up to 90°, the outer rail's start and the inner rail's end bound x, so the
					// width always counts in full and only the inner radius is shortened by cos.
					t_centerPos.x = t_roadWidth + t_circleRadius * (1f - Mathf.Cos(t_CurveRad));
					t_modelSize.z = (t_roadWidth + t_circleRadius) * Mathf.Abs(Mathf.Sin(t_CurveRad));
					t_centerPos.z = -t_modelSize.z * 0.5f;
				}
				// Up to 180° the arc lies on one side of the centre, so the x extent equals this
				// value and the offset is half of it.
				t_modelSize.x = t_centerPos.x;
				t_centerPos.x *= 0.5f;
			}
			// Positive angles start from the left direction with the centre on +x. Zero and
			// negative angles mirror this on -x with the right direction.
			if(t_CurveAngle > 0)
			{
				t_centerPos.x = -t_centerPos.x;
				t_centerPos.x += t_roadWidth + t_circleRadius;
				t_dir = Vector3.left;
			}
			else
			{
				t_centerPos.x -= t_roadWidth + t_circleRadius;
				t_dir = Vector3.right;
			}
			// Resizing on every rebuild keeps the model's size in step with the arc.
			UpdateTheModelSize(t_modelSize);
			return (t_dir, t_centerPos);
		}

		#region  网格相关
		/// <summary> 更新网格信息 </summary>
		public void UpdateTheTrackMesh_VertNumChange(Mesh t_mesh, float t_roadWidth,
							float t_circleRadius, int t_CurveAngle, float t_angleRad) {
			//先计算顶点的信息，计算整个变形需要的顶点值
			int t_levelNum = Mathf.Abs(Mathf.RoundToInt(t_CurveAngle / t_AngleDelta));
			//每个平面需要的三角的数量，左右两边
			int t_perPlaneIndicNum = t_levelNum * 2 * 3;
			//一整个网格需要的应该需要的三角的数量开始的三角数量 == 结束的三角数量
			int t_triangleListNum = t_perPlaneIndicNum * 4;
			//每个平面每一边的顶点需要的数量
			t_levelNum += 1;
			// For 90°, 12 segments give 72 indices per face strip and 288 for four strips. The 13
			// rings give 26 vertices per strip, 104 for four, and 112 per rail with the 8 cap
			// vertices. The angle is divided as a float, so 50° rounds 6.67 up to 7 segments.
			int t_perPlaneVertNum = t_levelNum * 2;
			//总体顶点数量 即每一个平面需要的顶点数量 * 4 + 终点的顶点数量
			int t_vertListNum = t_perPlaneVertNum * 4;
			
			Vector3 t_dir, t_centerPos;
			//获得圆环的中点相关信息
			(t_dir, t_centerPos) = GetTheCircleCenterPos(t_roadWidth, t_circleRadius, t_CurveAngle, t_angleRad);
			//加上开始的顶点数量
			t_vertListNum += 8;//加上开始的平面顶点数量

			// The inner rail fills the first t_vertListNum entries and the outer rail the second.
			t_Verts = new Vector3[t_vertListNum * 2];

			//初始化弯道的网格
			Quaternion t_quat = Quaternion.AngleAxis(t_AngleDelta * Mathf.Sign(t_CurveAngle), Vector3.up);
			//先初始化里圈的轨道网格
			UpdateTheVertsOfTrack(t_circleRadius, t_dir, t_centerPos, t_quat, 0, t_perPlaneVertNum, t_levelNum, t_VertBeamWidth, t_VertBeamHight, ref t_Verts);
			//再初始化外圈的轨道网格
			UpdateTheVertsOfTrack(t_circleRadius + t_roadWidth, t_dir, t_centerPos, t_quat, t_vertListNum, t_perPlaneVertNum, t_levelNum, t_VertBeamWidth, t_VertBeamHight, ref t_Verts);

			// Each rail adds 12 indices for its two end caps. At 90° that is 300 per rail, and the
			// outer rail's indices start at 300 and refer to vertices from 112 onwards.
			t_triangleListNum += 12;
			int[] t_Indices = new int[t_triangleListNum * 2];
			//先初始化里圈的轨道三角索引
			UpdateTheIndicesOfTrack(0, 0, t_perPlaneVertNum, t_perPlaneIndicNum, t_levelNum, t_CurveAngle > 0, ref t_Indices);
			//再初始化外圈的轨道三角索引
			UpdateTheIndicesOfTrack(t_triangleListNum, t_vertListNum, t_perPlaneVertNum, t_perPlaneIndicNum, t_levelNum, t_CurveAngle > 0, ref t_Indices);

			// Clearing first drops the old triangles, which could refer to vertices past the end
			// of a shorter new array.
			t_mesh.Clear(false);
			t_mesh.vertices = t_Verts;
			t_mesh.SetTriangles(t_Indices, 0);
			t_mesh.RecalculateNormals();
			t_mesh.RecalculateBounds();
			//允许CPU读取数据
			t_mesh.UploadMeshData(false);
			// The collider is rebuilt from the same centre and start direction, with the step
			// signed like the angle.
			UpdateTheColliderMesh_VertNumChange(t_ColliderMesh, t_roadWidth,
						t_circleRadius, t_CurveAngle, t_AngleDelta * Mathf.Sign(t_CurveAngle), t_dir, t_centerPos);
		}

		/// <summary> 更新某一条轨道的顶点信息 </summary>
		/// <param name="t_circleRadius"> 圆弧半径 </param>
		/// <param name="t_dir"> 朝向 </param>
		/// <param name="t_centerPos"> 中心点 </param>
		/// <param name="t_rotate"> 旋转四元数 </param>
		/// <param name="t_vertIndexOffset"> 顶点偏移量 </param>
		/// <param name="t_perPlaneVertNum"> 每一个平面顶点数量 </param>
		/// <param name="t_halfWidth"> 轨道一半的宽度 </param>
		/// <param name="t_halfHight"> 轨道一半的高度 </param>
		/// <param name="t_levelNum"> 横向的层次 </param>
		/// <param name="t_meshVerts"> 保存顶点的数组 </param>
		/// <return> 返回下一个平面的方向 </return>
		protected Vector3 UpdateTheVertsOfTrack(float t_circleRadius, Vector3 t_dir, Vector3 t_centerPos, Quaternion t_rotate,
									int t_vertIndexOffset, int t_perPlaneVertNum, int t_levelNum,
									float t_halfWidth, float t_halfHight, ref Vector3[] t_meshVerts) {
			// Builds one rectangular rail, 2·halfWidth by 2·halfHight, centred on the given
			// radius. Each ring writes two vertices into each of four strips of t_perPlaneVertNum
			// slots: inner side, outer side, top and bottom. Because each face has its own copy of
			// a corner, RecalculateNormals gives each face separate normals.
			Vector3 t_locaton = t_centerPos;
			Vector3 t_unit = t_dir * t_halfWidth * 2;
			//计算第一个平面的矩形顶点相关信息
			t_locaton.x += t_dir.x * (t_circleRadius - t_halfWidth);
			t_locaton.y -= t_halfHight;
			Vector3 t_otherLoc = t_locaton;
			t_otherLoc.y += t_halfHight + t_halfHight;

			//第一个面的顶点
			t_meshVerts[t_vertIndexOffset + 0] = t_locaton;
			// Start ring: strip 0 gets inner bottom and top, strip 1 outer top and bottom, strip 2
			// inner top then outer top, and strip 3 outer bottom then inner bottom. The order
			// within each pair sets which way its triangles face.
			t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum * 3] = t_locaton;
			t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum * 1] = t_locaton  + t_unit;
			t_meshVerts[t_vertIndexOffset + 0 + t_perPlaneVertNum * 3] = t_locaton + t_unit;

			t_meshVerts[t_vertIndexOffset + 1] = t_otherLoc;
			t_meshVerts[t_vertIndexOffset + 0 + t_perPlaneVertNum * 2] = t_otherLoc;
			t_meshVerts[t_vertIndexOffset + 0 + t_perPlaneVertNum * 1] = t_otherLoc  + t_unit;
			t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum * 2] = t_otherLoc  + t_unit;
			// The start cap follows the four strips: +0 outer bottom, +1 outer top, +2 inner
			// bottom, +3 inner top.
			t_meshVerts[t_vertIndexOffset + 2 + t_perPlaneVertNum * 4] = t_locaton;
			t_meshVerts[t_vertIndexOffset + 3 + t_perPlaneVertNum * 4] = t_otherLoc;
			t_meshVerts[t_vertIndexOffset + 0 + t_perPlaneVertNum * 4] = t_locaton + t_unit;
			t_meshVerts[t_vertIndexOffset + 1 + t_perPlaneVertNum * 4] = t_otherLoc + t_unit;
			
			//朝向的索引
			int t_rankDelta = t_vertIndexOffset;
			//计算剩余平面的矩形顶点信息
			for(var i = 1; i < t_levelNum; i++) {
				t_rankDelta += 2;
				//朝向
				t_dir = t_rotate * t_dir;
				t_unit = t_dir * t_halfWidth * 2;
				t_locaton = t_centerPos;
				t_locaton += t_dir * (t_circleRadius - t_halfWidth);
				t_locaton.y -= t_halfHight;
				t_otherLoc = t_locaton;
				t_otherLoc.y += t_halfHight + t_halfHight;
				//剩余平面的顶点偏移量子
				t_meshVerts[t_rankDelta + 0] = t_locaton;
				t_meshVerts[t_rankDelta + 1 + t_perPlaneVertNum * 3] = t_locaton;
				t_meshVerts[t_rankDelta + 1 + t_perPlaneVertNum * 1] = t_locaton  + t_unit;
				t_meshVerts[t_rankDelta + 0 + t_perPlaneVertNum * 3] = t_locaton + t_unit;

				t_meshVerts[t_rankDelta + 1] = t_otherLoc;
				t_meshVerts[t_rankDelta + 0 + t_perPlaneVertNum * 2] = t_otherLoc;
				t_meshVerts[t_rankDelta + 0 + t_perPlaneVertNum * 1] = t_otherLoc  + t_unit;
				t_meshVerts[t_rankDelta + 1 + t_perPlaneVertNum * 2] = t_otherLoc  + t_unit;
			}
			//最后一个平面的轨道矩形顶点
			t_meshVerts[t_vertIndexOffset + 4 + t_perPlaneVertNum * 4] = t_locaton;
			t_meshVerts[t_vertIndexOffset + 5 + t_perPlaneVertNum * 4] = t_otherLoc;
			t_meshVerts[t_vertIndexOffset + 6 + t_perPlaneVertNum * 4] = t_locaton + t_unit;
			t_meshVerts[t_vertIndexOffset + 7 + t_perPlaneVertNum * 4] = t_otherLoc + t_unit;
			
			// The returned direction points at the last ring; the collider builders use it to
			// place the end interface and front legs.
			return t_dir;
		}

		/// <summary> 更新某一条轨道的三角索引信息 </summary>
		/// <param name="t_triangleIndexOffset"> 三角索引偏移量 </param>
		/// <param name="t_vertIndexOffset"> 顶点偏移量 </param>
		/// <param name="t_perPlaneVertNum"> 每一个平面顶点数量 </param>
		/// <param name="t_perPlaneIndicNum"> 每个平面索引的数量 </param>
		/// <param name="t_levelNum"> 横向的层次 </param>
		/// <param name="t_indeces"> 保存三角索引的数组 </param>
		protected void UpdateTheIndicesOfTrack(int t_triangleIndexOffset, int t_vertIndexOffset,
									int t_perPlaneVertNum, int t_perPlaneIndicNum, int t_levelNum,
									bool t_isRightDir, ref int[] t_indeces) {
			// Joins ring i-1 (slots rankDelta-2 and -1) to ring i (rankDelta and +1) with two
			// triangles in each of four strips. Strip k starts k·perPlaneIndicNum later in indices
			// and k·perPlaneVertNum later in vertices. levelNum must be the ring count, one more
			// than the segment count behind perPlaneIndicNum. For ring 1 at offset 0 with a
			// positive angle, this gives (0,1,2) and (1,3,2).
			int t_rankDelta = t_vertIndexOffset;
			int t_triangleDelta = t_triangleIndexOffset;

			// The two signs advance the rings in opposite rotational senses, so zero and negative
			// angles reverse the winding to keep the faces on the same side.
			if(t_isRightDir)//顺时针方向 如果是左转则是反向的索引
			{
				for(var i = 1; i < t_levelNum; i++) {
					t_rankDelta += 2;
					t_triangleDelta += 6;
					t_indeces[t_triangleDelta - 6] = t_rankDelta - 2;
					t_indeces[t_triangleDelta - 5] = t_rankDelta - 1;
					t_indeces[t_triangleDelta - 4] = t_rankDelta + 0;
					t_indeces[t_triangleDelta - 3] = t_rankDelta - 1;
					t_indeces[t_triangleDelta - 2] = t_rankDelta + 1;
					t_indeces[t_triangleDelta - 1] = t_rankDelta + 0;

					t_indeces[t_triangleDelta - 6 + t_perPlaneIndicNum] = t_rankDelta - 2 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 5 + t_perPlaneIndicNum] = t_rankDelta - 1 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 4 + t_perPlaneIndicNum] = t_rankDelta + 0 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 3 + t_perPlaneIndicNum] = t_rankDelta - 1 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 2 + t_perPlaneIndicNum] = t_rankDelta + 1 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 1 + t_perPlaneIndicNum] = t_rankDelta + 0 + t_perPlaneVertNum;

					t_indeces[t_triangleDelta - 6 + t_perPlaneIndicNum * 2] = t_rankDelta - 2 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 5 + t_perPlaneIndicNum * 2] = t_rankDelta - 1 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 4 + t_perPlaneIndicNum * 2] = t_rankDelta + 0 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 3 + t_perPlaneIndicNum * 2] = t_rankDelta - 1 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 2 + t_perPlaneIndicNum * 2] = t_rankDelta + 1 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 1 + t_perPlaneIndicNum * 2] = t_rankDelta + 0 + t_perPlaneVertNum * 2;

					t_indeces[t_triangleDelta - 6 + t_perPlaneIndicNum * 3] = t_rankDelta - 2 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 5 + t_perPlaneIndicNum * 3] = t_rankDelta - 1 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 4 + t_perPlaneIndicNum * 3] = t_rankDelta + 0 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 3 + t_perPlaneIndicNum * 3] = t_rankDelta - 1 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 2 + t_perPlaneIndicNum * 3] = t_rankDelta + 1 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 1 + t_perPlaneIndicNum * 3] = t_rankDelta + 0 + t_perPlaneVertNum * 3;
				}
				//终点的顶点偏移量
				t_rankDelta = t_vertIndexOffset + t_perPlaneVertNum * 4;
				t_triangleDelta = t_triangleIndexOffset + 6 + t_perPlaneIndicNum * 4;
				t_indeces[t_triangleDelta - 6] = t_rankDelta + 0;
				t_indeces[t_triangleDelta - 5] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 4] = t_rankDelta + 2;
				t_indeces[t_triangleDelta - 3] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 2] = t_rankDelta + 3;
				t_indeces[t_triangleDelta - 1] = t_rankDelta + 2;
				t_rankDelta += 4;
				t_triangleDelta += 6;
				t_indeces[t_triangleDelta - 6] = t_rankDelta + 0;
				t_indeces[t_triangleDelta - 5] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 4] = t_rankDelta + 2;
				t_indeces[t_triangleDelta - 3] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 2] = t_rankDelta + 3;
				t_indeces[t_triangleDelta - 1] = t_rankDelta + 2;
			}
			else//逆时针方向 如果是左转则是反向的索引
			{
				// Same layout with each triangle's last two vertices swapped: ring 1 at offset 0
				// gives (0,2,1) and (1,2,3).
				for(var i = 1; i < t_levelNum; i++) {
					t_rankDelta += 2;
					t_triangleDelta += 6;
					t_indeces[t_triangleDelta - 6] = t_rankDelta - 2;
					t_indeces[t_triangleDelta - 5] = t_rankDelta + 0;
					t_indeces[t_triangleDelta - 4] = t_rankDelta - 1;
					t_indeces[t_triangleDelta - 3] = t_rankDelta - 1;
					t_indeces[t_triangleDelta - 2] = t_rankDelta + 0;
					t_indeces[t_triangleDelta - 1] = t_rankDelta + 1;

					t_indeces[t_triangleDelta - 6 + t_perPlaneIndicNum] = t_rankDelta - 2 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 5 + t_perPlaneIndicNum] = t_rankDelta + 0 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 4 + t_perPlaneIndicNum] = t_rankDelta - 1 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 3 + t_perPlaneIndicNum] = t_rankDelta - 1 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 2 + t_perPlaneIndicNum] = t_rankDelta + 0 + t_perPlaneVertNum;
					t_indeces[t_triangleDelta - 1 + t_perPlaneIndicNum] = t_rankDelta + 1 + t_perPlaneVertNum;

					t_indeces[t_triangleDelta - 6 + t_perPlaneIndicNum * 2] = t_rankDelta - 2 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 5 + t_perPlaneIndicNum * 2] = t_rankDelta + 0 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 4 + t_perPlaneIndicNum * 2] = t_rankDelta - 1 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 3 + t_perPlaneIndicNum * 2] = t_rankDelta - 1 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 2 + t_perPlaneIndicNum * 2] = t_rankDelta + 0 + t_perPlaneVertNum * 2;
					t_indeces[t_triangleDelta - 1 + t_perPlaneIndicNum * 2] = t_rankDelta + 1 + t_perPlaneVertNum * 2;

					t_indeces[t_triangleDelta - 6 + t_perPlaneIndicNum * 3] = t_rankDelta - 2 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 5 + t_perPlaneIndicNum * 3] = t_rankDelta + 0 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 4 + t_perPlaneIndicNum * 3] = t_rankDelta - 1 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 3 + t_perPlaneIndicNum * 3] = t_rankDelta - 1 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 2 + t_perPlaneIndicNum * 3] = t_rankDelta + 0 + t_perPlaneVertNum * 3;
					t_indeces[t_triangleDelta - 1 + t_perPlaneIndicNum * 3] = t_rankDelta + 1 + t_perPlaneVertNum * 3;
				}
				//终点的顶点偏移量
				t_rankDelta = t_vertIndexOffset + t_perPlaneVertNum * 4;
				t_triangleDelta = t_triangleIndexOffset + 6 + t_perPlaneIndicNum * 4;
				t_indeces[t_triangleDelta - 6] = t_rankDelta + 0;
				t_indeces[t_triangleDelta - 5] = t_rankDelta + 2;
				t_indeces[t_triangleDelta - 4] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 3] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 2] = t_rankDelta + 2;
				t_indeces[t_triangleDelta - 1] = t_rankDelta + 3;
				t_rankDelta += 4;
				t_triangleDelta += 6;
				t_indeces[t_triangleDelta - 6] = t_rankDelta + 0;
				t_indeces[t_triangleDelta - 5] = t_rankDelta + 2;
				t_indeces[t_triangleDelta - 4] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 3] = t_rankDelta + 1;
				t_indeces[t_triangleDelta - 2] = t_rankDelta + 2;
				t_indeces[t_triangleDelta - 1] = t_rankDelta + 3;
			}
		}

		/// <summary>
		/// Rewrites only the vertex positions of both rails and keeps the mesh's current triangles.
		/// This needs the vertex count of the last full rebuild, which depends on the angle alone,
		/// so it suits radius and width changes.
		/// </summary>
		public void UpdateTheTrackMesh_VertNumUnChange(Mesh t_mesh, float t_roadWidth,
							float t_circleRadius, int t_CurveAngle, float t_angleRad) {
			//先计算顶点的信息，计算所有变形需要的顶点值
			int t_levelNum = Mathf.Abs(Mathf.RoundToInt(t_CurveAngle / t_AngleDelta));

			//每个平面每一边的顶点需要的数量
			t_levelNum += 1;
			int t_perPlaneVertNum = t_levelNum * 2;
			//总体顶点数量 即每一个平面需要的顶点数量 * 4 + 终点的顶点数量
			int t_vertListNum = t_perPlaneVertNum * 4;
			
			Vector3 t_dir, t_centerPos;
			//获得圆环的中点相关信息
			(t_dir, t_centerPos) = GetTheCircleCenterPos(t_roadWidth, t_circleRadius, t_CurveAngle, t_angleRad);
			//加上开始的顶点数量
			t_vertListNum += 8;//加上开始的平面顶点数量

			t_Verts = new Vector3[t_vertListNum * 2];

			//初始化弯道的网格
			Quaternion t_quat = Quaternion.AngleAxis(t_AngleDelta * Mathf.Sign(t_CurveAngle), Vector3.up);
			//先初始化里圈的轨道网格
			UpdateTheVertsOfTrack(t_circleRadius, t_dir, t_centerPos, t_quat, 0, t_perPlaneVertNum, t_levelNum, t_VertBeamWidth, t_VertBeamHight, ref t_Verts);
			//再初始化外圈的轨道网格
			UpdateTheVertsOfTrack(t_circleRadius + t_roadWidth, t_dir, t_centerPos, t_quat, t_vertListNum, t_perPlaneVertNum, t_levelNum, t_VertBeamWidth, t_VertBeamHight, ref t_Verts);
			
			// Without Clear the existing triangles stay, which requires the new array to have the
			// old length.
			t_mesh.vertices = t_Verts;
			t_mesh.RecalculateNormals();
			t_mesh.RecalculateBounds();
			//允许CPU读取数据
			t_mesh.UploadMeshData(false);

			UpdateTheColliderMesh_VertNumUnChange(t_ColliderMesh, t_roadWidth,
						t_circleRadius, t_CurveAngle, t_AngleDelta * Mathf.Sign(t_CurveAngle), t_dir, t_centerPos);
		}

		/// <summary>
		/// Builds the collider as one wide box strip along the road's centreline, at radius +
		/// width/2 with half-width width/2, so it spans from the inner rail's centre to the outer
		/// rail's. With a single strip set, the array has t_vertListNum entries and replaces
		/// t_Verts. It places the start interface and rear legs first, then uses the last ring's
		/// direction for the end interface and front legs.
		/// </summary>
		protected virtual void UpdateTheColliderMesh_VertNumChange(Mesh t_mesh, float t_roadWidth,
							float t_circleRadius, int t_CurveAngle, float t_angleDelta, Vector3 t_dir, Vector3 t_centerPos) {
			//先计算顶点的信息，计算整个变形需要的顶点值
			int t_levelNum = Mathf.Abs(Mathf.RoundToInt(t_CurveAngle / t_angleDelta));
			//每个平面需要的三角的数量
			int t_perPlaneIndicNum = t_levelNum * 2 * 3;
			//一整个网格需要的应该需要的三角的数量  4个面即开始末尾的数量相加
			int t_triangleListNum = t_perPlaneIndicNum * 4;
			
			//每个平面每一边的顶点需要的数量
			t_levelNum += 1;
			int t_perPlaneVertNum = t_levelNum * 2;
			//总体顶点数量 即每一个平面需要的顶点数量 * 4 + 终点的顶点数量   4个面则为开始的顶点和两个中间的路面和一个末尾的顶点
			int t_vertListNum = t_perPlaneVertNum * 4;
			//加上开始的顶点数量
			t_vertListNum += 8;
			
			t_Verts = new Vector3[t_vertListNum];
			//初始化弯道的第一个面  (两个路的)
			UpdateTheStartEdge(t_roadWidth, t_circleRadius, t_dir, t_centerPos);
			
			//初始化弯道的网格
			Quaternion t_quat = Quaternion.AngleAxis(t_angleDelta, Vector3.up);
			//以半径为中心
			t_dir = UpdateTheVertsOfTrack(t_circleRadius + t_roadWidth * 0.5f, t_dir, t_centerPos, t_quat, 0, t_perPlaneVertNum, t_levelNum, t_roadWidth * 0.5f, t_VertBeamHight, ref t_Verts);
			//初始化弯道的末尾边缘
			UpdateTheEndEdge(t_roadWidth, t_circleRadius, t_dir, t_centerPos, t_CurveAngle);

			//需要的三角数量
			int[] t_Indices = new int[t_triangleListNum + 12];
			//初始化开始平面的轨道三角索引
			UpdateTheIndicesOfTrack(0, 0, t_perPlaneVertNum, t_perPlaneIndicNum, t_levelNum, t_CurveAngle > 0, ref t_Indices);

			// Triangles are cleared and rebuilt because the ring count may have changed.
			t_mesh.Clear(false);
			t_mesh.vertices = t_Verts;
			t_mesh.SetTriangles(t_Indices, 0);
			t_mesh.RecalculateNormals();
			t_mesh.RecalculateBounds();
			//允许CPU读取数据
			t_mesh.UploadMeshData(false);
		}

		/// <summary>
		/// Vertex-only version of the collider rebuild, paired with
		/// UpdateTheTrackMesh_VertNumUnChange. It still moves the interfaces and legs, so radius
		/// and width edits move them as well.
		/// </summary>
		protected virtual void UpdateTheColliderMesh_VertNumUnChange(Mesh t_mesh, float t_roadWidth,
							float t_circleRadius, int t_CurveAngle, float t_angleDelta, Vector3 t_dir, Vector3 t_centerPos) {
			//先计算顶点的信息，计算所有变形需要的顶点值
			int t_levelNum = Mathf.Abs(Mathf.RoundToInt(t_CurveAngle / t_angleDelta));
			
			//每个平面每一边的顶点需要的数量
			t_levelNum += 1;
			int t_perPlaneVertNum = t_levelNum * 2;
			//总体顶点数量 即每一个平面需要的顶点数量 * 4 + 终点的顶点数量   4个面则为开始的顶点和两个中间的路面和一个末尾的顶点
			int t_vertListNum = t_perPlaneVertNum * 4;
			//加上开始的顶点数量
			t_vertListNum += 8;
			
			t_Verts = new Vector3[t_vertListNum];
			//初始化弯道的第一个面  (两个路的)
			UpdateTheStartEdge(t_roadWidth, t_circleRadius, t_dir, t_centerPos);
			
			//初始化弯道的网格
			Quaternion t_quat = Quaternion.AngleAxis(t_angleDelta, Vector3.up);
			//以半径为中心
			t_dir = UpdateTheVertsOfTrack(t_circleRadius + t_roadWidth * 0.5f, t_dir, t_centerPos, t_quat, 0, t_perPlaneVertNum, t_levelNum, t_roadWidth * 0.5f, t_VertBeamHight, ref t_Verts);
			//初始化弯道的末尾边缘
			UpdateTheEndEdge(t_roadWidth, t_circleRadius, t_dir, t_centerPos, t_CurveAngle);
			
			t_mesh.vertices = t_Verts;
			t_mesh.RecalculateNormals();
			t_mesh.RecalculateBounds();
			//允许CPU读取数据
			t_mesh.UploadMeshData(false);
		}
		/// <summary> 更新弯道开始边缘的网格信息 </summary>
		/// <param name="t_roadWidth"></param>
		/// <param name="t_circleRadius"></param>
		/// <param name="t_dir"></param>
		/// <param name="t_centerPos"></param>
		protected virtual void UpdateTheStartEdge(float t_roadWidth,
					float t_circleRadius, Vector3 t_dir, Vector3 t_centerPos) {
			//计算开始边缘的轨道顶点信息
			//先设置框架
			Vector3 t_uint = t_interface0.forward * 0.05f;//奇怪的偏移量子 提升高度
			// The start interface keeps its own local height, sits on the road centreline at the
			// first ring and is pushed 0.05 along its forward vector. The rear legs keep their own
			// height, stand at the inner and outer rail radii and are pulled back by the same
			// offset.
			t_centerPos.y = t_interface0.localPosition.y;
			t_interface0.localPosition = t_centerPos + t_dir * (t_roadWidth * 0.5f + t_circleRadius) + t_uint;
			//初始化后腿的位置
			t_centerPos.y = t_rearLeg1.localPosition.y;
			t_rearLeg1.localPosition = t_centerPos + t_dir * t_circleRadius - t_uint;
			t_rearLeg2.localPosition = t_centerPos + t_dir * (t_roadWidth + t_circleRadius) - t_uint;
		}

		/// <summary> 更新弯道末尾边缘的顶点信息 </summary>
		/// <param name="t_roadWidth"> 路面宽度 </param>
		/// <param name="t_circleRadius"> 圆弧半径 </param>
		/// <param name="t_dir"> 方向 </param>
		protected virtual void UpdateTheEndEdge(float t_roadWidth,
					float t_circleRadius, Vector3 t_dir, Vector3 t_centerPos, int t_angle) {
			//设置前框架
			t_centerPos.y = t_interface1.localPosition.y;
			// The end interface is placed on the centreline along the last ring's direction and
			// keeps its own height.
			t_interface1.localPosition = t_centerPos + t_dir * (t_roadWidth * 0.5f + t_circleRadius);
			//设置前腿的角度
			Vector3 t_angles;
			t_angles.x = t_angles.z = 0;
			// The front legs and end interface are turned by the full angle about y, for example
			// 90 for a quarter turn, to line up with the last ring.
			t_angles.y = t_angle;
			t_frontLeg1.localEulerAngles = t_angles;
			t_frontLeg2.localEulerAngles = t_angles;
			t_interface1.localEulerAngles = t_angles;
			// Forward is read after the rotation, so the 0.05 offset follows the end direction:
			// the interface moves forward by it and the front legs move back.
			Vector3 t_unit = t_interface1.forward * 0.05f;//奇怪的偏移量子 提升高度
			t_interface1.localPosition += t_unit;

			// The front legs keep their own height and stand at the inner and outer rail radii.
			t_centerPos.y = t_frontLeg1.localPosition.y;
			t_frontLeg1.localPosition = t_centerPos + t_dir * t_circleRadius - t_unit;
			t_frontLeg2.localPosition = t_centerPos + t_dir * (t_roadWidth + t_circleRadius) - t_unit;
		}
		#endregion
		#endregion
	}
}
