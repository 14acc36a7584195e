/*
 * Places the shelf boards of a plane shelf rack, one flat board per column per level, on top of
 * the legs and pillars that the base class handles. The board count is set from the level, aisle
 * and double-row values, and the placement then visits the children in that same order. Boards
 * walk left to right through each level and start over at the left edge one grid height higher.
 */
using UnityEngine;

namespace ECS.DeformationFuncs {
    /// <summary>
    /// 平面货架的形变实现
    /// </summary>
    public class PlaneShelvesDeformation : CommonShelvesDeformation {
        /// <summary>
        /// Parent of all boards, consumed by index in level, then aisle, then column order.
        /// </summary>
        private Transform horizontalPoleRoot;

        protected override void InitThisFuncs() {
            base.InitThisFuncs();
            Transform modelTrans = _selfTransC.Owner.ModelTrans;
            horizontalPoleRoot = modelTrans.Find("隔板");
        }
        /// <summary>
        /// 更新组成横杆部分的数量
        /// </summary>
        /// <param name="t_totalSize">整个货架的尺寸信息</param>
        /// <param name="t_levelNum">货架的层数</param>
        /// <param name="t_rowNum">货架的行的数量</param>
        /// <param name="t_aisleNum">货架的通道数量</param>
        /// <param name="t_isDoubleRow">是否为双排</param>
        protected override void UpdateNumberOfTheHorizontalParts(Vector3 t_totalSize,int t_levelNum,int t_rowNum,int t_aisleNum,bool t_isDoubleRow) {
            // Each aisle has one board per column on each side, 2 in single row or 4 in double
            // row; example 3 levels, 2 aisles, double gives 24. Unlike the ground frame rack, the
            // lowest level is included.
            int num = t_isDoubleRow ? 2 : 1;//是否是双排
            num *= t_levelNum * t_aisleNum * 2;//每一层的通道数量
            UpdateNumOfTheObj(horizontalPoleRoot,num);
        }
        /// <summary>
        /// 更新横杆部分的尺度位置信息
        /// </summary>
        /// <param name="t_totalSize">整个货架的尺寸信息</param>
        /// <param name="t_leftEdgePos">整个货架的最左侧位置信息</param>
        /// <param name="t_levelNum">货架的层数</param>
        /// <param name="t_rowNum">货架的行的数量</param>
        /// <param name="t_aisleNum">货架的通道数量</param>
        /// <param name="t_isDoubleRow">是否为双排</param>
        /// <param name="t_aisleWidth">通道宽度</param>
        /// <param name="t_shelvesPadding">双排的间隔</param>
        /// <param name="t_gridSize">每个格子的大小</param>
        protected override void UpdateTransformOfTheHorizontalParts(Vector3 t_totalSize,Vector3 t_leftEdgePos,int t_levelNum,int t_rowNum,int t_aisleNum,
            bool t_isDoubleRow,float t_aisleWidth,float t_shelvesPadding,Vector3 t_gridSize,float t_shelvesLegHeight) {
            // Boards are one column wide, 0.03 thick and span the full depth; the first board
            // centre is half a column in from the left face.
            Vector3 _size = new Vector3(t_gridSize.x,0.03f,t_totalSize.z);
            t_leftEdgePos.x += t_gridSize.x * 0.5f;
            
            int i, j;
            int index = 0;
            Vector3 temp = t_leftEdgePos;
            // The board is lowered by half its thickness so that its top face lies at leg height
            // above the bottom of the total size.
            temp.y -= t_totalSize.y * 0.5f - t_shelvesLegHeight;
            temp.y -= (_size.y * 0.5f);    
            if (t_isDoubleRow) { //双排
                for (i = 0; i < t_levelNum; i++) {
                    for (j = 0; j < t_aisleNum; j++) {
                        //第一层的第一列
                        Vector3 localPos = temp;
                        Transform tf = horizontalPoleRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = _size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        //第二列
                        temp.x += t_shelvesPadding + t_gridSize.x;
                        localPos = temp;
                        tf = horizontalPoleRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = _size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        //第三列
                        temp.x += t_aisleWidth + t_gridSize.x;
                        localPos = temp;
                        tf = horizontalPoleRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = _size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        //第四列
                        temp.x += t_shelvesPadding + t_gridSize.x;
                        localPos = temp;
                        tf = horizontalPoleRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = _size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        // Steps across the padding between back-to-back columns to the first board
                        // of the next aisle.
                        temp.x += t_shelvesPadding + t_gridSize.x;
                    }
                    temp.x  = t_leftEdgePos.x;
                    temp.y += t_gridSize.y;
                }         
            } else { //单排
                for (i = 0; i < t_levelNum; i++) {
                    for (j = 0; j < t_aisleNum; j++) {
                        //第一层的第一列
                        Vector3 localPos = temp;
                        Transform tf = horizontalPoleRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = _size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        //第二列
                        temp.x += t_aisleWidth + t_gridSize.x;
                        localPos = temp;
                        tf = horizontalPoleRoot.GetChild(index);
                        tf.localPosition = localPos;
                        tf.localScale = _size;
                        tf.localRotation = Quaternion.identity;
                        index++;
                        // Crosses the padding between back-to-back columns; padding 0.1 puts the
                        // next aisle's first board 4.1 right of the previous one.
                        temp.x += t_shelvesPadding + t_gridSize.x;
                    }
                    temp.x = t_leftEdgePos.x;
                    temp.y += t_gridSize.y;
                } 
            }
        }
    }
}
