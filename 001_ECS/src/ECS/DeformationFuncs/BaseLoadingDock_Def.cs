/*
 * Holds the shared state for loading-dock part deformers. OnEnterFunc stores the dock's Transform
 * and its TransformComponent for subclasses to use. OnInitialized and the two resize calls are
 * empty hooks that subclasses fill in. The two public default-size fields are the divisors that
 * turn a length or width change into a scale change.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 基础物体变形(dock 专属) - 单个物体的 活动装载部件变形 [对象基本信息]==[变形信息]
    /// </summary>
    public class BaseLoadingDock_Def
    {

        protected TransformComponent _transformComponent;
        protected Transform _loadingDockObj;

        //长宽高 可以赋值，有默认值
        public float _defaultLengthOfVertBeam;
        public float _defaultWidthOfHorBar;

        //开始设定基础值
        public virtual void OnInitialized()
        {

        }
        //进入单独的运动
        public virtual void OnEnterFunc(Transform t_selfObj, TransformComponent t_transformC)
        {
            _loadingDockObj = t_selfObj;
            _transformComponent = t_transformC;
        }
        //传入进行长宽高的基础值变量(动态的长宽高大小调整功能)
        public virtual void Call_ChangeLength(float t_lengthChange)
        {

        }
        public virtual void Call_ChangeWidth(float t_lengthChange)
        {

        }
    }
}
