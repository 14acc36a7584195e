/*
 * Deforms a rail-guided shuttle model made of two tracks, four track ends and a dock holding one
 * or more vehicles. Sizes come from LinearRGV_DefComponent in whole centimetres and are converted
 * to metres by multiplying by 0.01. Vehicle resizing goes to a roller helper when _RgvType is 0
 * and to a chain helper otherwise, and each helper is addressed by vehicle index. OnInitialized
 * creates those helpers, and OnEnterTheFuncs fills the component every editor reads, so both must
 * come before the Call_ editors. Width changes slide the tracks sideways, track-length changes
 * move the ends and stretch the tracks, and both can rebind adsorption.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    public class LinearRGVDeformation : BaseDeformation
    {
        #region 系统与组件
        protected AdsorptionSystem _adsorptionSystem;
        protected LinearRGV_DefComponent _linearRgvDefComponent;
        #endregion

        #region 模型变量
        /// <summary>
        /// Vehicle transforms in dock-child order. List index i is the index passed to the helpers.
        /// </summary>
        protected List<Transform> _rgvObjs;
        protected Transform _dockObj;//载货台
        #endregion

        #region 轨道变量
        protected Transform t_F_L_trackEdge;//前左轨道端头
        protected Transform t_F_R_trackEdge;//前右轨道端头
        protected Transform t_R_L_trackEdge;//后左轨道端头
        protected Transform t_R_R_trackEdge;//后右轨道端头
        protected Transform t_L_track;//左轨道
        protected Transform t_R_track;//右轨道
        #endregion

        #region 辅助变量
        /// <summary>
        /// Added to the vehicle height when Call_SetTheSizeOfRGV sets the overall model size.
        /// </summary>
        private float _trackerHigh = 0.15f;
        protected ChainRGV_Def _chainRgvDef;
        protected RollerRGV_Def _rollerRgvDef;
        /// <summary>
        /// Current track length in metres. It is the reference for the next track-length offset and
        /// becomes the z of the model size.
        /// </summary>
        protected float _trackLengthOfBeforeEdit;   //编辑之前轨道长度
        /// <summary>
        /// Divisor that turns a track-length offset into a z-scale offset for the tracks.
        /// </summary>
        private float _defaultTrackLength;//默认轨道长度

        /// <summary>
        /// Collider-event component on the model root. Each vehicle's game object is registered
        /// here when added and cleared before it is pooled.
        /// </summary>
        private ModelEvent _rgvColliderEvent;
        protected Vector3 _sizeOfRgvBeforeEdit; //编辑之前的RGV尺寸
        /// <summary>
        /// Stored as (width, height, length). New vehicles are resized from this size to the
        /// current one, and removed vehicles are resized back to it.
        /// </summary>
        private Vector3 _defaultSizeOfRGV; //默认RGV尺寸
        #endregion

        #region 构造方法
        public override void OnInitialized()
        {
            base.OnInitialized();
            _rgvObjs = new List<Transform>(1);
            _chainRgvDef = new ChainRGV_Def();
            _chainRgvDef.OnInitialized();
            _rollerRgvDef = new RollerRGV_Def();
            _rollerRgvDef.OnInitialized();
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
        }

        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            _rgvColliderEvent = t_entity.ModelTrans.GetComponent<ModelEvent>();
            _dockObj = t_entity.ModelTrans.Find("载货台");
            // Only the first dock child is registered here; later vehicles are registered when
            // they are added or swapped.
            _rgvColliderEvent.Call_AddTheNewChildObj(_dockObj.GetChild(0).gameObject);
            _chainRgvDef.OnInitializedThisEntity(t_entity);
            _rollerRgvDef.OnInitializedThisEntity(t_entity);
            _defaultTrackLength = 14.4f;
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            _linearRgvDefComponent = Singleton<Coordinator>.Instance.GetComponent<LinearRGV_DefComponent>(_selfTransC.Owner);
            // Component values are in centimetres, so 120 becomes 1.2.
            Vector3Int t_sizeOfRgv = _linearRgvDefComponent._SizeOfRgv.Value;
            _sizeOfRgvBeforeEdit.x = t_sizeOfRgv.x * 0.01f;
            _sizeOfRgvBeforeEdit.y = t_sizeOfRgv.y * 0.01f;
            _sizeOfRgvBeforeEdit.z = t_sizeOfRgv.z * 0.01f;
            // Only the helper for the current type receives the starting size; the other helper is
            // not entered.
            if (_linearRgvDefComponent._RgvType.Value == 0)
            {
                _rollerRgvDef.OnEnterTheFuncs(t_transC, _sizeOfRgvBeforeEdit);
            }
            else
            {
                _chainRgvDef.OnEnterTheFuncs(t_transC, _sizeOfRgvBeforeEdit);
            }
            _trackLengthOfBeforeEdit = _linearRgvDefComponent._LengthOfTrack.Value * 0.01f;
            return true;
        }

        public override void OnResetTheDeformationToDefault()
        {
            // Reset is delegated to the component, and no transforms are touched here.
            _linearRgvDefComponent.OnResetTheDeformationToDefault();
        }

        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // The parameter order differs from the vector: width goes to x, height to y and length
            // to z.
            _defaultSizeOfRGV = new Vector3(t_width, t_height, t_length);
        }
        #endregion

        #region 变换
        protected override void InitThisFuncs()
        {
            Transform t_transform = _selfTransC.Owner.ModelTrans;
            _dockObj = t_transform.Find("载货台");
            t_L_track = t_transform.Find("往复式穿梭车轨道01");
            t_R_track = t_transform.Find("往复式穿梭车轨道02");
            t_F_L_trackEdge = t_transform.Find("往复式穿梭车轨道端头01");
            t_F_R_trackEdge = t_transform.Find("往复式穿梭车轨道端头02");
            t_R_L_trackEdge = t_transform.Find("往复式穿梭车轨道端头03");
            t_R_R_trackEdge = t_transform.Find("往复式穿梭车轨道端头04");
            _rgvColliderEvent = _selfTransC.Owner.ModelTrans.GetComponent<ModelEvent>();
            // The vehicle list is rebuilt from the dock's current children before the base setup
            // runs.
            _rgvObjs.Clear();
            for (int t_index = 0; t_index < _dockObj.childCount; t_index++)
            {
                _rgvObjs.Add(_dockObj.GetChild(t_index));
            }
            base.InitThisFuncs();
        }

        /// <summary>
        /// 设置RGV尺寸
        /// </summary>
        /// <param name="t_newsize"></param>
        public bool Call_SetTheSizeOfRGV(Vector3 t_newsize)
        {
            // Calling through base. runs BaseDeformation's resize directly, not this class's
            // override, which does nothing.
            base.Call_SetTheSizeOfEntity(t_newsize);
            Vector3 t_newposition;
            float t_sizeOffset = 0;

            //设置RGV尺寸
            if (_linearRgvDefComponent._RgvType.Value == 0)
            {
                // The offset is measured against the size the active helper holds, not against
                // _sizeOfRgvBeforeEdit.
                t_sizeOffset = t_newsize.x - _rollerRgvDef.GetTheSizeOfBeforeEdit().x;
            }
            else
            {
                t_sizeOffset = t_newsize.x - _chainRgvDef.GetTheSizeOfBeforeEdit().x;
            }
            // A width change under 1 cm leaves the tracks and adsorption alone, but the vehicles
            // are still resized below.
            bool mark = Mathf.Abs(t_sizeOffset) >= 0.01f;
            if (mark)
            {
                // Each side takes half the width offset. Widening from 1.0 to 1.2 moves the left
                // ends and left track 0.1 towards -x and the right ones 0.1 towards +x.
                t_newposition = Vector3.right * (t_sizeOffset * 0.5f);
                //端头和轨道位置
                t_F_L_trackEdge.localPosition -= t_newposition;
                t_R_L_trackEdge.localPosition -= t_newposition;
                t_L_track.localPosition -= t_newposition;
                t_F_R_trackEdge.localPosition += t_newposition;
                t_R_R_trackEdge.localPosition += t_newposition;
                t_R_track.localPosition += t_newposition;
            }
            if (_linearRgvDefComponent._RgvType.Value == 0)
            {
                // Every vehicle is resized by index through the helper of the current type.
                for (int i = 0; i < _rgvObjs.Count; i++)
                {
                    _rollerRgvDef.Call_SetTheSizeOfEntity(t_newsize, i);
                }
            }
            else
            {
                for (int i = 0; i < _rgvObjs.Count; i++)
                {
                    _chainRgvDef.Call_SetTheSizeOfEntity(t_newsize, i);
                }
            }

            _sizeOfRgvBeforeEdit = t_newsize;

            // The model size is the vehicle size with z replaced by the track length and 0.15
            // added to height. For example, a vehicle of width 1.0 and height 0.5 on a 14.4 track
            // gives (1.0, 0.65, 14.4).
            t_newposition = t_newsize;
            t_newposition.z = _trackLengthOfBeforeEdit;
            t_newposition.y += _trackerHigh;
            _selfTransC.SetTheModelSize(t_newposition);
            if (mark)
            {
                ResetTheAdsorption();
            }
            return true;
        }

        /// <summary>
        /// Generic resizing returns true without doing anything; vehicle size changes go through
        /// Call_SetTheSizeOfRGV.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return true;
        }

        /// <summary>
        /// 设置轨道长度
        /// </summary>
        /// <param name="t_trackLength">轨道长度，单位米</param>
        public bool Call_SetTheLengthOfTrack(float t_trackLength)
        {
            // 计算轨道长度的变化量
            float t_lengthOffset = t_trackLength - _trackLengthOfBeforeEdit;
            // A change under 1 cm returns false without touching anything.
            if (Mathf.Abs(t_lengthOffset) < 0.01f)
            {
                return false;
            }
            CheckAndInitThisFuncs();
            // 定义一个临时的 Vector3 变量，表示 z 轴方向上的移动
            Vector3 tempVector = Vector3.forward * t_lengthOffset * 0.5f;
            // 移动端头
            t_F_L_trackEdge.localPosition += tempVector;
            t_F_R_trackEdge.localPosition += tempVector;
            // Front ends move +z and rear ends -z by half the offset each, so the tracks grow
            // evenly about the centre. Going from 14.4 to 16.2 moves each end 0.9.
            t_R_L_trackEdge.localPosition -= tempVector;
            t_R_R_trackEdge.localPosition -= tempVector;
            // 重置临时 Vector3 变量为零向量
            tempVector = Vector3.zero;
            // 缩放轨道
            tempVector.z = t_lengthOffset / _defaultTrackLength;
            // The z scale grows by offset / 14.4, so that same change adds 0.125 to each track's z
            // scale, turning 1.0 into 1.125.
            t_L_track.localScale += tempVector;
            t_R_track.localScale += tempVector;
            // 更新轨道长度
            _trackLengthOfBeforeEdit = t_trackLength;
            // 更新 TransformComponent 的尺寸
            Vector3Int t_sizeV3i = Vector3Int.zero;
            t_sizeV3i = _selfTransC.Size.Value;
            // Stored in whole centimetres, so 16.2 becomes 1620.
            t_sizeV3i.z = Mathf.RoundToInt(_trackLengthOfBeforeEdit * 100);
            _selfTransC.Size.Value = t_sizeV3i;
            // Adsorption is rebound only when the track gets shorter.
            if (t_lengthOffset < 0)
            {
                ResetTheAdsorption();
            }
            return true;
        }

        /// <summary>
        /// 穿梭车数量
        /// </summary>
        /// <param name="t_newNum"></param>
        public void Call_SetTheLinearRgvNum(int t_newNum)
        {
            // When the new count equals the current one, the add branch is skipped and the removal
            // loop runs zero times.
            CheckAndInitThisFuncs();
            //新Num大于旧Num，批量添加
            if (t_newNum > _rgvObjs.Count)
            {
                // The last vehicle serves as the template, so the list must hold at least one
                // vehicle. Each new vehicle is placed 2.5 along the dock's world forward from the
                // previous one, which then becomes the template.
                Transform t_item = _dockObj.GetChild(_rgvObjs.Count - 1);
                Vector3 t_oPos = _dockObj.forward * 2.5f; 
                if (_linearRgvDefComponent._RgvType.Value == 0)
                {
                    string tempAssName = "辊道穿梭车";
                    for (int i = _rgvObjs.Count; i < t_newNum; i++)
                    {
                        Transform obj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(tempAssName, _dockObj);
                        // The helper is entered with the default size and then given the current
                        // size, so index i is resized from the default to the current size.
                        _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRGV);
                        _rollerRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, i);

                        obj.rotation = t_item.rotation;
                        obj.position = t_item.position + t_oPos;
                        obj.localScale = t_item.localScale;
                        // Each new vehicle is registered with both the transform component and the
                        // collider event before it joins the list.
                        _selfTransC.Call_AddTheNewChildObj(obj);
                        _rgvColliderEvent.Call_AddTheNewChildObj(obj.gameObject);
                        _rgvObjs.Add(obj);
                        t_item = obj;
                    }
                }
                else
                {
                    string tempAssName = "链式穿梭车";
                    for (int i = _rgvObjs.Count; i < t_newNum; i++)
                    {
                        Transform obj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(tempAssName, _dockObj);
                        _chainRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRGV);
                        _chainRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, i);

                        obj.rotation = t_item.rotation;
                        obj.position = t_item.position + t_oPos;
                        obj.localScale = t_item.localScale;
                        _selfTransC.Call_AddTheNewChildObj(obj);
                        _rgvColliderEvent.Call_AddTheNewChildObj(obj.gameObject);
                        _rgvObjs.Add(obj);
                        t_item = obj;
                    }
                }
                return;
            }

            //新Num小于旧Num，批量回收
            if (_linearRgvDefComponent._RgvType.Value == 0)
            {
                // Removal runs from the last vehicle down, so RemoveAt leaves the lower indices
                // valid. Each vehicle is sized back to default, its collider events are cleared,
                // and it is returned to the pool.
                for (int i = _rgvObjs.Count - 1; i >= t_newNum; i--)
                {
                    _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _rollerRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRGV, i);
                    _rgvColliderEvent.Call_ClearTheEventOfChildObj(_rgvObjs[i].gameObject);
                    Singleton<PoolsManager>.Instance.PushObj(_rgvObjs[i]);
                    _rgvObjs.RemoveAt(i);
                }
            }
            else
            {
                for (int i = _rgvObjs.Count - 1; i >= t_newNum; i--)
                {
                    _chainRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _chainRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRGV, i);
                    _rgvColliderEvent.Call_ClearTheEventOfChildObj(_rgvObjs[i].gameObject);
                    Singleton<PoolsManager>.Instance.PushObj(_rgvObjs[i]);
                    _rgvObjs.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Swaps every vehicle for a pooled one of the other asset, keeping its position, rotation
        /// and scale. Each outgoing vehicle is sized back to default by the helper opposite to
        /// t_type. The second pass then sizes every new vehicle from default to the current size
        /// with the helper matching t_type. _RgvType itself is not changed here.
        /// </summary>
        public void Call_ChangeTheRgvType(int t_type)
        {
            CheckAndInitThisFuncs();
            AppearanceComponent t_appearanceC = Singleton<Coordinator>.Instance.GetComponent<AppearanceComponent>(_selfTransC.Owner);
            // Material colours are reset before the swap, and part materials are reapplied at the
            // end, once the new vehicles are registered.
            t_appearanceC?.OnResetTheMatColorToDefault();
            string t_assName = t_type == 0 ? "辊道穿梭车" : "链式穿梭车";
            for (int i = _rgvObjs.Count - 1; i >= 0; i--)
            {
                Transform t_item = _rgvObjs[i];
                _rgvColliderEvent.Call_ClearTheEventOfChildObj(t_item.gameObject);
                Transform t_newItem = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_assName, _dockObj);
                t_newItem.position = t_item.position;
                t_newItem.rotation = t_item.rotation;
                t_newItem.localScale = t_item.localScale;
                t_newItem.SetParent(_dockObj);
                _rgvColliderEvent.Call_AddTheNewChildObj(t_newItem.gameObject);

                if (t_type != 0)
                {
                    _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _rollerRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRGV, i);
                }
                else
                {
                    _chainRgvDef.OnEnterTheFuncs(_selfTransC, _sizeOfRgvBeforeEdit);
                    _chainRgvDef.Call_SetTheSizeOfEntity(_defaultSizeOfRGV, i);
                }

                Singleton<PoolsManager>.Instance.PushObj(t_item);
                // The slot is overwritten in place, so list order and indices stay the same.
                _rgvObjs[i] = t_newItem;
            }
            if (t_type == 0)
            {
                for (int j = 0; j < _rgvObjs.Count; j++)
                {
                    _rollerRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRGV);
                    _rollerRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, j);
                    _selfTransC.Call_AddTheNewChildObj(_rgvObjs[j]);
                }
            }
            else
            {
                for (int j = 0; j < _rgvObjs.Count; j++)
                {
                    _chainRgvDef.OnEnterTheFuncs(_selfTransC, _defaultSizeOfRGV);
                    _chainRgvDef.Call_SetTheSizeOfEntity(_sizeOfRgvBeforeEdit, j);
                    _selfTransC.Call_AddTheNewChildObj(_rgvObjs[j]);
                }
            }
            t_appearanceC?.UpdateAndSetThePartsMats();
        }

        /// <summary>
        /// 更新吸附系统
        /// </summary>
        private void ResetTheAdsorption()
        {
            // The drag move on the owner is started before auto-binding runs.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }
        #endregion
    }
}
