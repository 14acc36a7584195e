/*
 * Matcher that never snaps: preparation always succeeds and each drag passes through unchanged.
 */
using UnityEngine;

namespace ECS.AdsorptionFuncs
{
    public class NullMatch_Adsorption : IBaseMatch_Adsorption
    {
        public void OnInitialized(AdsorptionSystem t_interfaceS)
        {
        }

        public bool OnPreparatMatching()
        {
            return true;
        }

        public bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            return true;
        }

        /// <summary>
        /// Returns the raw offset from center to target and reports no attachment.
        /// </summary>
        public bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            t_dragVec3 = t_targetPos - t_centerPos;
            return false;
        }

        public void OnAutoBind()
        {

        }

        public bool OnOverMatching()
        {
            return false;
        }
    }
}
