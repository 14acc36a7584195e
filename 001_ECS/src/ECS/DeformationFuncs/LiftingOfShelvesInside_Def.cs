/*
 * Stretches a shelf model to a new absolute height by moving named parts under a given root: top
 * parts rise, bottom parts drop, and legs and lifting orbits grow in Y scale. Call_OnEnterTheFuncs
 * sets the root and the height to measure from, and marks the parts as not yet collected. The
 * first Call_SetTheHeightOfEntity after that collects them, and each applied change stores the new
 * height as the next baseline. _defaultHighOfLeg, set by either setter, is the base height that
 * the scale step is measured against.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class LiftingOfShelvesInside_Def
    {
        /// <summary>
        /// Root searched for parts; replaced on each enter.
        /// </summary>
        protected Transform _modelRoot;
        protected List<Transform> _height_Top_Objs;     //高度改变时改变Y轴方向偏移的部件位置
        protected List<Transform> _height_Middle_Objs;  //高度改变时改变Y轴方向缩放的部件位置
        protected List<Transform> _height_Botton_Objs;  //高度改变时改变Y轴方向形变的部件位置

        protected Transform t_F_L_Leg;
        protected Transform t_F_R_Leg;
        protected Transform t_R_L_Leg;
        protected Transform t_R_R_Leg;
        protected Transform t_L_B_VertBeam;
        protected Transform t_L_C_VertBeam;
        protected Transform t_L_T_VertBeam;
        protected Transform t_R_B_VertBeam;
        protected Transform t_R_C_VertBeam;
        protected Transform t_R_T_VertBeam;
        protected Transform t_F_B_HorBeam;
        protected Transform t_R_B_HorBeam;
        private Transform t_T_Board;
        protected Transform t_L_LiftingOrbit;
        protected Transform t_R_LiftingOrbit;

        /// <summary>
        /// Only Y is read: it is the height the next change is measured from.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;
        protected float _defaultHighOfLeg;
        /// <summary>
        /// Cleared on each enter, so the next height change collects the parts again under the new
        /// root.
        /// </summary>
        protected bool _isInited;

        public void OnInitialized()
        {
        }

        public void Call_OnEnterTheFuncs(Transform t_transC, Vector3 t_sizeOfBeforeEdit)
        {
            _modelRoot = t_transC;
            _sizeOfBeforeEdit = t_sizeOfBeforeEdit;
            _isInited = false;
        }

        public void Call_OnEnterTheFuncs(Transform t_transC, float t_highOfBeforeEdit)
        {
            _modelRoot = t_transC;
            // Only Y is set; X and Z keep their earlier values, which ChangeHeight does not read.
            _sizeOfBeforeEdit.y = t_highOfBeforeEdit;
            _isInited = false;
        }

        public void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // Length and width are ignored; the height becomes the base for the scale step in
            // ChangeHeight.
            _defaultHighOfLeg = t_height;
        }

        public void SetTheHeightOfDeformationParts(float t_height)
        {
            _defaultHighOfLeg = t_height;
        }

        public bool Call_SetTheHeightOfEntity(float t_newheight)
        {
            CheckAndInitThisFuncs();
            return ChangeHeight(t_newheight);
        }

        protected void InitThisFuncs()
        {
            ResetTheDeformationPartsList();
            _isInited = true;
        }

        protected void CheckAndInitThisFuncs()
        {
            if (_isInited)
            {
                return;
            }
            InitThisFuncs();
        }

        protected virtual void ResetTheDeformationPartsList()
        {
            // Lists are built once and afterwards cleared and refilled, so each part is listed
            // once per collection.
            if (null == _height_Top_Objs)
            {
                InitializedThePartList();
            }
            else
            {
                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }

            GetTheModelParts();
            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }

        //初始化修改形变相关的部件
        protected virtual void InitializedThePartList()
        {
            // Capacities match the three, six and four parts added by the AddChangeHeightPart
            // methods.
            _height_Top_Objs = new List<Transform>(3);
            _height_Middle_Objs = new List<Transform>(6);
            _height_Botton_Objs = new List<Transform>(4);
        }

        protected virtual void GetTheModelParts()
        {
            // A name that Transform.Find does not find yields null, and that part is left out of
            // the lists.
            t_F_L_Leg = _modelRoot.Find("前左腿");
            t_F_R_Leg = _modelRoot.Find("前右腿");
            t_R_L_Leg = _modelRoot.Find("后左腿");
            t_R_R_Leg = _modelRoot.Find("后右腿");
            t_L_B_VertBeam = _modelRoot.Find("左下竖梁");
            t_L_C_VertBeam = _modelRoot.Find("左中竖梁");
            t_L_T_VertBeam = _modelRoot.Find("左上竖梁");
            t_R_B_VertBeam = _modelRoot.Find("右下竖梁");
            t_R_C_VertBeam = _modelRoot.Find("右中竖梁");
            t_R_T_VertBeam = _modelRoot.Find("右上竖梁");
            t_F_B_HorBeam = _modelRoot.Find("前下横梁");
            t_R_B_HorBeam = _modelRoot.Find("后下横梁");
            t_L_LiftingOrbit = _modelRoot.Find("左提升轨道");
            t_R_LiftingOrbit = _modelRoot.Find("右提升轨道");
            t_T_Board = _modelRoot.Find("顶板");
        }

        //Y轴偏移一致 相加偏移数值
        protected virtual void AddChangeHeightPart_Top()
        {
            AddObjToList(_height_Top_Objs, t_T_Board);
            AddObjToList(_height_Top_Objs, t_L_T_VertBeam);
            AddObjToList(_height_Top_Objs, t_R_T_VertBeam);
        }

        //Y轴缩放一致 高度为原始高度加上偏移量
        protected virtual void AddChangeHeightPart_Middle()
        {
            AddObjToList(_height_Middle_Objs, t_F_L_Leg);
            AddObjToList(_height_Middle_Objs, t_F_R_Leg);
            AddObjToList(_height_Middle_Objs, t_R_L_Leg);
            AddObjToList(_height_Middle_Objs, t_R_R_Leg);
            AddObjToList(_height_Middle_Objs, t_L_LiftingOrbit);
            AddObjToList(_height_Middle_Objs, t_R_LiftingOrbit);
        }

        //Y轴偏移一致 相减偏移数值
        protected virtual void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, t_L_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_F_B_HorBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_HorBeam);
        }

        protected virtual bool ChangeHeight(float t_newHeight)
        {
            // The change is measured from the stored height, so going from 2 to 3 gives subHigh 1.
            float subHigh = t_newHeight - _sizeOfBeforeEdit.y;
            // A change under 0.01 returns false and keeps the old baseline, so the next call still
            // measures from it.
            if (Mathf.Abs(subHigh) < 0.01f)
            {
                return false;
            }
            int i = 0;
            // Top parts move up and bottom parts move down by half the change, 0.5 each for
            // subHigh 1.
            Vector3 subVec = Vector3.up * (subHigh * 0.5f);
            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                _height_Top_Objs[i].localPosition += subVec;
            }
            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                _height_Botton_Objs[i].localPosition -= subVec;
            }

            // Middle parts grow by the change divided by the base height: with subHigh 1 and
            // _defaultHighOfLeg 2, Y scale rises by 0.5.
            subHigh /= _defaultHighOfLeg;
            subVec = Vector3.zero;
            subVec.y = subHigh;
            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                _height_Middle_Objs[i].localScale += subVec;
            }
            // Stored only after a change is applied, which makes the new height the next baseline.
            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }

        private bool AddObjToList(List<Transform> t_models, Transform t_obj)
        {
            if (null == t_obj)
            {
                return false;
            }
            t_models.Add(t_obj);
            return true;
        }
    }
}
