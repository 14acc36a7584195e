/*
 * Resizes one RGV inside a model that holds several. The index picks a child of "载货台", and that
 * child becomes the root whose parts are collected into lists on the first resize. Length and
 * width changes keep the chain texture tiling equal to the centre plane's scale. Height changes
 * grow the RGV upward from its base.
 */
namespace ECS.DeformationFuncs
{
    using System.Collections.Generic;
    using UnityEngine;
    public class ChainRGV_Def : Base25SliceDeformation
    {
        /// <summary>
        /// Only InitThisFuncs reads this, so a new index has no effect while _isInited is true;
        /// OnEnterTheFuncs clears that flag.
        /// </summary>
        private int _rgvIndex;

        protected MeshRenderer
            t_ChainPlaneMeshR;

        private BoxCollider t_boxCollider;

        private Transform t_rgvObj;

        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            // These base dimensions turn deltas into scale increments; ChangeHeight divides by the
            // 0.07 height.
            _defaultLengthOfForward = 1.055f;
            _defaultLengthOfWidth = 0.802f;
            _defaultLengthOfHeight = 0.07f;

        }
        /// <summary>
        /// An overload rather than an override. It also seeds _sizeOfBeforeEdit, so the first
        /// resize measures its delta from the given size.
        /// </summary>
        public bool OnEnterTheFuncs(TransformComponent t_transC, Vector3 t_size)
        {
            _selfTransC = t_transC;
            _isInited = false;

            _sizeOfBeforeEdit = t_size;

            return true;
        }

        /// <summary>
        /// Uses whatever _rgvIndex holds, which is 0 unless it was set earlier. Afterwards the
        /// collider centre is raised to half its height, so a height of 0.3 gives centre.y 0.15 and
        /// the collider's bottom sits at local y 0.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            Vector3 t_offset = t_newsize - _sizeOfBeforeEdit;

            base.Call_SetTheSizeOfEntity(t_newsize);

            t_boxCollider.size += t_offset;

            t_offset = t_boxCollider.center;
            t_offset.y = t_boxCollider.size.y * 0.5f;
            t_boxCollider.center = t_offset;
            return true;
        }

        /// <summary>
        /// Sets the index before the base call, so a first-time InitThisFuncs finds the right RGV.
        /// This path leaves the collider centre as it is.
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
        /// Sets _isInited itself instead of calling base. The collider comes from the chosen RGV
        /// child, not from the model root.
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
            _length_Middle_Objs = new List<Transform>(7);
            _length_Rear_Objs = new List<Transform>(9);

            _width_Left_Objs = new List<Transform>(9);
            _width_Middle_Objs = new List<Transform>(7);
            _width_Right_Objs = new List<Transform>(9);

            _height_Top_Objs = new List<Transform>(9);
            _height_Middle_Objs = new List<Transform>(8);
            _height_Botton_Objs = new List<Transform>(8);
        }
        protected override void GetTheModelParts(Transform t_objRoot)
        {
            base.GetTheModelParts(t_objRoot);
            t_ChainPlaneMeshR = t_T_CenterPlane.GetComponent<MeshRenderer>();
        }

        protected override bool ChangeLength(float t_newLength)
        {
            if (!base.ChangeLength(t_newLength))
            {
                return false;
            }
            // Example: a plane scale of (2, 1, 1.5) gives a texture tiling of (2, 1.5).
            Vector2 t_offset = Vector2.one;
            t_offset.x = t_T_CenterPlane.localScale.x;
            t_offset.y = t_T_CenterPlane.localScale.z;

            // Writes to this renderer's own material copy, not the shared one.
            t_ChainPlaneMeshR.material.SetTextureScale("_MainTex", t_offset);
            return true;
        }
        protected override bool ChangeWidth(float t_newWidth)
        {
            if (!base.ChangeWidth(t_newWidth))
            {
                return false;
            }

            Vector2 t_offset = Vector2.one;
            t_offset.x = t_T_CenterPlane.localScale.x;
            t_offset.y = t_T_CenterPlane.localScale.z;

            t_ChainPlaneMeshR.material.SetTextureScale("_MainTex", t_offset);
            return true;
        }

        /// <summary>
        /// Top parts rise and bottom parts sink by half the delta, while the RGV itself moves up by
        /// half along the model's up. With an unscaled RGV frame, the bottom therefore stays put
        /// and the top rises by the whole delta: +0.2 lifts the top 0.2, leaves the bottom in
        /// place, and adds 0.2/0.07 to the middle parts' scale.y.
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
