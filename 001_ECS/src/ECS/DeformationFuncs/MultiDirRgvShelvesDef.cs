/*
 * Lays out the tray brackets and the interface of a shelf when its grid table changes, and moves
 * them along with the rest of the model when the height shifts. Call_SetTheGridTable runs the base
 * update. When that reports a change, it splits the X extent into a first column, middle columns
 * six grids wide and a last column, with one-grid gaps between them, and splits the Z extent into
 * runs of six bracket pairs plus a remainder. It then sizes the bracket set under
 * _trayBracketRoot, places every bracket layer by layer, and passes the column split to
 * UpdateTheMainTracks. On each enter, the adsorption info for the owner entity is read from the
 * AdsorptionSystem.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class MultiDirRgvShelvesDef : RgvShelvesDeformation
    {
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo;
        protected AdsorptionSystem                _adsorptionSystem;
        /// <summary>
        /// Parent of all tray brackets; the layout reuses its children in index order.
        /// </summary>
        protected Transform                       _trayBracketRoot;
        protected Transform                       _interfaceRoot;

        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // Read before the base enter, from the system's entitys keyed by the owner's ID.
            _adsorptionInfo = _adsorptionSystem.entitys[t_transC.Owner.ID];
            return base.OnEnterTheFuncs(t_transC);
        }

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            Transform modelRoot = _selfTransC.Owner.ModelTrans;
            _trayBracketRoot = modelRoot.Find("托盘架");
            _interfaceRoot = modelRoot.Find("接口");
        }

        public override bool Call_SetTheGridTable(Vector3Int t_newGridTable)
        {
            Vector3 pos;
            if (base.Call_SetTheGridTable(t_newGridTable))
            {
                int xLength = t_newGridTable.x;
                int zLength = t_newGridTable.z;
                // integral is the first column's width in grids, offsetX the last column's width,
                // and rRailNum the number of columns after the first. For x 12: 12 / 7 = 1 with
                // remainder 5 > 3, so offsetX becomes 1 and rRailNum 2, giving widths 3 + 1 + 6 +
                // 1 + 1 = 12.
                int integral = 3;
                int rRailNum = xLength / 7;
                int offsetX = xLength % 7;
                if (offsetX > integral)
                {
                    offsetX -= (integral + 1);
                    rRailNum++;
                }
                else if (rRailNum == 0)
                {
                    // Tables under 7 wide with a remainder of 3 or less share the width between
                    // two columns: for x 3, integral 1 and offsetX 1 leave a one-grid gap between
                    // them.
                    integral = offsetX / 2;
                    offsetX  -= (integral + 1);
                    rRailNum = 1;
                }
                else
                {
                    // A small remainder joins the last column: x 9 gives offsetX 5, so 3 + 1 + 5 =
                    // 9.
                    offsetX += 3;
                }
                // Z is split in the same way after its first grid, into hrailNum full runs of six
                // pairs and offsetZ leftover pairs. For z 15, 14 / 7 leaves 0, so one run is
                // folded into the remainder: offsetZ 6 and hrailNum 1.
                int hrailNum = (zLength - 1) / 7;
                int offsetZ = (zLength - 1) % 7;
                if (offsetZ > 1)
                {
                    offsetZ -= 1;
                }
                else if (hrailNum > 0)
                {
                    if (offsetZ == 1)
                    {
                        offsetZ = 7;
                    }
                    else
                    {
                        offsetZ = 6;
                    }
                    hrailNum--;
                }
                /* 计算所需的竖托盘的数量 每4行 + 1列4行(剩余行4行包括可能的滞后行) */
                int trayBrcNum = hrailNum * 6 + offsetZ;
                // Each column holds hrailNum * 6 + offsetZ pairs, and there are rRailNum + 1
                // columns per layer, with rRailNum at least 1 here. For the table (12, 2, 15): 12
                // * 3 * 2 layers * 2 = 144 brackets, which is exactly what the loops below
                // consume.
                trayBrcNum *= (rRailNum + 1) * t_newGridTable.y * 2;
                // The loops below read children 0 to trayBrcNum - 1 in order.
                UpdateNumOfTheObj(_trayBracketRoot, trayBrcNum);
                /* 重置摆放大小 */
                /* 首行两行还是一行是根据偏移量计算的  其余都固定每4个货格单位 + 侧边3个 */
                /* kIndex 列 xIndex X gIndex 中间的轨道 Index */
                Vector3 nextPos = Vector3.zero;
                Vector3 bothScal;           //支架细长杆的缩放固定加长部分
                Vector3 trayBrable;         //根据偏移量计算的可调节缩放的托盘 根据偏移量决定的托盘架
                int goodsNum = 0;

                // The first column's centre sits half its width in from the left edge. Brackets
                // sit 0.1 above the legs and start one grid plus 0.2 in from the front edge in Z.
                nextPos.x = -(_totalSize.x * 0.5f);
                nextPos.x += (_gridSize.x * integral * 0.5f);
                bothScal = new Vector3(0.05f, 0.25f, 0.05f);
                nextPos.y =  -(_totalSize.y * 0.5f);
                nextPos.y += _heightOfLegs + 0.1f;
                nextPos.z =  -(_totalSize.z * 0.5f) + _gridSize.z + 0.2f;

                trayBrable = bothScal;
                // Last-column brackets get a length of offsetX grids; the other columns use
                // bothScal.
                trayBrable.x = _gridSize.x * offsetX;       //计算X轴向的缩放决定托盘架的长短
                /* 循环底层的货架 */
                for (int kIndex = 0; kIndex < t_newGridTable.y; kIndex++)
                {
                    // Reset on each layer because the middle columns change it to six grids.
                    bothScal.x = integral * _gridSize.x;
                    pos = nextPos;
                    // Each layer is one grid higher, and pos restarts from nextPos, so X and Z
                    // begin again at the first column.
                    pos.y += kIndex * _gridSize.y;
                    /* 循环单侧挂载轨道 */
                    for (int xIndex = 0; xIndex < hrailNum; xIndex++)
                    {
                        /* 个位数轨道 */
                        for (int gIndex = 0; gIndex < 6; gIndex++)
                        {
                            Transform trayBrac_1 = _trayBracketRoot.GetChild(goodsNum);
                            trayBrac_1.localPosition = pos;
                            trayBrac_1.localScale = bothScal;
                            // Within a column, each pair advances Z by 1.1 and then 0.4, so pairs
                            // are 1.5 apart, with one extra grid after every run of six.
                            pos.z += 1.1f;
                            goodsNum++;

                            Transform trayBrac_2 = _trayBracketRoot.GetChild(goodsNum);
                            trayBrac_2.localPosition = pos;
                            trayBrac_2.localScale = bothScal;
                            pos.z += 0.4f;
                            goodsNum++;
                        }
                        pos.z += _gridSize.z;
                    }
                    /* 剩余托盘架 */
                    for (int gIndex = 0; gIndex < offsetZ; gIndex++)
                    {
                        Transform trayBrac_1 = _trayBracketRoot.GetChild(goodsNum);
                        trayBrac_1.localPosition = pos;
                        trayBrac_1.localScale = bothScal;
                        pos.z += 1.1f;
                        goodsNum++;

                        Transform trayBrac_2 = _trayBracketRoot.GetChild(goodsNum);
                        trayBrac_2.localPosition = pos;
                        trayBrac_2.localScale = bothScal;
                        pos.z += 0.4f;
                        goodsNum++;
                    }
                    // Z returns to the front edge before the next column.
                    pos.z = nextPos.z;


                    /* 循环主轨道 */
                    if (rRailNum > 1)
                    {
                        // From the first column's centre, half its width plus a one-grid gap plus
                        // half of a six-grid column reaches the first middle centre; each later
                        // middle column is seven grids further on.
                        pos.x += (_gridSize.x * (integral * 0.5f + 4));
                        bothScal.x = _gridSize.x * 6;
                        /* 两侧中间的主轨道 */
                        for (int iIndex = 1; iIndex < rRailNum; iIndex++)
                        {
                            /* 循环单侧挂载轨道 */
                            for (int xIndex = 0; xIndex < hrailNum; xIndex++)
                            {
                                /* 个位数轨道 */
                                for (int gIndex = 0; gIndex < 6; gIndex++)
                                {
                                    Transform trayBrac_1 = _trayBracketRoot.GetChild(goodsNum);
                                    trayBrac_1.localPosition = pos;
                                    trayBrac_1.localScale = bothScal;
                                    pos.z += 1.1f;
                                    goodsNum++;

                                    Transform trayBrac_2 = _trayBracketRoot.GetChild(goodsNum);
                                    trayBrac_2.localPosition = pos;
                                    trayBrac_2.localScale = bothScal;
                                    pos.z += 0.4f;
                                    goodsNum++;
                                }
                                pos.z += _gridSize.z;
                            }
                            /* 剩余托盘架 */
                            for (int gIndex = 0; gIndex < offsetZ; gIndex++)
                            {
                                Transform trayBrac_1 = _trayBracketRoot.GetChild(goodsNum);
                                trayBrac_1.localPosition = pos;
                                trayBrac_1.localScale = bothScal;
                                pos.z += 1.1f;
                                goodsNum++;

                                Transform trayBrac_2 = _trayBracketRoot.GetChild(goodsNum);
                                trayBrac_2.localPosition = pos;
                                trayBrac_2.localScale = bothScal;
                                pos.z += 0.4f;
                                goodsNum++;
                            }

                            pos.x += _gridSize.x * 7;
                            pos.z = nextPos.z;
                        }
                        // Steps from the centre a further middle column would have back to its
                        // left edge, then forward by half of offsetX, so the last column starts
                        // right after the last gap.
                        pos.x -= (_gridSize.x * (3 - offsetX * 0.5f));
                    }
                    else
                    {
                        // With no middle column, the last centre is half the first width, one gap
                        // and half the last width away: for x 9, 1.5 + 1 + 2.5 = 5 grids.
                        pos.x += (_gridSize.x * (integral * 0.5f + 1 + offsetX * 0.5f));
                    }
                    /* 首位两列 */
                    for (int xIndex = 0; xIndex < hrailNum; xIndex++)
                    {
                        /* 个位数轨道 */
                        for (int gIndex = 0; gIndex < 6; gIndex++)
                        {
                            Transform trayBrac_1 = _trayBracketRoot.GetChild(goodsNum);
                            trayBrac_1.localPosition = pos;
                            trayBrac_1.localScale = trayBrable;
                            pos.z += 1.1f;
                            goodsNum++;

                            Transform trayBrac_2 = _trayBracketRoot.GetChild(goodsNum);
                            trayBrac_2.localPosition = pos;
                            trayBrac_2.localScale = trayBrable;
                            pos.z += 0.4f;
                            goodsNum++;
                        }
                        pos.z += _gridSize.z;
                    }
                    /* 剩余托盘架 */
                    for (int gIndex = 0; gIndex < offsetZ; gIndex++)
                    {
                        Transform trayBrac_1 = _trayBracketRoot.GetChild(goodsNum);
                        trayBrac_1.localPosition = pos;
                        trayBrac_1.localScale = trayBrable;
                        pos.z += 1.1f;
                        goodsNum++;

                        Transform trayBrac_2 = _trayBracketRoot.GetChild(goodsNum);
                        trayBrac_2.localPosition = pos;
                        trayBrac_2.localScale = trayBrable;
                        pos.z += 0.4f;
                        goodsNum++;
                    }
                }
                // Passes the computed column split and the layer count on.
                UpdateTheMainTracks(integral, rRailNum, offsetX, t_newGridTable.y);
            }

            // Runs whether or not the base call reported a change: the interface sits at leg
            // height above the bottom of the total size. The method returns false on both paths.
            pos = _interfaceRoot.localPosition;
            pos.y = _heightOfLegs - _totalSize.y * 0.5f;
            _interfaceRoot.localPosition = pos;
            return false;
        }

        protected override void OverallMovementTheParts(float t_highOffset)
        {
            // After the base shift, every tray bracket and the interface root move by the same
            // local Y offset, so they keep their place relative to the other parts.
            base.OverallMovementTheParts(t_highOffset);
            Vector3 pos;
            int i = 0;
            for (i = 0; i < _trayBracketRoot.childCount; i++)
            {
                Transform objT = _trayBracketRoot.GetChild(i);
                pos = objT.localPosition;
                pos.y += t_highOffset;
                objT.localPosition = pos;
            }
            pos = _interfaceRoot.localPosition;
            pos.y += t_highOffset;
            _interfaceRoot.localPosition = pos;
        }

        protected override void ResetTheInterfaces()
        {
            base.ResetTheInterfaces();
        }
    }
}
