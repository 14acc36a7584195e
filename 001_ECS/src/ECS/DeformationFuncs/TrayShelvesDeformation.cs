/*
 * Resizes a pallet-rack model in place by moving and rescaling child Transforms instead of
 * rebuilding it. After the base set-up, each shelf unit under shelvesRoot, taken from child index
 * 1 onward, supplies three pole groups that are appended side by side to verticalPoleRoots,
 * horizontalPoleRoots and connectHorizontalPoleRoots, and the setters walk those groups. Each
 * setter compares the new value with the stored gridSize, gridTable, shelvesLegsHeight or
 * _shelvesInterval and applies only the difference or a fresh layout to the poles. Most of them
 * write the new value only after the layout, because the maths needs both old and new. They then
 * refresh the collider, motion path, adsorption and goods as each change requires.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 货盘货架的变形体类。
    /// </summary>
    public class TrayShelvesDeformation : ShelvesDeformation
    {

        //横向支架的父物体队列
        private List<Transform> horizontalPoleRoots;
        //横向连接支架的父物体队列
        private List<Transform> connectHorizontalPoleRoots;

        /// <summary>
        /// 重写OnInitialized函数，给货盘货架的横向支架的
        /// 父物体队列和横向连接支架的父物体队列分配内存。
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();

            // Capacity 2 is only a starting size; the lists grow to one entry per shelf unit when
            // OnInitlaziedShelves fills them.
            horizontalPoleRoots = new List<Transform>(2);
            connectHorizontalPoleRoots = new List<Transform>(2);
        }

        /// <summary>
        /// 重写OnInitlaziedShelves函数，实现初始化货盘货架的相关数据。
        /// </summary>
        protected override void OnInitlaziedShelves()
        {
            base.OnInitlaziedShelves();

            // Emptied before the loop so that a repeated initialisation does not append the same
            // roots a second time.
            horizontalPoleRoots.Clear();
            connectHorizontalPoleRoots.Clear();

            Transform t_childT;
            for (int i = 0; i < _shelvesNum; i++)
            {
                // Child 0 of shelvesRoot is skipped, so shelf unit i sits at child i + 1. Its
                // first three children must be the vertical, horizontal and connecting pole roots,
                // in that order. The same index i is then used across all three lists by every
                // setter.
                t_childT = shelvesRoot.GetChild(i + 1);
                verticalPoleRoots.Add(t_childT.GetChild(0));
                horizontalPoleRoots.Add(t_childT.GetChild(1));
                connectHorizontalPoleRoots.Add(t_childT.GetChild(2));
            }
        }

        /// <summary>
        /// 设置货盘货架的总的长（X）宽（Z）高（Y）。
        /// </summary>
        /// <param name="size">X为长，Z为宽，Y为高。</param>
        public override void Call_SetGridSizeOfShelves(Vector3 size)
        {
            base.Call_SetGridSizeOfShelves(size);

            bool tb_needReset = false;//判断是否需要重置货位与仓库点的数据
            // gridSize still holds the previous size here and is overwritten only near the end, so
            // t_sub is the per-axis change. Each branch below reacts to one axis, and a difference
            // of 0.01 or less counts as no change.
            Vector3 t_sub = size - gridSize;

            Vector3 t_pos;//存储位置数据
            Vector3 t_tempPos;//存储临时位置数据
            Vector3 t_scale;//存储缩放数据
            int w;//多重循环中使用
            int h;//多重循环中使用

            //当货位的长（X）值（长）发生变化时，需要缩放竖直方向上的支架、
            //横向支架以及连接横向支架的相关数值
            if (Mathf.Abs(t_sub.x) > 0.01f)
            {
                //重新设置竖直方向上的支架的位置参数
                t_pos.x = 0.0f;
                t_pos.y = 0.0f;
                // Vertical poles come in front/back pairs, one pair per column boundary, centred
                // on z = 0. With gridTable.x = 3 and size.x = 1 the pairs sit at z = -1.5, -0.5,
                // 0.5 and 1.5, and each pair is split ±size.y / 2 on x.
                t_pos.z = -size.x * gridTable.x * 0.5f;

                t_scale.x = size.y * 0.5f;
                t_scale.y = 0.0f;
                t_scale.z = 0.0f;

                foreach (Transform item in verticalPoleRoots)
                {
                    t_tempPos = t_pos;
                    // Each pass consumes two children, the -x and +x pole of one pair, so every
                    // vertical root is expected to hold an even number of children.
                    for (w = 0; w < item.childCount;)
                    {
                        item.GetChild(w).localPosition = t_tempPos - t_scale;
                        w++;

                        item.GetChild(w).localPosition = t_tempPos + t_scale;
                        w++;

                        t_tempPos.z += size.x;
                    }
                }

                //重新设置横向支架的缩放参数
                t_scale.x = 0.0f;
                t_scale.y = 0.0f;
                // Horizontal poles span every column, so their length grows by the per-slot change
                // times the column count. The change is added to the current scale, which must
                // already match the old size. Example: 3 columns with size.x going from 1.0 to 1.2
                // add 0.6 to scale z.
                t_scale.z = t_sub.x * gridTable.x;

                foreach (Transform item in horizontalPoleRoots)
                {
                    for (w = 0; w < item.childCount; w++)
                    {
                        item.GetChild(w).localScale += t_scale;
                    }
                }

                //重新设置连接支架的位置参数
                t_pos.x = 0.0f;
                // Connecting poles form a grid that starts at the bottom-front corner: y starts at
                // minus half of the layer stack minus leg height, and z starts at minus half of
                // the total length.
                t_pos.y = -(size.z * gridTable.y - shelvesLegsHeight) * 0.5f;
                t_pos.z = -size.x * gridTable.x * 0.5f;

                foreach (Transform item in connectHorizontalPoleRoots)
                {
                    t_tempPos = t_pos;
                    for (w = 0; w <= gridTable.y; w++)
                    {
                        for (h = 0; h <= gridTable.x; h++)
                        {
                            // Children are stored row by row, so row w, column h is child w *
                            // (gridTable.x + 1) + h. Each root therefore needs (gridTable.y + 1) *
                            // (gridTable.x + 1) children.
                            item.GetChild(w * (gridTable.x + 1) + h).localPosition = t_tempPos;
                            t_tempPos.z += size.x;
                        }
                        // Back to the first column and one layer up for the next row.
                        t_tempPos.z = t_pos.z;
                        t_tempPos.y += size.z;
                    }
                }

                tb_needReset = true;//判断需要重置货位与仓库点的数据
            }

            //当货位的宽（Y）值（宽）发生变化时，需要缩放横向方向上的支架

            if (Mathf.Abs(t_sub.y) > 0.01f)
            {
                // Width growth is shared by both sides, so only half of it is applied in each
                // direction below.
                t_sub.y *= 0.5f;

                Transform t_childT;

                //重新设置货盘货架各货位的位置，使各货盘货架的位置始终与仓库点的位置对应
                for (w = 0; w < _shelvesNum; w++)
                {
                    t_childT = shelvesRoot.GetChild(w + 1);
                    t_pos = t_childT.localPosition;

                    // Even units move toward -x and odd units toward +x, and units further out
                    // move further. With a width change of 0.4 (0.2 per side), units 0 and 1 move
                    // 0.2 and units 2 and 3 move 0.4, which keeps paired units symmetric about the
                    // centre.
                    if (w % 2 == 0)
                    {
                        t_pos.x -= (1 + w / 2) * t_sub.y;
                        t_childT.localPosition = t_pos;
                    }
                    else
                    {
                        t_pos.x += (1 + w / 2) * t_sub.y;
                        t_childT.localPosition = t_pos;
                    }
                }

                //重新设置连接支架的缩放参数
                t_scale.x = t_sub.y;
                t_scale.y = 0.0f;
                t_scale.z = 0.0f;

                foreach (Transform item in connectHorizontalPoleRoots)
                {
                    for (w = 0; w < item.childCount; w++)
                    {
                        item.GetChild(w).localScale += t_scale;
                    }
                }

                //重新设置竖直方向上的支架的位置参数
                t_pos.x = t_sub.y;
                t_pos.y = 0.0f;
                t_pos.z = 0.0f;

                foreach (Transform item in verticalPoleRoots)
                {
                    for (w = 0; w < item.childCount; w++)
                    {
                        item.GetChild(w).localPosition -= t_pos;
                        w++;

                        item.GetChild(w).localPosition += t_pos;
                    }
                }

                //重新设置横向支架的位置参数
                foreach (Transform item in horizontalPoleRoots)
                {
                    for (w = 0; w < item.childCount; w++)
                    {
                        item.GetChild(w).localPosition -= t_pos;
                        w++;

                        item.GetChild(w).localPosition += t_pos;
                    }
                }
            }

            //当仓库点的长（Z）值（高）发生改变时，需要缩放竖直方向上的支架、
            //水平方向上的支架和连接支架
            if (Mathf.Abs(t_sub.z) > 0.01f)
            {
                // A layer-height change moves every height-dependent piece, so the motion path and
                // adsorption are flagged for reset.
                tb_needReset = true;

                t_scale.x = 0.0f;
                // Vertical poles span all layers, so their height grows by the layer change times
                // the layer count.
                t_scale.y = t_sub.z * gridTable.y;
                t_scale.z = 0.0f;

                foreach (Transform item in verticalPoleRoots)
                {
                    for (w = 0; w < item.childCount; w++)
                    {
                        item.GetChild(w).localScale += t_scale;
                    }
                }

                t_pos.x = 0.0f;
                t_pos.y = -(size.z * gridTable.y - shelvesLegsHeight) * 0.5f;
                t_pos.z = 0.0f;

                // Horizontal pole pairs are laid out again from the bottom, one pair per layer
                // boundary, stepping size.z upward, with each pair split ±size.y / 2 on x.
                t_scale.x = size.y * 0.5f;
                t_scale.y = 0.0f;
                t_scale.z = 0.0f;

                foreach (Transform item in horizontalPoleRoots)
                {
                    t_tempPos = t_pos;
                    for (w = 0; w < item.childCount;)
                    {
                        item.GetChild(w).localPosition = t_tempPos - t_scale;
                        w++;

                        item.GetChild(w).localPosition = t_tempPos + t_scale;
                        w++;

                        t_tempPos.y += size.z;
                    }
                }

                // This is the same connecting-pole grid as in the column-length branch, now
                // stepped by the new layer height.
                t_pos.z = -size.x * gridTable.x * 0.5f;
                foreach (Transform item in connectHorizontalPoleRoots)
                {
                    t_tempPos = t_pos;
                    for (w = 0; w < (gridTable.y + 1); w++)
                    {
                        for (h = 0; h < (gridTable.x + 1); h++)
                        {
                            item.GetChild(w * (gridTable.x + 1) + h).localPosition = t_tempPos;
                            t_tempPos.z += size.x;
                        }

                        t_tempPos.z = t_pos.z;
                        t_tempPos.y += size.z;
                    }
                }

                // Raises the model by half of the total height change along the rack's up axis.
                // With 4 layers and size.z going from 1.0 to 1.2, the verticals grow 0.8 and the
                // model moves up 0.4.
                t_pos = t_sub.z * gridTable.y * 0.5f * shelvesRoot.up;
                _selfTransC.SetTheModelsPos(t_pos + _selfTransC.GetTheModelsPos());

                //根据仓库点的层数（Y）、长（Z）以及货架的支架脚高度运算
                //对应的平面点定位位置高度的值
                UpdateTheDirPlanePos(((gridTable.y * size.z) + shelvesLegsHeight) * 0.5f);
            }

            // Stored only after all branches so that t_sub is always measured against the size
            // from the previous call.
            gridSize = size;

            //更新碰撞器容器尺寸
            UpdateTheShelvsCollider();
            // A width-only change leaves the motion path and adsorption untouched, while the goods
            // are repositioned in every case.
            if (tb_needReset)
            {
                ResetTheMotionPath();
                ResetTheAdsorption();
            }
            Call_UpdateThePosOfGoods();
        }

        /// <summary>
        /// 设置货盘货架的支架脚高度。支架脚的高度只能在动态生成时调用
        /// 不能和设置货仓的大小那样单独进行，这样会产生位置偏差。
        /// </summary>
        /// <param name="t_newLegsHeight">新设置的货盘货架的支架脚高度。</param>
        public override void Call_SetTheShelvesLegs(float t_newLegsHeight)
        {
            // Differences under 0.01 return before the base call, so the incremental scaling below
            // never runs for them.
            if (Mathf.Abs(t_newLegsHeight - shelvesLegsHeight) < 0.01f)
            {
                return;
            }
            base.Call_SetTheShelvesLegs(t_newLegsHeight);

            //计算缩放值
            float t_scaleValue = t_newLegsHeight - shelvesLegsHeight;
            // The leg difference drives every change below. Vertical poles lengthen by the full
            // difference, while horizontal poles, connecting poles, the model and the goods move
            // up by half of it. Example: legs going from 0.2 to 0.3 give verticals 0.1 longer and
            // a 0.05 upward shift.
            Vector3 t_scale = Vector3.zero;
            t_scale.y = t_scaleValue;

            //竖直方向支架的缩放与位置变换
            int i;
            foreach (Transform item in verticalPoleRoots)
            {
                for (i = 0; i < item.childCount; i++)
                {
                    item.GetChild(i).localScale += t_scale;
                }
            }

            t_scale.y *= 0.5f;
            //横向支架的缩放与位置变换
            foreach (Transform item in horizontalPoleRoots)
            {
                for (i = 0; i < item.childCount; i++)
                {
                    item.GetChild(i).localPosition += t_scale;
                }
            }

            //连接支架的缩放与位置变换
            foreach (Transform item in connectHorizontalPoleRoots)
            {
                for (i = 0; i < item.childCount; i++)
                {
                    item.GetChild(i).localPosition += t_scale;
                }
            }

            //父物体的位置偏移
            _selfTransC.SetTheModelsPos(t_scale + _selfTransC.GetTheModelsPos());

            //根据仓库点的层数（Y）、长（Z）以及货架的支架脚高度运算
            //对应的平面点定位位置高度的值
            UpdateTheDirPlanePos(((gridTable.y * gridSize.z) + t_newLegsHeight) * 0.5f);

            // shelvesLegsHeight is written only after UpdateTheDirPlanePos, so that call is
            // given the new leg height directly.
            shelvesLegsHeight = t_newLegsHeight;

            //更新货盘货架上面的货物的位置
            t_scaleValue *= 0.5f;
            // Every child of _goodsRoot is lifted by the same half-difference so the goods stay on
            // their layers.
            for (i = 0; i < _goodsRoot.childCount; i++)
            {
                Transform t_goods = _goodsRoot.GetChild(i);
                Vector3 t_pos = t_goods.localPosition;
                t_pos.y += t_scaleValue;
                t_goods.localPosition = t_pos;
            }

            UpdateTheShelvsCollider();
        }



        /// <summary>
        /// 重写货盘货架横向布局的仓库点数（X）设置。
        /// </summary>
        /// <param name="t_col">新的横向的仓库点数。</param>
        public override void Call_SetGridTableXOfShelves(int t_col)
        {
            if (t_col == gridTable.x)
            {
                return;
            }

            base.Call_SetGridTableXOfShelves(t_col);

            // The column delta is measured before gridTable.x changes; it drives the horizontal
            // pole length below.
            int t_subCol = t_col - gridTable.x;

            #region 货架缩放与连接支架添加

            for (int i = 0; i < _shelvesNum; i++)
            {
                // Vertical roots need one pair per column boundary, (t_col + 1) * 2. Connecting
                // roots need one pole per column boundary per level, (t_col + 1) * (gridTable.y +
                // 1). Child 0 of each root is the template, so each root must keep at least one
                // child.
                MakeObjToNeedNum(verticalPoleRoots[i], (t_col + 1) * 2, verticalPoleRoots[i].GetChild(0).gameObject);
                MakeObjToNeedNum(connectHorizontalPoleRoots[i],
                    (t_col + 1) * (1 + gridTable.y), connectHorizontalPoleRoots[i].GetChild(0).gameObject);
            }

            //横向支架的缩放变换
            Vector3 t_pos = Vector3.zero;
            // Horizontal poles receive an absolute scale: the first unit's first pole plus the
            // column delta times the slot length. For example, going from 3 to 5 columns with
            // gridSize.x = 1 adds 2 to z. This assumes all horizontal poles share that scale.
            Vector3 t_scale = horizontalPoleRoots[0].GetChild(0).localScale;
            t_scale.z += t_subCol * gridSize.x;
            int j;

            foreach (Transform item in horizontalPoleRoots)
            {
                for (j = item.childCount - 1; j > -1; j--)
                {
                    item.GetChild(j).localScale = t_scale;
                }
            }

            //竖着的支架的位置变换
            t_scale.x = 0.0f;
            t_scale.y = 0.0f;
            // From here on t_scale holds a start position rather than a scale: half of the new
            // total length toward -z.
            t_scale.z = -gridSize.x * t_col * 0.5f;

            Vector3 t_scale_childPos = Vector3.zero;
            t_scale_childPos.x = gridSize.y * 0.5f;

            foreach (Transform item in verticalPoleRoots)
            {
                t_pos = t_scale;
                j = 0;
                while (j < item.childCount)
                {
                    item.GetChild(j).localPosition = t_pos - t_scale_childPos;
                    j++;

                    item.GetChild(j).localPosition = t_pos + t_scale_childPos;
                    j++;

                    t_pos.z += gridSize.x;
                }
            }

            //连接支架的位置变换
            t_scale.y = -0.5f * (gridTable.y * gridSize.z - shelvesLegsHeight);

            foreach (Transform item in connectHorizontalPoleRoots)
            {
                t_pos = t_scale;
                // The rows use t_col + 1 columns because gridTable.x still holds the old count
                // until after this region.
                for (j = 0; j <= gridTable.y; j++)
                {
                    for (int t_colIndex = 0; t_colIndex <= t_col; t_colIndex++)
                    {
                        item.GetChild(j * (t_col + 1) + t_colIndex).localPosition = t_pos;
                        t_pos.z += gridSize.x;
                    }

                    t_pos.z = t_scale.z;
                    t_pos.y += gridSize.z;
                }
            }
            #endregion

            gridTable.x = t_col;//新的横向值


            //更新碰撞器容器尺寸
            UpdateTheShelvsCollider();
            //重置运动轨迹
            ResetTheMotionPath();
            //重置吸附功能
            ResetTheAdsorption();
            //更新数量
            Call_UpdateTheNumOfGoods_ChangeTable();
        }

        /// <summary>
        /// 重写货盘货架竖直布局的仓库点数（Y）设置。
        /// </summary>
        /// <param name="t_row">新的竖直的仓库点数。</param>
        public override void Call_SetGridTableYOfShelves(int t_row)
        {
            if (t_row == gridTable.y)
            {
                return;
            }
            base.Call_SetGridTableYOfShelves(t_row);

            #region 货架缩放与连接支架添加

            int j;

            for (int i = 0; i < _shelvesNum; i++)
            {
                // Each unit needs one horizontal pair per layer boundary, (t_row + 1) * 2, and a
                // connecting grid of (t_row + 1) * (gridTable.x + 1) poles, each cloned from the
                // root's first child.
                MakeObjToNeedNum(horizontalPoleRoots[i], (t_row + 1) * 2, horizontalPoleRoots[i].GetChild(0).gameObject);
                MakeObjToNeedNum(connectHorizontalPoleRoots[i],
                    (t_row + 1) * (gridTable.x + 1), connectHorizontalPoleRoots[i].GetChild(0).gameObject);
            }

            //竖向支架的缩放变换
            Vector3 t_tempPos = Vector3.zero;
            Vector3 t_scale = Vector3.zero;
            Vector3 t_pos;
            // The layer delta is taken before gridTable.y changes. For example, going from 4 to 6
            // layers with gridSize.z = 1 lengthens the verticals by 2 and raises the model by 1.
            float t_subValue = t_row - gridTable.y;
            //重新设置竖向支架的缩放
            t_scale = verticalPoleRoots[0].GetChild(0).localScale;
            t_scale.y += t_subValue * gridSize.z;

            foreach (Transform item in verticalPoleRoots)
            {
                for (j = item.childCount - 1; j > -1; j--)
                {
                    item.GetChild(j).localScale = t_scale;
                }
            }

            //重新设置父物体的位置偏移
            t_pos = shelvesRoot.up * (t_subValue * gridSize.z * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_pos);

            t_scale.x = gridSize.y * 0.5f;
            t_scale.y = 0.0f;
            t_scale.z = 0.0f;

            // Horizontal pairs and connecting rows restart from the new bottom, at minus half of
            // t_row layers minus leg height. t_row is used directly because gridTable.y is still
            // the old value.
            t_pos.y = -0.5f * (t_row * gridSize.z - shelvesLegsHeight);
            t_pos.x = 0.0f;
            t_pos.z = 0.0f;
            //重新设置横向支架的位置偏移
            foreach (Transform item in horizontalPoleRoots)
            {
                t_tempPos = t_pos;
                j = 0;
                while (j < item.childCount)
                {
                    item.GetChild(j).localPosition = t_tempPos - t_scale;
                    j++;

                    item.GetChild(j).localPosition = t_tempPos + t_scale;
                    j++;

                    t_tempPos.y += gridSize.z;
                }
            }

            //重新设置连接支架的位置偏移
            t_pos.z = -gridSize.x * gridTable.x * 0.5f;

            foreach (Transform item in connectHorizontalPoleRoots)
            {
                t_tempPos = t_pos;
                for (j = 0; j <= t_row; j++)
                {
                    for (int t_colIndex = 0; t_colIndex <= gridTable.x; t_colIndex++)
                    {
                        item.GetChild(j * (gridTable.x + 1) + t_colIndex).localPosition = t_tempPos;
                        t_tempPos.z += gridSize.x;
                    }

                    t_tempPos.z = t_pos.z;
                    t_tempPos.y += gridSize.z;
                }
            }
            #endregion

            //根据仓库点的层数（Y）、长（Z）以及货架的支架脚高度运算
            //对应的平面点定位位置高度的值
            UpdateTheDirPlanePos(((t_row * gridSize.z) + shelvesLegsHeight) * 0.5f);

            gridTable.y = t_row;//新的竖直值

            //更新碰撞器容器尺寸
            UpdateTheShelvsCollider();
            //重置运动轨迹
            ResetTheMotionPath();
            //重置吸附功能
            ResetTheAdsorption();
            Call_UpdateTheNumOfGoods_ChangeTable();
        }


        /// <summary>
        /// 设置货盘货架各货位之间的间隔距离
        /// </summary>
        /// <param name="t_newInterval">新的的间隔距离</param>
        public override void Call_SetTheShelvesInterval(float t_newInterval)
        {
            if(Mathf.Abs(t_newInterval - _shelvesInterval) < 0.01f)
            {
                return;
            }
            base.Call_SetTheShelvesInterval(t_newInterval);
            //计算缩放值
            float t_scaleValue = t_newInterval - _shelvesInterval;
            //缩放值的量相对较小，因此需要辅助向量进行缓存使用，以提高性能
            Vector3 t_tempPos = Vector3.zero;
            // Each root of a pair moves by half of the interval change, so the gap between the two
            // changes by the full amount. Example: an interval going from 0.5 to 0.7 moves each
            // root by 0.1.
            t_tempPos.x = t_scaleValue * 0.5f;
            //位置变换
            for (int i = 0; i < connectHorizontalPoleRoots.Count; i++)
            {
                // Roots are handled two at a time: the even index moves toward -x and the odd
                // index toward +x. The loop expects an even unit count and three lists of equal
                // length.
                connectHorizontalPoleRoots[i].localPosition -= t_tempPos;
                horizontalPoleRoots[i].localPosition -= t_tempPos;
                verticalPoleRoots[i].localPosition -= t_tempPos;

                i++;//每次循环处理的对象是成对的

                connectHorizontalPoleRoots[i].localPosition += t_tempPos;
                horizontalPoleRoots[i].localPosition += t_tempPos;
                verticalPoleRoots[i].localPosition += t_tempPos;
            }

            //重置各个货架上的货物的位姿
            Call_UpdateThePosOfGoods(t_scaleValue * 0.5f);

            //重置运动轨迹
            ResetTheMotionPath();
            //重置吸附功能
            ResetTheAdsorption();

        }

    }
}
