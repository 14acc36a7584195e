using UnityEngine;

namespace SyvoZo
{
    public partial class CameraMgr
    {
        /// <summary>
        /// Aims the 45° perspective view at the default target: its position becomes the point
        /// distance away from the target, looking along the 45° angles. No target keeps the view.
        /// </summary>
        private void CheckLookDefault(Transform target, float distance)
        {
            if (target == null)
            {
                return;
            }

            _Pos_45 = target.position - _Euler_45.EulerToForward() * distance;
        }
    }
}
