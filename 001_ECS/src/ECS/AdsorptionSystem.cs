/*
 * Keeps, for every entity with an adsorption component, a list of which other entity each of its
 * interfaces is docked to, and drives the snapping of dragged models through a table of eleven
 * matching strategies. OnInitialized sets the component signature bit, builds the matcher table
 * and creates the two arrow materials. AddEntity then wraps each component in an AdsorptionInfo
 * and may hang an arrow plane above the model. A drag runs as Call_StartDragMove, which picks
 * three matchers, then repeated Call_CalculateTheNewDragVec3 calls, which try them in order and
 * promote whichever one succeeds, then Call_OverDragMove. Disconnection removes the ID from both
 * sides through ClearTheIdFromInterfaceLinked, and the multi-direction shelf methods build or tear
 * down extra interface objects under InterfaceRoot while keeping the link list, InterfaceNum and
 * the child order in step.
 */
using System.Collections.Generic;
using UnityEngine;
using ECS;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using ECS.AdsorptionFuncs;

namespace ECS
{
    public class AdsorptionSystem : BaseSystem
    {
        /// <summary>
        /// 【模型部分】模型层级
        /// </summary>
        public int modelLayer;

        /// <summary>
        /// 该系统负责的对象
        /// </summary>
        public Dictionary<uint, AdsorptionInfo> entitys;

        /// <summary>
        /// 【机器内在配置】类似于RGV高度，流水线方向旋转角度等造成的旋转角
        /// 每个组件都得统一一个旋转角度，我们需要设计 
        /// </summary>
        public int _rotateAngle;
        /// <summary>
        /// 【接口部分】记录是否显示接口平面
        /// </summary>
        private bool _IsShowTheDirPlane;
        /// <summary>
        /// 【接口部分】单向箭头面片材料
        /// </summary>
        public Material _singleDir_Mat;
        /// <summary>
        /// 【接口部分】双向箭头面片材料
        /// </summary>
        public Material _doubleDir_Mat;
        
        /// <summary>
        /// 交互系统
        /// </summary>
        private InteractionsSystem _interactionsSystem;

        /// <summary>
        /// 匹配函数集合
        /// 0 未知处理
        /// 1 P2P不同组件接口间对接匹配
        /// 2 Pos接口型匹配边缘匹配
        /// 3 Pos接口型匹配垂直中心匹配
        /// 4 嵌套于内部匹配
        /// 5 【目标检测】中心匹配
        /// 6 【拖拽对象】中心匹配 
        /// 7 【拖拽对象】边缘匹配
        /// 8 【拖拽对象】嵌套于内部匹配
        /// </summary>
        private ECS.AdsorptionFuncs.IBaseMatch_Adsorption[] matchingFuncs;
        /// <summary>
        /// 正在使用的匹配函数
        /// </summary>
        private ECS.AdsorptionFuncs.IBaseMatch_Adsorption _FirstMatchFunc;
        /// <summary>
        /// 正在使用的备用匹配函数
        /// </summary>
        private ECS.AdsorptionFuncs.IBaseMatch_Adsorption _secondMatchFunc;
        /// <summary>
        /// 正在使用的备用匹配函数
        /// </summary>
        private ECS.AdsorptionFuncs.IBaseMatch_Adsorption _thirdMatchFunc;
        /// <summary>
        /// 匹配函数转换中间值
        /// </summary>
        private ECS.AdsorptionFuncs.IBaseMatch_Adsorption _tempMatchFunc;

        public override void OnInitialized()
        {
            base.OnInitialized();
            //此步一定要做，必须附加上该实体标记位，该实体才会被系统纳入管理
            //这儿其实是一个隐含的约定，作为开发者，你得约定好每个组件系统是通过判断哪些标记位来纳入管理范围
            this.Signature = GlobalMath.ModifyBit(this.Signature, (int)ComponentType.Adsorption, 1);
            // OnInitializedMatching creates the entitys dictionary and the matcher table, which
            // AddEntity and the drag methods read, so it runs before the materials are set up.
            OnInitializedMatching();

            //接口部分
            _IsShowTheDirPlane = true;
            // Both arrow materials use the same unlit shader and differ only in the texture placed
            // in _MainTex; dirTex is reused for the second texture.
            Texture2D dirTex = Singleton<AssetLoader>.Instance.LoadTextureFormAddressables("单向箭头", ".png");
            _singleDir_Mat = new Material(Shader.Find("SepShader/S_UnlitTexture"));
            _singleDir_Mat.SetTexture("_MainTex", dirTex);
            dirTex = Singleton<AssetLoader>.Instance.LoadTextureFormAddressables("双向箭头", ".png");
            _doubleDir_Mat = new Material(Shader.Find("SepShader/S_UnlitTexture"));
            _doubleDir_Mat.SetTexture("_MainTex", dirTex);
        }

        /// <summary>
        /// Entities without an AdsorptionComponent are ignored. For the rest, the info is
        /// registered first and the direction plane is added afterwards, so the early return below
        /// skips only the plane, not the registration.
        /// </summary>
        public override void AddEntity(Entity t_entity)
        {
            AdsorptionComponent adsorptionComponent = Singleton<Coordinator>.Instance.GetComponent<AdsorptionComponent>(t_entity);
            if (adsorptionComponent != null)
            {
                this.entitys.Add(t_entity.ID, new AdsorptionInfo(adsorptionComponent));

                //生成面片
                TransformComponent transformComponent = _interactionsSystem.Entities[t_entity.ID];
                // A zero value means the model has no movement direction, so it gets no arrow
                // plane.
                if (transformComponent.IsHadTheMoveDir == 0)
                {
                    return;
                }
                Vector3 localPos = Vector3.zero;
                // The plane sits 0.01 above half the model height; for example, a model 2 units
                // tall gets the plane at local y 1.01.
                localPos.y = transformComponent.GetTheModelsSize().y * 0.5f + 0.01f;
                // InterfaceType picks the arrow: 1 is single and 2 is double, and any other value
                // keeps whatever material the pooled plane already had.
                GetTheNewDirPlaneObj(transformComponent.Owner.ModelTrans, adsorptionComponent.InterfaceType, localPos);
            }
        }

        public override void RemoveEntity(Entity t_entity)
        {
            AdsorptionInfo tempAdsInfo = null;
            // The link list is walked from the end because the disconnect can call RemoveAt on
            // this same list for slots past InterfaceNum, which would shift the indices a forward
            // walk still has to visit.
            if (this.entitys.TryGetValue(t_entity.ID, out tempAdsInfo))
            {
                //清理掉和其它组件的连接
                for (int i = tempAdsInfo._InterfaceLinkedID.Count - 1; i >= 0; i--)
                {
                    // GlobalData.MaxEntity marks a free slot. For a linked slot, the overload
                    // taking an ID resolves the partner in entitys and clears the ID on both
                    // sides; if the partner is no longer registered, nothing is cleared.
                    if (tempAdsInfo._InterfaceLinkedID[i] != GlobalData.MaxEntity)
                    {
                        //交互系统已经清除了选中对象，此时transform已经全部清除了
                        //而adsorption还存在，所以我们此处要手动把相关联的接口对象的连接全部清理掉
                        Call_SetInterfaceToDisconnect(tempAdsInfo, tempAdsInfo._InterfaceLinkedID[i]);
                    }
                }

                //清除自身
                this.entitys.Remove(t_entity.ID);
            }
        }

        public override bool IsContainsTheEntity(uint t_entityID)
        {
            return this.entitys.ContainsKey(t_entityID);
        }

        public override void ClearData()
        {
            // Drops every AdsorptionInfo but leaves the plane objects, the matcher table and the
            // active matchers as they are.
            base.ClearData();
            this.entitys.Clear();
        }

        /// <summary>
        /// 实体接口断连
        /// </summary>
        /// <param name="t_adsInfo1"></param>
        /// <param name="t_adsInfo2"></param>
        /// <returns></returns>
        public bool Call_SetInterfaceToDisconnect(AdsorptionSystem.AdsorptionInfo t_adsInfo1, AdsorptionSystem.AdsorptionInfo t_adsInfo2)
        {
            // Clears each side's reference to the other. The && short-circuits, so the second side
            // is cleared only when the first side held the partner's ID, and the result is true
            // only if both sides held it.
            return ClearTheIdFromInterfaceLinked(t_adsInfo1, t_adsInfo2._AdsorptionComponent.Owner.ID)
                && ClearTheIdFromInterfaceLinked(t_adsInfo2, t_adsInfo1._AdsorptionComponent.Owner.ID);
        }
        /// <summary>
        /// Resolves the base ID and then hands off to the overload that resolves the target; the
        /// result is false without any change when either ID is not registered.
        /// </summary>
        public bool Call_SetInterfaceToDisconnect(uint t_baseID, uint t_targetID)
        {
            AdsorptionSystem.AdsorptionInfo tempAdsInfo = null;
            if (this.entitys.TryGetValue(t_baseID, out tempAdsInfo))
            {
                return Call_SetInterfaceToDisconnect(this.entitys[t_baseID], t_targetID);
            }
            return false;
        }
        public bool Call_SetInterfaceToDisconnect(AdsorptionSystem.AdsorptionInfo t_adsInfo1, uint t_targetID)
        {
            AdsorptionSystem.AdsorptionInfo tempAdsInfo = null;
            if (this.entitys.TryGetValue(t_targetID, out tempAdsInfo))
            {
                return Call_SetInterfaceToDisconnect(t_adsInfo1, this.entitys[t_targetID]);
            }
            return false;
        }

        /// <summary>
        /// Unlike RemoveEntity, this keeps the entity registered and tidies its own list in place.
        /// For every linked slot, it removes this owner's ID from the partner, then frees the slot.
        /// The partner is read with the indexer, so every linked ID must still be in entitys or a
        /// KeyNotFoundException is thrown.
        /// </summary>
        public void Call_RemoveAllTheConnectByInterface(AdsorptionInfo t_adsInfo)
        {
            //逆向遍历
            for (int i = t_adsInfo._InterfaceLinkedID.Count - 1; i >= 0; i--)
            {
                if (t_adsInfo._InterfaceLinkedID[i] != GlobalData.MaxEntity)
                {
                    //交互系统已经清除了选中对象，此时transform已经全部清除了
                    //而adsorption还存在，所以我们此处要手动把相关联的接口对象的连接全部清理掉
                    ClearTheIdFromInterfaceLinked(this.entitys[t_adsInfo._InterfaceLinkedID[i]], t_adsInfo._AdsorptionComponent.Owner.ID);
                    // Slots below InterfaceNum are fixed and are only reset to MaxEntity. Because
                    // the loop runs in reverse, the RemoveAt in the else branch cannot shift slots
                    // that are still to be visited.
                    if (i < t_adsInfo._AdsorptionComponent.InterfaceNum)
                    {
                        //物理上被占用的接口，我们不能清除，而是只是把id清除
                        t_adsInfo._InterfaceLinkedID[i] = GlobalData.MaxEntity;
                    }
                    else
                    {
                        //超过物理占用的接口我们认定其为动态生成的
                        //可清除也要清除，维护动态空间
                        t_adsInfo._InterfaceLinkedID.RemoveAt(i);
                    }
                }
            }
        }
        /// <summary>
        /// Clears only the last occurrence of t_id, scanning from the end, and returns at once.
        /// Example with InterfaceNum 2 and list [5, MaxEntity, 7]: clearing 7 removes index 2,
        /// giving [5, MaxEntity], while clearing 5 resets index 0, giving [MaxEntity, MaxEntity,
        /// 7]. It returns false and changes nothing if t_id is absent.
        /// </summary>
        private bool ClearTheIdFromInterfaceLinked(AdsorptionInfo t_adsInfo, uint t_id)
        {
            for (int i = t_adsInfo._InterfaceLinkedID.Count - 1; i >= 0; i--)
            {
                if (t_adsInfo._InterfaceLinkedID[i] == t_id)
                {
                    if (i < t_adsInfo._AdsorptionComponent.InterfaceNum)
                    {
                        //物理上被占用的接口，我们不能清除，而是只是把id清除
                        t_adsInfo._InterfaceLinkedID[i] = GlobalData.MaxEntity;
                    }
                    else
                    {
                        //超过物理占用的接口我们认定其为动态生成的
                        //可清除也要清除，维护动态空间
                        t_adsInfo._InterfaceLinkedID.RemoveAt(i);
                    }
                    return true;
                }
            }
            return false;
        }

        private void OnInitializedMatching()
        {
            modelLayer = LayerMask.NameToLayer("Model");
            this.entitys = new Dictionary<uint, AdsorptionInfo>((int)GlobalData.MaxEntity);

            matchingFuncs = new ECS.AdsorptionFuncs.IBaseMatch_Adsorption[11];

            matchingFuncs[0] = new NullMatch_Adsorption();
            matchingFuncs[1] = new PToPMatch_Adsorption();
            matchingFuncs[2] = new PosToEdgeMatch_Adsorption();
            matchingFuncs[3] = new PosToVerticalCenterMatch_Ads();
            matchingFuncs[4] = new CanNestedInsideMatch_Adsorption();
            matchingFuncs[5] = new CenterMatch_Adsorption();
            matchingFuncs[6] = new CanCenterMatch_Adsorption();
            matchingFuncs[7] = new EdgeToPosMatch_Adsorption();
            matchingFuncs[8] = new NestedInsideMatch_Adsorption();
            matchingFuncs[9] = new LiftingInsideToShelveMachine_Ads();
            matchingFuncs[10] = new VerticalCenterToPosMatch_Ads();

            foreach (var matchFunc in matchingFuncs)
            {
                // Each matcher receives this system in OnInitialized as soon as the table is
                // filled, before any drag can start.
                matchFunc.OnInitialized(this);
            }

            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
        }

        #region 拖拽匹配功能
        /// <summary>
        /// Chooses the active matchers for the current selection. With exactly one selected entity
        /// it defers to the per-entity overload. With none or several it uses the parameterless
        /// preparation: slot 2 is primary, or slot 3 if slot 2 declines (slot 3's answer is not
        /// checked), slot 1 is the backup and slot 0 comes last.
        /// </summary>
        public void Call_StartDragMove()
        {
            GlobalData.isChanged = true;
            if (_interactionsSystem == null)
            {
                _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            }
            if (_interactionsSystem.selectedEntities.Count == 1)
            {
                //单选情况下匹配原型
                foreach (TransformComponent transformComponent in _interactionsSystem.selectedEntities.Values)
                {
                    // Dictionary values cannot be indexed, so the loop takes the single entry and
                    // breaks.
                    Call_StartDragMove(transformComponent.Owner);
                    break;
                }
            }
            else
            {
                _FirstMatchFunc = matchingFuncs[2];
                if (!_FirstMatchFunc.OnPreparatMatching())
                {
                    _FirstMatchFunc = matchingFuncs[3];
                    _FirstMatchFunc.OnPreparatMatching();
                }
                _secondMatchFunc = matchingFuncs[1];
                _secondMatchFunc.OnPreparatMatching();
                _thirdMatchFunc = matchingFuncs[0];
                _thirdMatchFunc.OnPreparatMatching();
            }
            _rotateAngle = 0;
        }
        public void Call_StartDragMove(Entity t_entity)
        {
            // In the Load and Unload play modes the method returns at once and leaves the previous
            // matchers and _rotateAngle untouched.
            if (GlobalConfig.GetPlayMode == PlayMode.Load|| GlobalConfig.GetPlayMode == PlayMode.Unload)
            {
                return;
            }
            GlobalData.isChanged = true;
            AdsorptionInfo tempAdsInfo = null;
            if (this.entitys.TryGetValue(t_entity.ID, out tempAdsInfo))
            {
                _FirstMatchFunc = matchingFuncs[0];
                // First pass: the first slot from 3 upward whose OnPreparatMatching accepts this
                // entity becomes primary, so slots 1 and 2 can never be primary here. If no slot
                // accepts, slot 0 stays primary and i ends at the array length.
                int i = 3;
                for (; i < matchingFuncs.Length; i++)
                {
                    if (matchingFuncs[i].OnPreparatMatching(tempAdsInfo))
                    {
                        _FirstMatchFunc = matchingFuncs[i];
                        break;
                    }
                }
                // Skips the slot just taken, so the second scan starts after it; a primary at 4
                // makes the next scan start at 5. When no primary was found, i becomes Length + 1
                // and the second loop does not run.
                i++;
                for (; i < matchingFuncs.Length; i++)
                {
                    if (matchingFuncs[i].OnPreparatMatching(tempAdsInfo))
                    {
                        _secondMatchFunc = matchingFuncs[i];
                        break;
                    }
                }
                // No second match was found after the primary, so the backups fall back to slot 2
                // and then slot 1, each replaced by slot 0 if it declines. Example: if only slot 5
                // accepts, the primary is 5, the secondary is 2 or 0, and the tertiary is 1 or 0.
                if (i >= matchingFuncs.Length)
                {
                    if (matchingFuncs[2].OnPreparatMatching(tempAdsInfo))
                    {
                        _secondMatchFunc = matchingFuncs[2];
                    }
                    else
                    {
                        _secondMatchFunc = matchingFuncs[0];
                    }
                    if (matchingFuncs[1].OnPreparatMatching(tempAdsInfo))
                    {
                        _thirdMatchFunc = matchingFuncs[1];
                    }
                    else
                    {
                        _thirdMatchFunc = matchingFuncs[0];
                    }
                }
                else
                {
                    // A second match exists at index i, so slot 1 is preferred as tertiary;
                    // otherwise the scan continues past i, and slot 0 is used if it runs out.
                    // Example: if slots 4 and 6 accept and slot 1 declines, the order is 4, 6,
                    // then the first accepting slot in 7 to 10, or 0.
                    if (matchingFuncs[1].OnPreparatMatching(tempAdsInfo))
                    {
                        _thirdMatchFunc = matchingFuncs[1];
                    }
                    else
                    {
                        i++;
                        for (; i < matchingFuncs.Length; i++)
                        {
                            if (matchingFuncs[i].OnPreparatMatching(tempAdsInfo))
                            {
                                _thirdMatchFunc = matchingFuncs[i];
                                break;
                            }
                        }
                        if (i >= matchingFuncs.Length)
                        {
                            _thirdMatchFunc = matchingFuncs[0];
                        }
                    }
                }
            }
            else
            {
                // An unregistered entity gets the fallback in all three places.
                _FirstMatchFunc = matchingFuncs[0];
                _secondMatchFunc = matchingFuncs[0];
                _thirdMatchFunc = matchingFuncs[0];
            }
            _rotateAngle = 0;
        }


        public bool Call_CalculateTheNewDragVec3(Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            // Starts t_dragVec3 as the offset from t_centerPos to the transform gizmo and passes
            // the gizmo position as the target, so callers supply only the centre.
            t_dragVec3 = GameGizmos.Instance.TransformGizmos.transform.position - t_centerPos;
            return Call_CalculateTheNewDragVec3(GameGizmos.Instance.TransformGizmos.transform.position, t_centerPos, ref t_dragVec3, ref t_angle);
        }
        public bool Call_CalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            // Tries the three matchers in order and stops at the first that returns true. A backup
            // that succeeds is swapped with the primary, so it is tried first on the next call;
            // with order A, B, C where only C matches, the order becomes C, B, A. The result is
            // false when none matches.
            if (_FirstMatchFunc.OnCalculateTheNewDragVec3(t_targetPos, t_centerPos, ref t_dragVec3, ref t_angle))
            {
                return true;
            }
            else if (_secondMatchFunc.OnCalculateTheNewDragVec3(t_targetPos, t_centerPos, ref t_dragVec3, ref t_angle))
            {
                _tempMatchFunc = _FirstMatchFunc;
                _FirstMatchFunc = _secondMatchFunc;
                _secondMatchFunc = _tempMatchFunc;
                return true;
            }
            else if (_thirdMatchFunc.OnCalculateTheNewDragVec3(t_targetPos, t_centerPos, ref t_dragVec3, ref t_angle))
            {
                _tempMatchFunc = _FirstMatchFunc;
                _FirstMatchFunc = _thirdMatchFunc;
                _thirdMatchFunc = _tempMatchFunc;
                return true;
            }
            return false;
        }


        public void Call_OverDragMove()
        {
            // Although the branches look conditional, every path calls OnOverMatching on each of
            // the three matchers exactly once, in slot order. The second is called either in the
            // first branch or as the else-if test, and the third in every branch, so the return
            // values only choose the branch.
            if (_FirstMatchFunc.OnOverMatching())
            {
                _secondMatchFunc.OnOverMatching();
                _thirdMatchFunc.OnOverMatching();
            }
            else if (_secondMatchFunc.OnOverMatching())
            {
                _thirdMatchFunc.OnOverMatching();
            }
            else
            {
                _thirdMatchFunc.OnOverMatching();
            }
            _rotateAngle = 0;
        }

        /// <summary>
        /// 系统接口 自动绑定
        /// 1、该功能主要是在加载场景模式下，我们手动设置好实体模型后，
        /// 手动点击自动绑定按钮，此时我们会执行这个功能，从而让系统自动创建
        /// 好实体之间的连接关系等等，否则我们需要手动拖拽去创建它们之间的关系
        /// 2、该功能还有就是需要在UILoader中使用，因为有些场景的UI需要的系统信息是嵌套定义
        /// 必须在具体的场景模型加载好后，在加载UI时才能知道相关系统信息
        /// </summary>
        public void Call_OnAutoBind()
        {
            // Skipped in Load and Unload modes. Otherwise it binds through whichever three
            // matchers the last Call_StartDragMove chose, so a drag start must have happened
            // first, because the fields are null before that.
            if (GlobalConfig.GetPlayMode == PlayMode.Load || GlobalConfig.GetPlayMode == PlayMode.Unload)
            {
                return;
            }
            _FirstMatchFunc.OnAutoBind();
            _secondMatchFunc.OnAutoBind();
            _thirdMatchFunc.OnAutoBind();
            _rotateAngle = 0;
        }
        #endregion extend method

        #region 箭头面片生成
        /// <summary>
        /// 生成一个基于父级下的面片并返回
        /// </summary>
        /// <param name="t_parentsObj"></param>
        /// <param name="t_InterfaceType"></param>
        /// <param name="t_localPos">参考父级下的局部坐标</param>
        /// <returns></returns>
        public Transform GetTheNewDirPlaneObj(Transform t_parentsObj, byte t_InterfaceType, Vector3 t_localPos)
        {
            // Takes the plane from the pool under the given parent and resets its name, active
            // state, scale, rotation and position, because a pooled object can carry values from
            // earlier use.
            Transform tempTransform = Singleton<PoolsManager>.Instance.GetObjFromResources("面片", "Model/面片", true, t_parentsObj);
            tempTransform.name = "面片";
            tempTransform.gameObject.SetActive(_IsShowTheDirPlane);
            tempTransform.localScale = new Vector3(0.5f, 0.5f, 1);
            // Rotated 90 degrees about local X and scaled to half size in X and Y relative to the
            // parent.
            tempTransform.localEulerAngles = new Vector3(90, 0, 0);
            tempTransform.localPosition = t_localPos;
            // Only types 1 and 2 set a material; sharedMaterial makes every plane point at one of
            // the two materials built in OnInitialized instead of creating a copy.
            switch (t_InterfaceType)
            {
                case 1:
                    tempTransform.GetComponent<MeshRenderer>().sharedMaterial = _singleDir_Mat;
                    break;
                case 2:
                    tempTransform.GetComponent<MeshRenderer>().sharedMaterial = _doubleDir_Mat;
                    break;
            }
            return tempTransform;
        }
        #endregion

        #region 多向智能穿梭车库内提升机对接接口
        /// <summary>
        /// 多向智能穿梭车库内提升机对接接口
        /// 动态增加链式托架
        /// </summary>
        /// <param name="t_shelveAds"></param>
        /// <param name="t_liftingAds"></param>
        /// <param name="t_matchPos"></param>
        public void Call_AddTheNewInterface_MultiDirRgvShelves(AdsorptionInfo t_shelveAds, AdsorptionInfo t_liftingAds, 
            Vector3 t_matchPos)
        {
            // Adds two mirrored interfaces to the shelf for a lifting model at world position
            // t_matchPos. The dot product of the shelf-to-lifting vector with the shelf's forward
            // axis picks the side: a positive value means in front, with identity rotation and
            // +0.75 on local z, while zero or negative gives a 180 degree turn and -0.75.
            Transform shelveOwnerTrans = t_shelveAds._AdsorptionComponent.Owner.ModelTrans;
            if (Vector3.Dot(t_liftingAds._AdsorptionComponent.Owner.ModelTrans.position - shelveOwnerTrans.position, shelveOwnerTrans.forward) > 0)
            {
                //自转为0°
                GameObject tempInterface = new GameObject();
                // The object is parented first, then placed at the world position and read back as
                // local, which converts t_matchPos into InterfaceRoot space before the offsets are
                // applied; the layer is copied from the parent.
                tempInterface.transform.parent = t_shelveAds._AdsorptionComponent.InterfaceRoot;
                tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                tempInterface.transform.position = t_matchPos;
                Vector3 localPos = tempInterface.transform.localPosition;
                // y is forced to 0 and x moves 1.3 to each side; a match point at local (2, 0.4,
                // 5) yields interfaces at (0.7, 0, 5.75) and (3.3, 0, 5.75).
                localPos.y = 0;
                localPos.x -= 1.3f;
                localPos.z += 0.75f;
                tempInterface.transform.localPosition = localPos;
                tempInterface.transform.localRotation = Quaternion.identity;
                // The left interface passes offset direction 1 and the right one -1, which mirrors
                // the side parts built in CreateTheInterfaceParts.
                CreateTheInterfaceParts(tempInterface.transform, "链式托架", 1);

                tempInterface = new GameObject();
                tempInterface.transform.parent = t_shelveAds._AdsorptionComponent.InterfaceRoot;
                tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                tempInterface.transform.position = t_matchPos;
                localPos = tempInterface.transform.localPosition;
                localPos.y = 0;
                localPos.x += 1.3f;
                localPos.z += 0.75f;
                tempInterface.transform.localPosition = localPos;
                tempInterface.transform.localRotation = Quaternion.identity;
                CreateTheInterfaceParts(tempInterface.transform, "链式托架", -1);
            }
            else
            {
                //自转为180°
                GameObject tempInterface = new GameObject("接口");
                tempInterface.transform.parent = t_shelveAds._AdsorptionComponent.InterfaceRoot;
                tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                tempInterface.transform.position = t_matchPos;
                Vector3 localPos = tempInterface.transform.localPosition;
                localPos.y = 0;
                localPos.x -= 1.3f;
                localPos.z -= 0.75f;
                tempInterface.transform.localPosition = localPos;
                tempInterface.transform.localEulerAngles = new Vector3(0, 180, 0);
                CreateTheInterfaceParts(tempInterface.transform, "链式托架", 1);

                tempInterface = new GameObject("接口");
                tempInterface.transform.parent = t_shelveAds._AdsorptionComponent.InterfaceRoot;
                tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                tempInterface.transform.position = t_matchPos;
                localPos = tempInterface.transform.localPosition;
                localPos.y = 0;
                localPos.x += 1.3f;
                localPos.z -= 0.75f;
                tempInterface.transform.localPosition = localPos;
                tempInterface.transform.localEulerAngles = new Vector3(0, 180, 0);
                CreateTheInterfaceParts(tempInterface.transform, "链式托架", -1);
            }
            // One free slot is appended per new interface, in the same order the children were
            // added, and InterfaceNum grows by two so ClearTheIdFromInterfaceLinked treats these
            // slots as fixed and only resets them.
            t_shelveAds._InterfaceLinkedID.Add(GlobalData.MaxEntity);
            t_shelveAds._InterfaceLinkedID.Add(GlobalData.MaxEntity);

            t_shelveAds._AdsorptionComponent.InterfaceNum += 2;
        }


        /// <summary>
        /// 多向智能穿梭车理货对接接口
        /// 动态增加链式托架
        /// </summary>
        /// <param name="shelvesID"></param>
        /// <param name="t_liftingRoot"></param>
        /// <param name="t_matchPos"></param>
        /// <param name="t_liftingPos"></param>
        /// <param name="t_interfaceType"></param>
        public void Call_AddTheNewInterface_MultiDirRgvShelves(uint shelvesID,
            Transform t_liftingRoot, Vector3 t_matchPos, byte t_liftingPos, byte t_interfaceType)
        {
            AdsorptionInfo t_shelveAds = null;
            // Here t_matchPos is a local position, applied directly to the pooled lifting model
            // and to the interfaces. shelvesID is expected to be registered, because the info read
            // here is used below without a null check.
            this.entitys.TryGetValue(shelvesID, out t_shelveAds);
            Vector3 localPos = Vector3.zero;
            Transform t_liftingTrans = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("库内提升机", t_liftingRoot);
            t_liftingTrans.localPosition = t_matchPos;
            // Registers the lifting model as a child object of the shelf's TransformComponent.
            _interactionsSystem.Entities[shelvesID].Call_AddTheNewChildObj(t_liftingTrans);
            // Type 0 adds one interface beside the lifting model; any other value adds a mirrored
            // pair in front of it or behind it.
            if (t_interfaceType == 0)
            {
                //接口
                GameObject tempInterface = new GameObject("接口");
                tempInterface.transform.SetParent(t_shelveAds._AdsorptionComponent.InterfaceRoot);
                tempInterface.layer = t_shelveAds._AdsorptionComponent.InterfaceRoot.parent.gameObject.layer;
                // t_liftingPos picks the side: 0 is +z, 1 is +x, 2 is -z and 3 is -x, each 0.75
                // from the match point, with the interface rotated 0, 90, 180 or -90 degrees. The
                // lifting model itself only alternates between 0 and 90 degrees. For example, case
                // 1 with a match point of (1, 0, 2) puts the interface at (1.75, 0, 2). Any other
                // value leaves localPos at zero.
                switch (t_liftingPos)
                {
                    case 0:
                        t_liftingTrans.localRotation = Quaternion.identity;
                        tempInterface.transform.localRotation = Quaternion.identity;
                        localPos = t_matchPos;
                        localPos.z += 0.75f;
                        break;
                    case 1:
                        t_liftingTrans.localRotation = Quaternion.Euler(0, 90, 0);
                        tempInterface.transform.localRotation = t_liftingTrans.localRotation;
                        localPos = t_matchPos;
                        localPos.x += 0.75f;
                        break;
                    case 2:
                        t_liftingTrans.localRotation = Quaternion.identity;
                        tempInterface.transform.localRotation = Quaternion.Euler(0, 180, 0);
                        localPos = t_matchPos;
                        localPos.z -= 0.75f;
                        break;
                    case 3:
                        t_liftingTrans.localRotation = Quaternion.Euler(0, 90, 0);
                        tempInterface.transform.localRotation = Quaternion.Euler(0, -90, 0);
                        localPos = t_matchPos;
                        localPos.x -= 0.75f;
                        break;
                }
                tempInterface.transform.localPosition = localPos;

                // localPos is reused as the plane offset inside the new interface, 0.1 above its
                // origin, after the interface position has already been written.
                localPos.x = 0;
                localPos.y = 0.1f;
                localPos.z = 0;
                GetTheNewDirPlaneObj(tempInterface.transform, 2, localPos);
                //接口没有挂载对象
                t_shelveAds._InterfaceLinkedID.Add(GlobalData.MaxEntity);
                t_shelveAds._AdsorptionComponent.InterfaceNum++;
            }
            else
            {
                // In the pair branch the lifting model is always turned 90 degrees. liftingPos 0
                // puts the pair in front, at +0.75 z with no rotation, and any other value puts it
                // behind, at -0.75 z turned 180 degrees, with the same 1.3 side offsets as the
                // world-position overload.
                t_liftingTrans.localRotation = Quaternion.Euler(0, 90, 0);
                if (t_liftingPos == 0)
                {
                    GameObject tempInterface = new GameObject("接口");
                    tempInterface.transform.SetParent(t_shelveAds._AdsorptionComponent.InterfaceRoot);
                    tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                    tempInterface.transform.localPosition = t_matchPos;
                    localPos = t_matchPos;
                    localPos.y = 0;
                    localPos.x -= 1.3f;
                    localPos.z += 0.75f;
                    tempInterface.transform.localPosition = localPos;
                    tempInterface.transform.localRotation = Quaternion.identity;
                    CreateTheInterfaceParts(tempInterface.transform, "链式托架", 1);

                    tempInterface = new GameObject("接口");
                    tempInterface.transform.parent = t_shelveAds._AdsorptionComponent.InterfaceRoot;
                    tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                    tempInterface.transform.localPosition = t_matchPos;
                    localPos = t_matchPos;
                    localPos.y = 0;
                    localPos.x += 1.3f;
                    localPos.z += 0.75f;
                    tempInterface.transform.localPosition = localPos;
                    tempInterface.transform.localRotation = Quaternion.identity;
                    CreateTheInterfaceParts(tempInterface.transform, "链式托架", -1);
                }
                else
                {
                    GameObject tempInterface = new GameObject("接口");
                    tempInterface.transform.parent = t_shelveAds._AdsorptionComponent.InterfaceRoot;
                    tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                    tempInterface.transform.localPosition = t_matchPos;
                    localPos = t_matchPos;
                    localPos.y = 0;
                    localPos.x -= 1.3f;
                    localPos.z -= 0.75f;
                    tempInterface.transform.localPosition = localPos;
                    tempInterface.transform.localEulerAngles = new Vector3(0, 180, 0);
                    CreateTheInterfaceParts(tempInterface.transform, "链式托架", 1);

                    tempInterface = new GameObject("接口");
                    tempInterface.transform.parent = t_shelveAds._AdsorptionComponent.InterfaceRoot;
                    tempInterface.layer = tempInterface.transform.parent.gameObject.layer;
                    tempInterface.transform.localPosition = t_matchPos;
                    localPos = t_matchPos;
                    localPos.y = 0;
                    localPos.x += 1.3f;
                    localPos.z -= 0.75f;
                    tempInterface.transform.localPosition = localPos;
                    tempInterface.transform.localEulerAngles = new Vector3(0, 180, 0);
                    CreateTheInterfaceParts(tempInterface.transform, "链式托架", -1);
                }
                // Two free slots and InterfaceNum + 2, matching the two interface children just
                // added.
                t_shelveAds._InterfaceLinkedID.Add(GlobalData.MaxEntity);
                t_shelveAds._InterfaceLinkedID.Add(GlobalData.MaxEntity);

                t_shelveAds._AdsorptionComponent.InterfaceNum += 2;
            }
        }
        /// <summary>
        /// Builds one chain-bracket interface from pooled parts in the parent's local space: two
        /// rods at x = plus or minus 0.52, six rollers, a double-arrow plane, and two side parts
        /// named by t_partsName, placed on the side chosen by t_offsetDir.
        /// </summary>
        private void CreateTheInterfaceParts(Transform t_parents, string t_partsName, int t_offsetDir)
        {
            Transform tempTrans = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("方杆", t_parents);
            Vector3 tempVec3;
            tempVec3.x = -0.52f;
            tempVec3.z = -0.75f;
            tempVec3.y = 0;
            tempTrans.localPosition = tempVec3;
            // This sets the world rotation, not the local one, to identity.
            tempTrans.rotation = Quaternion.identity;
            tempVec3.x = 0.05f;
            tempVec3.y = 0.2f;
            tempVec3.z = 1;
            tempTrans.localScale = tempVec3;

            tempTrans = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("方杆", t_parents);
            tempVec3.x = 0.52f;
            tempVec3.z = -0.75f;
            tempVec3.y = 0;
            tempTrans.localPosition = tempVec3;
            tempTrans.rotation = Quaternion.identity;
            tempVec3.x = 0.05f;
            tempVec3.y = 0.2f;
            tempVec3.z = 1;
            tempTrans.localScale = tempVec3;

            tempVec3.x = 0;
            tempVec3.z = -1.1f;
            tempVec3.y = 0.05f;
            // i only counts, so six rollers are placed from z = -1.1 in steps of 0.15, at -1.1,
            // -0.95, -0.8, -0.65, -0.5 and -0.35, which leaves z at -0.2 after the loop.
            for (int i = 2; i < 8; i++)
            {
                tempTrans = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("107滚筒", t_parents);
                tempTrans.localPosition = tempVec3;
                tempTrans.localRotation = Quaternion.identity;
                tempTrans.localScale = Vector3.one;
                tempVec3.z += 0.15f;
            }
            // The plane reuses that z, so it lands at (0, 0.1, -0.2).
            tempVec3.y = 0.1f;
            GetTheNewDirPlaneObj(t_parents, 2, tempVec3);
            //等级坡型皮带链式托架
            tempTrans = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            // t_offsetDir picks the side: 1 gives x = 0.65 and -1 gives x = -0.65. For an
            // unrotated interface at -1.3, direction 1 puts the part at -0.65 relative to the
            // match point. The localEulerAngles set two lines later replaces the world rotation
            // set just before it.
            tempVec3.x = 0.65f * t_offsetDir;
            tempVec3.z = -0.2f;
            tempVec3.y = 0;
            tempTrans.localPosition = tempVec3;
            tempTrans.rotation = Quaternion.identity;
            tempTrans.localEulerAngles = new Vector3(0, 90, 0);
            tempVec3.x = 0.05f;
            tempVec3.y = 0.2f;
            tempVec3.z = 2.6f;
            tempTrans.localScale = tempVec3;

            // The second side part has the same x and scale as the first, placed at z = -1.3.
            tempTrans = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            tempVec3.x = 0.65f * t_offsetDir;
            tempVec3.z = -1.3f;
            tempVec3.y = 0;
            tempTrans.localPosition = tempVec3;
            tempTrans.rotation = Quaternion.identity;
            tempTrans.localEulerAngles = new Vector3(0, 90, 0);
            tempVec3.x = 0.05f;
            tempVec3.y = 0.2f;
            tempVec3.z = 2.6f;
            tempTrans.localScale = tempVec3;
        }

        /// <summary>
        /// 多向智能穿梭车对接接口
        /// 删除指定下标动态添加的链式托架
        /// </summary>
        /// <param name="t_shelveAds"></param>
        /// <param name="index"></param>
        /// <param name="t_shelveComp"></param>
        public void Call_RemoveLiftingModelInterfaceByIndex_MultiDirRgvShelves(AdsorptionInfo t_shelveAds, int index,
            RgvShelves_DefComponent t_shelveComp)
        {
            // Finds the index-th child of the model's lifting container, looked up by name, and
            // returns it to the pool.
            Transform t_liftingTrans = t_shelveAds._AdsorptionComponent.Owner.ModelTrans.Find("库内提升机").GetChild(index);
            Singleton<PoolsManager>.Instance.PushObj(t_liftingTrans);

            int startIndex;
            int endIndex = 0;
            // liftingPoses[k].z is taken as the number of interfaces owned by lifting model k, so
            // summing it over the earlier models gives the first child index of this one. Example:
            // z values 2, 1, 2 and index 2 give endIndex 3, and the loop below removes children 4
            // and then 3. This expects those interfaces to be the first children of InterfaceRoot,
            // in lifting order.
            for (startIndex = 0; startIndex < index; startIndex++)
            {
                endIndex += t_shelveComp.liftingPoses[startIndex].z;
            }
            // Walks down from the last interface so that RemoveAt and detaching children do not
            // shift the indices still to be visited.
            for (startIndex = t_shelveComp.liftingPoses[index].z - 1 + endIndex; 
                startIndex >= endIndex; startIndex--)
            {
                Transform t_interfaceTrans = t_shelveAds._AdsorptionComponent.InterfaceRoot.GetChild(startIndex);
                //triangle plane process
                for (int i = t_interfaceTrans.childCount - 1; i >= 0; i--)
                {
                    //need reset localscale
                    Transform t_parts = t_interfaceTrans.GetChild(i);
                    // CreateTheInterfaceParts gave the rods and side parts non-unit scales;
                    // resetting to one keeps that scale from carrying into the pooled object's
                    // next use.
                    t_parts.localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(t_parts);
                }
                // Detaching takes the child out of InterfaceRoot immediately. Destroy only takes
                // effect at the end of the frame, so without this step GetChild would still see
                // the child.
                t_interfaceTrans.SetParent(null);
                UnityEngine.Object.Destroy(t_interfaceTrans.gameObject);
                //清理掉被移除接口的其关联实体的对接连接关系
                if (t_shelveAds._InterfaceLinkedID[startIndex] != GlobalData.MaxEntity)
                {
                    // The partner's link is cleared before the slot is removed, so the other
                    // entity keeps no reference to an interface that no longer exists.
                    Call_SetInterfaceToDisconnect(t_shelveAds, t_shelveAds._InterfaceLinkedID[startIndex]);
                }
                t_shelveAds._InterfaceLinkedID.RemoveAt(startIndex);
                // InterfaceNum shrinks together with the list, so the fixed-slot boundary still
                // matches.
                t_shelveAds._AdsorptionComponent.InterfaceNum--;
            }
        }

        public void Call_RemoveLiftingModelInterfaceByIndex_MultiDirRgvShelves(uint t_adsID, int index, RgvShelves_DefComponent t_shelveComp)
        {
            AdsorptionInfo t_shelveAds = null;
            // Does nothing when the ID is not registered.
            if (this.entitys.TryGetValue(t_adsID, out t_shelveAds))
            {
                Call_RemoveLiftingModelInterfaceByIndex_MultiDirRgvShelves(t_shelveAds, index, t_shelveComp);
            }
        }
        #endregion

        #region 实体接口信息
        /// <summary>
        /// 实体接口信息
        /// </summary>
        public class AdsorptionInfo
        {
            /// <summary>
            /// 接口组件
            /// </summary>
            public AdsorptionComponent _AdsorptionComponent;
            /// <summary>
            /// 已对接情况，该list顺序必须严格和AdsorptionComponent_SO中interface信息的下标一致
            /// 该数组的长度取的是AdsorptionComponent_SO中interface的最长长度，索引对应的值是对应正在与其对接的其它ID（以ID来明确对接的另一方是谁）
            /// （每个组件的各个接口最多只允许一个对接关系，尤其是pos型的，board型且该组件禁止一种接口向多接口扩展的就认定只能一个接口）
            /// </summary>
            public List<uint> _InterfaceLinkedID;

            /// <summary>
            /// Pos-type components (InterfaceType 0) start with an empty list of capacity 1. Other
            /// types reserve MaxMatchNum entries and pre-fill InterfaceNum free slots with
            /// GlobalData.MaxEntity. Example: InterfaceNum 3 and MaxMatchNum 5 give [MaxEntity,
            /// MaxEntity, MaxEntity], with room for two more entries without reallocating.
            /// </summary>
            public AdsorptionInfo(AdsorptionComponent t_adsC)
            {
                this._AdsorptionComponent = t_adsC;
                if (_AdsorptionComponent.InterfaceType == 0)
                {
                    //pos
                    _InterfaceLinkedID = new List<uint>(1);
                }
                else
                {
                    //扩展数量就是接口的扩展最大数量
                    _InterfaceLinkedID = new List<uint>(_AdsorptionComponent.MaxMatchNum);
                    for (int i = 0; i < _AdsorptionComponent.InterfaceNum; i++)
                    {
                        _InterfaceLinkedID.Add(GlobalData.MaxEntity);
                    }
                }
            }
        }
        #endregion
    }
}
