/*
 * Resizes a ground-lifting machine model by moving and stretching its named child parts rather
 * than scaling the whole model, and swaps its loading deck between a chain deck (type 0) and a
 * roller deck. At setup, nine lists sort every part by axis and by how a resize treats it: end
 * groups are shifted, middle groups are scaled. Call_SetTheSizeOfEntity then applies width, height
 * and length changes, each measured against the size stored by the previous call.
 * Call_ChangeTheType first returns the old deck to its default shape and pools it. It then loads
 * the other deck, stretches it to the current size and patches the part lists.
 * SetTheDeformationPartsLength must supply non-zero unit lengths before any resize, because the
 * scaling steps divide by them.
 */
using UnityEngine;



namespace ECS.DeformationFuncs
{
    /// <summary>
    /// Each instance holds its own part references and its own running size, so it deforms from its
    /// own last recorded state.
    /// </summary>
    public class GroundLiftingMachine_Def : SwitchTypeDeformation
    {
        // 这里是储存要修改的变换组件 ， 可以快速，方便调用

        protected AdsorptionSystem _adsorptionSystem;
        /// <summary>
        /// Source of the deck type read on entry; its _Type.Value decides which deck's parts
        /// ResetTheLoadingDockObj looks up.
        /// </summary>
        protected Type_DefComponent _typeComponent;


        /// <summary>
        /// Length groups: a length change moves front and rear parts by half of it in opposite z
        /// directions and grows the z scale of middle parts. When present, the chain beams are the
        /// last entries of the front and rear lists, and Call_ChangeTheType relies on that when it
        /// removes them.
        /// </summary>
        protected System.Collections.Generic.List<Transform> _length_Front_Objs, _length_Middle_Objs, _length_Rear_Objs;
        /// <summary>
        /// Width groups: left and right parts shift by half the width change along x, and the
        /// middle group (the chain beams or the roller group) is stretched along x.
        /// </summary>
        protected System.Collections.Generic.List<Transform> _width_Left_Objs, _width_Middle_Objs, _width_Right_Objs;
        /// <summary>
        /// Height groups: top parts rise and bottom parts sink by half the height change, while the
        /// legs and side faces in the middle group stretch along y.
        /// </summary>
        protected System.Collections.Generic.List<Transform> _height_Top_Objs, _height_Middle_Objs, _height_Botton_Objs;

        /// <summary>
        /// Named children of the model root, the deck node or the current deck object. Any part
        /// that Find does not locate stays null and is left out of the part lists by AddObjToList.
        /// </summary>
        protected Transform
                              t_F_L_Leg, t_F_R_Leg, t_R_L_Leg, t_R_R_Leg, t_F_L_Foot, t_F_R_Foot, t_R_L_Foot, t_R_R_Foot,
                              t_F_L_T_BeamEdge, t_F_R_T_BeamEdge, t_R_L_T_BeamEdge, t_R_R_T_BeamEdge,
                              t_L_B_VertBeam, t_R_B_VertBeam, t_L_T_VertBeam, t_R_T_VertBeam, t_L_C_VertBeam, t_R_C_VertBeam, t_LoadingDock,

                              t_LoadingDock_F_L_Bracket, t_LoadingDock_F_R_Bracket, t_LoadingDock_R_L_Bracket, t_LoadingDock_R_R_Bracket,
                              t_LoadingDock_L_VertBeam, t_LoadingDock_R_VertBeam,
                              t_LoadingDock_F_L_BeamEdge, t_LoadingDock_F_R_BeamEdge, t_LoadingDock_R_L_BeamEdge, t_LoadingDock_R_R_BeamEdge;

        /// <summary>
        /// Colliders whose sizes are edited directly during resizes: both feet colliders always end
        /// with the same size, and the deck collider's z is set to the full new length.
        /// </summary>
        protected BoxCollider t_L_FeetCollider, t_R_FeetCollider, t_LoadingDockCollider;

        /// <summary>
        /// The rear and front interfaces are the first and second children of the interface node.
        /// The conveying-direction part is the model root's last child and is null when the entity
        /// has no move direction.
        /// </summary>
        protected Transform t_InterfaceRoot, t_R_Interface, t_F_Interface, t_ConveyingDir;

        /// <summary>
        /// The deck instance currently under the deck node. It is the object pooled when the deck
        /// type changes, and its children supply the deck beams, end pieces and roller group.
        /// </summary>
        private Transform t_LoadingDockObj;

        // 链式载货台前、后横梁，辊道载货台滚筒
        protected Transform t_ChainFrontBeam, t_ChainRearBeam, t_Rollers;

        // 默认大小
        protected Vector3 _sizeOfBeforeEdit;

        // 腿的长度
        protected float _defaultHighOfLeg;

        // 竖梁的长度
        protected float _defaultLengthOfVertBeam;

        // 横梁宽度
        protected float _defaultWidthOfHorBar;

        // 载货平台  类型
        protected int t_LoadingDock_Type;

        // 辊道载货平台  滚筒间距
        protected float t_RollerSpacing;


        // 链式载货台横梁宽度
        protected float t_ChainWidth;

        // 辊道载货台宽度
        protected float t_RollerWidth;

        // 传送方向模型默认尺寸
        protected float t_DefaultDevWidth;


        /// <summary>
        /// Sets the roller spacing and the two deck widths used later for spacing and as divisors.
        /// ResetTheLoadingDockObj copies one of the widths into _defaultWidthOfHorBar, depending on
        /// the deck type.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();


            // 取出转换时，需要吸附归正的系统 的单例对象
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            t_RollerSpacing = 0.16f;
            t_ChainWidth = 1.054f;
            t_RollerWidth = 1.317f;
        }



        /// <summary>
        /// Takes a fresh baseline each time the functions are entered. The current model size
        /// becomes the reference for the next resize deltas, and the deck type is read from the
        /// entity's Type_DefComponent. Always returns true.
        /// </summary>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);

            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();//记录 加载进来后的 模型大小
            _typeComponent = Singleton<Coordinator>.Instance.GetComponent<Type_DefComponent>(_selfTransC.Owner);
            t_LoadingDock_Type = _typeComponent._Type.Value;

            return true;
        }


        // The type goes back to its default too, so a deleted model is pooled with its default deck (as the lifts' are).
        public override void OnResetTheDeformationToDefault()
        {
            base.OnResetTheDeformationToDefault();
            _typeComponent.OnResetTheDeformationToDefault();
        }

        /// <summary>
        /// 传入的参数意义：   长度——竖梁的长度(即原长) ；  宽度——传送方向模型默认尺寸 ；  高度——腿的高度
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // These values are the units that turn size changes into scale changes. ChangeLength
            // divides by the beam length, ChangeHeight divides by the leg height, and
            // Call_ChangeTheType subtracts the conveying width from the stored width. They must be
            // set, non-zero, before any resize.
            _defaultHighOfLeg = t_height;//储存默认值腿高
            _defaultLengthOfVertBeam = t_length;//储存默认竖梁的长度

            t_DefaultDevWidth = t_width;
        }


        /// <summary>
        /// Applies width first, then height, then length, each against the size recorded by the
        /// previous call; changes under 0.01 are skipped. Only a real length change re-runs
        /// adsorption. Always returns true, whether or not anything changed.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);

            // 一次计算三个方向 > 变形 > 若无变形，则方块不进行下坠

            // 变宽, 分为水平不动和水平移动两种情况
            ChangeWidth(t_newsize.x);

            //	高度, 分为灵活支脚和有限支脚两种情况
            ChangeHeight(t_newsize.y);

            //	长度（改变前面、后面、左右面 )
            if (ChangeLength(t_newsize.z))
            {
                ResetTheAdsorption();
            }

            return true;
        }

        /// <summary>
        /// 切换 落地机 类型   0 -> 链式载货台 , 非0 ——> 辊道载货台
        /// </summary>
        public override void Call_ChangeTheType(int t_type)
        {
            CheckAndInitThisFuncs();



            // Asking for the current type again returns at once, leaving the parts and lists
            // untouched.
            if (t_type == t_LoadingDock_Type)
            {
                return;
            }

            // 获取 载货台 当前竖梁的长度比例
            float t_startSize = t_LoadingDock_L_VertBeam.localScale.z;//前
            float t_startScale = 1f - t_startSize;//后

            float t_Value_L;
            float t_Scale_L;
            int num;
            Vector3 t_Pos;

            // 切换 载货台

            // ---- 辊 -> 链
            if (t_type == 0)
            {
                // 辊道载货台的移入框架 （向后移了一坨）
                UpdateLengthOfFramework(t_startScale * _defaultLengthOfVertBeam * 0.5f, t_startScale);

                // 辊道载货台的宽度变化（缩回来 一坨）
                t_Value_L = _sizeOfBeforeEdit.z - t_startScale * _defaultWidthOfHorBar;
                // Roller width reset: adding (1 minus the roller group's x scale) gives an x scale
                // of 1, and the frame moves back by that step times the roller width over two.
                // This must run before ResetTheLoadingDockObjAndLists, which switches
                // _defaultWidthOfHorBar to the chain width.
                t_Scale_L = 1f - t_Rollers.localScale.x;//origin-> 辊道载货台滚筒截取的(长度 / 1 = 默认长度)
                UpdateTheRollerWidth(t_Scale_L * _defaultWidthOfHorBar * 0.5f, t_Scale_L);

                // 回收 载货台对象
                Singleton<PoolsManager>.Instance.PushObj(t_LoadingDockObj);

                //竖梁的长度变化
                t_startSize *= _defaultLengthOfVertBeam;

                //计算出滚筒的数量
                num = (int)(t_Value_L / t_RollerSpacing);
                //滚筒的位置偏移量
                t_Pos = Vector3.zero;
                // The count and start offset derived from t_Value_L go to the roller group that
                // t_Rollers still refers to. For example, 2.5 gives (int)(2.5 / 0.16) = 15
                // rollers, starting from z = -1.25.
                t_Pos.z = -(t_Value_L * 0.5f);

                UpdateTheRollerNum(num, t_Pos);

                // The type must change before ResetTheLoadingDockObjAndLists, because
                // ResetTheLoadingDockObj picks which deck to look up from t_LoadingDock_Type.
                t_LoadingDock_Type = t_type;//实际修改 载货台 类型值地方
                //生成新的载货台
                Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("落地机-链式载货台", t_LoadingDock).localPosition = Vector3.zero;

                // 重置 载货台 对象
                ResetTheLoadingDockObjAndLists();

                //竖梁的 长度变化 （向后移一坨 ）
                t_startSize -= _defaultLengthOfVertBeam;
                // t_startSize is now the stretched beam length minus the default, so the new deck
                // is stretched to match the old one. Example: default 2 and old scale 1.5 give 3 -
                // 2 = 1. The end pieces and chain beams then move 0.5 each way, and the beam z
                // scale grows by 0.5.
                UpdateTheChainLength(t_startSize * 0.5f, t_startSize / _defaultLengthOfVertBeam);

                // 新载货台 -- 宽度 变化
                t_Scale_L = _sizeOfBeforeEdit.x - t_DefaultDevWidth;
                // The new deck's width step is the recorded model width minus the conveying width,
                // divided by the chain width now held in _defaultWidthOfHorBar. For example, width
                // 1.6 with conveying width 1.0 gives a 0.3 shift per side and a scale step of 0.6
                // / 1.054.
                UpdateTheChainWidth(t_Scale_L * 0.5f, t_Scale_L / _defaultWidthOfHorBar);

                // ResetTheLoadingDockObjAndLists swaps only the six shared frame parts, so the
                // chain beams are appended here. They go last in the front and rear lists,
                // matching AddChangeLengthPart_Front and AddChangeLengthPart_Rear.
                _length_Front_Objs.Add(t_ChainFrontBeam);
                _length_Rear_Objs.Add(t_ChainRearBeam);

                // The last middle-width entry is the roller group, the only entry a roller deck
                // adds; the two chain beams take its place.
                _width_Middle_Objs.RemoveAt(_width_Middle_Objs.Count - 1);

                _width_Middle_Objs.Add(t_ChainFrontBeam);
                _width_Middle_Objs.Add(t_ChainRearBeam);
                return;
            }

            // ---- 链 -> 辊

            // 链式载货台的 移入框架形变， 向后移了一坨 （腿的形状不用变）
            UpdateTheChainLength(t_startScale * _defaultLengthOfVertBeam * 0.5f, t_startScale);

            // 链式载货台的宽度形变 （缩回来一坨）
            t_Scale_L = 1f - t_ChainFrontBeam.localScale.x;// origin->链式载货台 的 前横梁截取的 (长度 / 1 = 默认长度)
            // Mirrors the roller branch: the length step and this width step bring the old chain
            // deck back to unit scale before it is pooled. Both use the chain width still held in
            // _defaultWidthOfHorBar.
            UpdateTheChainWidth(t_Scale_L * _defaultWidthOfHorBar * 0.5f, t_Scale_L);

            // 回收 载货台对象
            Singleton<PoolsManager>.Instance.PushObj(t_LoadingDockObj);

            //竖梁的长度变化
            t_startSize *= _defaultLengthOfVertBeam;

            t_LoadingDock_Type = t_type;//实际修改 载货台 类型值地方
            //生成新的载货台
            Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("落地机-辊道载货台", t_LoadingDock).localPosition = Vector3.zero;

            // 重置 载货台 对象
            ResetTheLoadingDockObjAndLists();

            //竖梁的 长度变化 （向后移一坨 ）
            t_startSize -= _defaultLengthOfVertBeam;
            // Stretches the new roller deck's frame by the old beam stretch. The roller deck has
            // no cross beams, so only the frame and its beams move.
            UpdateLengthOfFramework(t_startSize * 0.5f, t_startSize / _defaultLengthOfVertBeam);

            // 新载货台 -- 宽度 变化
            t_Scale_L = _sizeOfBeforeEdit.x - t_DefaultDevWidth;
            // Same width step as the chain branch, but divided by the roller width that the reset
            // has just stored.
            UpdateTheRollerWidth(t_Scale_L * 0.5f, t_Scale_L / _defaultWidthOfHorBar);

            // 计算出滚筒的数量
            num = (int)(_sizeOfBeforeEdit.z / t_RollerSpacing);
            //滚筒的位置偏移量
            t_Pos = Vector3.zero;
            // Rollers are laid over the full recorded length. For example, 2.0 gives (int)(2.0 /
            // 0.16) = 12 rollers, the first centred at -1.0 + 0.08 = -0.92.
            t_Pos.z = -(_sizeOfBeforeEdit.z * 0.5f);

            UpdateTheRollerNum(num, t_Pos);

            // Removes the chain beams, relying on their being the last entries of the front and
            // rear lists.
            _length_Front_Objs.RemoveAt(_length_Front_Objs.Count - 1);
            _length_Rear_Objs.RemoveAt(_length_Rear_Objs.Count - 1);

            // Drops both chain beams from the middle-width list; the roller group is added in
            // their place.
            _width_Middle_Objs.RemoveAt(_width_Middle_Objs.Count - 1);
            _width_Middle_Objs.RemoveAt(_width_Middle_Objs.Count - 1);

            _width_Middle_Objs.Add(t_Rollers);
        }

        /// <summary>
        /// 初始化该 模块 ——> 继承的 变化在这边进行
        /// </summary>
        protected override void InitThisFuncs()
        {
            // 重置部件列表 （前 ，后 ，左 ，中 ，右 ）
            ResetTheDeformationPartsList();

            // The part lists are rebuilt before the base initialization runs.
            base.InitThisFuncs();
        }



        #region ==== 重置形变部件的列表 ——> 复杂化的固态 部分 ====

        /// <summary>
        /// 重置形变部件的列表
        /// </summary>
        protected void ResetTheDeformationPartsList()
        {
            // 先初始化该链表 的变量
            if (_length_Front_Objs == null)
            {
                // 初始化 部件列表
                InitializedThePartList();
            }
            else
            {
                // 清空当前所有链表
                _length_Front_Objs.Clear();
                // Only the front list is checked for null. The other eight are created together
                // with it in InitializedThePartList, so once it exists they can all be cleared.
                _length_Middle_Objs.Clear();
                _length_Rear_Objs.Clear();

                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();

                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }


            // 重新获取 模型部件
            GetTheModelParts();


            // Fill order matters. The chain beams go last into the front and rear lists, and the
            // deck-specific parts go last into the middle-width list; Call_ChangeTheType's
            // RemoveAt(Count - 1) calls depend on this.
            AddChangeLengthPart_Front();
            AddChangeLengthPart_Middle();
            AddChangeLengthPart_Rear();

            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();

            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }

        /// <summary>
        ///  初始化部件列表  ——  初始化各个 形变部件  的分类 链表 容器
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            // 初始化部件列表  ---------------------
            _length_Front_Objs = new System.Collections.Generic.List<Transform>(12); _length_Middle_Objs = new System.Collections.Generic.List<Transform>(8);//12 , 8
            // The capacities are only starting sizes; the lists grow if more parts are added.
            _length_Rear_Objs = new System.Collections.Generic.List<Transform>(12);

            _width_Left_Objs = new System.Collections.Generic.List<Transform>(15); _width_Middle_Objs = new System.Collections.Generic.List<Transform>(2);
            _width_Right_Objs = new System.Collections.Generic.List<Transform>(15);

            _height_Top_Objs = new System.Collections.Generic.List<Transform>(9); _height_Middle_Objs = new System.Collections.Generic.List<Transform>(6); _height_Botton_Objs = new System.Collections.Generic.List<Transform>(6);
        }

        /// <summary>
        /// 先获取 模型部位组
        /// </summary>
        protected virtual void GetTheModelParts()
        {
            // Parts are looked up by name under the model root. Transform.Find returns null for a
            // missing name, and such parts are then skipped when the lists are filled.
            Transform t_models = _selfTransC.Owner.ModelTrans;

            // ---- 提取接口, 接口只能固定位置
            t_InterfaceRoot = t_models.Find("接口");

            // Child order under the interface node is fixed: index 0 is taken as the rear
            // interface and index 1 as the front.
            t_R_Interface = t_InterfaceRoot.GetChild(0);
            t_F_Interface = t_InterfaceRoot.GetChild(1);

            if (_selfTransC.IsHadTheMoveDir == 0)
            {
                t_ConveyingDir = null;
            }
            else
            {
                // 找到该组件的位置
                t_ConveyingDir = t_models.GetChild(t_models.childCount - 1);
            }


            // ---- 提取模型各个部位的组件
            t_F_L_Leg = t_models.Find("前左腿");
            t_F_R_Leg = t_models.Find("前右腿");
            t_R_L_Leg = t_models.Find("后左腿");
            t_R_R_Leg = t_models.Find("后右腿");

            t_F_L_Foot = t_models.Find("前左下角");
            t_F_R_Foot = t_models.Find("前右下角");
            t_R_L_Foot = t_models.Find("后左下角");
            t_R_R_Foot = t_models.Find("后右下角");

            t_F_L_T_BeamEdge = t_models.Find("前左上角");
            t_F_R_T_BeamEdge = t_models.Find("前右上角");
            t_R_L_T_BeamEdge = t_models.Find("后左上角");
            t_R_R_T_BeamEdge = t_models.Find("后右上角");

            t_L_B_VertBeam = t_models.Find("左下竖梁");
            t_L_T_VertBeam = t_models.Find("左上竖梁");

            t_R_B_VertBeam = t_models.Find("右下竖梁");
            t_R_T_VertBeam = t_models.Find("右上竖梁");

            t_L_C_VertBeam = t_models.Find("左中面");
            t_R_C_VertBeam = t_models.Find("右中面");


            // ---- 载货台相关组件
            t_LoadingDock = t_models.Find("载货台");

            // The brackets are children of the deck node, not of the swappable deck object. They
            // are found here and are not touched by ResetTheLoadingDockObjAndLists.
            t_LoadingDock_F_L_Bracket = t_LoadingDock.Find("前左托架");
            t_LoadingDock_F_R_Bracket = t_LoadingDock.Find("前右托架");
            t_LoadingDock_R_L_Bracket = t_LoadingDock.Find("后左托架");
            t_LoadingDock_R_R_Bracket = t_LoadingDock.Find("后右托架");


            // ---- 获取 prent —— 左或右 支脚对象 —— (G Collider)
            Transform t_L_FeetColliderParent, t_R_FeetColliderParent;

            t_L_FeetColliderParent = t_models.Find("左支脚碰撞");
            t_R_FeetColliderParent = t_models.Find("右支脚碰撞");

            t_L_FeetCollider = t_L_FeetColliderParent.GetComponent<BoxCollider>();
            t_R_FeetCollider = t_R_FeetColliderParent.GetComponent<BoxCollider>();

            // The deck collider sits on the deck node itself, which stays in place across deck
            // swaps.
            t_LoadingDockCollider = t_LoadingDock.GetComponent<BoxCollider>();

            // 获取载货台的模型对象
            ResetTheLoadingDockObj();
        }


        /// <summary>
        /// 重置载货台 模型对象的 对应部件
        /// </summary>
        private void ResetTheLoadingDockObj()
        {
            // 具体获取哪个 形式的 载货台 的模型
            if (t_LoadingDock_Type == 0)
            {
                // ---- 获取 载货台 （链式载货台） —— 模型对象
                t_LoadingDockObj = t_LoadingDock.Find("落地机-链式载货台");

                // Only the chain deck has cross beams and only the roller deck has a roller group.
                // The references for the other deck are left as they were.
                t_ChainFrontBeam = t_LoadingDockObj.Find("前横梁");
                t_ChainRearBeam = t_LoadingDockObj.Find("后横梁");

                // _defaultWidthOfHorBar follows the deck type, so every width scale step uses the
                // width of the deck that is current at that moment.
                _defaultWidthOfHorBar = t_ChainWidth;
            }
            else
            {
                // ---- 获取 载货台 （辊道载货台） —— 模型对象
                t_LoadingDockObj = t_LoadingDock.Find("落地机-辊道载货台");
                t_Rollers = t_LoadingDockObj.Find("滚筒");

                _defaultWidthOfHorBar = t_RollerWidth;
            }

            // Both decks expose the same six frame parts by name, which is what lets
            // ResetTheLoadingDockObjAndLists swap them in pairs.
            t_LoadingDock_L_VertBeam = t_LoadingDockObj.Find("左竖梁");
            t_LoadingDock_R_VertBeam = t_LoadingDockObj.Find("右竖梁");

            t_LoadingDock_F_L_BeamEdge = t_LoadingDockObj.Find("前左端头");
            t_LoadingDock_F_R_BeamEdge = t_LoadingDockObj.Find("前右端头");
            t_LoadingDock_R_L_BeamEdge = t_LoadingDockObj.Find("后左端头");
            t_LoadingDock_R_R_BeamEdge = t_LoadingDockObj.Find("后右端头");
        }


        // 重置载货台对象，并把部件列表中的旧载货台部件替换为新部件
        private void ResetTheLoadingDockObjAndLists()
        {
            // Captures the outgoing deck's six frame parts before the references are overwritten,
            // then the incoming ones in the same order, so index k pairs each old part with its
            // replacement.
            Transform[] t_oldParts = { t_LoadingDock_L_VertBeam, t_LoadingDock_R_VertBeam, t_LoadingDock_F_L_BeamEdge, t_LoadingDock_F_R_BeamEdge, t_LoadingDock_R_L_BeamEdge, t_LoadingDock_R_R_BeamEdge };
            ResetTheLoadingDockObj();
            Transform[] t_newParts = { t_LoadingDock_L_VertBeam, t_LoadingDock_R_VertBeam, t_LoadingDock_F_L_BeamEdge, t_LoadingDock_F_R_BeamEdge, t_LoadingDock_R_L_BeamEdge, t_LoadingDock_R_R_BeamEdge };

            System.Collections.Generic.List<Transform>[] t_lists = { _length_Front_Objs, _length_Middle_Objs, _length_Rear_Objs, _width_Left_Objs, _width_Middle_Objs, _width_Right_Objs, _height_Top_Objs, _height_Middle_Objs, _height_Botton_Objs };
            foreach (System.Collections.Generic.List<Transform> t_list in t_lists)
            {
                for (int k = 0; k < t_oldParts.Length; k++)
                {
                    // IndexOf finds only the first occurrence, so each old part is replaced at
                    // most once per list. Where the new deck lacks a part, the old entry is
                    // removed rather than left pointing at the pooled object.
                    int t_i = t_list.IndexOf(t_oldParts[k]);
                    if (t_i < 0) continue;
                    if (t_newParts[k] == null) t_list.RemoveAt(t_i);
                    else t_list[t_i] = t_newParts[k];
                }
            }
        }

        // 重置形变时，实时摆正横梁,横梁会影响的，所以需要重置
        private void ResetTheAdsorption()
        {
            // Starts a drag on the owner entity first, and only then calls the auto-bind.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();//进行归正
        }

        /// <summary>
        /// 更新 辊道载货台 的滚筒
        /// </summary>
        /// <param name="t_RollerNum">新的滚筒数量</param>
        /// <param name="t_rollerStartPos">滚筒变换位置的起点（以本地位置为判断） </param>
        private void UpdateTheRollerNum(int t_RollerNum, Vector3 t_rollerStartPos)
        {
            // Roller i is centred at start + (i + 0.5) * spacing along local z, so with a start of
            // -L/2 the rollers fill the length from one end in 0.16 steps. Child 0 is the
            // prototype for new rollers and is never pushed back, so at least one roller remains
            // even for a count of 0.
            Transform t_primitiveObj;

            // 更新滚筒数量 （增加—— 就行实例化， 减少 ——就行回收、删除）
            if (t_Rollers.childCount < t_RollerNum)
            {
                //增加滚筒数量

                // 取出滚筒--单个样体
                t_primitiveObj = t_Rollers.GetChild(0);
                //已经存在的滚筒位置变换
                int i;

                // Existing rollers are repositioned first, because the start offset changes with
                // the length.
                for (i = 0; i < t_Rollers.childCount; i++)
                {
                    //滚筒的本地化位置
                    t_Rollers.GetChild(i).localPosition = t_rollerStartPos + (i + 0.5f) * t_RollerSpacing * Vector3.forward;
                }


                // 实例化 新滚筒对象，并 变换本地坐标
                Transform t_newObj;
                for (; i < t_RollerNum; i++)
                {
                    // New rollers are cloned from child 0 under the roller group and registered
                    // with the entity's transform component through Call_AddTheNewChildObj.
                    t_newObj = Singleton<PoolsManager>.Instance.GetObjByInstantiate(t_primitiveObj.name, t_primitiveObj, t_Rollers);

                    // 滚筒的本地化位置
                    t_newObj.localPosition = t_rollerStartPos + (i + 0.5f) * t_RollerSpacing * Vector3.forward;

                    // 将新增滚筒登记到实体组件中
                    _selfTransC.Call_AddTheNewChildObj(t_newObj);
                }
            }
            else
            {
                //减少滚筒数量

                //已经存在的滚筒位置变换
                int i = 0;
                // Equal counts also land in this branch: every roller is repositioned and none is
                // removed.
                for (; i < t_RollerNum; i++)
                {
                    // 滚筒的本地化位置
                    t_Rollers.GetChild(i).localPosition = t_rollerStartPos + (i + 0.5f) * t_RollerSpacing * Vector3.forward;
                }


                // 回收 过量的滚筒
                i = t_Rollers.childCount - 1;
                // Walks down from the last child, so the lower indices still to visit stay valid
                // if pushing a roller detaches it. The bound of 1 keeps the prototype. Example: 18
                // children and a target of 12 push children 17 down to 12.
                for (; i >= Mathf.Max(t_RollerNum, 1); i--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(t_Rollers.GetChild(i));
                }
            }
        }

        /// <summary>
        /// 链式载货台模式的长度变化 （框架长度、横梁位置变化）
        /// </summary>
        private void UpdateTheChainLength(float t_changeValue, float t_changeScale)
        {
            // 框架长度变化
            UpdateLengthOfFramework(t_changeValue, t_changeScale);


            // 横梁变位变化
            Vector3 t_newpos = t_ChainFrontBeam.localPosition;
            // The front beam moves forward and the rear beam back by the same amount as the
            // frame's end pieces, keeping the beams at the ends of the stretched frame.
            t_newpos.z += t_changeValue;
            t_ChainFrontBeam.localPosition = t_newpos;

            t_newpos = t_ChainRearBeam.localPosition;
            t_newpos.z -= t_changeValue;
            t_ChainRearBeam.localPosition = t_newpos;
        }

        /// <summary>
        /// 链式载货模式的宽度变化 （横梁宽度变化）
        /// </summary>
        /// <param name="t_changeValue">宽度变化值</param>
        /// <param name="t_changeScale">宽度变化比例</param>
        private void UpdateTheChainWidth(float t_changeValue, float t_changeScale)
        {
            // 横梁宽度变化
            UpdateWidthOfFramework(t_changeValue, t_changeScale);


            // 载货台横梁本身变化 （x为宽）
            Vector3 t_newscale = t_ChainFrontBeam.localScale;
            // Both beams receive the front beam's scale, so they always end with one shared scale.
            // A step of 0.5 on a beam at x scale 1 makes both 1.5.
            t_newscale.x += t_changeScale;

            t_ChainFrontBeam.localScale = t_newscale;
            t_ChainRearBeam.localScale = t_newscale;// 同步进行长度缩放
        }

        /// <summary>
        /// 辊式载货台模式的宽度变化 （横梁宽度变化）
        /// </summary>
        /// <param name="t_changeValue">宽度变化值</param>
        /// <param name="t_changeScale">宽度变化比例</param>
        private void UpdateTheRollerWidth(float t_changeValue, float t_changeScale)
        {
            // 横梁宽度变化
            UpdateWidthOfFramework(t_changeValue, t_changeScale);


            // 载货台滚筒本身变化 （x为宽）
            Vector3 t_newscale = t_Rollers.localScale;
            // Only the roller group's x scale changes here; the frame's sideways moves happen in
            // UpdateWidthOfFramework.
            t_newscale.x += t_changeScale;

            t_Rollers.localScale = t_newscale;
        }



        /// <summary>
        ///  改变 载货台的   端头位置、竖梁 的长度 ——  （用来控制框架的移动）
        /// </summary>
        /// <param name="t_changeValue">长度变化值</param>
        /// <param name="t_changeScale">长度变化比例</param>
        private void UpdateLengthOfFramework(float t_changeValue, float t_changeScale)
        {
            // 载货台横梁的变位改变
            Vector3 t_newpos = t_LoadingDock_F_L_BeamEdge.localPosition;
            // The front end pieces move +z and the rear ones -z by the full change value, and the
            // deck beams' z scale grows by the scale step. Callers pass half the length change as
            // the value and a beam-length-relative amount as the scale step.
            t_newpos.z += t_changeValue;
            t_LoadingDock_F_L_BeamEdge.localPosition = t_newpos;

            t_newpos = t_LoadingDock_F_R_BeamEdge.localPosition;
            t_newpos.z += t_changeValue;
            t_LoadingDock_F_R_BeamEdge.localPosition = t_newpos;

            t_newpos = t_LoadingDock_R_L_BeamEdge.localPosition;
            t_newpos.z -= t_changeValue;
            t_LoadingDock_R_L_BeamEdge.localPosition = t_newpos;

            t_newpos = t_LoadingDock_R_R_BeamEdge.localPosition;
            t_newpos.z -= t_changeValue;
            t_LoadingDock_R_R_BeamEdge.localPosition = t_newpos;

            //竖梁的长度改变 
            Vector3 t_newScale = t_LoadingDock_L_VertBeam.localScale;
            t_newScale.z += t_changeScale;
            t_LoadingDock_L_VertBeam.localScale = t_newScale;

            t_newScale = t_LoadingDock_R_VertBeam.localScale;
            t_newScale.z += t_changeScale;
            t_LoadingDock_R_VertBeam.localScale = t_newScale;
        }


        /// <summary>
        ///  改变 载货台 的宽度 ——  （用来控制框架的宽度变换）
        /// </summary>
        /// <param name="t_changeValue">宽度变化值</param>
        /// <param name="t_changeScale">宽度变化比例</param>
        private void UpdateWidthOfFramework(float t_changeValue, float t_changeScale)
        {
            // 横梁端头的位置变换
            Vector3 t_newpos;

            // 左侧
            t_newpos = t_LoadingDock_F_L_BeamEdge.localPosition;
            // Left-side parts move -x and right-side parts +x by the change value; the brackets
            // are not touched here.
            t_newpos.x -= t_changeValue;
            t_LoadingDock_F_L_BeamEdge.localPosition = t_newpos;

            t_newpos = t_LoadingDock_R_L_BeamEdge.localPosition;
            t_newpos.x -= t_changeValue;
            t_LoadingDock_R_L_BeamEdge.localPosition = t_newpos;

            // 竖梁变换
            t_newpos = t_LoadingDock_L_VertBeam.localPosition;
            t_newpos.x -= t_changeValue;
            t_LoadingDock_L_VertBeam.localPosition = t_newpos;//左侧位置变换



            // 右侧
            t_newpos = t_LoadingDock_F_R_BeamEdge.localPosition;
            t_newpos.x += t_changeValue;
            t_LoadingDock_F_R_BeamEdge.localPosition = t_newpos;

            t_newpos = t_LoadingDock_R_R_BeamEdge.localPosition;
            t_newpos.x += t_changeValue;
            t_LoadingDock_R_R_BeamEdge.localPosition = t_newpos;

            // 竖梁变换
            t_newpos = t_LoadingDock_R_VertBeam.localPosition;
            t_newpos.x += t_changeValue;
            t_LoadingDock_R_VertBeam.localPosition = t_newpos;//右侧位置变换
        }
        #endregion


        #region ==== 通用规则、计算的操作 （固态统一处理 方块模块）====

        /// <summary>
        /// 前部分模块 的改变长度变换的列表
        /// </summary>
        protected virtual void AddChangeLengthPart_Front()
        {
            // Front list: feet, legs, top corners, deck front end pieces, front brackets and the
            // front interface, plus the front chain beam on a chain deck. Null parts are dropped.
            AddObjToList(_length_Front_Objs, t_F_L_Foot);
            AddObjToList(_length_Front_Objs, t_F_R_Foot);

            AddObjToList(_length_Front_Objs, t_F_L_Leg);
            AddObjToList(_length_Front_Objs, t_F_R_Leg);

            AddObjToList(_length_Front_Objs, t_F_L_T_BeamEdge);
            AddObjToList(_length_Front_Objs, t_F_R_T_BeamEdge);

            AddObjToList(_length_Front_Objs, t_LoadingDock_F_L_BeamEdge);
            AddObjToList(_length_Front_Objs, t_LoadingDock_F_R_BeamEdge);

            AddObjToList(_length_Front_Objs, t_LoadingDock_F_L_Bracket);
            AddObjToList(_length_Front_Objs, t_LoadingDock_F_R_Bracket);

            AddObjToList(_length_Front_Objs, t_F_Interface);
            if (t_LoadingDock_Type == 0)
            {
                AddObjToList(_length_Front_Objs, t_ChainFrontBeam);
            }
        }

        /// <summary>
        ///  中间部分模块的 长度变化 的列表
        /// </summary>
        protected virtual void AddChangeLengthPart_Middle()
        {
            // The side beams, the side faces and both deck beams are stretched along z rather than
            // moved.
            AddObjToList(_length_Middle_Objs, t_L_B_VertBeam);
            AddObjToList(_length_Middle_Objs, t_L_T_VertBeam);
            AddObjToList(_length_Middle_Objs, t_L_C_VertBeam);


            AddObjToList(_length_Middle_Objs, t_R_B_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_T_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_C_VertBeam);

            AddObjToList(_length_Middle_Objs, t_LoadingDock_L_VertBeam);
            AddObjToList(_length_Middle_Objs, t_LoadingDock_R_VertBeam);
        }


        /// <summary>
        ///  后部分模块 的改变长度变换的列表
        /// </summary>
        protected virtual void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_L_Foot);
            AddObjToList(_length_Rear_Objs, t_R_R_Foot);

            AddObjToList(_length_Rear_Objs, t_R_L_Leg);
            AddObjToList(_length_Rear_Objs, t_R_R_Leg);

            AddObjToList(_length_Rear_Objs, t_R_L_T_BeamEdge);
            AddObjToList(_length_Rear_Objs, t_R_R_T_BeamEdge);

            AddObjToList(_length_Rear_Objs, t_LoadingDock_R_L_BeamEdge);
            AddObjToList(_length_Rear_Objs, t_LoadingDock_R_R_BeamEdge);

            AddObjToList(_length_Rear_Objs, t_LoadingDock_R_L_Bracket);
            AddObjToList(_length_Rear_Objs, t_LoadingDock_R_R_Bracket);

            AddObjToList(_length_Rear_Objs, t_R_Interface);
            if (t_LoadingDock_Type == 0)
            {
                AddObjToList(_length_Rear_Objs, t_ChainRearBeam);
            }
        }



        /// <summary>
        /// 变长时，统一处理的函数  ———— 核心：变换到同一个目标长度 ———— 就是控制左右  (当所有对应部分组件同步变形时 , 每个部分对应的方块特征也就统一了，也就达到全盘的变化)
        /// </summary>
        protected virtual bool ChangeLength(float t_newLength)
        {
            // 与原长相比，变了多少
            float t_detaLength = t_newLength - _sizeOfBeforeEdit.z;

            // Changes under 0.01 are ignored and the stored length is left as it is. Returning
            // false also makes Call_SetTheSizeOfEntity skip the adsorption step.
            if (Mathf.Abs(t_detaLength) < 0.01f)
            {
                return false;
            }


            // 一、形变前面组件
            int t_index = 0;

            // Worked example: recorded length 2.0, new length 3.0 and default beam length 2.0.
            // Front parts move +0.5 along z and rear parts -0.5. The deck collider z becomes 3.0,
            // both feet colliders grow by 1.0, and middle parts gain 0.5 in z scale.
            Vector3 t_newPos = Vector3.forward * (t_detaLength * 0.5f);

            // ---- （1）不压缩部分模块：位置变换
            for (; t_index < _length_Front_Objs.Count; t_index++)
            {
                _length_Front_Objs[t_index].localPosition += t_newPos;
            }

            t_index = 0;
            for (; t_index < _length_Rear_Objs.Count; t_index++)
            {
                _length_Rear_Objs[t_index].localPosition -= t_newPos;
            }

            // ---- 变换 载货台 框架的长度 - Collider box
            t_newPos = t_LoadingDockCollider.size;
            // The deck collider takes the new length as an absolute value, whereas the feet
            // colliders grow by the change.
            t_newPos.z = t_newLength;
            t_LoadingDockCollider.size = t_newPos;

            t_newPos = t_L_FeetCollider.size;
            t_newPos.z += t_detaLength;
            t_L_FeetCollider.size = t_newPos;

            // The right feet collider receives the left one's size, so both end up identical.
            t_R_FeetCollider.size = t_newPos;


            // ---- （2）压缩 横梁 & 支脚 单位变换（保持腿的不变, 竖梁横梁一起压缩）

            t_detaLength /= _defaultLengthOfVertBeam;//单位化

            t_newPos = Vector3.zero;

            t_newPos.z = t_detaLength;
            t_index = 0;
            for (; t_index < _length_Middle_Objs.Count; t_index++)
            {
                _length_Middle_Objs[t_index].localScale += t_newPos;
            }




            // 刷新 载货台 滚筒的数量 （竖梁、横梁 - 变换完成后）
            if (t_LoadingDock_Type == 1)
            {
                //计算出滚筒的数量
                int num = (int)(t_newLength / t_RollerSpacing);
                //滚筒的位置偏移量
                Vector3 t_Pos = Vector3.zero;
                // For a roller deck (type exactly 1) the rollers are laid out again over the new
                // length. With 3.0 that is (int)(3.0 / 0.16) = 18 rollers, starting from z = -1.5.
                t_Pos.z = -(t_newLength * 0.5f);

                UpdateTheRollerNum(num, t_Pos);
            }

            _sizeOfBeforeEdit.z = t_newLength;//记录变换后的长度



            return true;
        }







        /// <summary>
        /// 左右模块的 宽度变化 的列表 ———— 左侧
        /// </summary>
        protected virtual void AddChangeWidthPart_Left()
        {
            // Left list: the left corners, legs, side beams and side face, the left deck beam, end
            // pieces and brackets, and the left feet collider's transform. All of them shift -x on
            // a width change.
            AddObjToList(_width_Left_Objs, t_F_L_Foot);
            AddObjToList(_width_Left_Objs, t_F_L_Leg);
            AddObjToList(_width_Left_Objs, t_F_L_T_BeamEdge);

            AddObjToList(_width_Left_Objs, t_R_L_Foot);
            AddObjToList(_width_Left_Objs, t_R_L_Leg);
            AddObjToList(_width_Left_Objs, t_R_L_T_BeamEdge);

            AddObjToList(_width_Left_Objs, t_L_B_VertBeam);
            AddObjToList(_width_Left_Objs, t_L_T_VertBeam);
            AddObjToList(_width_Left_Objs, t_L_C_VertBeam);


            AddObjToList(_width_Left_Objs, t_LoadingDock_L_VertBeam);

            AddObjToList(_width_Left_Objs, t_LoadingDock_F_L_BeamEdge);
            AddObjToList(_width_Left_Objs, t_LoadingDock_R_L_BeamEdge);

            AddObjToList(_width_Left_Objs, t_LoadingDock_R_L_Bracket);
            AddObjToList(_width_Left_Objs, t_LoadingDock_F_L_Bracket);

            AddObjToList(_width_Left_Objs, t_L_FeetCollider.transform);
        }

        /// <summary>
        /// 左右模块的 宽度变化 的列表 ———— 中间过度（横梁）
        /// </summary>
        protected virtual void AddChangeWidthPart_Middle()
        {
            // The middle width list holds the deck-specific part: the rear then the front chain
            // beam, or the roller group.
            if (t_LoadingDock_Type == 0)
            {
                // 链
                AddObjToList(_width_Middle_Objs, t_ChainRearBeam);
                AddObjToList(_width_Middle_Objs, t_ChainFrontBeam);
            }
            else
            {
                // 辊
                AddObjToList(_width_Middle_Objs, t_Rollers);
            }
        }
        /// <summary>
        /// 左右模块的 宽度变化 的列表 ———— 右侧
        /// </summary>
        protected virtual void AddChangeWidthPart_Right()
        {
            AddObjToList(_width_Right_Objs, t_F_R_Foot);
            AddObjToList(_width_Right_Objs, t_F_R_Leg);
            AddObjToList(_width_Right_Objs, t_F_R_T_BeamEdge);

            AddObjToList(_width_Right_Objs, t_R_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_R_Leg);
            AddObjToList(_width_Right_Objs, t_R_R_T_BeamEdge);

            AddObjToList(_width_Right_Objs, t_R_B_VertBeam);
            AddObjToList(_width_Right_Objs, t_R_T_VertBeam);
            AddObjToList(_width_Right_Objs, t_R_C_VertBeam);


            AddObjToList(_width_Right_Objs, t_LoadingDock_R_VertBeam);

            AddObjToList(_width_Right_Objs, t_LoadingDock_F_R_BeamEdge);
            AddObjToList(_width_Right_Objs, t_LoadingDock_R_R_BeamEdge);

            AddObjToList(_width_Right_Objs, t_LoadingDock_R_R_Bracket);
            AddObjToList(_width_Right_Objs, t_LoadingDock_F_R_Bracket);

            AddObjToList(_width_Right_Objs, t_R_FeetCollider.transform);
        }


        /// <summary>
        /// 变宽时的单模式处理  ———— 水平不动 、 水平移动， 共用一个 控制逻辑
        /// </summary>
        protected virtual bool ChangeWidth(float t_newWidth)
        {
            // 与原长相比，变了多少
            float t_detaWidth = t_newWidth - _sizeOfBeforeEdit.x;


            // Same 0.01 threshold as for length. Example: recorded width 1.0 and new width 1.5 on
            // a chain deck. Right parts move +0.25 along x and left parts -0.25, the deck collider
            // x grows by 0.5, and middle entries gain 0.5 / 1.054, about 0.474, in x scale.
            if (Mathf.Abs(t_detaWidth) < 0.01f)
            {
                return false;
            }

            // 形变 右侧 组件
            int t_index = 0;

            // 获取相对位置的 偏移前端点
            Vector3 t_newPos = Vector3.right * (t_detaWidth * 0.5f);

            // ---- （1）不压缩部分模块：位置变换
            for (; t_index < _width_Right_Objs.Count; t_index++)
            {
                _width_Right_Objs[t_index].localPosition += t_newPos;
            }

            t_index = 0;
            for (; t_index < _width_Left_Objs.Count; t_index++)
            {
                _width_Left_Objs[t_index].localPosition -= t_newPos;
            }

            // The feet colliders are not resized for width; their transforms are in the left and
            // right lists and are only moved.
            t_newPos = t_LoadingDockCollider.size;
            t_newPos.x += t_detaWidth;
            t_LoadingDockCollider.size = t_newPos;


            // ---- （2）压缩 横梁 & 脚掌 单位变换（保持腿的不变, 竖梁横梁一起压缩）
            t_detaWidth /= _defaultWidthOfHorBar;//  单位化 形变的宽度大小

            t_newPos = Vector3.zero;
            t_newPos.x = t_detaWidth;

            t_index = 0;
            for (; t_index < _width_Middle_Objs.Count; t_index++)
            {
                _width_Middle_Objs[t_index].localScale += t_newPos;
            }

            _sizeOfBeforeEdit.x = t_newWidth;//记录变换后的长度


            return true;

        }




        /// <summary>
        /// 前后模块的 高度变化 的列表 ———— 顶部
        /// </summary>
        protected virtual void AddChangeHeightPart_Top()
        {
            // Top list: both interfaces, the upper corners and the upper side beams, plus the
            // conveying-direction part when the entity's move direction value is 1.
            AddObjToList(_height_Top_Objs, t_F_Interface);
            AddObjToList(_height_Top_Objs, t_R_Interface);
            AddObjToList(_height_Top_Objs, t_F_L_T_BeamEdge);
            AddObjToList(_height_Top_Objs, t_R_L_T_BeamEdge);

            AddObjToList(_height_Top_Objs, t_F_R_T_BeamEdge);
            AddObjToList(_height_Top_Objs, t_R_R_T_BeamEdge);

            AddObjToList(_height_Top_Objs, t_L_T_VertBeam);
            AddObjToList(_height_Top_Objs, t_R_T_VertBeam);
            if (_selfTransC.IsHadTheMoveDir == 1)
            {
                AddObjToList(_height_Top_Objs, t_ConveyingDir);
            }
        }

        /// <summary>
        ///  前后模块的 高度变化 的列表 ———— 中间（竖梁）
        /// </summary>
        protected virtual void AddChangeHeightPart_Middle()
        {
            // The legs and side faces stretch along y.
            AddObjToList(_height_Middle_Objs, t_F_L_Leg);
            AddObjToList(_height_Middle_Objs, t_F_R_Leg);
            AddObjToList(_height_Middle_Objs, t_R_L_Leg);
            AddObjToList(_height_Middle_Objs, t_R_R_Leg);

            AddObjToList(_height_Middle_Objs, t_L_C_VertBeam);
            AddObjToList(_height_Middle_Objs, t_R_C_VertBeam);
        }

        /// <summary>
        ///  前后模块的 高度变化 的列表 ———— 底部
        /// </summary>
        protected virtual void AddChangeHeightPart_Botton()
        {
            // The feet and lower side beams are moved down.
            AddObjToList(_height_Botton_Objs, t_F_L_Foot);
            AddObjToList(_height_Botton_Objs, t_R_L_Foot);
            AddObjToList(_height_Botton_Objs, t_F_R_Foot);
            AddObjToList(_height_Botton_Objs, t_R_R_Foot);

            AddObjToList(_height_Botton_Objs, t_L_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_VertBeam);
        }



        /// <summary>
        /// 变高时的单模式处理  ———— 水平不动 、 水平移动， 共用一个 控制逻辑
        /// </summary>
        protected virtual bool ChangeHeight(float t_newHeight)
        {
            // 与原长相比，变了多少
            float t_detaHeight = t_newHeight - _sizeOfBeforeEdit.y;//原长的高度


            // Example: recorded height 1.0, new height 1.4 and leg height 0.8. Top parts move +0.2
            // in local y and bottom parts -0.2, and the model root moves up 0.2 along its own up
            // axis. Both feet colliders gain 0.4 in y, and middle parts gain 0.5 in y scale.
            if (Mathf.Abs(t_detaHeight) < 0.01f)
            {
                return false;
            }


            int t_index = 0;


            // 获得 模型 根结点
            Transform t_rootModels = _selfTransC.Owner.ModelTrans;

            // 获取相对位置的 偏移前端点
            Vector3 t_newPos = Vector3.up * (t_detaHeight * 0.5f);

            // ---- （1）不压缩部分模块：位置变换
            for (; t_index < _height_Top_Objs.Count; t_index++)
            {
                _height_Top_Objs[t_index].localPosition += t_newPos;
            }

            t_index = 0;
            for (; t_index < _height_Botton_Objs.Count; t_index++)
            {
                _height_Botton_Objs[t_index].localPosition -= t_newPos;
            }

            // ---- （1.5）同时应该移动一下模型, 下移动模型根节点 子物体就所有往下移动
            t_newPos = t_rootModels.up * (t_detaHeight * 0.5f);
            // The root moves along its world up vector, not along local y. With an upright root,
            // the bottom parts' -0.2 and the root's +0.2 cancel, so the feet keep their height
            // while the top rises by the whole 0.4.
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_newPos);


            // 变换 支脚 的高  -  Collider box
            t_newPos = t_L_FeetCollider.size;
            t_newPos.y += t_detaHeight;

            t_L_FeetCollider.size = t_newPos;
            // Both feet colliders get the left one's updated size.
            t_R_FeetCollider.size = t_newPos;


            // ---- （2）压缩 腿 单位变换（保持腿的不变）
            t_detaHeight /= _defaultHighOfLeg;//单位化, 以 腿的高度为单位

            t_newPos = Vector3.zero;
            t_newPos.y = t_detaHeight;

            t_index = 0;
            for (; t_index < _height_Middle_Objs.Count; t_index++)
            {
                _height_Middle_Objs[t_index].localScale += t_newPos;
            }

            _sizeOfBeforeEdit.y = t_newHeight;//记录变换后的长度

            return true;
        }


        #endregion

        /// <summary>
        /// Skips null references and reports whether the part was added, so optional parts can be
        /// passed in without a check at each call.
        /// </summary>
        private bool AddObjToList(System.Collections.Generic.List<Transform> t_models, Transform t_obj)
        {
            if (t_obj == null)
            {
                return false;
            }
            t_models.Add(t_obj);
            return true;
        }

    }

}
