/*
 * Resizes a telescopic conveyor by shifting its end parts and stretching its middle parts,
 * measured against the size captured when editing starts. InitThisFuncs rebuilds nine part groups,
 * a positive end, a negative end and a middle for each axis. It resolves parts under the model
 * root, then runs the Add* methods in a fixed order. Call_SetTheSizeOfEntity applies width, height
 * and length in turn. Each Change method shifts the end groups by half the difference in opposite
 * directions and adds the difference over the default size to the middle scale.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 伸缩皮带机
    /// </summary>
    public class TelescopicPlatesMachine_Def : BaseDeformation
    {
        /// <summary>
        /// Fetched once at initialisation and used only to rebind neighbours after a length change.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;

        /// <summary>
        /// For each axis, the positive-end group (front, right, top) shifts one way and the
        /// negative-end group (rear, left, bottom) the other, while the middle group is scaled.
        /// Subclasses fill these same lists.
        /// </summary>
        protected List<Transform> _length_Front_Objs;             //记录前轨迹
        protected List<Transform> _length_Middle_Objs;            //记录中间轨迹
        protected List<Transform> _length_Rear_Objs;              //记录后轨迹

        protected List<Transform> _width_Left_Objs;               //记录左轨迹
        protected List<Transform> _width_Middle_Objs;             //记录中间轨迹
        protected List<Transform> _width_Right_Objs;              //记录右轨迹

        protected List<Transform> _height_Top_Objs;               //记录上轨迹
        protected List<Transform> _height_Middle_Objs;            //记录中间轨迹
        protected List<Transform> _height_Botton_Objs;            //记录下轨迹

        protected Transform t_R_L_VertBeam;  //后左竖梁
        protected Transform t_R_R_VertBeam;  //后右竖梁
        protected Transform t_R_EndEdge;     //后端头
        protected Transform t_C_L_VertBeam;  //中左竖梁
        protected Transform t_C_R_VertBeam;  //中右竖梁
        protected Transform t_C_Plates;      //中皮带
        protected Transform t_F_L_VertBeam;  //前左竖梁
        protected Transform t_F_R_VertBeam;  //前右竖梁
        protected Transform t_F_EndEdge;     //前端头
        protected BoxCollider t_boxCollider; //碰撞盒
        protected Transform t_L_Leg;
        protected Transform t_R_Leg;
        protected Transform t_L_Foot;
        protected Transform t_R_Foot;
        protected Transform t_InterfaceRoot;      //两端接口物件的父物件（固定不变）
        protected Transform t_R_Interface;        //后端接口物件
        protected Transform t_ConveyingDir;       //输送方向标记物件
        /// <summary>
        /// The three defaults divide each size difference to give a scale step. They must be set
        /// through SetTheDeformationPartsLength before any resize, and a zero default gives an
        /// infinite scale.
        /// </summary>
        protected float _defaultLengthOfPlates;     //皮带部分的默认长度
        protected float _defaultWidthOfPlates;      //皮带部分的默认宽
        protected float _defaultHighOfLeg;          //支架部分默认的高度
        /// <summary>
        /// Updated per axis only when that axis actually changes, so each resize measures its
        /// difference from the last size that was applied.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;          //匹配形变工具的大小。

        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
        }

        /// <summary>
        /// 当成为了任务目标时，需要做一些变化
        /// </summary>
        /// <param name="t_transC"></param>
        /// <returns></returns>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);

            // Must run before Call_SetTheSizeOfEntity, since every Change method measures against
            // this snapshot. The base result is ignored and entry always reports success.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();
            return true;
        }
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // These values are only stored here; ChangeLength, ChangeWidth and ChangeHeight read
            // them as divisors.
            _defaultLengthOfPlates = t_length;
            _defaultHighOfLeg = t_height;
            _defaultWidthOfPlates = t_width;
        }
        /// <summary>
        /// 设置伸缩皮带机的大小
        /// </summary>
        /// <param name="t_newsize"></param>
        /// <returns></returns>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            // The base result is not checked, and this method returns true even when no axis
            // changed.
            base.Call_SetTheSizeOfEntity(t_newsize);

            // Width and height are applied first, and only a length change triggers the adsorption
            // refresh.
            ChangeWidth(t_newsize.x);
            ChangeHeight(t_newsize.y);

            if (ChangeLength(t_newsize.z))
                //修改了长度，需要刷新吸附列表
                ResetTheAdsorption();


            // The collider always takes the full requested size, even on axes whose change fell
            // below the threshold.
            t_boxCollider.size = t_newsize;
            Vector3 t_center = Vector3.zero;
            // Centring at -h/2 hangs the box below the interface root: a height of 0.8 gives a
            // centre y of -0.4, so the box spans 0 to -0.8 locally.
            t_center.y = -t_newsize.y * 0.5f;
            t_boxCollider.center = t_center;
            return true;
        }
        /// <summary>
        /// 初始化形变功能
        /// </summary>
        protected override void InitThisFuncs()
        {
            // The part groups are rebuilt before the base initialisation runs.
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }

        /// <summary>
        /// 重置形变部件的列表
        /// </summary>
        protected virtual void ResetTheDeformationPartsList()
        {
            // Only the front length list is tested, so an InitializedThePartList override must
            // create all nine lists or the Clear calls below fail.
            if (_length_Front_Objs == null)
            {
                //内存中没有这些列表，就初始化
                InitializedThePartList();
            }
            else
            {
                // Clearing before refilling keeps a repeated initialisation from adding each part
                // twice.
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

            //调整零部件，并且获取部件
            GetTheModelParts(_selfTransC.Owner.ModelTrans);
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
        /// 对部件列表初始化
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(3);
            _length_Middle_Objs = new List<Transform>(3);
            _length_Rear_Objs = new List<Transform>(8);
            _width_Left_Objs = new List<Transform>(5);
            _width_Middle_Objs = new List<Transform>(3);
            _width_Right_Objs = new List<Transform>(5);
            _height_Top_Objs = new List<Transform>(11);
            _height_Middle_Objs = new List<Transform>(2);
            _height_Botton_Objs = new List<Transform>(2);
        }
        protected virtual void GetTheModelParts(Transform t_transformRoot)
        {
            // The interface root comes from the owner's model rather than the argument. Its child
            // 0 is the rear interface, and child 1 is used by the front length and top height
            // groups.
            t_InterfaceRoot = _selfTransC.Owner.ModelTrans.Find("接口");
            t_R_Interface = t_InterfaceRoot.GetChild(0);
            // When the entity has a move direction, the marker is taken as the root's last child;
            // otherwise it stays null and is still passed to the top height group.
            if (_selfTransC.IsHadTheMoveDir == 0) t_ConveyingDir = null;
            else t_ConveyingDir = t_transformRoot.GetChild(t_transformRoot.childCount - 1);
            t_R_L_VertBeam = t_transformRoot.Find("后左竖梁");
            t_R_R_VertBeam = t_transformRoot.Find("后右竖梁");
            t_R_EndEdge = t_transformRoot.Find("后端头");
            t_C_L_VertBeam = t_transformRoot.Find("中左竖梁");
            t_C_R_VertBeam = t_transformRoot.Find("中右竖梁");
            t_C_Plates = t_transformRoot.Find("中皮带");
            t_F_L_VertBeam = t_transformRoot.Find("前左竖梁");
            t_F_R_VertBeam = t_transformRoot.Find("前右竖梁");
            t_F_EndEdge = t_transformRoot.Find("前端头");
            t_L_Leg = t_transformRoot.Find("左腿");
            t_R_Leg = t_transformRoot.Find("右腿");
            t_L_Foot = t_transformRoot.Find("左脚");
            t_R_Foot = t_transformRoot.Find("右脚");
            // The collider resized in Call_SetTheSizeOfEntity sits on the interface root.
            t_boxCollider = t_InterfaceRoot.GetComponent<BoxCollider>();
        }
        /// <summary>
        /// 重置吸附列表
        /// </summary>
        protected void ResetTheAdsorption()
        {
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);     //模拟开始拖拽物件，以询问吸附物件
            _adsorptionSystem.Call_OnAutoBind();     //自动绑定附近的吸附目标
        }
        /// <summary>
        /// 将前端联动组件放入列表
        /// </summary>
        protected virtual void AddChangeLengthPart_Front()
        {
            AddObjToList(_length_Front_Objs, t_F_EndEdge);
            AddObjToList(_length_Front_Objs, t_F_L_VertBeam);
            AddObjToList(_length_Front_Objs, t_F_R_VertBeam);
            AddObjToList(_length_Front_Objs, t_InterfaceRoot.GetChild(1));
        }
        /// <summary>
        /// 将中部联动组件放入列表
        /// </summary>
        protected virtual void AddChangeLengthPart_Middle()
        {
            AddObjToList(_length_Middle_Objs, t_C_Plates);
            AddObjToList(_length_Middle_Objs, t_C_L_VertBeam);
            AddObjToList(_length_Middle_Objs, t_C_R_VertBeam);
        }
        /// <summary>
        /// 将后端联动组件放入列表
        /// </summary>
        protected virtual void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_EndEdge);
            AddObjToList(_length_Rear_Objs, t_R_L_VertBeam);
            AddObjToList(_length_Rear_Objs, t_R_R_VertBeam);
            // Legs and feet are in the rear group, so they stay under the rear end and move with
            // it as the length changes.
            AddObjToList(_length_Rear_Objs, t_L_Foot);
            AddObjToList(_length_Rear_Objs, t_R_Foot);
            AddObjToList(_length_Rear_Objs, t_L_Leg);
            AddObjToList(_length_Rear_Objs, t_R_Leg);
            AddObjToList(_length_Rear_Objs, t_R_Interface);
        }
        /// <summary>
        /// 改变传送带的长度
        /// </summary>
        /// <param name="t_newLength">新的长度</param>
        /// <returns></returns>
        protected virtual bool ChangeLength(float t_newLength)
        {
            float deltaX = t_newLength - _sizeOfBeforeEdit.z;
            // A rejected change leaves _sizeOfBeforeEdit untouched, so several small steps add up
            // until together they pass 10 mm.
            if (Mathf.Abs(deltaX) < 0.010f) return false;           //差值小于10毫米，就不需要修改传送带

            int i = 0;
            Vector3 t_deltav;
            //正方向上的物件只负责移动
            t_deltav = Vector3.forward * (deltaX * 0.5f);
            for (i = 0; i < _length_Front_Objs.Count; i++)
            {
                _length_Front_Objs[i].localPosition += t_deltav;
            }
            for (i = 0; i < _length_Rear_Objs.Count; i++)
            {
                _length_Rear_Objs[i].localPosition -= t_deltav;
            }
            //长度需要调整的物件

            deltaX = deltaX / _defaultLengthOfPlates;
            t_deltav = Vector3.zero;
            t_deltav.z = deltaX;
            for (i = 0; i < _length_Middle_Objs.Count; i++)
            {
                // Scale is added to rather than set, so it stays right only while
                // _sizeOfBeforeEdit matches the model's actual size.
                _length_Middle_Objs[i].localScale += t_deltav;
            }
            //  记录长度变化后的值
            _sizeOfBeforeEdit.z = t_newLength;
            return true;
        }
        /// <summary>
        /// 将左部联动组件放入列表
        /// </summary>
        protected virtual void AddChangeWidthPart_Left()
        {
            AddObjToList(_width_Left_Objs, t_R_L_VertBeam);
            AddObjToList(_width_Left_Objs, t_C_L_VertBeam);
            AddObjToList(_width_Left_Objs, t_F_L_VertBeam);
            AddObjToList(_width_Left_Objs, t_L_Foot);
            AddObjToList(_width_Left_Objs, t_L_Leg);
        }
        /// <summary>
        /// 将中部联动组件放入列表
        /// </summary>
        protected virtual void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, t_F_EndEdge);
            AddObjToList(_width_Middle_Objs, t_C_Plates);
            AddObjToList(_width_Middle_Objs, t_R_EndEdge);
        }
        /// <summary>
        /// 将右部联动组件放入列表
        /// </summary>
        protected virtual void AddChangeWidthPart_Right()
        {
            AddObjToList(_width_Right_Objs, t_R_R_VertBeam);
            AddObjToList(_width_Right_Objs, t_C_R_VertBeam);
            AddObjToList(_width_Right_Objs, t_F_R_VertBeam);
            AddObjToList(_width_Right_Objs, t_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_Leg);
        }
        /// <summary>
        /// 改变传送带的宽度
        /// </summary>
        /// <param name="t_newWidth">新的宽度</param>
        /// <returns></returns>
        protected virtual bool ChangeWidth(float t_newWidth)
        {
            //计算宽度变化值
            float deltaX = t_newWidth - _sizeOfBeforeEdit.x;
            if (Mathf.Abs(deltaX) < 0.010f) return false;           //差值小于10毫米，就不需要修改宽度

            //按照方向进行移动
            int i = 0;
            Vector3 t_deltaV;


            //正方向上的物件只移动
            t_deltaV = Vector3.right * (deltaX * 0.5f);
            for (i = 0; i < _width_Right_Objs.Count; i++)
            {
                _width_Right_Objs[i].localPosition += t_deltaV;
            }
            for (i = 0; i < _width_Left_Objs.Count; i++)
            {
                _width_Left_Objs[i].localPosition -= t_deltaV;
            }

            //同时调整宽度

            deltaX = deltaX / _defaultWidthOfPlates;
            // Same relative step as for length, using the default plate width as the divisor.
            t_deltaV = Vector3.zero;
            t_deltaV.x = deltaX;
            for (i = 0; i < _width_Middle_Objs.Count; i++)
            {
                _width_Middle_Objs[i].localScale += t_deltaV;
            }

            //在最后记录宽度变化后的值
            _sizeOfBeforeEdit.x = t_newWidth;

            return true;

        }
        /// <summary>
        /// 将高端联动组件放入列表
        /// </summary>
        protected virtual void AddChangeHeightPart_Top()
        {
            AddObjToList(_height_Top_Objs, t_F_L_VertBeam);
            AddObjToList(_height_Top_Objs, t_F_R_VertBeam);
            AddObjToList(_height_Top_Objs, t_F_EndEdge);
            AddObjToList(_height_Top_Objs, t_C_L_VertBeam);
            AddObjToList(_height_Top_Objs, t_C_R_VertBeam);
            AddObjToList(_height_Top_Objs, t_C_Plates);
            AddObjToList(_height_Top_Objs, t_R_L_VertBeam);
            AddObjToList(_height_Top_Objs, t_R_R_VertBeam);
            AddObjToList(_height_Top_Objs, t_R_EndEdge);
            AddObjToList(_height_Top_Objs, t_R_Interface);
            AddObjToList(_height_Top_Objs, t_InterfaceRoot.GetChild(1));
            AddObjToList(_height_Top_Objs, t_ConveyingDir);
        }
        /// <summary>
        /// 将中端联动组件放入列表
        /// </summary>
        protected virtual void AddChangeHeightPart_Middle()
        {
            // Only the legs stretch vertically; the feet just move with the bottom group.
            AddObjToList(_height_Middle_Objs, t_L_Leg);
            AddObjToList(_height_Middle_Objs, t_R_Leg);
        }
        /// <summary>
        /// 将低端联动组件放入列表
        /// </summary>
        protected virtual void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, t_L_Foot);
            AddObjToList(_height_Botton_Objs, t_R_Foot);
        }
        /// <summary>
        /// 改变传送带的高度
        /// </summary>
        /// <param name="t_newHeight">新的高度</param>
        /// <returns></returns>
        protected virtual bool ChangeHeight(float t_newHeight)
        {
            //计算高度变化值
            float deltaY = t_newHeight - _sizeOfBeforeEdit.y;
            if (Mathf.Abs(deltaY) < 0.010f) return false;           //差值小于10毫米，就不需要修改高度

            //按照方向进行移动
            int i = 0;
            //使本物件上移，形成自身向下依附的现象，完成高度调整的工作
            Transform t_modelTrans = _selfTransC.Owner.ModelTrans;


            Vector3 t_deltaV;
            //正方向上的物件只负责移动，同时要在最后移动本物件
            t_deltaV = Vector3.up * (deltaY * 0.5f);
            // Top parts rise by half the difference and bottom parts drop by half.
            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                _height_Top_Objs[i].localPosition += t_deltaV;
            }
            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                _height_Botton_Objs[i].localPosition -= t_deltaV;
            }
            // Uses the model's world-space up axis. Raising the model by the same half step
            // offsets the bottom group's drop, so the feet keep their height while the top gains
            // the full difference.
            t_deltaV = t_modelTrans.up * (deltaY * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_deltaV);


            // Legs scale in y by the difference over the default leg height; for example, 0.3
            // higher with a default of 0.6 adds 0.5.
            deltaY = deltaY / _defaultHighOfLeg;
            t_deltaV = Vector3.zero;
            t_deltaV.y = deltaY;
            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                _height_Middle_Objs[i].localScale += t_deltaV;
            }
            //记录高度差
            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }

    }
}
