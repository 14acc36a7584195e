/*
 * Resizes one roller RGV inside a multi-RGV model, picked by index under "载货台". Besides the listed
 * parts, it keeps a row of rollers under "滚筒", laid along x at 0.16 spacing and recounted on every
 * width change. Height changes grow the RGV upward from its base, and the collider grows by each
 * size delta without being recentred.
 */
namespace ECS.DeformationFuncs
{
    using System.Collections.Generic;
    using UnityEngine;
    public class RollerRGV_Def : Base25SliceDeformation
    {
        /// <summary>
        /// Only InitThisFuncs reads this, so it takes effect on the first resize after
        /// OnEnterTheFuncs.
        /// </summary>
        private int _rgvIndex;

        private BoxCollider t_boxCollider;

        private Transform t_rgvObj;

        private Transform t_rollerRoot;

        protected float
            t_RollerPadding;

        /// <summary>
        /// Besides the base dimensions, this sets the roller spacing. It must run before any width
        /// change, because the roller count divides by the spacing.
        /// </summary>
        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            _defaultLengthOfForward = 1.04f;
            _defaultLengthOfWidth = 0.79f;
            _defaultLengthOfHeight = 0.07f;
            t_RollerPadding = 0.16f;
        }

        /// <summary>
        /// Seeds _sizeOfBeforeEdit, so the first delta is measured from the given size.
        /// </summary>
        public bool OnEnterTheFuncs(TransformComponent t_transC, Vector3 t_size)
        {
            _selfTransC = t_transC;
            _isInited = false;

            _sizeOfBeforeEdit = t_size;

            return true;
        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            Vector3 t_offset = t_newsize - _sizeOfBeforeEdit;
            base.Call_SetTheSizeOfEntity(t_newsize);
            t_boxCollider.size += t_offset;
            return true;
        }

        /// <summary>
        /// Sets the index before the base call, so a first-time InitThisFuncs picks the right RGV.
        /// </summary>
        public bool Call_SetTheSizeOfEntity(Vector3 t_newsize, int t_rgvIndex)
        {
            _rgvIndex = t_rgvIndex;

            Vector3 t_offset = t_newsize - _sizeOfBeforeEdit;

            base.Call_SetTheSizeOfEntity(t_newsize);

            t_boxCollider.size += t_offset;
            return true;
        }

        /// <summary>
        /// The collider comes from the chosen RGV child. _isInited is set here because base is not
        /// called.
        /// </summary>
        protected override void InitThisFuncs()
        {
            Transform t_rootObj = _selfTransC.Owner.ModelTrans.Find("载货台");
            t_rgvObj = t_rootObj.GetChild(_rgvIndex);
            ResetTheDeformationPartsList(t_rgvObj);

            t_boxCollider = t_rgvObj.GetComponent<BoxCollider>();

            _isInited = true;
        }

        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(9);
            _length_Middle_Objs = new List<Transform>(8);
            _length_Rear_Objs = new List<Transform>(9);

            _width_Left_Objs = new List<Transform>(10);
            _width_Middle_Objs = new List<Transform>(7);
            _width_Right_Objs = new List<Transform>(9);

            _height_Top_Objs = new List<Transform>(10);
            _height_Middle_Objs = new List<Transform>(8);
            _height_Botton_Objs = new List<Transform>(8);
        }
        protected override void GetTheModelParts(Transform t_objRoot)
        {
            base.GetTheModelParts(t_objRoot);
            // The roller root is looked up under the RGV root, not under the whole model.
            t_rollerRoot = t_objRoot.Find("滚筒");
        }
        protected override void AddChangeHeightPart_Middle()
        {
            base.AddChangeHeightPart_Middle();
            _length_Middle_Objs.Add(t_rollerRoot);
        }

        /// <summary>
        /// The roller root joins the left-side list, and the rollers are placed from its origin
        /// toward +x.
        /// </summary>
        protected override void AddChangeWidthPart_Left()
        {
            base.AddChangeWidthPart_Left();
            _width_Left_Objs.Add(t_rollerRoot);
        }

        protected override bool ChangeWidth(float t_newWidth)
        {
            if (!base.ChangeWidth(t_newWidth))
            {
                return false;
            }

            // The count truncates: width 0.79 gives 0.79 / 0.16 = 4.94, so 4 rollers at x = 0.08,
            // 0.24, 0.40 and 0.56.
            int t_RollerNum = (int)(t_newWidth / t_RollerPadding);
            UpdateTheRollerNum(t_RollerNum);
            return true;
        }

        /// <summary>
        /// Grows the row by cloning child 0 through the pool and parenting the clones to
        /// t_rollerRoot. Otherwise it repositions the first t_RollerNum rollers and returns the
        /// rest to the pool. Positions start at the root's origin, and clones are not passed to the
        /// transform component.
        /// </summary>
        private void UpdateTheRollerNum(int t_RollerNum)
        {
            if (t_rollerRoot.childCount < t_RollerNum)
            {
                int t_startIndex;

                t_startIndex = 0;
                for (; t_startIndex < t_rollerRoot.childCount; t_startIndex++)
                {
                    t_rollerRoot.GetChild(t_startIndex).localPosition = (t_startIndex + 0.5f) * t_RollerPadding * Vector3.right;
                }
                Transform t_prototype = t_rollerRoot.GetChild(0);

                for (; t_startIndex < t_RollerNum; t_startIndex++)
                {
                    Transform t_model = Singleton<PoolsManager>.Instance.GetObjByInstantiate(t_prototype.name, t_prototype, t_rollerRoot);
                    t_model.localPosition = (t_startIndex + 0.5f) * t_RollerPadding * Vector3.right;
                }
                return;
            }

            int i = 0;
            for (; i < t_RollerNum; i++)
            {
                t_rollerRoot.GetChild(i).localPosition = (i + 0.5f) * t_RollerPadding * Vector3.right;
            }
            i = t_rollerRoot.childCount - 1;
            // Child 0 is never returned, so a template remains for later growth.
            for (; i >= Mathf.Max(t_RollerNum, 1); i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(t_rollerRoot.GetChild(i));
            }
        }

        /// <summary>
        /// The roller root rises with the top parts when the height changes.
        /// </summary>
        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();

            _height_Top_Objs.Add(t_rollerRoot);
        }

        /// <summary>
        /// Uses the same upward growth as the chain RGV: top parts move +half, bottom parts −half,
        /// the RGV moves +half along the model's up, and middle parts gain delta/0.07 on scale.y.
        /// Deltas under 0.01 are ignored and not recorded.
        /// </summary>
        protected override bool ChangeHeight(float t_newHeight)
        {
            float t_offset = t_newHeight - _sizeOfBeforeEdit.y;

            if (Mathf.Abs(t_offset) < 0.01f)
            {
                return false;
            }

            int i = 0;
            Transform t_self = _selfTransC.Owner.ModelTrans;
            Vector3 t_offsetVec = Vector3.up * (t_offset * 0.5f);

            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                _height_Top_Objs[i].localPosition += t_offsetVec;
            }

            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                _height_Botton_Objs[i].localPosition -= t_offsetVec;
            }

            t_offsetVec = t_self.up * (t_offset * 0.5f);
            t_rgvObj.position += t_offsetVec;


            t_offset /= _defaultLengthOfHeight;
            t_offsetVec = Vector3.zero;
            t_offsetVec.y = t_offset;

            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                _height_Middle_Objs[i].localScale += t_offsetVec;
            }

            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }
    }
}
