/*
 * Hands out stacker motion objects from a growing list, reusing the first one whose _isUseless
 * flag is set and otherwise creating and keeping a new one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// 货叉堆垛机运动的管理器
    /// </summary>
    public class ForkStackingMotionMgr : Singleton<ForkStackingMotionMgr>
    {
        private List<BaseStackerMotion> _stackingMotions;

        /// <summary>
        /// 获取堆垛机的运动管控
        /// </summary>
        public BaseStackerMotion GetStackingMotion()
        {
            BaseStackerMotion t_result = null;
            // The list is created on the first request and seeded with a new instance, which is
            // returned directly.
            if (null == _stackingMotions)//第一次初始化数据
            {
                _stackingMotions = new List<BaseStackerMotion>(2);

                t_result = new BaseStackerMotion();
                _stackingMotions.Add(t_result);
            }
            else
            {
                for (int i = 0; i < _stackingMotions.Count; ++i)
                {
                    // A new instance starts with _isUseless false, so it is not handed out again
                    // until Call_OnExitFunc marks it reusable; instances are never removed from
                    // the list.
                    if (_stackingMotions[i]._isUseless)
                    {
                        t_result = _stackingMotions[i];
                        break;
                    }
                }

                if (null == t_result)
                {
                    t_result = new BaseStackerMotion();
                    _stackingMotions.Add(t_result);
                }
            }
            return t_result;
        }



    }
}
