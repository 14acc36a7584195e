/*
 * Keeps one pool per cart kind and hands out animators: type 0 gives a circular one, and any other
 * value gives a reciprocating one. The first pooled animator whose IsIdleTheDevice is true is
 * reused. Otherwise a new one is created, initialized and added, and nothing here removes entries.
 * OnInitialized replaces both lists, so calling it again drops every pooled animator.
 */
using System.Collections.Generic;

namespace ECS.MotionSimulationFuncs.Animators
{
    public class RgvAnimatorMgr : Singleton<RgvAnimatorMgr>
    {
        /// <summary>
        /// Kind passed to GetOneRgvAnimator.
        /// </summary>
        public enum RGV_TYPE
        {
            环形RGV = 0,
        }
        private List<ReciprocateRGV_Animator> _recRgvAnimators;
        private List<CircularRGV_Animator> _cirRgvAnimators;

        public void OnInitialized()
        {
            _recRgvAnimators = new List<ReciprocateRGV_Animator>(2);
            _cirRgvAnimators = new List<CircularRGV_Animator>(2);
        }

        /// <summary>
        /// 随时生产新的Animator，但是可以有idle的就返回最开始的
        /// </summary>
        /// <param name="t_rgvType"></param>
        /// <returns></returns>
        public RGV_Animator GetOneRgvAnimator(byte t_rgvType)
        {
            // Only the circular list is tested, but OnInitialized creates both lists, so this
            // covers the reciprocating one too.
            if (_cirRgvAnimators == null)
            {
                //特殊情况，程序加载前被过界获取动画类，基本上不可能发生
                OnInitialized();
            }
            switch (t_rgvType)
            {
                // Matches RGV_TYPE's only value.
                case 0:
                {
                    //圆形RGV系统
                    for (var i = 0; i < _cirRgvAnimators.Count; i++)
                    {
                        if (_cirRgvAnimators[i].IsIdleTheDevice())
                        {
                            return _cirRgvAnimators[i];
                        }
                    }
                    //创建一个RGV动画器
                    var t_cirRgv = CreateOneCirRgvAnimator();
                    _cirRgvAnimators.Add(t_cirRgv);
                    return t_cirRgv;
                }
                default:
                {
                    //默认往复式RGV
                    for (var i = 0; i < _recRgvAnimators.Count; i++)
                    {
                        if (_recRgvAnimators[i].IsIdleTheDevice())
                        {
                            return _recRgvAnimators[i];
                        }
                    }
                    //创建一个RGV动画器
                    var t_recRgv = CreateOneRecRgvAnimator();
                    _recRgvAnimators.Add(t_recRgv);
                    return t_recRgv;
                }
            }
        }

        /// <summary>
        /// 创建一个往覆式RGV动画类
        /// </summary>
        /// <returns></returns>
        private ReciprocateRGV_Animator CreateOneRecRgvAnimator()
        {
            // Constructed directly and initialized before it joins the pool.
            var t_animator = new ReciprocateRGV_Animator();
            t_animator.OnInitialized();
            return t_animator;
        }

        //创建一个环形RGV动画类
        private CircularRGV_Animator CreateOneCirRgvAnimator()
        {
            // OnInitialized sets the protruding length that ResetTheDeviceObj needs for its
            // radius.
            var t_animator = new CircularRGV_Animator();
            t_animator.OnInitialized();
            return t_animator;
        }
    }
}
