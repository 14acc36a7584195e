using UnityEngine;

namespace ECS
{
    public class AdsorptionComponent : BaseComponent
    {
        /// <summary>
        /// 当前物体是继承哪个类
        /// </summary>
        public byte InterfaceType;

        /// <summary>
        /// 子拼接点的标识唯一指定编号
        /// </summary>
        public int InterfaceNum;

        /// <summary>
        /// 比如：货架物体的挂载
        /// </summary>
        public Transform InterfaceRoot;


        /// <summary>
        /// 物体自己的拼接类型 0=一端，2=两端，且对应物体应为双面货架，  1=地堆物体常用
        /// </summary>
        public int SelfMatchType;

        /// <summary>
        /// 最大拼接数
        /// </summary>
        public int MaxMatchNum;
    }
}
