/*
 * Adds one crane per aisle and a set of empty interface objects per aisle to the shelf model, and
 * keeps them fitted as the base class reshapes the shelves. UpdateNumberOfTheOtherParts grows or
 * trims the interface children. UpdateTransformOfTheOtherParts fits the crane count and size, lets
 * the base place its parts, puts each crane on its aisle's centre line with its interface objects
 * around it, and then calls ResetTheMotionPath. One ForkStacker_Def instance is shared by every
 * resize: each resize points it at one crane with that crane's current height, track length, fork
 * width or fork length, then drives it to the new value. The "old" numbers passed in must
 * therefore match the crane's real state. Goods-size changes only stretch the forks, and
 * aisle-width changes under 0.01 are ignored.
 */
using System;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class StackerFrameShelvesDeformation : FrameShelvesDeformation
    {
        /// <summary>
        /// Shared helper that every Set...OfTheLifting method points at one crane before resizing
        /// it, so work on one crane must finish before the next begins.
        /// </summary>
        private ForkStacker_Def     _lifting_Def;
        /// <summary>
        /// Parent of the cranes; the layout loop places child i on aisle i.
        /// </summary>
        private Transform           _liftingRoot;
        /// <summary>
        /// Parent of the empty interface objects, laid out in aisle order: four per aisle in
        /// single-row layouts and eight in double-row ones.
        /// </summary>
        private Transform           _interfaceRoot;

        /// <summary>
        /// Added to the shelf height and depth to get the crane height and track length; a shelf 10
        /// high and 30 deep gives a crane 12 high on a 40.73 track.
        /// </summary>
        protected float _liftHightOffset;
        protected float _liftTrackLengthOffset;

        /// <summary>
        /// Added to goods x × 0.0044 to get the fork length: goods x 200 gives 0.88 + 2.07 = 2.95.
        /// _widthOfForkOffset is subtracted from the aisle width, so here the fork is exactly as
        /// wide as the aisle.
        /// </summary>
        protected float _lengthOfForkOffset;
        protected float _widthOfForkOffset;

        /// <summary>
        /// Default part sizes handed to ForkStacker_Def on every resize. The fork width and fork
        /// length defaults are also what a crane is set back to before it goes to the pool, and
        /// what a fetched crane is assumed to have.
        /// </summary>
        protected float _highOfDefaultParts;
        protected float _lengthOfDefaultTrackParts;
        protected float _lengthOfDefaultForkParts;
        protected float _widthOfDefaultParts;

        public override void OnInitialized()
        {
            _lifting_Def = new ForkStacker_Def();
            _lifting_Def.OnInitialized();

            _highOfDefaultParts = 15.066f;
            _lengthOfDefaultTrackParts = 26.67f;

            _liftHightOffset = 2f;
            _liftTrackLengthOffset = 10.73f;

            _widthOfDefaultParts = 1.4f;
            _lengthOfDefaultForkParts = 2.51f;

            _lengthOfForkOffset = 2.07f;
            _widthOfForkOffset = 0f;

            base.OnInitialized();
        }

        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            // The crane of its one aisle, which the model holds as placed (under its root, out of the reach of the binding
            // made as it is placed), is bound to the shelf's clicks as the cranes added below are.
            t_entity.ModelTrans.GetComponent<ModelEvent>().Call_AddTheNewChildObj(t_entity.ModelTrans.Find("提升机根节点").gameObject);
        }

        /// <summary>
        /// Both roots are found by name under the model; Transform.Find returns null for a missing
        /// name, and every crane and interface method below would then throw.
        /// </summary>
        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            var modelTrans = _selfTransC.Owner.ModelTrans;
            _liftingRoot = modelTrans.Find("提升机根节点");
            _interfaceRoot = modelTrans.Find("接口");
        }

        /// <summary>
        /// A change smaller than 0.01 returns false without reaching the base: 2.000 to 2.005 is
        /// dropped, while 2.000 to 2.02 goes on.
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
            // Forks are stretched before the base call, while _beforeSizeOfGoods still holds the
            // size they are fitted to; x going from 200 to 300 takes them from 2.95 to 3.39. Only
            // x is compared, so a change in y or z alone skips this.
            if (_beforeSizeOfGoods.x != t_newSize.x)
            {
                int num = _liftingRoot.childCount;
                float old = _beforeSizeOfGoods.x * 0.0044f + _lengthOfForkOffset;
                float new_ = t_newSize.x * 0.0044f + _lengthOfForkOffset;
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
            // Sized here so the layout pass finds a child for every interface slot it writes.
            ResetTheNumOfInterface(t_isDoubleRow, t_aisleNum);
        }

        protected override void UpdateTransformOfTheOtherParts(Vector3 t_totalSize, Vector3 t_leftEdgePos, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_isDoubleRow, float t_aisleWidth, float t_shelvesPadding, Vector3 t_gridSize, float t_shelvesLegHeight)
        {
            // Cranes are counted and resized first, so GetChild(i) below has a crane for every
            // aisle.
            ResetTheNumAndSizeOfLifting(t_totalSize, t_aisleNum, t_aisleWidth);
            base.UpdateTransformOfTheOtherParts(t_totalSize, t_leftEdgePos, t_levelNum, t_rowNum, t_aisleNum, t_isDoubleRow, t_aisleWidth, t_shelvesPadding, t_gridSize, t_shelvesLegHeight);
            float totalWidth;
            var pos = t_leftEdgePos;
            // inOffset is half the aisle plus half a grid column. zOffset puts the interface
            // objects 0.1 past each end of the shelf: a shelf 30 deep gives z = ±15.1.
            float inOffset = (t_aisleWidth + t_gridSize.x) * 0.5f;
            int index = 0;
            float zOffset = t_totalSize.z * 0.5f + 0.1f;
            if (t_isDoubleRow)
            {
                // Each aisle spans two grid columns per side plus three paddings. With aisle 2,
                // grid x 1 and padding 0.2, this gives inOffset 1.5, outOffset 2.7, a step of 6.6,
                // and the first crane at left edge + 3.2.
                float outOffset = inOffset + t_shelvesPadding + t_gridSize.x;
                totalWidth = t_aisleWidth + t_shelvesPadding * 3f + t_gridSize.x * 4f;
                pos.x += t_gridSize.x * 2f + t_shelvesPadding + t_aisleWidth * 0.5f;
                for (int i = 0; i < t_aisleNum; i++)
                {
                    _liftingRoot.GetChild(i).localPosition = pos;
                    // index carries over between aisles, so aisle k writes interface children 8k
                    // to 8k+7.
                    UpdateTheTransformOfInterface_DoubleRow(ref index, pos, inOffset, outOffset, zOffset);
                    pos.x += totalWidth;
                }
            }
            else
            {
                // One grid column per side. With aisle 2, grid x 1 and padding 0.2, the step is
                // 4.2, the first crane sits at left edge + 2, and its interfaces sit at ±1.5 from
                // it.
                totalWidth = t_aisleWidth + t_shelvesPadding + t_gridSize.x * 2f;
                pos.x += t_gridSize.x + t_aisleWidth * 0.5f;
                for (int i = 0; i < t_aisleNum; i++)
                {
                    _liftingRoot.GetChild(i).localPosition = pos;
                    // Aisle k writes interface children 4k to 4k+3.
                    UpdateTheTransformOfInterface_SingleRow(ref index, pos, inOffset, zOffset);
                    pos.x += totalWidth;
                }
            }
            ResetTheMotionPath();
        }

        protected void ResetTheNumAndSizeOfLifting(Vector3 t_totalSize, int t_aisleNum, float t_aisleWidth)
        {
            var bodySize = _selfTransC.GetTheModelsSize();
            // Old sizes come from the model's current size and new ones from t_totalSize, with the
            // same offsets added to both.
            float oldHigh = bodySize.y + _liftHightOffset;
            float oldTrackLength = bodySize.z + _liftTrackLengthOffset;
            float newHigh = t_totalSize.y + _liftHightOffset;
            float newTrackLength = t_totalSize.z + _liftTrackLengthOffset;

            // newLoadWidth follows the incoming aisle width, while buffWidth below uses the stored
            // _aisleWidth as the forks' current width.
            float newLoadWidth = t_aisleWidth - _widthOfForkOffset;
            float newLoadLength = _beforeSizeOfGoods.x * 0.0044f + _lengthOfForkOffset;
            int i;
            // Fewer aisles: surplus cranes, from the last child down, are set to height 16, track
            // 27 and the default fork width and length before being pushed to the pool. This is
            // the same state the adding branch assumes for a fetched crane.
            if (t_aisleNum < _liftingRoot.childCount)
            {
                Transform lifting;
                for (i = _liftingRoot.childCount - 1; i >= t_aisleNum; i--)
                {
                    lifting = _liftingRoot.GetChild(i);
                    SetTheHeightAndLengthOfTheLifting(lifting, oldHigh, 16f, _highOfDefaultParts, oldTrackLength, 27f, _lengthOfDefaultTrackParts);
                    SetTheWidthOfTheLiftingForkLoad(lifting, newLoadWidth, _widthOfDefaultParts, _widthOfDefaultParts);
                    SetTheLengthOfTheLiftingForkLoad(lifting, newLoadLength, _lengthOfDefaultForkParts, _lengthOfDefaultForkParts);
                    Singleton<PoolsManager>.Instance.PushObj(lifting);
                }
                float buffWidth = _aisleWidth - _widthOfForkOffset;
                // i is now t_aisleNum - 1, so this continues over the cranes that stay.
                for (; i > -1; i--)
                {
                    lifting = _liftingRoot.GetChild(i);
                    SetTheHeightAndLengthOfTheLifting(lifting, oldHigh, newHigh, _highOfDefaultParts, oldTrackLength, newTrackLength, _lengthOfDefaultTrackParts);
                    SetTheWidthOfTheLiftingForkLoad(lifting, buffWidth, newLoadWidth, _widthOfDefaultParts);
                }
            }
            else
            {
                int liftingNum = _liftingRoot.childCount;
                float buffWidth = _aisleWidth - _widthOfForkOffset;
                // The loop leaves i at the old crane count, which is where fetching starts.
                for (i = 0; i < liftingNum; i++)
                {
                    Transform lifting = _liftingRoot.GetChild(i);
                    SetTheHeightAndLengthOfTheLifting(lifting, oldHigh, newHigh, _highOfDefaultParts, oldTrackLength, newTrackLength, _lengthOfDefaultTrackParts);
                    SetTheWidthOfTheLiftingForkLoad(lifting, buffWidth, newLoadWidth, _widthOfDefaultParts);
                }
                // A fetched crane is taken to start at height 16 and track 27 with default fork
                // width and length, so those are its old values.
                oldHigh = 16f;
                oldTrackLength = 27f;
                for (;  i < t_aisleNum; i++)
                {
                    var obj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("堆垛机", _liftingRoot);
                    // Registered with both the transform component and the model's ModelEvent.
                    _selfTransC.Call_AddTheNewChildObj(obj);
                    _selfTransC.Owner.ModelTrans.GetComponent<ModelEvent>().Call_AddTheNewChildObj(obj.gameObject);
                    SetTheHeightAndLengthOfTheLifting(obj, oldHigh, newHigh, _highOfDefaultParts, oldTrackLength, newTrackLength, _lengthOfDefaultTrackParts);
                    SetTheWidthOfTheLiftingForkLoad(obj, _widthOfDefaultParts, newLoadWidth, _widthOfDefaultParts);
                    SetTheLengthOfTheLiftingForkLoad(obj, _lengthOfDefaultForkParts, newLoadLength, _lengthOfDefaultForkParts);
                }
            }
        }

        /// <summary>
        /// Call_OnEnterTheFuncs must come first; it hands the helper this crane and its current
        /// height and track length, which the later steps scale from.
        /// </summary>
        protected void SetTheHeightAndLengthOfTheLifting(Transform t_liftingObj, float t_oldHigh, float t_newHigh, float t_highOfDefaultParts, float t_oldTrackLength, float t_newTrackLength, float t_trackLengthOfDefaultParts)
        {
            _lifting_Def.Call_OnEnterTheFuncs(t_liftingObj, t_oldHigh, t_oldTrackLength);
            _lifting_Def.SetTheDeformationPartsLength(t_trackLengthOfDefaultParts, t_highOfDefaultParts);
            _lifting_Def.Call_SetTheTrackLength(t_newTrackLength);
            _lifting_Def.Call_SetTheHeightOfForkStacker(t_newHigh);
        }

        /// <summary>
        /// Same enter-then-apply order as the height resize, for fork length only.
        /// </summary>
        protected void SetTheLengthOfTheLiftingForkLoad(Transform t_liftingObj, float t_oldLoadLength, float t_newLoadLength, float t_loadLengthOfDefaultParts)
        {
            _lifting_Def.Call_OnEnterTheFuncs_ForkLength(t_liftingObj, t_oldLoadLength);
            _lifting_Def.SetTheDeformationPartsForkLoadLength(t_loadLengthOfDefaultParts);
            _lifting_Def.Call_SetTheForkLoadLength(t_newLoadLength);
        }

        /// <summary>
        /// Same enter-then-apply order, for fork width only.
        /// </summary>
        protected void SetTheWidthOfTheLiftingForkLoad(Transform t_liftingObj, float t_oldLoadWidth, float t_newLoadWidth, float t_loadWidthOfDefaultParts)
        {
            _lifting_Def.Call_OnEnterTheFuncs_ForkWidth(t_liftingObj, t_oldLoadWidth);
            _lifting_Def.SetTheDeformationPartsForkLoadWidth(t_loadWidthOfDefaultParts);
            _lifting_Def.Call_SetTheForkLoadWidth(t_newLoadWidth);
        }

        private void ResetTheNumOfInterface(bool t_isDoubleRow, int t_aisleNum)
        {
            // The object count is per aisle, so 3 double-row aisles need 24.
            int objNum = t_isDoubleRow ? 8 : 4;
            objNum *= t_aisleNum;
            int i;
            if (_interfaceRoot.childCount < objNum)
            {
                var eulerAngles = Quaternion.Euler(0f, 180f, 0f);
                i = _interfaceRoot.childCount;
                // Objects are made two per pass. The first is turned 180° about y; the second ends
                // up at identity, because its 180° rotation is overwritten. This matches the -z,
                // +z pairs the positioning methods write.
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
                // Surplus objects are trimmed from the end. Detaching first lowers childCount at
                // once; Object.Destroy only takes effect at frame end, so without it GetChild
                // indices in the same frame would still see these objects.
                for (i = _interfaceRoot.childCount - 1; i >= objNum; i--)
                {
                    var obj = _interfaceRoot.GetChild(i);
                    obj.SetParent(null);
                    UnityEngine.Object.Destroy(obj.gameObject);
                }
            }
        }

        /// <summary>
        /// Writes four x positions, in this order: outer left, outer right, inner left, inner
        /// right. Each is a pair at -z then +z, and t_objIndex ends 8 further on.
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
        /// Writes only the inner left and inner right pairs, at -z then +z, so t_objIndex ends 4
        /// further on.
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
