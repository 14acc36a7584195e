/*
 * Adds one crane per aisle and empty interface objects per aisle to a plane shelf model, resizing
 * and placing them whenever the base class reshapes the shelves. The layout pass resizes the
 * cranes and fits their count to the aisles, then lets the base place its parts, then sets crane
 * and interface positions, then resets the motion path. A single ForkStacker_Def is reused for
 * every crane; each resize tells it the crane's current dimension and then the target one. Fork
 * length follows goods x at 0.01 per unit. A crane leaving for the pool is first returned to the
 * state a freshly fetched one is assumed to have.
 */
using System;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class StackerPlaneShelvesDeformation : PlaneShelvesDeformation
    {
        /// <summary>
        /// Helper shared by all cranes; each Set...OfTheLifting method binds it to one crane before
        /// changing it.
        /// </summary>
        private ForkStacker_Def     _lifting_Def;
        /// <summary>
        /// Child i is the crane placed on aisle i.
        /// </summary>
        private Transform           _liftingRoot;
        /// <summary>
        /// Holds 4 interface objects per aisle single-row, 8 double-row.
        /// </summary>
        private Transform           _interfaceRoot;

        /// <summary>
        /// Shelf height + 0.4 gives crane height and shelf depth + 4 gives track length; 5 high and
        /// 12 deep gives 5.4 and 16.
        /// </summary>
        protected float _liftHightOffset;
        protected float _liftTrackLengthOffset;

        /// <summary>
        /// Fork length is goods x × 0.01 + 0.04, so goods x 50 gives 0.54. Fork width is the aisle
        /// width − 0.05, so an aisle of 1.0 gives 0.95.
        /// </summary>
        protected float _lengthOfForkOffset;
        protected float _widthOfForkOffset;

        /// <summary>
        /// Default part sizes passed to ForkStacker_Def; _widthOfDefaultParts is also the fork
        /// width a pooled crane is reset to and assumed to have.
        /// </summary>
        protected float _highOfDefaultParts;
        protected float _lengthOfDefaultParts;
        protected float _lengthOfDefaultForkParts;
        protected float _widthOfDefaultParts;

        public override void OnInitialized()
        {
            _lifting_Def = new ForkStacker_Def();
            _lifting_Def.OnInitialized();

            _highOfDefaultParts = 5.44f;
            _lengthOfDefaultParts = 14.8f;

            _liftHightOffset = 0.4f;
            _liftTrackLengthOffset = 4f;

            _widthOfDefaultParts = 0.85f;
            _lengthOfDefaultForkParts = 0.198f;

            _lengthOfForkOffset = 0.04f;
            _widthOfForkOffset = 0.05f;

            base.OnInitialized();
        }

        /// <summary>
        /// A missing name makes Transform.Find return null, and every crane and interface method
        /// here would then throw.
        /// </summary>
        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            var modelTrans = _selfTransC.Owner.ModelTrans;
            _liftingRoot = modelTrans.Find("提升机根节点");
            _interfaceRoot = modelTrans.Find("接口");
        }

        /// <summary>
        /// Width changes under 0.01 return false and skip the base.
        /// </summary>
        public override bool Call_SetTheAisleWidth(float t_newAisleWidth)
        {
            if (Mathf.Abs(_aisleWidth - t_newAisleWidth) < 0.01f)
                return false;
            return base.Call_SetTheAisleWidth(t_newAisleWidth);
        }

        public override void Call_SetGoodsSizeOfShelves(Vector3Int t_newSize)
        {
            
            CheckAndInitThisFuncs();
            // Existing forks are stretched before the base call, while _beforeSizeOfGoods still
            // gives their fitted length; x going from 50 to 60 moves them from 0.54 to 0.64.
            if (_beforeSizeOfGoods.x != t_newSize.x)
            {
                int num = _liftingRoot.childCount;
                float old = _beforeSizeOfGoods.x * 0.01f + _lengthOfForkOffset;
                float new_ = t_newSize.x * 0.01f + _lengthOfForkOffset;
                for (int i = 0; i < num; i++)
                {
                    var obj = _liftingRoot.GetChild(i);
                    SetTheLengthOfTheLiftingForkLoad(obj, old, new_, _lengthOfDefaultForkParts);
                }
            }
            base.Call_SetGoodsSizeOfShelves(t_newSize);
        }

        protected override void UpdateNumberOfTheOtherParts(Vector3 t_totalSize, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_isDoubleRow)
        {
            base.UpdateNumberOfTheOtherParts(t_totalSize, t_levelNum, t_rowNum, t_aisleNum, t_isDoubleRow);
            // Interface objects are counted here so each slot the layout pass writes exists.
            ResetTheNumOfInterface(t_isDoubleRow, t_aisleNum);
        }

        protected override void UpdateTransformOfTheOtherParts(Vector3 t_totalSize, Vector3 t_leftEdgePos, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_isDoubleRow, float t_aisleWidth, float t_shelvesPadding, Vector3 t_gridSize, float t_shelvesLegHeight)
        {
            // Cranes first, so each aisle index below has a child.
            ResetTheNumAndSizeOfLifting(t_totalSize, t_aisleNum, t_aisleWidth);
            base.UpdateTransformOfTheOtherParts(t_totalSize, t_leftEdgePos, t_levelNum, t_rowNum, t_aisleNum, t_isDoubleRow, t_aisleWidth, t_shelvesPadding, t_gridSize, t_shelvesLegHeight);
            float totalWidth;
            var pos = t_leftEdgePos;
            // Interface objects sit 0.1 beyond each shelf end; a shelf 12 deep gives z = ±6.1.
            float inOffset = (t_aisleWidth + t_gridSize.x) * 0.5f;
            int index = 0;
            float zOffset = t_totalSize.z * 0.5f + 0.1f;
            if (t_isDoubleRow)
            {
                // With aisle 1, grid x 0.5 and padding 0.1, inOffset is 0.75, outOffset is 1.35
                // and the step is 3.3, with the first crane at left edge + 1.6.
                float outOffset = inOffset + t_shelvesPadding + t_gridSize.x;
                totalWidth = t_aisleWidth + t_shelvesPadding * 3f + t_gridSize.x * 4f;
                pos.x += t_gridSize.x * 2f + t_shelvesPadding + t_aisleWidth * 0.5f;
                for (int i = 0; i < t_aisleNum; i++)
                {
                    _liftingRoot.GetChild(i).localPosition = pos;
                    // Children 8k to 8k+7 belong to aisle k.
                    UpdateTheTransformOfInterface_DoubleRow(ref index, pos, inOffset, outOffset, zOffset);
                    pos.x += totalWidth;
                }
            }
            else
            {
                // With aisle 1, grid x 0.5 and padding 0.1, the step is 2.1 and the first crane
                // sits at left edge + 1.0.
                totalWidth = t_aisleWidth + t_shelvesPadding + t_gridSize.x * 2f;
                pos.x += t_gridSize.x + t_aisleWidth * 0.5f;
                for (int i = 0; i < t_aisleNum; i++)
                {
                    _liftingRoot.GetChild(i).localPosition = pos;
                    // Children 4k to 4k+3 belong to aisle k.
                    UpdateTheTransformOfInterface_SingleRow(ref index, pos, inOffset, zOffset);
                    pos.x += totalWidth;
                }
            }
            ResetTheMotionPath();
        }

        protected void ResetTheNumAndSizeOfLifting(Vector3 t_totalSize, int t_aisleNum, float t_aisleWidth)
        {
            // Old height and track come from the model's current size, new ones from t_totalSize.
            var bodySize = _selfTransC.GetTheModelsSize();
            float oldHigh = bodySize.y + _liftHightOffset;
            float oldTrackLength = bodySize.z + _liftTrackLengthOffset;
            float newHigh = t_totalSize.y + _liftHightOffset;
            float newTrackLength = t_totalSize.z + _liftTrackLengthOffset;

            float newLoadWidth = t_aisleWidth - _widthOfForkOffset;
            // Current fork length, from the goods size the forks are fitted to.
            float newLoadLength = _beforeSizeOfGoods.x * 0.01f + _lengthOfForkOffset;
            int i;
            // Surplus cranes, from the last one down, are reset to height 6, track 15, default
            // fork width and goodsDefaultSize-based fork length before pooling. Those are the
            // values the fetching branch assumes for a pooled crane.
            if (t_aisleNum < _liftingRoot.childCount)
            {
                Transform lifting;
                for (i = _liftingRoot.childCount - 1; i >= t_aisleNum; i--)
                {
                    lifting = _liftingRoot.GetChild(i);
                    SetTheHeightAndLengthOfTheLifting(lifting, oldHigh, 6f, _highOfDefaultParts, oldTrackLength, 15f, _lengthOfDefaultParts);
                    SetTheWidthOfTheLiftingForkLoad(lifting, newLoadWidth, _widthOfDefaultParts, _widthOfDefaultParts);
                    SetTheLengthOfTheLiftingForkLoad(lifting, newLoadLength, goodsDefaultSize.x * 0.01f + _lengthOfForkOffset, _lengthOfDefaultForkParts);
                    Singleton<PoolsManager>.Instance.PushObj(lifting);
                }
                float buffWidth = _aisleWidth - _widthOfForkOffset;
                // Continues from t_aisleNum - 1 over the cranes kept.
                for (; i > -1; i--)
                {
                    lifting = _liftingRoot.GetChild(i);
                    SetTheHeightAndLengthOfTheLifting(lifting, oldHigh, newHigh, _highOfDefaultParts, oldTrackLength, newTrackLength, _lengthOfDefaultParts);
                    SetTheWidthOfTheLiftingForkLoad(lifting, buffWidth, newLoadWidth, _widthOfDefaultParts);
                }
            }
            else
            {
                int liftingNum = _liftingRoot.childCount;
                float buffWidth = _aisleWidth - _widthOfForkOffset;
                // Ends with i at the old crane count, where fetching begins.
                for (i = 0; i < liftingNum; i++)
                {
                    Transform lifting = _liftingRoot.GetChild(i);
                    SetTheHeightAndLengthOfTheLifting(lifting, oldHigh, newHigh, _highOfDefaultParts, oldTrackLength, newTrackLength, _lengthOfDefaultParts);
                    SetTheWidthOfTheLiftingForkLoad(lifting, buffWidth, newLoadWidth, _widthOfDefaultParts);
                }
                // Old values for a fetched crane, matching the state a crane is reset to before
                // pooling.
                oldHigh = 6f;
                oldTrackLength = 15f;
                float oldLoadLength = goodsDefaultSize.x * 0.01f + _lengthOfForkOffset;
                for (; i < t_aisleNum; i++)
                {
                    var obj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("miniload堆垛机", _liftingRoot);
                    // Registered only with the transform component.
                    _selfTransC.Call_AddTheNewChildObj(obj);
                    SetTheHeightAndLengthOfTheLifting(obj, oldHigh, newHigh, _highOfDefaultParts, oldTrackLength, newTrackLength, _lengthOfDefaultParts);
                    SetTheWidthOfTheLiftingForkLoad(obj, _widthOfDefaultParts, newLoadWidth, _widthOfDefaultParts);
                    SetTheLengthOfTheLiftingForkLoad(obj, oldLoadLength, newLoadLength, _lengthOfDefaultForkParts);
                }
            }
        }

        /// <summary>
        /// Call_OnEnterTheFuncs gives the helper this crane's current height and track length
        /// first; the new track length and height are applied afterwards.
        /// </summary>
        protected void SetTheHeightAndLengthOfTheLifting(Transform t_liftingObj, float t_oldHigh, float t_newHigh, float t_highOfDefaultParts, float t_oldTrackLength, float t_newTrackLength, float t_trackLengthOfDefaultParts)
        {
            _lifting_Def.Call_OnEnterTheFuncs(t_liftingObj, t_oldHigh, t_oldTrackLength);
            _lifting_Def.SetTheDeformationPartsLength(t_trackLengthOfDefaultParts, t_highOfDefaultParts);
            _lifting_Def.Call_SetTheTrackLength(t_newTrackLength);
            _lifting_Def.Call_SetTheHeightOfForkStacker(t_newHigh);
        }

        /// <summary>
        /// Bind with the current fork length, set the default part length, then apply the new one.
        /// </summary>
        protected void SetTheLengthOfTheLiftingForkLoad(Transform t_liftingObj, float t_oldLoadLength, float t_newLoadLength, float t_loadLengthOfDefaultParts)
        {
            _lifting_Def.Call_OnEnterTheFuncs_ForkLength(t_liftingObj, t_oldLoadLength);
            _lifting_Def.SetTheDeformationPartsForkLoadLength(t_loadLengthOfDefaultParts);
            _lifting_Def.Call_SetTheForkLoadLength(t_newLoadLength);
        }

        /// <summary>
        /// Bind with the current fork width, set the default part width, then apply the new one.
        /// </summary>
        protected void SetTheWidthOfTheLiftingForkLoad(Transform t_liftingObj, float t_oldLoadWidth, float t_newLoadWidth, float t_loadWidthOfDefaultParts)
        {
            _lifting_Def.Call_OnEnterTheFuncs_ForkWidth(t_liftingObj, t_oldLoadWidth);
            _lifting_Def.SetTheDeformationPartsForkLoadWidth(t_loadWidthOfDefaultParts);
            _lifting_Def.Call_SetTheForkLoadWidth(t_newLoadWidth);
        }

        private void ResetTheNumOfInterface(bool t_isDoubleRow, int t_aisleNum)
        {
            // Three single-row aisles need 12 objects, three double-row aisles need 24.
            int objNum = t_isDoubleRow ? 8 : 4;
            objNum *= t_aisleNum;
            int i;
            if (_interfaceRoot.childCount < objNum)
            {
                var eulerAngles = Quaternion.Euler(0f, 180f, 0f);
                i = _interfaceRoot.childCount;
                // Two objects per pass: one at 180° about y, then one whose rotation ends as
                // identity.
                for (; i < objNum; i++)
                {
                    var moldObj = new GameObject("接口");
                    moldObj.transform.SetParent(_interfaceRoot);
                    moldObj.transform.localRotation = eulerAngles;
                    i++;
                    moldObj = new GameObject("接口");
                    moldObj.transform.SetParent(_interfaceRoot);
                    moldObj.transform.localRotation = eulerAngles;
                    moldObj.transform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                // Detached before Destroy so childCount drops at once rather than at frame end.
                for (i = _interfaceRoot.childCount - 1; i >= objNum; i--)
                {
                    var obj = _interfaceRoot.GetChild(i);
                    obj.SetParent(null);
                    UnityEngine.Object.Destroy(obj.gameObject);
                }
            }
        }

        /// <summary>
        /// Outer left, outer right, inner left, inner right, each at -z then +z; t_objIndex
        /// advances 8.
        /// </summary>
        private void UpdateTheTransformOfInterface_DoubleRow(ref int t_objIndex, Vector3 t_aislePos, float t_inOffset, float t_outOffset, float t_zOffset)
        {
            Vector3 pos = t_aislePos;
            pos.z = -t_zOffset;
            var child = _interfaceRoot.GetChild(t_objIndex);
            pos.x -= t_outOffset;
            child.localPosition = pos;
            t_objIndex++;
            pos.z = t_zOffset;
            _interfaceRoot.GetChild(t_objIndex).localPosition = pos;
            t_objIndex++;
            pos.z = -t_zOffset;
            child = _interfaceRoot.GetChild(t_objIndex);
            pos.x = t_aislePos.x + t_outOffset;
            child.localPosition = pos;
            t_objIndex++;
            pos.z = t_zOffset;
            _interfaceRoot.GetChild(t_objIndex).localPosition = pos;
            t_objIndex++;
            pos.z = -t_zOffset;
            child = _interfaceRoot.GetChild(t_objIndex);
            pos.x = t_aislePos.x - t_inOffset;
            child.localPosition = pos;
            t_objIndex++;
            pos.z = t_zOffset;
            _interfaceRoot.GetChild(t_objIndex).localPosition = pos;
            t_objIndex++;
            pos.z = -t_zOffset;
            child = _interfaceRoot.GetChild(t_objIndex);
            pos.x = t_aislePos.x + t_inOffset;
            child.localPosition = pos;
            t_objIndex++;
            pos.z = t_zOffset;
            _interfaceRoot.GetChild(t_objIndex).localPosition = pos;
            t_objIndex++;
        }

        /// <summary>
        /// Inner left and inner right only, each at -z then +z; t_objIndex advances 4.
        /// </summary>
        private void UpdateTheTransformOfInterface_SingleRow(ref int t_objIndex, Vector3 t_aislePos, float t_inOffset, float t_zOffset)
        {
            Vector3 pos = t_aislePos;
            pos.z = -t_zOffset;
            var child = _interfaceRoot.GetChild(t_objIndex);
            pos.x -= t_inOffset;
            child.localPosition = pos;
            t_objIndex++;
            pos.z = t_zOffset;
            _interfaceRoot.GetChild(t_objIndex).localPosition = pos;
            t_objIndex++;
            pos.z = -t_zOffset;
            child = _interfaceRoot.GetChild(t_objIndex);
            pos.x = t_aislePos.x + t_inOffset;
            child.localPosition = pos;
            t_objIndex++;
            pos.z = t_zOffset;
            _interfaceRoot.GetChild(t_objIndex).localPosition = pos;
            t_objIndex++;
        }
    }
}
