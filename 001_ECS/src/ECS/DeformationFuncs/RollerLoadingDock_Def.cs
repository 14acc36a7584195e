/*
 * Adapts the roller loading dock to size changes. It sets the default beam length, bar width and
 * roller spacing, and finds the roller root and left beam on the bound model. A length change
 * recomputes how many rollers fit and lays them out evenly, centered on the root, taking rollers
 * from the pool or returning them to it. A width change widens the roller root in x.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class RollerLoadingDock_Def : BaseLoadingDock_Def
    {
        #region Field
        
        private Transform t_RollerRoot;
        protected Transform t_L_VertBeam;
        /// <summary>
        /// Distance between neighbouring rollers along local z.
        /// </summary>
        protected float t_RollerPadding;
        
        #endregion
        
        #region Function
        public override void OnInitialized()
        {
            base.OnInitialized();
            
            _defaultLengthOfVertBeam = 1.114f;
            _defaultWidthOfHorBar = 1.317f;
            
            t_RollerPadding = 0.16f;
        }
        
        public override void OnEnterFunc(Transform t_selfObj, TransformComponent t_transformC)
        {
            base.OnEnterFunc(t_selfObj, t_transformC);
            
            t_RollerRoot = _loadingDockObj.Find("滚筒");
            t_L_VertBeam = _loadingDockObj.Find("左竖梁");
        }

        public override void Call_ChangeLength(float t_lengthChange)
        {
            //默认状态下的长度
            float t_Length = _defaultLengthOfVertBeam * t_L_VertBeam.localScale.z;
            t_Length += t_lengthChange;
            
            //改变辊子数量
            UpdateTheRollerPosAndNum(t_Length);
        }
        
        private void UpdateTheRollerPosAndNum(float t_newLength)
        {
            // Example: a length of 1.114 gives 1.114 / 0.16 = 6.96, which floors to 6, plus 2
            // makes 8 rollers. They are centered, so with 8 rollers the outermost ones sit at
            // +0.56 and -0.56.
            int t_RollerNum = Mathf.FloorToInt(t_newLength / t_RollerPadding) + 2;
            Vector3 t_firstRollerPos = Vector3.zero;
            // For fewer rollers, the extra ones are pushed back to the pool from the end of the
            // child list. The remaining ones are then placed from the highest index at +z
            // downward.
            if(t_RollerNum < t_RollerRoot.childCount)
            {
                t_firstRollerPos.z = t_RollerPadding * (t_RollerNum - 1)* 0.5f;
                for(int t_i = t_RollerRoot.childCount - 1; t_i >= t_RollerNum; t_i--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(t_RollerRoot.GetChild(t_RollerRoot.childCount - 1));
                }

                for (int t_i = t_RollerNum - 1; t_i >= 0; t_i--)
                {
                    t_RollerRoot.GetChild(t_i).localPosition = t_firstRollerPos;
                    t_firstRollerPos.z -= t_RollerPadding;
                }
            }
            else
            {
                // Otherwise child 0 is the template for new rollers. The existing rollers are
                // placed from -z upward and new ones continue the spacing, so in both branches
                // child 0 ends at the most negative z.
                var t_templeteChild = t_RollerRoot.GetChild(0);
                t_firstRollerPos.z = -t_RollerPadding * (t_RollerNum - 1)* 0.5f;
                for (int t_i = 0; t_i < t_RollerRoot.childCount; t_i++)
                {
                    t_RollerRoot.GetChild(t_i).localPosition = t_firstRollerPos;
                    t_firstRollerPos.z += t_RollerPadding;
                }
                for (int t_i = t_RollerRoot.childCount; t_i < t_RollerNum; t_i++)
                {
                    var t_newChild = Singleton<PoolsManager>.Instance.GetObjByInstantiate("131滚筒", t_templeteChild, t_RollerRoot);
                    t_newChild.localPosition = t_firstRollerPos;
                    t_firstRollerPos.z += t_RollerPadding;
                    
                    // Registers each new roller with the transform component.
                    _transformComponent.Call_AddTheNewChildObj(t_newChild);
                }
            }
        }

        /// <summary>
        /// Scales the roller root in x by the same ratio the horizontal bars use: the width change
        /// divided by the default width.
        /// </summary>
        public override void Call_ChangeWidth(float t_widthChange)
        {
            var t_scaleVec3 = t_RollerRoot.localScale;
            t_scaleVec3.x += t_widthChange / _defaultWidthOfHorBar;
            t_RollerRoot.localScale = t_scaleVec3;
        }
        #endregion
    }
}
