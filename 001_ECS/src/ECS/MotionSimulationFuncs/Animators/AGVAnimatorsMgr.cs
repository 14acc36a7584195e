/*
 * Keeps a singleton pool of AGV animators and hands one out per request. An idle animator with an
 * empty path name and the requested type is reused; otherwise a new one is built, initialized and
 * added to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.MotionSimulationFuncs.Animators
{
    public class AGVAnimatorsMgr : Singleton<AGVAnimatorsMgr>
    {
        List<BaseAGV_Animator> _agvAnimators;

        public void OnInitialized()
        {
             _agvAnimators = new List<BaseAGV_Animator>(2);
        }

        public BaseAGV_Animator GetOneRgvAnimator(AGV_Type t_type)
        {
            // Lazy setup lets callers ask for an animator before OnInitialized has run. Calling
            // OnInitialized again later replaces the list and drops every pooled animator.
            if (_agvAnimators == null)
                OnInitialized();

            for (int i = 0; i < _agvAnimators.Count; i++)
            {
                // RemoveTheAnimatorTask resets the path name to empty, so an empty name together
                // with an idle device marks an animator as released and free to reuse.
                if (_agvAnimators[i].IsIdleTheDevice()&& _agvAnimators[i].IsThePathName("")
                    && _agvAnimators[i]._AgvType == t_type)
                {
                    return _agvAnimators[i];
                }
            }

            BaseAGV_Animator newAnimator = null;
            // A type without an animator of its own drives as a fork AGV.
            switch (t_type)
            {
                default:
                    newAnimator = new ForkAgv_Animator();
                    break;
                case AGV_Type.manualForklift:
                    newAnimator = new ManualForklift_Animator();
                    break;
            }
            newAnimator.OnInitialized();
            _agvAnimators.Add(newAnimator);
            return newAnimator;
        }

        public bool IsAgvInGroundArea(TransformComponent t_ShelvesTransform,TransformComponent t_agvTransform)
        {
            return false;
        }
          
        /// <summary>
        /// Returns the live pool list, not a copy; it is null until OnInitialized or
        /// GetOneRgvAnimator has run.
        /// </summary>
        public List<BaseAGV_Animator> GetAgvAnimators()
        {
            return _agvAnimators;
        }
    }
}
