/*
 * Resizes a box-platform model by moving and scaling its child parts rather than scaling the whole
 * entity. OnEnterTheFuncs records the model's current size. Each later Call_SetTheSizeOfEntity
 * then compares the requested size with that record, one axis at a time. For each axis the parts
 * sit in three lists: the two end lists shift apart or together by half the change, and the middle
 * list is scaled by the change divided by a default part length given through
 * SetTheDeformationPartsLength. ResetTheDeformationPartsList fills the lists through virtual Add
 * methods that subclasses override to append or replace parts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class BoxPlatformMachine_Def : BaseDeformation
    {
        /// <summary>
        /// Set in OnInitialized and used by ResetTheAdsorption to rebind the entity after its shape
        /// changes.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;
        /// <summary>
        /// One transform may sit in several lists: t_Body is in all three middle lists, and each
        /// foot is in a length list, a width list and the height bottom list.
        /// </summary>
        protected List<Transform> _length_Front_Objs;
        protected List<Transform> _length_Middle_Objs;
        protected List<Transform> _length_Rear_Objs;
        protected List<Transform> _width_Left_Objs;
        protected List<Transform> _width_Middle_Objs;
        protected List<Transform> _width_Right_Objs;
        protected List<Transform> _height_Top_Objs;
        protected List<Transform> _height_Middle_Objs;
        protected List<Transform> _height_Botton_Objs;

        //部件
        protected Transform t_Body;
        protected Transform t_F_L_Foot;
        protected Transform t_F_R_Foot;
        protected Transform t_R_L_Foot;
        protected Transform t_R_R_Foot;
        protected Transform t_InterfaceRoot;
        protected Transform t_B_Interface;
        protected Transform t_F_Interface;
        protected Transform t_ConveyingDir;

        /// <summary>
        /// The size last applied on each axis. A component is overwritten only when its Change
        /// method accepts a change, so the next request is measured from here.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;
        /// <summary>
        /// These divisors turn a size change into a scale change: height uses the leg value, length
        /// the vertical beam value and width the horizontal bar value. They must be nonzero and set
        /// before any resize.
        /// </summary>
        protected float _defaultHighOfLeg;
        protected float _defaultLengthOfVertBeam;
        protected float _defaultWidthOfHorBar;

        #region 基础变形功能
        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
        }
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            // Becomes the baseline that every Change method subtracts from the requested size.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();
            return true;
        }
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // Only stores the values and resizes nothing. Example: with height 0.8, a 0.4 height
            // increase adds 0.5 to the y scale of the middle parts.
            _defaultHighOfLeg = t_height;
            _defaultLengthOfVertBeam = t_length;
            _defaultWidthOfHorBar = t_width;
        }
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);
            ChangeWidth(t_newsize.x);
            bool t_changed = ChangeLength(t_newsize.z);
            t_changed |= ChangeHeight(t_newsize.y);
            // ResetTheAdsorption runs at most once, after all axes are applied, so rebinding sees
            // the final shape.
            if (t_changed)
            {
                ResetTheAdsorption();
            }
            return true;
        }

        protected override void InitThisFuncs()
        {
            // The part lists are rebuilt from the current model before the base initialization
            // runs.
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }
        #endregion

        #region 添加部件
        /// <summary>
        /// 获取部件
        /// </summary>
        protected virtual void ResetTheDeformationPartsList()
        {
            // A null front-length list is taken to mean all nine lists are unallocated. Later
            // calls clear and refill the lists, so repeated initialization does not stack
            // duplicates.
            if (_length_Front_Objs == null)
            {
                InitializedThePartList();
            }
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

            // The lookup must come before the Add calls, because they read the transform fields it
            // sets.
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
        /// <summary> 初始化部件列表
        /// LengthPart - 3 1 3   WidthPart - 2 1 2   HeightPart - 2 1 4
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            // The capacities only preallocate; a list grows if a subclass adds more parts.
            _length_Front_Objs = new List<Transform>(3);
            _length_Middle_Objs = new List<Transform>(1);
            _length_Rear_Objs = new List<Transform>(3);

            _width_Left_Objs = new List<Transform>(2);
            _width_Middle_Objs = new List<Transform>(1);
            _width_Right_Objs = new List<Transform>(2);

            _height_Top_Objs = new List<Transform>(2);
            _height_Middle_Objs = new List<Transform>(1);
            _height_Botton_Objs = new List<Transform>(4);
        }
        /// <summary>
        /// 寻找模型的各个零件
        /// </summary>
        protected virtual void GetTheModelParts(Transform t_transformRoot)
        {
            // The root needs a child named "接口" with at least two children. Index 0 becomes
            // t_B_Interface, which moves with the rear length parts, and index 1 becomes
            // t_F_Interface, which moves with the front parts.
            t_InterfaceRoot = t_transformRoot.Find("接口");
            t_B_Interface = t_InterfaceRoot.GetChild(0);
            t_F_Interface = t_InterfaceRoot.GetChild(1);
            // When IsHadTheMoveDir is zero there is no direction marker. Otherwise the root's last
            // child is taken, so the direction marker must stay the final child.
            if (_selfTransC.IsHadTheMoveDir == 0)
            {
                t_ConveyingDir = null;
            }
            else
            {
                //输送方向在最后
                t_ConveyingDir = t_transformRoot.GetChild(t_transformRoot.childCount - 1);
            }

            t_F_L_Foot = t_transformRoot.Find("前左脚");
            t_F_R_Foot = t_transformRoot.Find("前右脚");
            t_R_L_Foot = t_transformRoot.Find("后左脚");
            t_R_R_Foot = t_transformRoot.Find("后右脚");
            t_Body = t_transformRoot.Find("主体");
        }
        /// <summary>
        /// Needs _adsorptionSystem from OnInitialized. The owner is first put into drag-move state,
        /// and auto binding runs after that.
        /// </summary>
        protected void ResetTheAdsorption()
        {
            //防止吸附关系错乱
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }
        #endregion

        #region 长
        //各部位参数
        protected virtual void AddChangeLengthPart_Front()
        {
            AddObjToList(_length_Front_Objs, t_F_L_Foot);
            AddObjToList(_length_Front_Objs, t_F_R_Foot);
            AddObjToList(_length_Front_Objs, t_F_Interface);
        }
        protected virtual void AddChangeLengthPart_Middle()
        {
            AddObjToList(_length_Middle_Objs, t_Body);
        }
        protected virtual void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_L_Foot);
            AddObjToList(_length_Rear_Objs, t_R_R_Foot);
            AddObjToList(_length_Rear_Objs, t_B_Interface);
        }
        protected virtual bool ChangeLength(float t_newLength)
        {
            // Example: stored z is 2.0 and the request is 3.0, so the offset is 1.0. Front parts
            // move +0.5 on local z and rear parts move -0.5. With _defaultLengthOfVertBeam at 2.0
            // the middle z scale grows by 0.5, and stored z becomes 3.0. A request within 0.01 of
            // the stored value is dropped.
            float t_offsetValue = t_newLength - _sizeOfBeforeEdit.z;
            if (Mathf.Abs(t_offsetValue) < 0.01f)
            {
                return false;
            }

            int t_i = 0;
            Vector3 t_offsetV3 = Vector3.forward * (t_offsetValue * 0.5f);
            for (t_i = 0; t_i < _length_Front_Objs.Count; t_i++)
            {
                _length_Front_Objs[t_i].localPosition += t_offsetV3;
            }
            for (t_i = 0; t_i < _length_Rear_Objs.Count; t_i++)
            {
                _length_Rear_Objs[t_i].localPosition -= t_offsetV3;
            }

            // Scale is changed additively, so middle parts grow by the same amount per unit of
            // offset whatever their current scale is.
            t_offsetValue /= _defaultLengthOfVertBeam;
            t_offsetV3 = Vector3.zero;
            t_offsetV3.z = t_offsetValue;
            for (t_i = 0; t_i < _length_Middle_Objs.Count; t_i++)
            {
                _length_Middle_Objs[t_i].localScale += t_offsetV3;
            }
            _sizeOfBeforeEdit.z = t_newLength;
            return true;
        }
        #endregion
        #region 宽
        //各部位参数
        protected virtual void AddChangeWidthPart_Left()
        {
            AddObjToList(_width_Left_Objs, t_F_L_Foot);
            AddObjToList(_width_Left_Objs, t_R_L_Foot);
        }
        protected virtual void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, t_Body);
        }
        protected virtual void AddChangeWidthPart_Right()
        {
            AddObjToList(_width_Right_Objs, t_F_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_R_Foot);
        }
        protected virtual bool ChangeWidth(float t_newWidth)
        {
            // Uses the ChangeLength scheme on x. Example: going from 1.2 to 1.0 gives an offset of
            // -0.2, so right parts move -0.1 and left parts move +0.1.
            float t_offsetValue = t_newWidth - _sizeOfBeforeEdit.x;
            if (Mathf.Abs(t_offsetValue) < 0.01f)
            {
                return false;
            }
            int t_i = 0;
            Vector3 t_offsetV3 = Vector3.right * (t_offsetValue * 0.5f);
            for (t_i=0;t_i< _width_Right_Objs.Count; t_i++)
            {
                _width_Right_Objs[t_i].localPosition += t_offsetV3;
            }
            for (t_i = 0; t_i < _width_Left_Objs.Count; t_i++)
            {
                _width_Left_Objs[t_i].localPosition -= t_offsetV3;
            }

            t_offsetValue /= _defaultWidthOfHorBar;
            t_offsetV3 = Vector3.zero;
            t_offsetV3.x = t_offsetValue;
            for (t_i = 0; t_i < _width_Middle_Objs.Count; t_i++)
            {
                _width_Middle_Objs[t_i].localScale += t_offsetV3;
            }

            _sizeOfBeforeEdit.x = t_newWidth;
            return true;
        }
        #endregion
        #region 高
        //各部位参数
        protected virtual void AddChangeHeightPart_Top()
        {
            // t_ConveyingDir is null here when the model has no conveying direction.
            AddObjToList(_height_Top_Objs, t_InterfaceRoot);
            AddObjToList(_height_Top_Objs, t_ConveyingDir);
        }
        protected virtual void AddChangeHeightPart_Middle()
        {
            AddObjToList(_height_Middle_Objs, t_Body);
        }
        protected virtual void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, t_F_L_Foot);
            AddObjToList(_height_Botton_Objs, t_F_R_Foot);
            AddObjToList(_height_Botton_Objs, t_R_L_Foot);
            AddObjToList(_height_Botton_Objs, t_R_R_Foot);
        }
        protected virtual bool ChangeHeight(float t_newHeight)
        {
            // Example: stored y is 1.0 and the request is 1.4, so the offset is 0.4. Top parts
            // move +0.2 and bottom parts -0.2 on local y, and the model shifts +0.2 along the
            // root's up axis. With _defaultHighOfLeg at 0.8 the middle y scale grows by 0.5.
            float t_offsetValue = t_newHeight - _sizeOfBeforeEdit.y;
            if (Mathf.Abs(t_offsetValue) < 0.01f)
            {
                return false;
            }

            int t_i = 0;
            Transform t_modelRootTrans = _selfTransC.Owner.ModelTrans;
            Vector3 t_offsetV3 = Vector3.up * (t_offsetValue * 0.5f);
            for (t_i = 0; t_i < _height_Top_Objs.Count; t_i++)
            {
                _height_Top_Objs[t_i].localPosition += t_offsetV3;
            }
            for (t_i = 0; t_i < _height_Botton_Objs.Count; t_i++)
            {
                _height_Botton_Objs[t_i].localPosition -= t_offsetV3;
            }

            // This step uses the root's world up direction, so it follows the model's rotation. It
            // lifts the whole model by the same half that the bottom parts were lowered.
            t_offsetV3 = t_modelRootTrans.up * (t_offsetValue * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_offsetV3);

            t_offsetValue /= _defaultHighOfLeg;
            t_offsetV3 = Vector3.zero;
            t_offsetV3.y = t_offsetValue;
            for (t_i = 0; t_i < _height_Middle_Objs.Count; t_i++)
            {
                _height_Middle_Objs[t_i].localScale += t_offsetV3;
            }

            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }
        #endregion
    }
}
