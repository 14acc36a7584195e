/*
 * Lays out the beam pieces of a frame shelf as children of two root nodes, addressed by child
 * index. InitThisFuncs extends the base setup by finding both roots under the owner's model.
 * UpdateNumberOfTheHorizontalParts computes how many pieces each root needs and passes the counts
 * to UpdateNumOfTheObj. UpdateTransformOfTheHorizontalParts then sets position, scale and identity
 * rotation on children 0 to count-1, in the same order the counts assume. The counts must be
 * applied first, since GetChild needs every index it reads to exist.
 */
using ECS.DeformationFuncs;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 框架货架 的形变功能类
    /// </summary>
    public class FrameShelvesDeformation : CommonShelvesDeformation
    {
        public FrameShelvesDeformation() { }

        /// <summary>
        /// 横杆节点
        /// </summary>
        private Transform horizontalEdgeRoot;

        /// <summary>
        /// 竖杆节点
        /// </summary>
        private Transform verticalEdgeRoot;

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();

            // Find with a plain name searches only direct children of the model, and returns null
            // if a root node is missing.
            Transform goroot = _selfTransC.Owner.ModelTrans;
            horizontalEdgeRoot = goroot.Find("横杆根节点");
            verticalEdgeRoot = goroot.Find("竖杆根节点");
        }
        /// <summary>
        /// 更新部件数量
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        protected override void UpdateNumberOfTheHorizontalParts(Vector3 t_totalSize, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_isDoubleRow)
        {
            //计算横梁数量
            int count = t_levelNum * t_aisleNum * 2 * (t_rowNum + 1);
            // There are two pieces for each of the rowNum+1 row boundaries, per aisle, per level.
            // For example, 2 levels, 3 aisles and 4 rows give 2*3*2*5 = 60.
            UpdateNumOfTheObj(horizontalEdgeRoot, count);
            //计算竖梁数量
            count = t_isDoubleRow ? 8 : 4;
            // There are 8 pieces per aisle per level for double rows and 4 for single rows,
            // matching the eight or four GetChild calls per aisle below. For example, 2 levels and
            // 3 aisles give 48 or 24.
            count *= t_levelNum * t_aisleNum;
            UpdateNumOfTheObj(verticalEdgeRoot, count);
        }
        /// <summary>
        /// 更新部件位置，旋转，大小
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_leftEdgePos"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        /// <param name="t_aisleWidth"></param>
        /// <param name="t_shelvesPadding"></param>
        /// <param name="t_gridSize"></param>
        /// <param name="t_shelvesLegHeight"></param>
        protected override void UpdateTransformOfTheHorizontalParts(Vector3 t_totalSize, Vector3 t_leftEdgePos, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_isDoubleRow, float t_aisleWidth, float t_shelvesPadding, Vector3 t_gridSize,float t_shelvesLegHeight)
        {
            //更新垂直方向的形体
            Vector3 scale = new Vector3(0.04f, 0.03f, t_totalSize.z);
            int n, i;
            int num = 0;
            Vector3 pos = Vector3.zero;
            // t_leftEdgePos is a struct copy, so editing it changes nothing for the caller. The
            // first layer sits at leg height above the bottom: a total height of 3 and legs of 0.2
            // give y = -(1.5 - 0.2 + 0.015) = -1.315.
            t_leftEdgePos.y = -(t_totalSize.y * 0.5f - t_shelvesLegHeight + scale.y * 0.5f);
            pos.y = t_leftEdgePos.y;
            // This is the distance between aisle centres. For example, an aisle width of 1.5, grid
            // x of 1 and padding of 0.1 give 3.6.
            float spacingH = t_aisleWidth + t_gridSize.x * 2f + t_shelvesPadding;
            // With the same numbers, offH = 0.77 puts the first piece just outside the aisle
            // half-width, and offV = 0.96 steps one grid cell minus the 0.04 piece width.
            float offH = (scale.x + t_aisleWidth) * 0.5f;
            float offV = t_gridSize.x - scale.x;
            Vector3 t;
            if (t_isDoubleRow)
            {
                // In double rows the first aisle centre lies two cells, the padding and half an
                // aisle from the left edge. Spacing grows by two more cells plus padding each, 2.2
                // in the example.
                t_leftEdgePos.x += t_gridSize.x * 2f + t_shelvesPadding + t_aisleWidth * 0.5f;
                pos.x = t_leftEdgePos.x;
                spacingH += (t_gridSize.x + t_shelvesPadding) * 2f;
                for (n = 0; n < t_levelNum; n++)
                {
                    for (i = 0; i < t_aisleNum; i++)
                    {
                        // Each aisle gets four pieces leftward (inner cell edge, outer cell edge,
                        // across the padding gap, next cell edge) and four mirrored rightward, in
                        // that child order.
                        t = pos;
                        t.x -= offH;
                        Transform tr1 = verticalEdgeRoot.GetChild(num);
                        tr1.localPosition = t;
                        tr1.localScale = scale;
                        tr1.localRotation = Quaternion.identity;
                        num++;
                        t.x -= offV;
                        Transform tr2 = verticalEdgeRoot.GetChild(num);
                        tr2.localPosition = t;
                        tr2.localScale = scale;
                        tr2.localRotation = Quaternion.identity;
                        num++;
                        t.x -= t_shelvesPadding + scale.x;
                        Transform tr3 = verticalEdgeRoot.GetChild(num);
                        tr3.localPosition = t;
                        tr3.localScale = scale;
                        tr3.localRotation = Quaternion.identity;
                        num++;
                        t.x -= offV;
                        Transform tr4 = verticalEdgeRoot.GetChild(num);
                        tr4.localPosition = t;
                        tr4.localScale = scale;
                        tr4.localRotation = Quaternion.identity;
                        num++;
                        t.x = pos.x;
                        t.x += offH;
                        Transform tr5 = verticalEdgeRoot.GetChild(num);
                        tr5.localPosition = t;
                        tr5.localScale = scale;
                        tr5.localRotation = Quaternion.identity;
                        num++;
                        t.x += offV;
                        Transform tr6 = verticalEdgeRoot.GetChild(num);
                        tr6.localPosition = t;
                        tr6.localScale = scale;
                        tr6.localRotation = Quaternion.identity;
                        num++;
                        t.x += t_shelvesPadding + scale.x;
                        Transform tr7 = verticalEdgeRoot.GetChild(num);
                        tr7.localPosition = t;
                        tr7.localScale = scale;
                        tr7.localRotation = Quaternion.identity;
                        num++;
                        t.x += offV;
                        Transform tr8 = verticalEdgeRoot.GetChild(num);
                        tr8.localPosition = t;
                        tr8.localScale = scale;
                        tr8.localRotation = Quaternion.identity;
                        num++;
                        // Moving to the next aisle, then back to the left edge and up one grid
                        // cell per level, matches the level-major, aisle-minor order of the child
                        // indices.
                        pos.x += spacingH;
                    }
                    pos.x = t_leftEdgePos.x;
                    pos.y += t_gridSize.y;
                }
                // The cross pieces now span both cells and the gap beside the aisle. In the
                // example offH = 1.8 and width = 2.1, covering 0.75 to 2.85 from the aisle centre.
                offH = (t_shelvesPadding + t_aisleWidth) * 0.5f + t_gridSize.x;
                scale.x = t_gridSize.x * 2f + t_shelvesPadding;
            }
            else
            {
                // In single rows the first aisle centre lies one cell and half an aisle from the
                // left edge.
                t_leftEdgePos.x += t_gridSize.x + t_aisleWidth * 0.5f;
                pos.x = t_leftEdgePos.x;
                for (n = 0; n < t_levelNum; n++)
                {
                    for (i = 0; i < t_aisleNum; i++)
                    {
                        t = pos;
                        t.x -= offH;
                        Transform tr1 = verticalEdgeRoot.GetChild(num);
                        tr1.localPosition = t;
                        tr1.localScale = scale;
                        tr1.localRotation = Quaternion.identity;
                        num++;
                        t.x -= offV;
                        Transform tr2 = verticalEdgeRoot.GetChild(num);
                        tr2.localPosition = t;
                        tr2.localScale = scale;
                        tr2.localRotation = Quaternion.identity;
                        num++;
                        t.x = pos.x;
                        t.x += offH;
                        Transform tr5 = verticalEdgeRoot.GetChild(num);
                        tr5.localPosition = t;
                        tr5.localScale = scale;
                        tr5.localRotation = Quaternion.identity;
                        num++;
                        t.x += offV;
                        Transform tr6 = verticalEdgeRoot.GetChild(num);
                        tr6.localPosition = t;
                        tr6.localScale = scale;
                        tr6.localRotation = Quaternion.identity;
                        num++;
                        pos.x += spacingH;
                    }
                    pos.x = t_leftEdgePos.x;
                    pos.y += t_gridSize.y;
                }
                // The cross pieces span one cell beside the aisle. In the example offH = 1.25 and
                // width = 1, covering 0.75 to 1.75 from the aisle centre.
                offH = (t_gridSize.x + t_aisleWidth) * 0.5f;
                scale.x = t_gridSize.x;
            }
            //更新水平方向的形体
            scale.z = 0.04f;
            // Cross pieces start at the front face and step back one grid depth per row boundary.
            t_leftEdgePos.z = -t_totalSize.z * 0.5f;
            pos.z = t_leftEdgePos.z;
            pos.y = t_leftEdgePos.y;
            num = 0;
            int rowID = 0;
            for (n = 0; n < t_levelNum; n++)
            {
                t = pos;
                for (i = 0; i < t_aisleNum; i++)
                {
                    // The loop runs rowNum+1 times, placing a left and a right piece at each row
                    // boundary, which matches the 2*(rowNum+1) per aisle counted earlier.
                    for (rowID = t_rowNum; rowID > -1; rowID--)
                    {
                        t.x = pos.x;
                        t.x -= offH;
                        Transform tr1 = horizontalEdgeRoot.GetChild(num);
                        tr1.localPosition = t;
                        tr1.localScale = scale;
                        tr1.localRotation = Quaternion.identity;
                        num++;
                        t.x = pos.x;
                        t.x += offH;
                        Transform tr2 = horizontalEdgeRoot.GetChild(num);
                        tr2.localPosition = t;
                        tr2.localScale = scale;
                        tr2.localRotation = Quaternion.identity;
                        num++;
                        t.z += t_gridSize.z;
                    }
                    // Depth resets for the next aisle, and after each level x resets while y rises
                    // one grid cell.
                    t.z = pos.z;
                    pos.x += spacingH;
                }
                pos.x = t_leftEdgePos.x;
                pos.y += t_gridSize.y;
            }
        }
    }
}
