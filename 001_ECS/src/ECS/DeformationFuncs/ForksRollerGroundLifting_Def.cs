/*
 * Resizes an entity's model in place by moving its end parts outward or inward and stretching the
 * parts between them, one axis at a time, while keeping each roller row on the loading deck
 * filled. Entering the function records the current model size. Each later resize works from the
 * difference between the requested size and that stored size, then stores the new value. The parts
 * are looked up under the model, mostly by name, and sorted into front/middle/rear lists along z,
 * left/middle/right along x and top/middle/bottom along y. A size request applies width, then
 * height, then length, and re-adsorption runs only when the length really changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 叉车辊筒地轮顶升
/// </summary>
namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 叉车辊筒地轮顶升
    /// </summary>
    public class ForksRollerGroundLifting_Def : BaseDeformation
    {
        /// <summary>
        /// Taken from the coordinator when the entity is initialised; used only to re-run
        /// adsorption after a length change.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;

        /// <summary>
        /// Length lists: front parts move by plus half the length delta along local z, rear parts
        /// by minus half, and middle parts are stretched through their z scale, so the model grows
        /// about its centre.
        /// </summary>
        protected List<Transform> _length_Front_Objs;   // 修改模型前部分的部件
        protected List<Transform> _length_Middle_Objs;  // 修改模型中部分的部件
        protected List<Transform> _length_Rear_Objs;    // 修改模型后部分的部件

        /// <summary>
        /// Width lists: right parts move +x and left parts −x by half the width delta, and middle
        /// parts are scaled on x. The centre roller row is in none of them, so it keeps its x
        /// position.
        /// </summary>
        protected List<Transform> _width_Left_Objs;     // 修改模型左宽的部件
        protected List<Transform> _width_Middle_Objs;   // 修改模型中宽的部件
        protected List<Transform> _width_Right_Objs;    // 修改模型右宽的部件

        /// <summary>
        /// Height lists: top parts rise and bottom parts drop by half the height delta, and middle
        /// parts are scaled on y.
        /// </summary>
        protected List<Transform> _height_Top_Objs;     // 修改模型上部分的部件
        protected List<Transform> _height_Middle_Objs;  // 修改模型中部分的部件
        protected List<Transform> _height_Botton_Objs;  // 修改模型下部分的部件

        protected Transform t_F_L_Leg;              // 左前支架腿部
        protected Transform t_F_R_Leg;              // 右前支架腿部
        protected Transform t_R_L_Leg;              // 左后支架腿部
        protected Transform t_R_R_Leg;              // 右后支架腿部

        protected Transform t_F_L_Foot;             // 左前支架脚
        protected Transform t_F_R_Foot;             // 右前支架脚
        protected Transform t_R_L_Foot;             // 左后支架脚
        protected Transform t_R_R_Foot;             // 右后支架脚

        protected Transform t_F_L_T_BeamEdge;       // 左前支架端头
        protected Transform t_F_R_T_BeamEdge;       // 右前支架端头
        protected Transform t_R_L_T_BeamEdge;       // 左后支架端头
        protected Transform t_R_R_T_BeamEdge;       // 右后支架端头

        protected Transform t_L_B_VertBeam;         // 左下竖梁
        protected Transform t_R_B_VertBeam;         // 右下竖梁
        protected Transform t_L_T_VertBeam;         // 左上竖梁
        protected Transform t_R_T_VertBeam;         // 右上竖梁
        protected Transform t_L_C_VertBeam;         // 左中竖梁
        protected Transform t_R_C_VertBeam;         // 右中竖梁

        protected Transform t_LoadingDock;              // 载货台
        protected Transform t_LoadingDock_F_L_BeamEdge; // 载货台左前端头
        protected Transform t_LoadingDock_F_R_BeamEdge; // 载货台右前端头
        protected Transform t_LoadingDock_R_L_BeamEdge; // 载货台左后端头
        protected Transform t_LoadingDock_R_R_BeamEdge; // 载货台右后端头

        protected Transform t_LoadingDock_L_VertBeam;   // 载货台左竖梁
        protected Transform t_LoadingDock_R_VertBeam;   // 载货台右竖梁

        protected Transform t_LoadingDock_R_HorBar;     // 载货台后横梁

        protected Transform t_LoadingDock_L_RollerRoot; // 载货台左滚筒
        protected Transform t_LoadingDock_C_RollerRoot; // 载货台中滚筒
        protected Transform t_LoadingDock_R_RollerRoot; // 载货台右滚筒

        protected Transform t_LoadingDock_C_VertBeam;   // 载货台中竖梁
        protected Transform t_LoadingDock_F_C_BeamEdge; // 载货台中前端头
        protected Transform t_LoadingDock_R_C_BeamEdge; // 载货台中后端头


        /// <summary>
        /// The two feet colliders always get the same size, copied from the left one, so they must
        /// start out equal.
        /// </summary>
        protected BoxCollider t_L_FeetCollider;         // 左支脚碰撞器
        protected BoxCollider t_R_FeetCollider;         // 右支脚碰撞器
        protected BoxCollider t_LoadingDockCollider;    // 载货台碰撞器

        protected Transform t_InterfaceRoot;            // 接口的 根节点
        protected Transform t_R_Interface;              // 后接口
        protected Transform t_F_Interface;              // 前接口
        protected Transform t_ConveyingDir;             // 输送方向


        /// <summary>
        /// 当前模型修改前的大小
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;

        /// <summary>
        /// 修改默认高度下的腿高度 
        /// </summary>
        protected float _defaultHighOfLeg;

        /// <summary>
        /// 默认 竖梁长度
        /// </summary>
        protected float _defaultLengthOfVertBeam;

        /// <summary>
        /// 默认 横梁宽度
        /// </summary>
        protected float _defaultWidthOfHorBar;

        /// <summary>
        /// Distance between roller centres in local z; it sets both how many rollers fit and the
        /// step between them.
        /// </summary>
        protected float t_RollerPadding;    // 辊筒间距


        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);

            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();

            // With a 0.16 spacing, each 0.16 of usable length adds one roller per row.
            t_RollerPadding = 0.16f;
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);

            // Baseline for every delta. Each Change method compares against this and overwrites
            // its own axis after applying, so repeated resizes add up instead of being re-applied
            // from the start.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();

            return true;
        }


        /// <summary>
        /// 设置 部件长度
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // Reference sizes used as divisors in the scale updates. Height belongs to the legs,
            // length to the vertical beams and width to the rear horizontal bar. They must be set
            // before any resize.
            _defaultHighOfLeg = t_height;

            _defaultLengthOfVertBeam = t_length;

            _defaultWidthOfHorBar = t_width;
        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);

            // The results of the width and height changes are ignored; only a length change beyond
            // the 0.01 threshold leads to re-adsorption. This method reports true in every case.
            ChangeWidth(t_newsize.x);   // 修改 宽度

            ChangeHeight(t_newsize.y);  //修改 高度

            if (ChangeLength(t_newsize.z))    // 修改长度
                ResetTheAdsorption();

            return true;
        }

        /// <summary>
        /// 从新吸附
        /// </summary>
        private void ResetTheAdsorption()
        {
            // Runs after the length change has moved the front and rear interfaces. The drag-start
            // call on the owning entity comes before auto-bind.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }



        /// <summary>
        /// 初始化部件列表
        /// </summary>
        protected void InitializedThePartList()
        {
            // Each capacity matches the number of parts the Add methods put in: 10/9/11 for
            // length, 14/1/14 for width, 8/6/6 for height.
            _length_Front_Objs = new List<Transform>(10);
            _length_Middle_Objs = new List<Transform>(9);
            _length_Rear_Objs = new List<Transform>(11);

            _width_Left_Objs = new List<Transform>(14);
            _width_Middle_Objs = new List<Transform>(1);
            _width_Right_Objs = new List<Transform>(14);

            _height_Top_Objs = new List<Transform>(8);
            _height_Middle_Objs = new List<Transform>(6);
            _height_Botton_Objs = new List<Transform>(6);
        }

        /// <summary>
        /// 获取部件 对象
        /// </summary>
        protected void GetTheModelParts()
        {
            // Transform.Find with a plain name searches only direct children and returns null when
            // nothing matches. Every name below must therefore exist directly under the model, or
            // under the loading deck for the deck parts.
            Transform t_ModelTrans = _selfTransC.Owner.ModelTrans;
            t_InterfaceRoot = t_ModelTrans.Find("接口");                // 接口根节点
            // Interface roles depend on child order: child 0 is taken as the rear interface and
            // child 1 as the front.
            t_R_Interface = t_InterfaceRoot.GetChild(0);               // 后接口
            t_F_Interface = t_InterfaceRoot.GetChild(1);                // 前接口
            // The conveying-direction marker is accepted only if it is the last child and has
            // exactly that name; otherwise the field stays null.
            t_ConveyingDir = t_ModelTrans.GetChild(t_ModelTrans.childCount - 1);              // 输送方向
            if (!t_ConveyingDir.name.Equals("输送方向"))
                t_ConveyingDir = null;


            #region 获取模型需要修改的部件
            t_F_L_Leg = t_ModelTrans.Find("前左腿");
            t_F_R_Leg = t_ModelTrans.Find("前右腿");
            t_R_L_Leg = t_ModelTrans.Find("后左腿");
            t_R_R_Leg = t_ModelTrans.Find("后右腿");

            t_F_L_Foot = t_ModelTrans.Find("前左下角");
            t_F_R_Foot = t_ModelTrans.Find("前右下角");
            t_R_L_Foot = t_ModelTrans.Find("后左下角");
            t_R_R_Foot = t_ModelTrans.Find("后右下角");

            t_F_L_T_BeamEdge = t_ModelTrans.Find("前左上角");
            t_F_R_T_BeamEdge = t_ModelTrans.Find("前右上角");
            t_R_L_T_BeamEdge = t_ModelTrans.Find("后左上角");
            t_R_R_T_BeamEdge = t_ModelTrans.Find("后右上角");

            t_L_B_VertBeam = t_ModelTrans.Find("左下竖梁");
            t_L_T_VertBeam = t_ModelTrans.Find("左上竖梁");
            t_R_B_VertBeam = t_ModelTrans.Find("右下竖梁");
            t_R_T_VertBeam = t_ModelTrans.Find("右上竖梁");
            t_L_C_VertBeam = t_ModelTrans.Find("左中面");
            t_R_C_VertBeam = t_ModelTrans.Find("右中面");


            // 载货台
            t_LoadingDock = t_ModelTrans.Find("载货台");
            t_LoadingDock_L_VertBeam = t_LoadingDock.Find("左竖梁");
            t_LoadingDock_R_VertBeam = t_LoadingDock.Find("右竖梁");
            t_LoadingDock_F_L_BeamEdge = t_LoadingDock.Find("前左端头");
            t_LoadingDock_F_R_BeamEdge = t_LoadingDock.Find("前右端头");
            t_LoadingDock_R_L_BeamEdge = t_LoadingDock.Find("后左端头");
            t_LoadingDock_R_R_BeamEdge = t_LoadingDock.Find("后右端头");


            Transform t_l_FeetCollider = t_ModelTrans.Find("左支脚碰撞");
            Transform t_r_FeetCollider = t_ModelTrans.Find("右支脚碰撞");
            // The feet colliders are read from their own child objects, while the deck collider
            // sits on the loading deck transform itself.
            t_L_FeetCollider = t_l_FeetCollider.GetComponent<BoxCollider>();
            t_R_FeetCollider = t_r_FeetCollider.GetComponent<BoxCollider>();
            t_LoadingDockCollider = t_LoadingDock.GetComponent<BoxCollider>();
            

            // Each roller root holds the rollers of one row as children, and its child 0 serves as
            // the template when rollers are added.
            t_LoadingDock_L_RollerRoot = t_LoadingDock.Find("左滚筒");
            t_LoadingDock_C_RollerRoot = t_LoadingDock.Find("中滚筒");
            t_LoadingDock_R_RollerRoot = t_LoadingDock.Find("右滚筒");

            t_LoadingDock_C_VertBeam = t_LoadingDock.Find("中中竖梁");
            t_LoadingDock_F_C_BeamEdge = t_LoadingDock.Find("前中端头");
            t_LoadingDock_R_C_BeamEdge = t_LoadingDock.Find("后中端头");


            t_LoadingDock_R_HorBar = t_LoadingDock.Find("后横梁");

            #endregion

           
        }

        protected override void InitThisFuncs()
        {
            // The part lists are rebuilt before the base initialisation runs.
            ResetTheDeformationPartsList();

            base.InitThisFuncs();
        }

        protected void ResetTheDeformationPartsList()
        {
            // The lists are created on the first call and cleared on later ones, so
            // re-initialising does not add duplicate entries.
            if (_length_Front_Objs == null)
                InitializedThePartList();
            else
            {
                _length_Front_Objs.Clear();
                _length_Middle_Objs.Clear();
                _length_Rear_Objs.Clear();

                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();

                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }

            // The parts must be looked up first, because the Add methods only copy the current
            // field references into the lists.
            GetTheModelParts();

            AddChangeLengthPart_Front();    // 添加分配到前面的 部件
            AddChangeLengthPart_Middle();   // 添加分配到中间的 部件
            AddChangeLengthPart_Rear();     // 添加分配到后面的 部件

            AddChangeWidthPart_Left();  // 添加alters列表中的部件
            // This call puts the right-side parts into _width_Right_Objs and only the rear
            // horizontal bar into the middle list. The following Right call adds the right roller
            // row, for 14 right entries in total.
            AddChangeWidthPart_Middle();  // 添加alters列表中的部件
            AddChangeWidthPart_Right();     // 添加alters列表中的部件

            AddChangeHeightPart_Top();  // 添加alters列表中的部件
            AddChangeHeightPart_Middle();  // 添加alters列表中的部件
            AddChangeHeightPart_Botton();     // 添加alters列表中的部件
        }



        #region 长度 修改

        /// <summary>
        /// 添加需要 修改长度尺寸的 部件列表 ，  长度的修改
        /// </summary>
        protected void AddChangeLengthPart_Front()
        {
            _length_Front_Objs.Add(t_F_L_Foot);
            _length_Front_Objs.Add(t_F_R_Foot);
            _length_Front_Objs.Add(t_F_L_Leg);
            _length_Front_Objs.Add(t_F_R_Leg);
            _length_Front_Objs.Add(t_F_L_T_BeamEdge);
            _length_Front_Objs.Add(t_F_R_T_BeamEdge);
            _length_Front_Objs.Add(t_LoadingDock_F_L_BeamEdge);
            _length_Front_Objs.Add(t_LoadingDock_F_R_BeamEdge);
            _length_Front_Objs.Add(t_F_Interface);
            _length_Front_Objs.Add(t_LoadingDock_F_C_BeamEdge);
        }

        /// <summary>
        /// 添加需要 修改长度尺寸的 部件列表 ， 长度的修改
        /// </summary>
        protected void AddChangeLengthPart_Middle()
        {
            // These beams span the length, so ChangeLength scales them instead of moving them.
            _length_Middle_Objs.Add(t_L_B_VertBeam);
            _length_Middle_Objs.Add(t_L_T_VertBeam);
            _length_Middle_Objs.Add(t_L_C_VertBeam);
            
            _length_Middle_Objs.Add(t_R_B_VertBeam);
            _length_Middle_Objs.Add(t_R_T_VertBeam);
            _length_Middle_Objs.Add(t_R_C_VertBeam);
            
            
            _length_Middle_Objs.Add(t_LoadingDock_L_VertBeam);
            _length_Middle_Objs.Add(t_LoadingDock_R_VertBeam);
            _length_Middle_Objs.Add(t_LoadingDock_C_VertBeam);
        }

        /// <summary>
        /// 添加需要 修改长度尺寸的 部件列表 ， 长度的修改
        /// </summary>
        protected void AddChangeLengthPart_Rear()
        {
            _length_Rear_Objs.Add(t_R_L_Foot);
            _length_Rear_Objs.Add(t_R_R_Foot);
            _length_Rear_Objs.Add(t_R_L_Leg);
            _length_Rear_Objs.Add(t_R_R_Leg);
            _length_Rear_Objs.Add(t_R_L_T_BeamEdge);
            _length_Rear_Objs.Add(t_R_R_T_BeamEdge);
            _length_Rear_Objs.Add(t_LoadingDock_R_L_BeamEdge);
            _length_Rear_Objs.Add(t_LoadingDock_R_R_BeamEdge);
            _length_Rear_Objs.Add(t_R_Interface);
            _length_Rear_Objs.Add(t_LoadingDock_R_C_BeamEdge);
            // The rear horizontal bar moves with the rear end on length changes and is also the
            // one part scaled on width changes.
            _length_Rear_Objs.Add(t_LoadingDock_R_HorBar);
        }

        /// <summary>
        /// 修改 长度
        /// </summary>
        /// <param name="t_newLength"> 所需修改的 长度</param>
        protected bool ChangeLength(float t_newLength)
        {
            // 修改 滚筒的 数量
            float t_padding = t_newLength - 0.25f; // 可用空间
            // Example: a new length of 2.0 leaves 1.75 usable, and 1.75 / 0.16 = 10.94 truncates
            // to 10 rollers per row.
            int t_RollerNum = (int)(t_padding / t_RollerPadding);

            // 滚筒间的 起始对齐向量
            Vector3 t_rollerStartPos = Vector3.zero;
            // For 2.0 the start is −0.875, so rollers sit at −0.875 + (j + 0.5) × 0.16: −0.795 for
            // j = 0 and 0.645 for j = 9.
            t_rollerStartPos.z = -(t_padding * 0.5f);

            // 左载货台
            UpdateTheRollerNum(t_RollerNum, t_rollerStartPos, t_LoadingDock_L_RollerRoot);
            // 中载货台
            UpdateTheRollerNum(t_RollerNum, t_rollerStartPos, t_LoadingDock_C_RollerRoot);
            // 右载货台
            UpdateTheRollerNum(t_RollerNum, t_rollerStartPos, t_LoadingDock_R_RollerRoot);

            // The rollers are already refreshed before this early return, so even a change under
            // 0.01 lays them out again. The parts and colliders change only past the threshold.
            float t_deltaLenght = (t_newLength - _sizeOfBeforeEdit.z);  // 增加量
            Vector3 v3 = Vector3.zero;
            if (Mathf.Abs(t_deltaLenght) < 0.01f)
                return false;

            // 移动 长度上的
            v3 = Vector3.forward * (t_deltaLenght * 0.5f);
            // Example: going from 1.6 to 2.0 gives a delta of 0.4, so the front parts move +0.2
            // and the rear parts −0.2 on local z.
            for (int i = 0; i < _length_Front_Objs.Count; i++)
                _length_Front_Objs[i].localPosition += v3;

            // 移动 长度上的
            v3 = Vector3.forward * (t_deltaLenght * 0.5f);
            for (int i = 0; i < _length_Rear_Objs.Count; i++)
                _length_Rear_Objs[i].localPosition -= v3;



            // 修改 长方体碰撞器
            v3 = t_LoadingDockCollider.size;
            // The deck collider's length is set to the new length outright, while ChangeWidth
            // adjusts its width by adding the delta.
            v3.z = t_newLength;
            t_LoadingDockCollider.size = v3;


            // 修改 脚部碰撞器
            v3 = t_L_FeetCollider.size;
            // The feet colliders grow by the delta instead, so their z size keeps any offset it
            // had from the model length.
            v3.z += t_deltaLenght;
            t_L_FeetCollider.size = v3;
            t_R_FeetCollider.size = v3;


            // 修改 竖梁 长度
            t_deltaLenght /= _defaultLengthOfVertBeam;
            // The delta has been converted into a scale step. Example: a delta of 0.4 with a
            // vertical beam reference of 1.6 adds 0.25 to each middle part's z scale.
            v3 = Vector3.zero;
            v3.z = t_deltaLenght;
            for (int i = 0; i < _length_Middle_Objs.Count; i++)
                _length_Middle_Objs[i].localScale += v3;


            // Only the z baseline is updated, so the next length change measures from this size.
            _sizeOfBeforeEdit.z = t_newLength;

            return true;
        }

        /// <summary>
        /// 更新辊筒数量
        /// </summary>
        /// <param name="t_RollerNum">辊筒数量</param>
        /// <param name="t_rollerStartPos">起始位置</param>
        /// <param name="t_rollerRoot">辊筒的父对象</param>
        private void UpdateTheRollerNum(int t_RollerNum, Vector3 t_rollerStartPos, Transform t_rollerRoot)
        {
            // A root with fewer rollers than needed moves its existing rollers to start + (j +
            // 0.5) × spacing, then clones child 0 through the pool under the root for the missing
            // indices, using the same formula; child 0 must exist. Otherwise, including when the
            // count already matches, the first N rollers are repositioned and the rest go back to
            // the pool, from the last index down. Index 0 is never pushed, even when N is 0, so a
            // template always remains for later growth.
            if (t_rollerRoot.childCount < t_RollerNum)
            {
                // 获取辊筒
                Transform t_roller = t_rollerRoot.GetChild(0);
                //调整现有 辊筒 的位置
                for (int j = 0; j < t_rollerRoot.childCount; j++)
                    t_rollerRoot.GetChild(j).localPosition = t_rollerStartPos + ((float)j + 0.5f) * t_RollerPadding * Vector3.forward;
              
                // 补充辊筒
                for (int j = t_rollerRoot.childCount; j < t_RollerNum; j++)
                    Singleton<PoolsManager>.
                        Instance.GetObjByInstantiate( t_roller.name, t_roller, t_rollerRoot).localPosition = t_rollerStartPos + ((float)j + 0.5f) * t_RollerPadding * Vector3.forward;
            }
            else
            {
                // 调整辊筒位置
                for (int i = 0; i < t_RollerNum; i++)
                    t_rollerRoot.GetChild(i).localPosition = t_rollerStartPos + ((float)i + 0.5f) * t_RollerPadding * Vector3.forward;
                
                // 收回多余的辊筒
                for (int i = t_rollerRoot.childCount - 1; i >= Mathf.Max(t_RollerNum, 1); i--)
                    Singleton<PoolsManager>.Instance.PushObj(t_rollerRoot.GetChild(i));
            }
        }
        #endregion


        #region 宽度修改
        /// <summary>
        /// 添加需要 修改宽度的 部件列表 
        /// </summary>
        protected void AddChangeWidthPart_Left()
        {
            // Each side's list holds that side's feet, legs, top corners, beams and deck end
            // pieces, plus its feet collider transform and roller row, so the whole side slides as
            // one.
            _width_Left_Objs.Add(t_F_L_Foot);
            _width_Left_Objs.Add(t_F_L_Leg);
            _width_Left_Objs.Add(t_F_L_T_BeamEdge);
            
            _width_Left_Objs.Add(t_R_L_Foot);
            _width_Left_Objs.Add(t_R_L_Leg);
            _width_Left_Objs.Add(t_R_L_T_BeamEdge);
            
            _width_Left_Objs.Add(t_L_B_VertBeam);
            _width_Left_Objs.Add(t_L_T_VertBeam);
            _width_Left_Objs.Add(t_L_C_VertBeam);
            
            
            _width_Left_Objs.Add(t_LoadingDock_L_VertBeam);
            _width_Left_Objs.Add(t_LoadingDock_F_L_BeamEdge);
            _width_Left_Objs.Add(t_LoadingDock_R_L_BeamEdge);


            _width_Left_Objs.Add(t_L_FeetCollider.transform);

            _width_Left_Objs.Add(t_LoadingDock_L_RollerRoot);
        }

        /// <summary>
        /// 添加需要 修改宽度的 部件列表 
        /// </summary>
        protected void AddChangeWidthPart_Right()
        {
            // With this the right roller row moves outward along with the other right-side parts.
            _width_Right_Objs.Add(t_LoadingDock_R_RollerRoot);    // 右载货台滚筒

        }
        /// <summary>
        /// 添加需要 修改宽度的 部件列表 
        /// </summary>
        protected void AddChangeWidthPart_Middle()
        {
            // The right-side parts are added here, to _width_Right_Objs.
            _width_Right_Objs.Add(t_F_R_Foot);
            _width_Right_Objs.Add(t_F_R_Leg);
            _width_Right_Objs.Add(t_F_R_T_BeamEdge);

            _width_Right_Objs.Add(t_R_R_Foot);
            _width_Right_Objs.Add(t_R_R_Leg);
            _width_Right_Objs.Add(t_R_R_T_BeamEdge);

            _width_Right_Objs.Add(t_R_B_VertBeam);
            _width_Right_Objs.Add(t_R_T_VertBeam);
            _width_Right_Objs.Add(t_R_C_VertBeam);

            _width_Right_Objs.Add(t_LoadingDock_R_VertBeam);
            _width_Right_Objs.Add(t_LoadingDock_F_R_BeamEdge);
            _width_Right_Objs.Add(t_LoadingDock_R_R_BeamEdge);

            _width_Right_Objs.Add(t_R_FeetCollider.transform);


            // The rear horizontal bar is the only entry in the middle width list.
            _width_Middle_Objs.Add(t_LoadingDock_R_HorBar);
        }

        /// <summary>
        /// 修改 宽度
        /// </summary>
        /// <param name="t_newWidth"> 所需修改的 宽度</param>
        protected bool ChangeWidth(float t_newWidth)
        {
            // 宽度的 差值
            float t_deltaWidth = (t_newWidth - _sizeOfBeforeEdit.x);
            // Changes under 0.01 are ignored and leave the width baseline unchanged.
            if (Mathf.Abs(t_deltaWidth) < 0.01f)
                return false;


            // 移动 宽度上的
            Vector3 v3 = Vector3.right * (t_deltaWidth * 0.5f);
            // Example: widening from 1.0 to 1.2 moves the right parts +0.1 and the left parts −0.1
            // on local x.
            for (int i = 0; i < _width_Right_Objs.Count; i++)
                _width_Right_Objs[i].localPosition += v3;


            v3 = Vector3.right * (t_deltaWidth * 0.5f);
            for (int i = 0; i < _width_Left_Objs.Count; i++)
                _width_Left_Objs[i].localPosition -= v3;


            // 修改 长方体碰撞器
            v3 = t_LoadingDockCollider.size;
            // The deck collider gains the full width delta, matching the total spread of the two
            // sides.
            v3.x += t_deltaWidth;
            t_LoadingDockCollider.size = v3;


            // 修改 横梁 宽度
            t_deltaWidth /= _defaultWidthOfHorBar;
            // Example: a delta of 0.2 with a horizontal bar reference of 0.8 adds 0.25 to the
            // bar's x scale.
            v3 = Vector3.zero;
            v3.x = t_deltaWidth;
            for (int i = 0; i < _width_Middle_Objs.Count;  i++)
                _width_Middle_Objs[i].localScale += v3;


            // Only the x baseline is updated, so the next width change measures from this size.
            _sizeOfBeforeEdit.x = t_newWidth;

            return true;
        }
        #endregion


        #region 高度修改
        /// <summary>
        /// 添加需要 修改高度的 部件列表 ，高度修改
        /// </summary>
        protected virtual void AddChangeHeightPart_Top()
        {
            // The height Add methods are virtual, so a derived model can supply its own part sets.
            // Both interfaces are in the top list, so they rise with the top edge.
            _height_Top_Objs.Add(t_F_Interface);
            _height_Top_Objs.Add(t_R_Interface);

            _height_Top_Objs.Add(t_F_L_T_BeamEdge);
            _height_Top_Objs.Add(t_R_L_T_BeamEdge);
            _height_Top_Objs.Add(t_F_R_T_BeamEdge);
            _height_Top_Objs.Add(t_R_R_T_BeamEdge);

            _height_Top_Objs.Add(t_L_T_VertBeam);
            _height_Top_Objs.Add(t_R_T_VertBeam);
        }

        /// <summary>
        /// 添加需要 修改高度的 部件列表 ，高度修改
        /// </summary>
        protected virtual void AddChangeHeightPart_Middle()
        {
            // The legs and centre panels span the height and are stretched rather than moved.
            _height_Middle_Objs.Add(t_F_L_Leg);
            _height_Middle_Objs.Add(t_F_R_Leg);
            
            _height_Middle_Objs.Add(t_R_L_Leg);
            _height_Middle_Objs.Add(t_R_R_Leg);
            
            _height_Middle_Objs.Add(t_L_C_VertBeam);
            _height_Middle_Objs.Add(t_R_C_VertBeam);
        }

        /// <summary>
        /// 添加需要 修改高度的 部件列表 ，高度修改
        /// </summary>
        protected virtual void AddChangeHeightPart_Botton()
        {
            // The feet and lower beams shift down, against the upward shift of the model.
            _height_Botton_Objs.Add(t_F_L_Foot);
            _height_Botton_Objs.Add(t_R_L_Foot);
            _height_Botton_Objs.Add(t_F_R_Foot);
            _height_Botton_Objs.Add(t_R_R_Foot);
            
            _height_Botton_Objs.Add(t_L_B_VertBeam);
            _height_Botton_Objs.Add(t_R_B_VertBeam);
        }

        /// <summary>
        /// 修改 高度
        /// </summary>
        /// <param name="t_newHeight">所需修改的 高度</param>
        protected virtual bool ChangeHeight(float t_newHeight)
        {
            // Changes under 0.01 are ignored and leave the height baseline unchanged.
            float t_deltaHeight = (t_newHeight - _sizeOfBeforeEdit.y);
            if (Mathf.Abs(t_deltaHeight) < 0.01f)
                return false;

            Transform t_ModeTrans = _selfTransC.Owner.ModelTrans; // 模型 Transform
            // Half the delta is applied to the top and bottom parts in their local up direction.
            Vector3 v3 = Vector3.up * (t_deltaHeight * 0.5f);

            // 移动 Top的
            for (int i = 0; i < _height_Top_Objs.Count; i++)
                _height_Top_Objs[i].localPosition += v3;


            // 移动 Botton的
            for (int i = 0; i < _height_Botton_Objs.Count; i++)
                _height_Botton_Objs[i].localPosition -= v3;


            // 移动 modelTrans 位置
            v3 = t_ModeTrans.up * (t_deltaHeight * 0.5f);
            // The model is also raised by half the delta along its own up axis. This offsets the
            // downward move of the bottom parts and lifts the top parts by the full delta.
            // Example: going from 1.0 to 1.4 moves the top +0.2 and the bottom −0.2, then the
            // model +0.2.
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + v3);


            // 修改 脚部碰撞器
            v3 = t_L_FeetCollider.size;
            // The feet colliders grow on y by the full delta. Their transforms are in no height
            // list, so they move only with the model shift.
            v3.y += t_deltaHeight;
            t_L_FeetCollider.size = v3;
            t_R_FeetCollider.size = v3;


            // 修改 腿部 高度
            t_deltaHeight /= _defaultHighOfLeg;
            v3 = Vector3.zero;
            // Example: a delta of 0.4 with a leg reference of 0.8 adds 0.5 to the y scale of each
            // leg and centre panel.
            v3.y = t_deltaHeight;
            for (int i = 0; i < _height_Middle_Objs.Count;  i++)
                _height_Middle_Objs[i].localScale += v3;


            // Only the y baseline is updated, so the next height change measures from this size.
            _sizeOfBeforeEdit.y = t_newHeight;

            return true;
        }
        #endregion
    }
}
