/*
 * Simulates a multi-direction shelf block whose lifts and goods live in the grid map of the
 * entity's RgvShelves_DefComponent. On enter it binds each configured lift cell to a child
 * transform, it updates the grid every frame, and on exit it resets the grid and regenerates
 * goods. Incoming goods are turned from a world position into a grid cell and queued on the
 * nearest lift. Outbound goods are requested from the lift behind the interface linked to the next
 * path entity, then rescaled and handed to that entity's motion through a callback given to the
 * grid. OnInitializedMotion must run first, since most methods read the component it fetches.
 */
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{ 
    public class MultiDirShelvesMotion:BaseMotion
    {
        /// <summary>
        /// Holds the grid map, lift cell list, grid table size and goods settings that the rest of
        /// the class reads.
        /// </summary>
        private RgvShelves_DefComponent _rgvShelvesDefComponent;
        private Transform _liftingRoot;//库内提升机的根物体
        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            // Reads _transformC.Owner, so it stays after the base initialization call.
            _rgvShelvesDefComponent = Singleton<Coordinator>.Instance.GetComponent<RgvShelves_DefComponent>(_transformC.Owner);
        }

        protected override void PlayMotion_Enter()
        {
            _rgvShelvesDefComponent.gridMap.ClearTiShengJi();
            _liftingRoot = _transformC.Owner.ModelTrans.Find("库内提升机");
            // Child i of the lift root is paired with liftingPoses[i] by index, so the root needs
            // at least as many children as there are poses; pose y is passed as the first grid
            // coordinate and x as the second.
            for (int i=0;i< _rgvShelvesDefComponent.liftingPoses.Count;i++)
            {
                Vector3Int pos=_rgvShelvesDefComponent.liftingPoses[i];      
                _rgvShelvesDefComponent.gridMap.SetTiShengJi(pos.y, pos.x, _liftingRoot.GetChild(i));
            }
        }

        public override void PlayMotion_Update()
        {
            _rgvShelvesDefComponent.gridMap.UpdateRuntimeState();
        }

        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            _rgvShelvesDefComponent.gridMap.ResetMotionState();

            // Goods are regenerated after the reset, from the configured retention rate and goods
            // name.
            _rgvShelvesDefComponent.gridMap.CreateGoods(_rgvShelvesDefComponent.goodsRetentionRate.Value,_rgvShelvesDefComponent.goodsName.Value);
        }

        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_BindTheMotionPath(t_motionInfo);
        }

        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The grid task is removed by path name before the base removes the path itself.
            _rgvShelvesDefComponent.gridMap.RemoveTask(t_motionInfo._PathName.Value);
            base.Call_RemoveTheMotionPath(t_motionInfo);
        }

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            (int, int) hangLie = Vector3ToHangLie(t_goods._GoodsObj.position);
            int hangIndex = hangLie.Item1;//箱子放置格点
            int lieIndex = hangLie.Item2;
            (int, int) uploadPos = _rgvShelvesDefComponent.gridMap.GetNearTiShengJiPos((hangIndex, lieIndex));//箱子上传提升机格点
            _rgvShelvesDefComponent.gridMap.PutGoods(t_goods._GoodsObj, uploadPos,(hangIndex, lieIndex),t_pathName);
        }

        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            (int, int) liehang = Vector3ToHangLie(t_targetPos);        
            return _rgvShelvesDefComponent.gridMap.CanGetGoods(liehang.Item1,liehang.Item2, t_pathName);
        }
        
        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            Vector3 res = Vector3.zero;
            // The last entity in a path has no successor, so Vector3.zero is returned.
            if (t_indexInPath== t_motionInfo._PathEntityIDs.Count-1)
            {
                return res;
            }
            uint nextEntityID = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
            // The next entity's motion decides the handover point and gets this entity's
            // adsorption info to find the interface linking the two.
            res = _animatorSystem.Call_GetTheTargetMotion(nextEntityID).Call_GetTheHandoverPosOfGoods(_adsorptionInfo,t_motionInfo);
            return res;
        }

        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity,MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // t_lastEntity is the upstream entity; its interface linked to this entity gives the
            // handover point, and with no such link this entity's own interface root position is
            // used.
            for (int i = 0; i < t_lastEntity._AdsorptionComponent.InterfaceNum; i++)
            {
                if (t_lastEntity._InterfaceLinkedID[i] == _EntityID)
                {
                    Transform interfaceObj = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(i);
                    return interfaceObj.position;
                }
            }
            return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
        }

        public override bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            int index = 0;
            GetTheMotionPathIndex(t_MotionPath._PathName.Value,ref index);
            // Element 1 of the path's target positions is the drop-off point; its grid cell is
            // passed to TakeGoods along with the lift cell.
            Vector3 target = _pathInfos[index]._TargetPosInThePath[1];
            (int, int) liehang=Vector3ToHangLie(target);//箱子下载位置
            uint nextID = _motionPathInfos[index]._PathEntityIDs[_pathInfos[index]._IndexInThePath + 1];//指定路径下一个实体id
            Transform interfaceObj = null;//指定接口物体
            // interfaceObj stays null if no interface links to the next entity, which later yields
            // (-1, -1) and a false return.
            for (int i = 0; i < _adsorptionInfo._AdsorptionComponent.InterfaceNum; i++)
            {
                if (_adsorptionInfo._InterfaceLinkedID[i] == nextID)
                {
                    interfaceObj = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i);
                    break;
                }
            }

            index = 0;
            if (!GetTheMotionPathIndex(t_MotionPath._PathName.Value,ref index)) 
            {
                SepLog.Log(LogCategory.Error,"未找到要交货的指定路径");
                return false;
            }
            MotionSimulationSystem.MotionPathInfo pathInfo = null;
            AnimatorSystem.PathPointInfo pointInfo = _pathInfos[index];
            pathInfo = _motionPathInfos[index];
            BaseMotion motion = _animatorSystem.Call_GetTheTargetMotion(pathInfo._PathEntityIDs[pointInfo._IndexInThePath + 1]);
            
            // Goods are only requested when the next motion can accept them at the drop-off point.
            if (motion.Call_IsCanIntoGoods(pointInfo._TargetPosInThePath[1],t_MotionPath._PathName.Value,t_MotionPath._GoodsName))
            {
                (int, int) lieHang=GetTheTableIndexOfLiftingEquipment(interfaceObj);
                if (lieHang.Item1<0||lieHang.Item2<0)
                {
                    Debug.LogError("[SXRGV][OutboundDispatch] 未找到出库接口对应的提升机 path:"
                        +t_MotionPath._PathName.Value+" target:"+liehang);
                    return false;
                }
                Debug.Log("[SXRGV][OutboundDispatch] path:"+t_MotionPath._PathName.Value
                    +" lift:"+lieHang+" requestedTarget:"+liehang);
                // CallBack_PushGoodsIsComplete goes to the grid map with the path name, so the
                // handover to the next entity happens through that callback.
                if (_rgvShelvesDefComponent.gridMap.CanTakeGoods(lieHang))
                {
                    return _rgvShelvesDefComponent.gridMap.TakeGoods(lieHang, liehang, CallBack_PushGoodsIsComplete, t_MotionPath._PathName.Value);
                }
            }
            return false;
        }

        
        public void CallBack_PushGoodsIsComplete(GameObject t_goodsObj,string t_pathName)
        {
            //箱子脱离
            int index = 0;
            GetTheMotionPathIndex(t_pathName, ref index);
            MotionSimulationSystem.MotionPathInfo pathInfo = _motionPathInfos[index];
            Vector3Int modelSize = _animatorSystem.Call_GetTheGoodsDefaultSize(pathInfo._GoodsName);
            // Scale is configured size over the model's default size per axis, e.g. a configured x
            // of 1200 on a model x of 600 gives 2.
            Vector3 size = new Vector3(pathInfo._GoodsSize.Value.x * 1f / modelSize.x, pathInfo._GoodsSize.Value.y * 1f / modelSize.y, pathInfo._GoodsSize.Value.z * 1f / modelSize.z);
            Transform goodsObj = t_goodsObj.transform;
            // The collider is switched off before the goods are passed to the next equipment.
            Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, goodsObj);
            goodsObj.localScale = size;
            AnimatorSystem.GoodsInfo info = new AnimatorSystem.GoodsInfo() { _GoodsObj = goodsObj, _goodsDir = 1 };
            // _size is ordered z, x, y, each multiplied by 0.01, so a z size of 600 becomes 6.
            info._size = new float[] { pathInfo._GoodsSize.Value.z * 0.01f, pathInfo._GoodsSize.Value.x * 0.01f, pathInfo._GoodsSize.Value.y * 0.01f };

            AnimatorSystem.PathPointInfo pointInfo = _pathInfos[index];
            uint nextEntityID = pathInfo._PathEntityIDs[pointInfo._IndexInThePath + 1];
            BaseMotion nextMotion = _animatorSystem.Call_GetTheTargetMotion(nextEntityID);
         

            // Logged before and after the handover so changes the next motion makes to position
            // and parent can be compared.
            Debug.Log("[SXRGV][OutboundHandover][Before] path:" + t_pathName
                + " goods:" + goodsObj.name + " goodsPos:" + goodsObj.position.ToString("F3")
                + " goodsParent:" + (goodsObj.parent != null ? goodsObj.parent.name : "null")
                + " nextEntity:" + nextEntityID + " nextTarget:" + pointInfo._TargetPosInThePath[1].ToString("F3"));
            nextMotion.Call_IntoGoodsToTheEquipment(t_pathName, info);
            Debug.Log("[SXRGV][OutboundHandover][After] path:" + t_pathName
                + " goods:" + goodsObj.name + " goodsPos:" + goodsObj.position.ToString("F3")
                + " goodsParent:" + (goodsObj.parent != null ? goodsObj.parent.name : "null")
                + " nextEntity:" + nextEntityID);
            
        }

        protected TransformComponent GetTheLiftingEquipment(uint t_linkEquipmentID)
        {
            for (int i = 0; i < _adsorptionInfo._AdsorptionComponent.InterfaceNum; i++)
            {
                if (_adsorptionInfo._InterfaceLinkedID[i] == t_linkEquipmentID)
                {
                    uint shuiLingID = _adsorptionInfo._InterfaceLinkedID[i / 2];
                    break;
                }
            }

            // The result comes from the interaction system's entity table for the given id.
            return _interactionsSystem.Entities[t_linkEquipmentID];
        }

        protected (int, int) Vector3ToHangLie(Vector3 pos)
        {
            // Offsets are measured from the model's centre and shifted by half the model size so
            // they start at one edge; e.g. with size (13, _, 15), a point 2 right and 7 back gives
            // hang 8.5 and lie 0.5.
            float lie = Vector3.Dot(pos - _transformC.GetTheModelsPos(), _transformC.Owner.ModelTrans.forward);
            float hang = Vector3.Dot(pos - _transformC.GetTheModelsPos(), _transformC.Owner.ModelTrans.right) + _transformC.GetTheModelsSize().x * 0.5f;
            lie += _transformC.GetTheModelsSize().z * 0.5f;
            // Continuing the example, floor(8.5 / 1.3) + 1 = 7 and floor(0.5 / 1.5) + 1 = 1,
            // giving (1, 7); points beyond an edge clamp to 0 or to the table size plus one.
            int hangIndex = Mathf.FloorToInt(hang/ 1.3f) + 1;
            hangIndex = Mathf.Clamp(hangIndex, 0, _rgvShelvesDefComponent.gridTable.Value.x + 1);
            return (Mathf.Clamp(Mathf.FloorToInt(lie / 1.5f) + 1, 0, _rgvShelvesDefComponent.gridTable.Value.z +1),hangIndex);
        }

        protected (int, int) GetTheTableIndexOfLiftingEquipment(uint t_liftingEquipmentID)
        {
            // Locates a lift entity by its offset from this model instead of by grid pose.
            Vector3 lieHang = _interactionsSystem.Entities[t_liftingEquipmentID].GetTheModelsPos() - _transformC.GetTheModelsPos();
            float lie = Vector3.Dot(lieHang, _transformC.Owner.ModelTrans.forward);
            float hang = Vector3.Dot(lieHang, _transformC.Owner.ModelTrans.right);
            if (hang>0)
            {
                hang += _transformC.GetTheModelsSize().x * 0.5f;
            }
            else
            {
                hang = _transformC.GetTheModelsSize().x * 0.5f+hang;
            }
            // Unlike Vector3ToHangLie, no 1 is added; e.g. hang -2 on a model 13 wide gives 4.5 /
            // 1.3, floored to 3.
            int hangIndex=Mathf.FloorToInt(hang /1.3f);

            // The first value is only the last row (table z minus one) or row 0, depending on
            // which side along forward the lift sits.
            return (lie>0? _rgvShelvesDefComponent.gridTable.Value.z -1 : 0, hangIndex);

        }

        protected (int, int) GetTheTableIndexOfLiftingEquipment(Transform t_interfaceObj)
        {
            // (-1, -1) marks "no lift" and makes BirthGoodsToAnimatorSystem return false.
            if (t_interfaceObj==null)
            {
                return (-1,-1);
            }
            // The point is moved 0.1 back along the interface's forward before converting it to a
            // grid cell.
            Vector3 interfacePos = t_interfaceObj.position - t_interfaceObj.forward * 0.1f;
            (int, int) interfaceGrid = Vector3ToHangLie(interfacePos);
            (int, int) selectedGrid = (-1, -1);
            float bestDistance = float.MaxValue;
            for (int i = 0; i < _rgvShelvesDefComponent.liftingPoses.Count; i++)
            {
                Vector3Int pose = _rgvShelvesDefComponent.liftingPoses[i];
                // Only lifts within two cells on both axes are considered; with interface grid (1,
                // 7), pose (6, 2) is kept and pose (10, 2) is skipped. If none pass, (-1, -1) is
                // returned.
                if (Mathf.Abs(pose.x - interfaceGrid.Item2) >= 3 || Mathf.Abs(pose.y - interfaceGrid.Item1) >= 3)
                {
                    continue;
                }

                (int, int) candidateGrid = (pose.y, pose.x);
                Vector3 candidatePos = _rgvShelvesDefComponent.gridMap.GetWorldPos(candidateGrid.Item1, candidateGrid.Item2, 1);
                // The height is flattened so only horizontal distance decides.
                candidatePos.y = interfacePos.y;
                float sqrDistance = (candidatePos - interfacePos).sqrMagnitude;
                // The strict comparison keeps the earlier lift when two are equally close.
                if (sqrDistance < bestDistance)
                {
                    bestDistance = sqrDistance;
                    selectedGrid = candidateGrid;
                }
            }
            Debug.Log("[SXRGV][LiftSelect] interfaceGrid:" + interfaceGrid
                + " selected:" + selectedGrid + " sqrDistance:" + bestDistance);
            return selectedGrid;
        }
        


    }
}
