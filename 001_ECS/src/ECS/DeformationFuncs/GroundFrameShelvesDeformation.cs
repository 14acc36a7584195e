/*
 * Lays out a ground shelf rack made of aisles flanked by single or double columns. It rebuilds the
 * rack's beams, cross pieces and one box collider per column block whenever a layout setter
 * changes a value. Each setter first lets the base class update the shared fields (total size,
 * aisle width, grid size, aisle count, padding, double-row flag), then regenerates the colliders
 * from those fields. Part counts are fixed first, by UpdateNumberOfAllParts, and
 * UpdateTransformOfAllParts then places the parts by child index. The placement loops therefore
 * depend on the count formulas producing exactly as many children as they visit.
 */
using UnityEngine;
using System.Collections.Generic;


namespace ECS.DeformationFuncs {
    /// <summary>
    /// 形变状态的实现,地面货架的形变判定实现(通用地面货架,包括托盘货架、重力式货架、横通道货架)
    /// </summary>
    public class GroundFrameShelvesDeformation : CommonShelvesDeformation {
        /// <summary>
        /// Parent of the short cross pieces, each one bay column wide, stepped along depth; they
        /// are placed by index after the beams under verticalEdgeRoot.
        /// </summary>
        private Transform horizontalEdgeRoot;
        /// <summary>
        /// Parent of the depth-long beams, 0.04 wide and spanning the full total depth; each sits
        /// just inside one edge of a column.
        /// </summary>
        private Transform verticalEdgeRoot;
        /// <summary>
        /// 为自身模型上的碰撞体添加碰撞检测事件
        /// </summary>
        private List<BoxCollider> colliders = new List<BoxCollider>();
        /// <summary>
        /// Registers and unregisters collision callbacks on the collider objects created or removed
        /// under shelvesRoot.
        /// </summary>
        private ModelEvent _colliderEvent;
        /// <summary>
        /// Holds either one BoxCollider on itself or one child per column block, each with a
        /// BoxCollider; the list colliders mirrors those children index for index.
        /// </summary>
        private Transform shelvesRoot;

        /// <summary>
        /// Runs after the base init and resolves the part roots on the model by fixed child names,
        /// so a model missing any of them fails here.
        /// </summary>
        protected override void InitThisFuncs() {
            base.InitThisFuncs();
            Transform modelTrans = _selfTransC.Owner.ModelTrans;
            _colliderEvent = modelTrans.GetComponent<ModelEvent>();
            horizontalEdgeRoot = modelTrans.Find("横杆根节点");
            verticalEdgeRoot = modelTrans.Find("竖杆根节点");
            shelvesRoot = modelTrans.Find("货架碰撞");
            //单个碰撞体的情况
            BoxCollider boxCollider = shelvesRoot.GetComponent<BoxCollider>();
            if (colliders == null) {
                colliders = new List<BoxCollider>(4);
            }
            colliders.Clear();
            // With no collider on the root, the existing children are taken as the per-block
            // colliders in child order, and the list indices then match GetChild indices.
            if (boxCollider == null) {
                for (int i = 0; i < shelvesRoot.childCount; i++) {
                    boxCollider = shelvesRoot.GetChild(i).GetComponent<BoxCollider>();
                    colliders.Add(boxCollider);
                }
            } else {
                //对该货架碰撞体的初始化
                _colliderEvent.Call_RemoveColliderEventToObj(shelvesRoot.gameObject);
                // The single root collider is unregistered and removed, and per-block child
                // colliders are generated from the current layout fields in its place.
                GameObject.Destroy(boxCollider);
                UpdateTheShelvesPosAndSize(_totalSize,_aisleWidth,_doubleRow,_gridSize,_aisleNumber,_shelvesPadding);
            }
        }
        /// <summary>
        /// Every setter below follows the same pattern: the base updates the layout fields, then
        /// the collider blocks are rebuilt from them, and true is returned whatever the base
        /// reports.
        /// </summary>
        public override bool Call_SetTheAisleNumber(int t_newAisleNumber) {
            base.Call_SetTheAisleNumber(t_newAisleNumber);
            UpdateTheShelvesPosAndSize(_totalSize,_aisleWidth,_doubleRow,_gridSize,_aisleNumber,_shelvesPadding);
            return true;
        }
        public override bool Call_SetTheLevelNumber(int t_newLevelNumber) {
            base.Call_SetTheLevelNumber(t_newLevelNumber);
            UpdateTheShelvesPosAndSize(_totalSize,_aisleWidth,_doubleRow,_gridSize,_aisleNumber,_shelvesPadding);
            return true;
        }
        public override bool Call_SetTheRowsNumber(int t_newRowsNumber) {
            base.Call_SetTheRowsNumber(t_newRowsNumber);
            UpdateTheShelvesPosAndSize(_totalSize,_aisleWidth,_doubleRow,_gridSize,_aisleNumber,_shelvesPadding);
            return true;
        }
        public override bool Call_SetTheAisleWidth(float t_newAisleWidth) {
            base.Call_SetTheAisleWidth(t_newAisleWidth);
            UpdateTheShelvesPosAndSize(_totalSize,_aisleWidth,_doubleRow,_gridSize,_aisleNumber,_shelvesPadding);
            return true;
        }
        public override bool Call_SetTheShelvesType(string t_newShelvesType) {
            base.Call_SetTheShelvesType(t_newShelvesType);
            UpdateTheShelvesPosAndSize(_totalSize,_aisleWidth,_doubleRow,_gridSize,_aisleNumber,_shelvesPadding);
            return true;
        }
        public override bool Call_SetTheGridSize(Vector3 t_newSize) {
            base.Call_SetTheGridSize(t_newSize);
            UpdateTheShelvesPosAndSize(_totalSize,_aisleWidth,_doubleRow,_gridSize,_aisleNumber,_shelvesPadding);
            return true;
        }

        /// <summary>
        /// 更新组成货架的所有基础部件的数量
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_doubleRow"></param>
        protected override void UpdateNumberOfAllParts(Vector3 t_totalSize,int t_levelNum,int t_rowNum,int t_aisleNum,bool t_doubleRow) {
            // Pillars are counted before the horizontal parts; both only resize child lists, and
            // positions are set later by UpdateTransformOfAllParts.
            UpdateNumberOfTheSupportPillar(t_totalSize,t_rowNum,t_aisleNum,t_doubleRow);
            UpdateNumberOfTheHorizontalParts(t_totalSize,t_levelNum,t_rowNum,t_aisleNum,t_doubleRow);
        }
        /// <summary>
        /// 更新货架上所有部件的变换组件
        /// </summary>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_doubleRow"></param>
        /// <param name="t_gridSize"></param>
        /// <param name="t_aisleWidth"></param>
        /// <param name="t_totalSize"></param>
        protected override void UpdateTransformOfAllParts(int t_levelNum,int t_rowNum,int t_aisleNum,bool t_doubleRow,Vector3 t_gridSize,
            float t_aisleWidth,Vector3 t_totalSize,float t_shelvesLegHeight) {
            // The origin is the model centre, so x = -totalSize.x/2 is the left outer face from
            // which every aisle centre is measured.
            Vector3 _leftEdgePos = Vector3.zero;//整个货架整体的最左侧位置点
            _leftEdgePos.x -= t_totalSize.x * 0.5f;
            UpdateTransformOfTheSupportPillar(t_totalSize,_leftEdgePos,t_levelNum,t_rowNum,t_aisleNum,t_doubleRow,t_aisleWidth,_shelvesPadding,t_gridSize);
            UpdateTransformOfTheHorizontalParts(t_totalSize,_leftEdgePos,t_levelNum,t_rowNum,
                t_aisleNum,t_doubleRow,t_aisleWidth,_shelvesPadding,t_gridSize,t_shelvesLegHeight);
            //重新更新该设备的底盘碰撞体
            UpdateTheSizeOfEquipment(t_totalSize);
        }
        /// <summary>
        /// 更新横杆部分的数量
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        protected override void UpdateNumberOfTheHorizontalParts(Vector3 t_totalSize,int t_levelNum,int t_rowNum,int t_aisleNum,bool t_isDoubleRow) {
            t_levelNum -= 1;//底层货架的支撑杆会被整个货架模型已有的支撑杆所占用,所以会少一层横杆和立杆
            // Example: 3 levels, 2 aisles, 4 rows gives 2*2*2*5 = 40 cross pieces, two per depth
            // station (rows + 1 stations) per aisle per level.
            int num = t_levelNum * t_aisleNum * 2 * (t_rowNum + 1);  //每组横杆的数量
            UpdateNumOfTheObj(horizontalEdgeRoot,num);
            // Single row uses 4 beams per aisle per level (two column edges on each side of the
            // aisle); double row uses 8 because each side has two columns.
            num = t_isDoubleRow ? 8 : 4;//每组立杆的数量
            num *= t_levelNum * t_aisleNum;
            UpdateNumOfTheObj(verticalEdgeRoot,num);
        }
        /// <summary>
        /// 更新横杆部分的尺度位置信息
        /// </summary>
        /// <param name="t_totalSize">整个货架的尺寸信息</param>
        /// <param name="t_leftEdgePos">整个货架的最左侧位置信息</param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        /// <param name="t_aisleWidth"></param>
        /// <param name="t_shelvesPadding"></param>
        /// <param name="t_gridSize"></param>
        protected override void UpdateTransformOfTheHorizontalParts(Vector3 t_totalSize,Vector3 t_leftEdgePos,int t_levelNum,int t_rowNum,int t_aisleNum,
            bool t_isDoubleRow,float t_aisleWidth,float t_shelvesPadding,Vector3 t_gridSize,float t_shelvesLegHeight) {
            //每层横杆的尺度信息
            Vector3 size = new Vector3(0.04f,0.03f,t_totalSize.z);
            t_shelvesLegHeight = t_gridSize.y;
            t_levelNum -= 1;
            int i,j;
            int index = 0;
            Vector3 temp = Vector3.zero;
            //中间基准点的位置
            t_leftEdgePos.y = -(t_totalSize.y * 0.5f - t_shelvesLegHeight + size.y * 0.5f);
            // The first level is placed so that the top face of the 0.03-thick bar sits grid
            // height above the bottom of the total size; each later level steps up by grid height.
            temp.y = t_leftEdgePos.y;
            // Distance between neighbouring aisle centres, covering one aisle, the column on each
            // side and the padding between back-to-back columns; example grid 1, aisle 2, padding
            // 0.1 gives 4.1.
            float disR = t_aisleWidth + t_gridSize.x * 2 + t_shelvesPadding;
            // Offset from the aisle centre to the inner beam, putting the 0.04 beam just inside
            // the column's aisle-side edge; with aisle 2 this is 1.02.
            float disH = (size.x + t_aisleWidth) * 0.5f;
            // Step from the inner beam to the outer beam of the same column, keeping both inside
            // its width; grid 1 gives 0.96, so the beams sit at 1.02 and 1.98 from the aisle
            // centre.
            float disDelta = t_gridSize.x - size.x;
            if (t_isDoubleRow) { //双排
                // In double row the first aisle centre lies past two columns and the padding
                // between them: -T/2 + 2*grid + padding + aisle/2.
                t_leftEdgePos.x += (t_gridSize.x * 2 + t_shelvesPadding + t_aisleWidth * 0.5f);
                temp.x = t_leftEdgePos.x;
                // Double row adds a second column and a padding on each side, so the aisle pitch
                // becomes aisle + 4*grid + 3*padding.
                disR += (t_gridSize.x + t_shelvesPadding) * 2;
                for (i = 0; i < t_levelNum; i++) {
                    for (j = 0; j < t_aisleNum; j++) {
                        Vector3 localPos = temp;
                        Transform tf;
                        localPos.x -= disH;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x -= disDelta;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        // Crosses the padding between the two columns on this side so that the
                        // third beam lands just inside the inner edge of the outer column.
                        localPos.x -= (t_shelvesPadding + size.x);
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x -= disDelta;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        // The right-hand side mirrors the left, starting again from the aisle
                        // centre rather than from the last left-hand beam.
                        localPos.x = temp.x;
                        localPos.x += disH;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x += disDelta;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x += t_shelvesPadding + size.x;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x += disDelta;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        temp.x += disR;
                    }
                    // After each level, x goes back to the first aisle centre and y rises one grid
                    // height; index keeps counting, so children are consumed level by level, then
                    // aisle by aisle.
                    temp.x = t_leftEdgePos.x;
                    temp.y += t_gridSize.y;
                }
                // The cross pieces are centred on the middle of each double column pair: aisle/2 +
                // grid + padding/2 from the aisle centre, spanning 2*grid + padding.
                disH = (t_shelvesPadding + t_aisleWidth) * 0.5f + t_gridSize.x;
                size.x = t_gridSize.x * 2 + t_shelvesPadding;
            } else { //单排
                  // Single-row first aisle centre: one column width plus half an aisle from the
                  // left face; example T = 8.2, grid 1, aisle 2 gives -4.1 + 2 = -2.1.
                  t_leftEdgePos.x += (t_gridSize.x + t_aisleWidth * 0.5f);
                temp.x = t_leftEdgePos.x;
                for (i = 0; i < t_levelNum; i++) {
                    for (j = 0; j < t_aisleNum; j++) {
                        Vector3 localPos = temp;
                        Transform tf;
                        localPos.x -= disH;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x -= disDelta;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x = temp.x;
                        localPos.x += disH;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x += disDelta;
                        tf = verticalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        temp.x += disR;
                    }
                    temp.x = t_leftEdgePos.x;
                    temp.y += t_gridSize.y;
                }
                // Single-row cross pieces are centred on each column, (grid + aisle)/2 from the
                // aisle centre, and are one column wide.
                disH = (t_gridSize.x + t_aisleWidth) * 0.5f;
                size.x = t_gridSize.x;
            }
            // Cross pieces are thin in depth and start at the front face, from which they step
            // back by grid depth.
            size.z = 0.04f;
            t_leftEdgePos.z = -t_totalSize.z * 0.5f;
            temp.z = t_leftEdgePos.z;
            temp.y = t_leftEdgePos.y;
            index = 0;
            int indexOfDepth = 0;
            for (i = 0; i < t_levelNum; i++) {
                Vector3 localPos = temp;
                for (j = 0; j < t_aisleNum; j++) {
                    // Covers rowNum + 1 depth stations per aisle, the same count used by
                    // UpdateNumberOfTheHorizontalParts; example rows 3, grid depth 1, total depth
                    // 3 places stations at z = -1.5, -0.5, 0.5, 1.5.
                    for (indexOfDepth = t_rowNum; indexOfDepth > -1; indexOfDepth--) {
                        localPos.x = temp.x;
                        Transform tf;
                        localPos.x -= disH;
                        tf = horizontalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.x = temp.x;
                        localPos.x += disH;
                        tf = horizontalEdgeRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        localPos.z += t_gridSize.z;
                    }
                    // Depth is reset per aisle while x advances by the aisle pitch, so each aisle
                    // gets the same set of depth stations.
                    localPos.z = temp.z;
                    temp.x += disR;
                }
                temp.x = t_leftEdgePos.x;
                temp.y += t_gridSize.y;
            }
        }
        /// <summary>
        /// 更新本级的底部实体尺寸大小
        /// </summary>
        /// <param name="t_newSize"></param>
        protected override void UpdateTheSizeOfEquipment(Vector3 t_newSize) {
            _selfTransC.SetTheModelSize(t_newSize);
        }
        /// <summary>
        /// 更新每一列的货架的尺寸位置，同时更新对应的 box collider
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_aisleWidth"></param>
        /// <param name="t_isDoubleRow"></param>
        /// <param name="t_gridSize"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_shelvesPadding"></param>
        protected void UpdateTheShelvesPosAndSize(Vector3 t_totalSize,float t_aisleWidth,bool t_isDoubleRow,Vector3 t_gridSize,int t_aisleNum,float t_shelvesPadding) {
            int i = 0;
            BoxCollider bb;
            //对模型下的货架碰撞body的数量进行同步
            if (shelvesRoot.childCount < t_aisleNum + 1) {
                i = shelvesRoot.childCount;
                for (; i < t_aisleNum + 1; i++) {
                    // New blocks are appended at the end, so existing children and their list
                    // entries keep their indices.
                    GameObject tempObj = new GameObject("货架");
                    tempObj.transform.localRotation = Quaternion.identity;
                    bb = tempObj.AddComponent<BoxCollider>();
                    tempObj.transform.SetParent(shelvesRoot);
                    _colliderEvent.Call_AddColliderEventToObj(tempObj);
                    colliders.Add(bb);
                }
            } else {
                i = shelvesRoot.childCount - 1;
                // Surplus blocks are removed from the highest index down, so the list removal and
                // the child indices stay aligned.
                for (; i > t_aisleNum; i--) {
                    GameObject tempObj = shelvesRoot.GetChild(i).gameObject;
                    _colliderEvent.Call_RemoveColliderEventToObj(tempObj);
                    // Destroy only takes effect at the end of the frame, so the object is
                    // reparented first, which drops it from shelvesRoot at once and keeps
                    // childCount and GetChild correct for the rest of this method.
                    tempObj.transform.SetParent(Singleton<PoolsManager>.Instance.poolObj);
                    GameObject.Destroy(tempObj);
                    colliders.RemoveAt(i);
                }
            }
            //每一列的中心点
            Vector3 tempPos = new Vector3(-t_totalSize.x * 0.5f,0,0);
            Vector3 tempSize;
            if (t_isDoubleRow) {
                // An outer block spans the outermost columns of one side: one column in single
                // row, two columns and their padding in double row.
                tempSize = new Vector3(t_gridSize.x * 2 + t_shelvesPadding,_totalSize.y,_totalSize.z);
            } else {
                tempSize = new Vector3(t_gridSize.x,_totalSize.y,_totalSize.z);
            }
            //每一列的尺度
            float disT = tempSize.x * 0.5f;
            // The first and last blocks are mirror images: the first centre is half an outer block
            // in from the left face, and the last one is its negation.
            Transform tempTrans = shelvesRoot.GetChild(0);
            tempPos.x += disT;
            tempTrans.localPosition = tempPos;
            tempTrans = shelvesRoot.GetChild(shelvesRoot.childCount - 1);
            tempPos.x = -tempPos.x;
            tempTrans.localPosition = tempPos;

            colliders[0].size = tempSize;
            colliders[colliders.Count - 1].size = tempSize;
            // tempPos returns to the first block centre, from which the inner blocks are derived.
            tempPos.x = -tempPos.x;
            if (t_isDoubleRow) {
                //偏移一半长度
                tempPos.x -= (t_gridSize.x + t_shelvesPadding);
                // Double-row inner block pitch equals the aisle pitch, aisle + 4*grid + 3*padding;
                // example grid 1, padding 0.1, aisle 2 gives 6.3, and each inner block is 4.3
                // wide.
                disT = t_shelvesPadding * 3 + t_gridSize.x * 4 + t_aisleWidth;
                tempPos.x += disT;
                tempSize.x = t_gridSize.x * 4 + t_shelvesPadding * 3;
                for (i = 1; i < t_aisleNum; i++) {
                    shelvesRoot.GetChild(i).localPosition = tempPos;
                    //重新计算碰撞体尺度信息
                    colliders[i].size = tempSize;
                    tempPos.x += disT;
                }
            } else {
                //偏移一半长度
                tempPos.x -= (t_gridSize.x + t_shelvesPadding) * 0.5f;
                // A single-row inner block covers two back-to-back columns and their padding;
                // example grid 1, padding 0.1 gives 2.1 wide, centred 2.1 + aisle past a point
                // half a padding left of the left face.
                tempSize.x = t_shelvesPadding + t_gridSize.x * 2;
                // The inner loop covers indices 1 to aisleNum - 1, so one aisle leaves only the
                // two outer blocks, and the last child keeps its mirrored position.
                disT = t_shelvesPadding + t_gridSize.x * 2 + t_aisleWidth;
                tempPos.x += disT;
                for (i = 1; i < t_aisleNum; i++) {
                    shelvesRoot.GetChild(i).localPosition = tempPos;
                    //重新计算碰撞体尺度信息
                    colliders[i].size = tempSize;
                    tempPos.x += disT;
                }
            }
        }
    }
}
