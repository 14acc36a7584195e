/*
 * Stretches an elevator loading dock model along its local length (z) and width (x) axes and can
 * swap the dock between three subtype models while keeping its size. OnInitialized must run first
 * to create the chain, roller and belt subtype deformers. OnEnterFunc then binds a model and picks
 * a subtype, and ChangeLength and ChangeWidth move the end parts by half the change and rescale
 * the middle beams. Each change is also passed to the active subtype so it can adjust its own
 * parts. OnSetLoadingDockType with a type change resets the size to default, pools the old model,
 * loads the new one and reapplies the previous size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class LoadingDock_Def
    {
        #region Field
        /// <summary>
        /// The dock model being deformed; it is replaced by a pooled asset when the type changes.
        /// </summary>
        private Transform _loadingDockObj;
        
        /// <summary>
        /// Parts grouped by how a length change affects them: the front group moves +z, the rear
        /// group moves -z and the middle group (the two vertical beams) scales in z. A part can be
        /// in one length list and one width list at once, so the corners move on both axes.
        /// </summary>
        protected List<Transform> _length_Front_Objs;
        protected List<Transform> _length_Middle_Objs;
        protected List<Transform> _length_Rear_Objs;
        
        /// <summary>
        /// Width groups work the same way along x: the right group moves +x, the left group moves
        /// -x and the middle group (the two horizontal bars) scales in x.
        /// </summary>
        protected List<Transform> _width_Left_Objs;
        protected List<Transform> _width_Middle_Objs;
        protected List<Transform> _width_Right_Objs;
        
        protected Transform t_F_L_Corners;
        protected Transform t_F_R_Corners;
        protected Transform t_R_L_Corners;
        protected Transform t_R_R_Corners;
        protected Transform t_F_HorBar;
        protected Transform t_R_HorBar;
        protected Transform t_L_VertBeam;
        protected Transform t_R_VertBeam;

        /// <summary>
        /// Beam length and bar width at scale 1, copied from the active subtype; they turn size
        /// changes into scale changes and scales back into sizes.
        /// </summary>
        protected float _defaultLengthOfVertBeam;
        protected float _defaultWidthOfHorBar;

        protected ChainLoadingDock_Def _chainLoadingDock;
        protected RollerLoadingDock_Def _rollerLoadingDockDef;
        protected BeltLoadingDock_Def _beltLoadingDockDef;
        /// <summary>
        /// Subtype deformer that also receives every length and width change.
        /// </summary>
        private BaseLoadingDock_Def currentLoadingDock;
        #endregion
       
        
        #region Function
        
        /// <summary>
        /// Creates and initializes each subtype only once; it must run before OnEnterFunc or
        /// OnSetLoadingDockType, which read the subtypes' defaults.
        /// </summary>
        public void OnInitialized()
        {
            if(_chainLoadingDock == null)
            {
                _chainLoadingDock = new ChainLoadingDock_Def();
                _chainLoadingDock.OnInitialized();
            }

            if(_rollerLoadingDockDef == null)
            {
                _rollerLoadingDockDef = new RollerLoadingDock_Def();
                _rollerLoadingDockDef.OnInitialized();
            }

            if(_beltLoadingDockDef == null)
            {
                _beltLoadingDockDef = new BeltLoadingDock_Def();
                _beltLoadingDockDef.OnInitialized();
            }
        }

        /// <summary>
        /// First binding: keeps the given model as it is instead of loading a new one, and attaches
        /// the chosen subtype to it.
        /// </summary>
        public void OnEnterFunc(Transform t_selfObj, int t_type, TransformComponent t_transformC)
        {
            _loadingDockObj = t_selfObj;
            
            OnSetLoadingDockType(t_type, false, t_transformC);
        }
        
        /// <summary>
        /// The current size is the default times the part's scale, so passing default minus current
        /// undoes any stretch. Example: default 1.114 and scale.z 1.5 give 1.671, a change of
        /// -0.557, and the beam scale drops by 0.5 back to 1.
        /// </summary>
        public void OnResetLoadingDockToDefault()
        {
            //默认状态下的长度
            float t_tempLength = _defaultLengthOfVertBeam * t_L_VertBeam.localScale.z;
            //默认状态下的宽度
            float t_tempWidth = _defaultWidthOfHorBar * t_F_HorBar.localScale.x;
            
            ChangeLength(_defaultLengthOfVertBeam - t_tempLength);
            ChangeWidth(_defaultWidthOfHorBar - t_tempWidth);
        }
        
        public void OnSetLoadingDockType(int t_loadingDockType, bool t_isChangeType, TransformComponent t_transformC)
        {
            if(t_isChangeType == true)
            {
                //默认状态下的长度
                float t_tempLength = _defaultLengthOfVertBeam * t_L_VertBeam.localScale.z;
                //默认状态下的宽度
                float t_tempWidth = _defaultWidthOfHorBar * t_F_HorBar.localScale.x;
                
                // Shrinks the old model back to its default size using the old defaults before it
                // is returned to the pool; t_tempLength and t_tempWidth keep the size the user had
                // set.
                ChangeLength(_defaultLengthOfVertBeam - t_tempLength);
                ChangeWidth(_defaultWidthOfHorBar - t_tempWidth);

                var t_parentTrans = _loadingDockObj.parent;
                Singleton<PoolsManager>.Instance.PushObj(_loadingDockObj);

                // Types 0, 1 and 2 select the chain, roller and belt subtypes, and each one loads
                // its own model under the old model's parent.
                switch (t_loadingDockType)
                {
                    case 0 :
                        currentLoadingDock = _chainLoadingDock;
                        _loadingDockObj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("提升机-链式载货台", t_parentTrans);
                        break;
                    case 1 :
                        currentLoadingDock = _rollerLoadingDockDef;
                        _loadingDockObj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("提升机-辊道载货台", t_parentTrans);
                        break;
                    case 2 :
                        currentLoadingDock = _beltLoadingDockDef;
                        _loadingDockObj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("提升机-链板载货台", t_parentTrans);
                        break;
                }
                
                // Places the new model at its parent's origin with no rotation.
                _loadingDockObj.localPosition = Vector3.zero;
                _loadingDockObj.localRotation = Quaternion.identity;
                
                currentLoadingDock.OnEnterFunc(_loadingDockObj, t_transformC);
                
                // The new defaults must be read before the lists are rebuilt and the size is
                // reapplied, because the deltas below are measured from them.
                _defaultLengthOfVertBeam = currentLoadingDock._defaultLengthOfVertBeam;
                _defaultWidthOfHorBar = currentLoadingDock._defaultWidthOfHorBar;
                
                ResetTheDeformationPartsList();
                // Reapplies the kept size to the new model. Example: a kept length of 2.0 with a
                // new default of 1.114 gives a change of 0.886.
                ChangeLength(t_tempLength - _defaultLengthOfVertBeam);
                ChangeWidth(t_tempWidth - _defaultWidthOfHorBar);
            }
            else
            {
                switch (t_loadingDockType)
                {
                    case 0 :
                        currentLoadingDock = _chainLoadingDock;
                        break;
                    case 1 :
                        currentLoadingDock = _rollerLoadingDockDef;
                        break;
                    case 2 :
                        currentLoadingDock = _beltLoadingDockDef;
                        break;
                }
                if(_loadingDockObj != null)  //启动主线时不需要更改物体
                {
                    currentLoadingDock.OnEnterFunc(_loadingDockObj, t_transformC);
                    ResetTheDeformationPartsList();
                }

                // Defaults are copied even when no model is bound yet, so later size changes
                // divide by the selected subtype's values.
                _defaultLengthOfVertBeam = currentLoadingDock._defaultLengthOfVertBeam;
                _defaultWidthOfHorBar = currentLoadingDock._defaultWidthOfHorBar;
            }
        }
        
        /// <summary>
        /// Creates the lists on first use and clears them afterwards, then refills them from the
        /// current model's children so no entry still points at a model that went back to the pool.
        /// </summary>
        protected void ResetTheDeformationPartsList()
        {
            if(_length_Front_Objs == null)
            {
                InitializedThePartList();
            }
            else
            {
                _length_Front_Objs.Clear();
                _length_Middle_Objs.Clear();
                _length_Rear_Objs.Clear();
                
                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();
            }
            
            
            GetTheModelParts();
            
            AddChangeLengthPart_Front();
            AddChangeLengthPart_Middle();
            AddChangeLengthPart_Rear();
            
            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();
        }

        /// <summary>
        /// The capacities match the three, two and three parts the Add methods put in each list.
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(3);
            _length_Middle_Objs = new List<Transform>(2);
            _length_Rear_Objs = new List<Transform>(3);
            
            _width_Left_Objs = new List<Transform>(3);
            _width_Middle_Objs = new List<Transform>(2);
            _width_Right_Objs = new List<Transform>(3);
        }

        /// <summary>
        /// Transform.Find looks up direct children by name; subclasses may override this to find
        /// other parts.
        /// </summary>
        protected virtual void GetTheModelParts()
        {
            t_F_L_Corners = _loadingDockObj.Find("前左角");
            t_F_R_Corners = _loadingDockObj.Find("前右角");
            t_R_L_Corners = _loadingDockObj.Find("后左角");
            t_R_R_Corners = _loadingDockObj.Find("后右角");
            t_F_HorBar = _loadingDockObj.Find("前横梁");
            t_R_HorBar = _loadingDockObj.Find("后横梁");
            t_L_VertBeam = _loadingDockObj.Find("左竖梁");
            t_R_VertBeam = _loadingDockObj.Find("右竖梁");
        }

        protected virtual void AddChangeLengthPart_Front()
        {
            _length_Front_Objs.Add(t_F_L_Corners);
            _length_Front_Objs.Add(t_F_R_Corners);
            _length_Front_Objs.Add(t_F_HorBar);
        }

        protected virtual void AddChangeLengthPart_Middle()
        {
            _length_Middle_Objs.Add(t_L_VertBeam);
            _length_Middle_Objs.Add(t_R_VertBeam);
        }

        protected virtual void AddChangeLengthPart_Rear()
        {
            _length_Rear_Objs.Add(t_R_L_Corners);
            _length_Rear_Objs.Add(t_R_R_Corners);
            _length_Rear_Objs.Add(t_R_HorBar);
        }

        /// <summary>
        /// Changes the dock length by t_subLength along local z, centered on the model: each end
        /// moves by half the change. Changes below 0.01 in size do nothing and return false.
        /// </summary>
        public bool ChangeLength(float t_subLength)
        {
            if(Mathf.Abs(t_subLength) < 0.01f)
                return false;
            
            //改变前段
            int t_i = 0;
            Vector3 t_moveVec3 = Vector3.forward * (t_subLength * 0.5f);
            for (t_i = 0; t_i < _length_Front_Objs.Count; t_i++)
            {
                _length_Front_Objs[t_i].localPosition += t_moveVec3;
            }
            //改变后段
            for (t_i = 0; t_i < _length_Rear_Objs.Count; t_i++)
            {
                _length_Rear_Objs[t_i].localPosition -= t_moveVec3;
            }

            // The subtype runs before the beams are rescaled, because the roller version reads the
            // beam's current scale to get the old length.
            currentLoadingDock.Call_ChangeLength(t_subLength);
            
            //改变中间站
            t_subLength = t_subLength / _defaultLengthOfVertBeam;
            // Beam length is the default times scale.z, so the scale changes by the change divided
            // by the default. Example: 0.2 on 1.114 adds about 0.18.
            t_moveVec3 = Vector3.zero;
            t_moveVec3.z = t_subLength;
            for (t_i = 0; t_i < _length_Middle_Objs.Count; t_i++)
            {
                _length_Middle_Objs[t_i].localScale += t_moveVec3;
            }

            return true;
        }
        
        protected virtual void AddChangeWidthPart_Left()
        {
            _width_Left_Objs.Add(t_L_VertBeam);
            _width_Left_Objs.Add(t_F_L_Corners);
            _width_Left_Objs.Add(t_R_L_Corners);
        }

        protected virtual void AddChangeWidthPart_Middle()
        {
            _width_Middle_Objs.Add(t_F_HorBar);
            _width_Middle_Objs.Add(t_R_HorBar);
        }

        protected virtual void AddChangeWidthPart_Right()
        {
            _width_Right_Objs.Add(t_F_R_Corners);
            _width_Right_Objs.Add(t_R_R_Corners);
            _width_Right_Objs.Add(t_R_VertBeam);
        }
        
        /// <summary>
        /// Same scheme along local x: right parts move by half the change, left parts move by half
        /// the other way, and the bars scale by the change over the default width. Example: 0.3 on
        /// 1.317 adds about 0.23 to scale.x.
        /// </summary>
        public bool ChangeWidth(float t_subWidth)
        {
            if(Mathf.Abs(t_subWidth) < 0.01f)
                return false;

            //改变右段
            int t_i = 0;
            Vector3 t_moveVec3 = Vector3.right * (t_subWidth * 0.5f);
            for (t_i = 0; t_i < _width_Right_Objs.Count; t_i++)
            {
                _width_Right_Objs[t_i].localPosition += t_moveVec3;
            }
            //改变左段
            for (t_i = 0; t_i < _width_Left_Objs.Count; t_i++)
            {
                _width_Left_Objs[t_i].localPosition -= t_moveVec3;
            }
            
            // Called before the bars are rescaled, in the same order as ChangeLength.
            currentLoadingDock.Call_ChangeWidth(t_subWidth);
            
            //改变中间站
            t_subWidth = t_subWidth / _defaultWidthOfHorBar;
            t_moveVec3 = Vector3.zero;
            t_moveVec3.x = t_subWidth;
            for (t_i = 0; t_i < _width_Middle_Objs.Count; t_i++)
            {
                _width_Middle_Objs[t_i].localScale += t_moveVec3;
            }

            return true;
        }
        
        #endregion
    }
}
