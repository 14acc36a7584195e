/*
 * Base Unity component for an arm joint. Awake runs the empty virtual InitializedJoint hook once.
 * GetThePosOffset returns the local position unless a subclass overrides it. This class never
 * reads the axis or angle fields.
 */
using UnityEngine;

namespace ECS.MotionSimulationFuncs.Animators
{
    /// <summary>
    /// 往复式码垛机械臂接口
    /// </summary>
    public class ArmJoint : MonoBehaviour
    {
        public Vector3 RotationAxis;
        public char _rotationAxis; //旋转轴
        public int _MinAngle;      //最小旋转幅度
        public int _MaxAngle;      //最大旋转幅度

        private void Awake()
        {
            InitializedJoint();
        }

        protected virtual void InitializedJoint()
        {
        }
        
        /// <summary>
        /// 获取坐标偏移的方法
        /// </summary>
        /// <returns></returns>
        public virtual Vector3 GetThePosOffset()
        {
            return transform.localPosition;
        }
    }
}
