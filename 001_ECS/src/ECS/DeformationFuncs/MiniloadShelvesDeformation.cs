/*
 * Resizes a Miniload shelf group by moving and scaling its pole, bar and end pieces in place,
 * instead of regenerating them. Each shelf under shelvesRoot (from child 1 on) holds three part
 * groups, which are gathered into parallel lists at init. Each setter computes the change against
 * the stored layout value, adjusts the parts by that difference and only then stores the new
 * value. Afterwards it refreshes the colliders and, where the geometry changed, the motion path,
 * the adsorption and the goods. Model position and direction plane are shifted as height changes,
 * so that the shelf grows upward from a fixed floor.
 */
using System.Collections.Generic;
using ECS.DeformationFuncs;
using UnityEngine;

namespace ECS.DeformationFuncs {
    /// <summary>
    /// 形变状态的实现,Miniload货架的形变判定实现
    /// </summary>
    public class MiniloadShelvesDeformation : ShelvesDeformation {
        /// <summary>
        /// Indexed in parallel with verticalPoleRoots: entry i of each list belongs to the same
        /// shelf, shelvesRoot child i + 1.
        /// </summary>
        private List<Transform> horizontalPoleRoots;
        private List<Transform> endEdgeRoots;
        
        public override void OnInitialized() {
            base.OnInitialized();
            horizontalPoleRoots = new List<Transform>(2);
            endEdgeRoots = new List<Transform>(2);
        }
        /// <summary>
        /// Child 0 of shelvesRoot is skipped; each shelf child is expected to hold vertical poles,
        /// horizontal bars and end pieces as children 0, 1 and 2.
        /// </summary>
        protected override void OnInitlaziedShelves() {
            base.OnInitlaziedShelves();
            horizontalPoleRoots.Clear();
            endEdgeRoots.Clear();
            Transform tempTrans = null;
            for (int i = 0; i < _shelvesNum; i++) {
                tempTrans = shelvesRoot.GetChild(i + 1);
                verticalPoleRoots.Add(tempTrans.GetChild(0));
                horizontalPoleRoots.Add(tempTrans.GetChild(1));
                endEdgeRoots.Add(tempTrans.GetChild(2));
            }
        }
        public override void Call_SetGridSizeOfShelves(Vector3 size) {
            //判断goodsRoot下的物体是否需要重新定位
            base.Call_SetGridSizeOfShelves(size);
            bool isMotionPathChange = false;
            // gridSize still holds the previous value here and is only assigned near the end, so
            // disSize is the per-axis change: x is depth, y is width and z is level height.
            Vector3 disSize = size - gridSize;//每个单独的格子上下左右的变化情况
                                              //同步对应的每一排横杆和立杆的尺寸大小
                                              //先同步立杆:局部坐标系z轴方向的大小尺寸、起点和终点的位置
                                              //更新侧视图下整个货架的尺度
            Vector3 totalSize;
            Vector3 tempPos, tempCheck, tempLast;
            int i;
            // A depth change re-places the vertical poles from scratch, but scales the bars and
            // end pieces by the difference.
            if (Mathf.Abs(disSize.x) > 0.01f) {//深度方向发生变化
                totalSize.x = 0;
                totalSize.y = 0;
                totalSize.z = -size.x * gridTable.x * 0.5f;
                // Poles come in pairs across the width, each pair at -width/2 and +width/2 on
                // local x.
                tempCheck.x = size.y * 0.5f;
                tempCheck.y = 0.0f;
                tempCheck.z = 0.0f;
                foreach (Transform tf in verticalPoleRoots) {
                    tempPos = totalSize;
                    i = 0;
                    // Two children are placed per station and z advances one new depth per pair;
                    // example depth 0.5 and 4 columns gives stations -1, -0.5, 0, 0.5, 1, which
                    // matches the (columns + 1) * 2 poles set by Call_SetGridTableXOfShelves.
                    for (; i < tf.childCount; tempPos.z += size.x) {
                        tf.GetChild(i).localPosition = tempPos - tempCheck;
                        i++;
                        tf.GetChild(i).localPosition = tempPos + tempCheck;
                        i++;
                    }
                }
                //由于之前已经更新了gridSize的新的值，所以新的大小需要减去原始的大小
                //在更新横杆时的正负号
                totalSize.x = 0;
                totalSize.y = 0;
                // Bars and side end pieces grow in depth by the change times the column count;
                // example 4 columns, depth 0.5 to 0.6 adds 0.4.
                totalSize.z = disSize.x * gridTable.x;
                tempLast = new Vector3(0,0,totalSize.z * 0.5f);
                foreach (Transform tf in horizontalPoleRoots) {
                    for (i = 0; i < tf.childCount; i++) {
                        tf.GetChild(i).localScale += totalSize;
                    }
                }
                foreach (Transform tf in endEdgeRoots) {
                    for (i = 0; i < 2; i++) {
                        tf.GetChild(i).localScale += totalSize;
                    }
                    // After the scaling loop i is 2, so end pieces 2 and 3 move apart by half the
                    // growth each, staying at the ends of the lengthened run.
                    tf.GetChild(i).localPosition -= tempLast;
                    i++;
                    tf.GetChild(i).localPosition += tempLast;
                }
                isMotionPathChange = true;
            }
            if (Mathf.Abs(disSize.y) > 0.01f) {//宽度方向发生变化
                // Halved because each side moves by half of the total width change.
                disSize.y *= 0.5f;
                //修改整个货架每一横杆的初始位置
                for (i = 0; i < _shelvesNum; i++) {
                    Transform temptf = shelvesRoot.GetChild(i + 1);
                    tempPos = temptf.localPosition;
                    // Even shelves move toward -x and odd shelves toward +x, by an amount that
                    // grows with the pair number; example half change 0.05 moves shelves 0, 1, 2,
                    // 3 by -0.05, +0.05, -0.1, +0.1.
                    if (i % 2 == 0) {
                        tempPos.x -= (1 + i / 2) * disSize.y;
                        temptf.localPosition = tempPos;
                    } else {
                        tempPos.x += (1 + i / 2) * disSize.y;
                        temptf.localPosition = tempPos;
                    }
                }
                // Each pole in a pair moves by half the width change, which disSize.y already
                // holds.
                totalSize.x = disSize.y;
                totalSize.y = 0.0f;
                totalSize.z = 0.0f;
                //更新立杆
                foreach (Transform tf in verticalPoleRoots) {
                    for (i = 0; i < tf.childCount; i++) {
                        tf.GetChild(i).localPosition -= totalSize;
                        i++;
                        tf.GetChild(i).localPosition += totalSize;
                    }
                }
                //更新横杆的尺度变化
                //计算方法:只需要单独拿出一个横杆将其开始位置和结束位置拿出来即可
                tempPos = horizontalPoleRoots[0].GetChild(0).localScale;
                tempPos.x = size.y;
                foreach (Transform tf in horizontalPoleRoots) {
                    for (i = 0; i < tf.childCount; i++) {
                        tf.GetChild(i).localScale = tempPos;
                    }
                }
                //开始位置和结束位置的计算
                tempPos = endEdgeRoots[0].GetChild(2).localScale;
                tempPos.x = size.y;
                tempCheck = endEdgeRoots[0].GetChild(0).localPosition;
                // The side pieces are placed at ±half the new width, which assumes
                // children 0 and 1 are the side pieces.
                tempCheck.x = -size.y * 0.5f;
                tempLast = endEdgeRoots[0].GetChild(0).localPosition;
                tempLast.x = size.y * 0.5f;
                // Only depth and height changes set the motion path flag; this width branch
                // updates parts and shelf positions without it.
                foreach (Transform tf in endEdgeRoots) {
                    tf.GetChild(2).localScale = tempPos;
                    tf.GetChild(3).localScale = tempPos;

                    tf.GetChild(0).localPosition = tempCheck;
                    tf.GetChild(1).localPosition = tempLast;
                }
            }
            // A height change stretches the poles by the change times the level count and
            // re-places the bars level by level.
            if (Mathf.Abs(disSize.z) > 0.01f) {//高度方向发生变化
                isMotionPathChange = true;
                totalSize.x = 0;
                totalSize.y = disSize.z * gridTable.y;
                totalSize.z = 0;
                foreach (Transform tf in verticalPoleRoots) {
                    for (i = 0; i < tf.childCount; i++) {
                        tf.GetChild(i).localScale += totalSize;
                    }
                }
                //第一个立杆的初始位置
                //y轴向上多层次循环为正
                totalSize.x = 0;
                // The first bar sits half the shelf height below the centre, lifted by half the
                // leg height; example 3 levels of 0.5 and legs 0.3 give bars at -0.6, -0.1 and
                // 0.4.
                totalSize.y = -(size.z * gridTable.y - shelvesLegsHeight) * 0.5f;
                totalSize.z = 0;
                foreach (Transform tf in horizontalPoleRoots) {
                    tempPos = totalSize;
                    for (i = 0; i < tf.childCount; i++) {
                        tf.GetChild(i).localPosition = tempPos;
                        tempPos.y += size.z;
                    }
                }
                totalSize.x = 0;
                // End pieces move up by half the total height change, keeping their place relative
                // to the new centre.
                totalSize.y = disSize.z * gridTable.y * 0.5f;
                totalSize.z = 0;
                foreach (Transform tf in endEdgeRoots) {
                    for (i = 0; i < tf.childCount; i++) {
                        tf.GetChild(i).localPosition += totalSize;
                    }
                }
                //由于自身中心点和进销口所在中心点并不在同一位置所以导致该设备所在的整体虚线框发生转变，导致需要进行修改
                totalSize = disSize.z * gridTable.y * 0.5f * shelvesRoot.up;
                // Raising the model by half the height growth along shelvesRoot.up keeps the
                // bottom where it was while the centred parts grow.
                _selfTransC.SetTheModelsPos(totalSize + _selfTransC.GetTheModelsPos());
                UpdateTheDirPlanePos((gridTable.y * size.z + shelvesLegsHeight) * 0.5f);
            }
            // Assigned only after every branch, because all three branches rely on gridSize
            // holding the old value.
            gridSize = size;
            UpdateTheShelvsCollider();
            // Path and adsorption are reset once after all branches, and the goods are re-placed
            // for the new grid in every case.
            if (isMotionPathChange) {
                ResetTheMotionPath();
                ResetTheAdsorption();
            }
            Call_UpdateThePosOfGoods();
        }
        public override void Call_SetTheShelvesLegs(float t_newLegsHeight) {
            // Changes under 0.01 are ignored, and nothing, not even the base, is updated.
            if (Mathf.Abs(t_newLegsHeight - shelvesLegsHeight) < 0.01f)
                return;
            base.Call_SetTheShelvesLegs(t_newLegsHeight);
            // shelvesLegsHeight still holds the old value here and is only updated further
            // below.
            float heightDis = t_newLegsHeight - shelvesLegsHeight;
            //修改立杆的高度
            Vector3 temptt = Vector3.zero;
            // Poles lengthen by the full leg change; bars and end pieces, which sit around the
            // centre, move by half of it.
            temptt.y = heightDis;
            int i;
            foreach (Transform tf in verticalPoleRoots) {
                for (i = 0; i < tf.childCount; i++) {
                    tf.GetChild(i).localScale += temptt;
                }
            }
            temptt.y *= 0.5f;
            //修改横杆的高度
            foreach (Transform tf in horizontalPoleRoots) {
                for (i = 0; i < tf.childCount; i++) {
                    tf.GetChild(i).localPosition += temptt;
                }
            }
            temptt.x = 0;
            temptt.y = heightDis * 0.5f;
            temptt.z = 0;
            foreach (Transform tf in endEdgeRoots) {
                for (i = 0; i < tf.childCount; i++) {
                    tf.GetChild(i).localPosition += temptt;
                }
            }
            //由于自身中心点和进销口所在中心点并不在同一位置所以导致该设备所在的整体虚线框发生转变，导致需要进行修改
            _selfTransC.SetTheModelsPos(temptt + _selfTransC.GetTheModelsPos());
            UpdateTheDirPlanePos((gridTable.y * gridSize.z + t_newLegsHeight) * 0.5f);
            shelvesLegsHeight = t_newLegsHeight;
            heightDis *= 0.5f;
            // Goods are shifted by half the leg change so that they follow the bars.
            for (i = 0; i < _goodsRoot.childCount; i++) {
                Transform tempTf = _goodsRoot.GetChild(i);
                temptt = tempTf.localPosition;
                temptt.y += heightDis;
                tempTf.localPosition = temptt;
            }
            UpdateTheShelvsCollider();
        }   
        public override void Call_SetGridTableXOfShelves(int t_col) {
            // An unchanged column count returns before the base is called.
            if (t_col == gridTable.x)
                return;
            base.Call_SetGridTableXOfShelves(t_col);
            // gridTable.x still holds the old count until it is assigned after the re-placement
            // below.
            int disT = t_col - gridTable.x;
            int i = 0;
            for (; i < _shelvesNum; i++) {
                // Each shelf gets (columns + 1) * 2 vertical poles, copied from its first pole.
                MakeObjToNeedNum(verticalPoleRoots[i],(t_col + 1) * 2,verticalPoleRoots[i].GetChild(0).gameObject);
            }
            Vector3 tempPos = Vector3.zero;
            Vector3 tempSize = horizontalPoleRoots[0].GetChild(0).localScale;
            // Bars lengthen in depth by one grid depth per added column, taken from the first
            // bar's scale; removing columns shortens them.
            tempSize.z += disT * gridSize.x;
            foreach (Transform tf in horizontalPoleRoots) {
                for (i = tf.childCount - 1; i > -1; i--) {
                    tf.GetChild(i).localScale = tempSize;
                }
            }
            tempSize = endEdgeRoots[0].GetChild(0).localScale;
            tempSize.z += disT * gridSize.x;
            tempPos.x = 0;
            tempPos.y = 0;
            // End pieces 2 and 3 move outward by half the added depth on each end, which keeps
            // them at the ends of the bars.
            tempPos.z = disT * gridSize.x * 0.5f;
            foreach (Transform tf in endEdgeRoots) {
                for (i = 0; i < 2; i++) {
                    tf.GetChild(i).localScale = tempSize;
                }
                tf.GetChild(2).localPosition -= tempPos;
                tf.GetChild(3).localPosition += tempPos;
            }
            //对立杆进行定位
            tempSize.x = 0;
            tempSize.y = 0;
            // Poles are re-placed from the front station; example 6 columns of 0.5 gives 7
            // stations from -1.5 to 1.5, which means 14 poles.
            tempSize.z = -gridSize.x * t_col * 0.5f;
            Vector3 tempLast = Vector3.zero;
            tempLast.x = gridSize.y * 0.5f;
            foreach (Transform tf in verticalPoleRoots) {
                tempPos = tempSize;
                i = 0;
                for (; i < tf.childCount; tempPos.z += gridSize.x) {
                    tf.GetChild(i).localPosition = tempPos - tempLast;
                    i++;
                    tf.GetChild(i).localPosition = tempPos + tempLast;
                    i++;
                }
            }
            // Stored only after the poles are placed with the new count t_col.
            gridTable.x = t_col;
            UpdateTheShelvsCollider();
            ResetTheMotionPath();
            ResetTheAdsorption();
            Call_UpdateTheNumOfGoods_ChangeTable();
        }
       
        public override void Call_SetGridTableYOfShelves(int t_row) {
            if (t_row == gridTable.y) {
                return;
            }
            base.Call_SetGridTableYOfShelves(t_row);
            int i = 0;
            for (; i < _shelvesNum; i++) {
                // One bar per level on every shelf, copied from the first bar.
                MakeObjToNeedNum(horizontalPoleRoots[i],t_row,horizontalPoleRoots[i].GetChild(0).gameObject);
            }
            Vector3 tempPos = Vector3.zero;
            Vector3 tempSize = Vector3.zero;
            float deltaNum = t_row - gridTable.y;
            tempSize = verticalPoleRoots[0].GetChild(0).localScale;
            tempSize.y += deltaNum * gridSize.z;
            foreach (Transform tf in verticalPoleRoots) {
                for (i = tf.childCount - 1; i > -1; i--) {
                    tf.GetChild(i).localScale = tempSize;
                }
            }
            // The model moves up by half the height growth so that the shelf grows upward from the
            // floor.
            Vector3 disV = shelvesRoot.up * (deltaNum * gridSize.z * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + disV);
            /*!!侧面多排是以第一层的地面为起点位置向上更新的*/
            //更新横杆的位置
            tempPos.y = -0.5f * (t_row * gridSize.z - shelvesLegsHeight);
            tempPos.x = 0;
            tempPos.z = 0;
            foreach (Transform tf in horizontalPoleRoots) {
                tempSize = tempPos;
                for (i = 0; i < tf.childCount; i++) {
                    tf.GetChild(i).localPosition = tempSize;
                    tempSize.y += gridSize.z;
                }
            }
            tempSize.x = 0;
            // deltaNum is a float, so a level decrease yields a negative offset and the end pieces
            // move down.
            tempSize.y = deltaNum * gridSize.z * 0.5f;
            tempSize.z = 0;
            foreach (Transform tf in endEdgeRoots) {
                for (i = 0; i < tf.childCount; i++) {
                    tf.GetChild(i).localPosition += tempSize;
                }
            }
            // The direction plane is set to half the total height, levels plus legs.
            UpdateTheDirPlanePos((t_row * gridSize.z + shelvesLegsHeight) * 0.5f);

            gridTable.y = t_row;
            UpdateTheShelvsCollider();
            ResetTheMotionPath();
            ResetTheAdsorption();
            Call_UpdateTheNumOfGoods_ChangeTable();
        }
        //设置货架层间隔
        public override void Call_SetTheShelvesInterval(float t_newInterval) {
            // Interval changes under 0.01 are ignored.
            if (Mathf.Abs(t_newInterval - _shelvesInterval) < 0.01f) {
                return;
            }
            base.Call_SetTheShelvesInterval(t_newInterval);
            float intervalDis = t_newInterval - _shelvesInterval;
            Vector3 temPos = Vector3.zero;
            // Example interval 1.0 to 1.2: each shelf moves 0.1 outward, widening the gap by 0.2.
            temPos.x = intervalDis * 0.5f;
            for (int i = 0; i < horizontalPoleRoots.Count; i++) {
                horizontalPoleRoots[i].localPosition -= temPos;
                verticalPoleRoots[i].localPosition -= temPos;
                endEdgeRoots[i].localPosition -= temPos;
                // Shelves are taken as pairs, with the even index moving to -x and the odd to +x,
                // and the three lists are moved together.
                i++;
                horizontalPoleRoots[i].localPosition += temPos;
                verticalPoleRoots[i].localPosition += temPos;
                endEdgeRoots[i].localPosition += temPos;
            }
            // Goods are moved by the same half interval change as their shelves.
            Call_UpdateThePosOfGoods(intervalDis * 0.5f);
            ResetTheMotionPath();
            ResetTheAdsorption();
        }
    }
}
