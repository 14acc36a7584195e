using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Newtonsoft.Json;

public class ServerConfigDataMgr
{
    /// <summary>
    /// Renaming properties changes the keys a JSON serializer reads or writes for this record.
    /// </summary>
    public class Sys_ModelAttribute
    {
        /// <summary>
        ///     属性id
        /// </summary>
        public string AttrID { get; set; }

        /// <summary>
        ///     装备类型id
        /// </summary>
        public string SysDeviceTypeID { get; set; }

        /// <summary>
        ///     属性值名字
        /// </summary>
        public string AttrName { get; set; }

        /// <summary>
        ///     属性值
        /// </summary>
        public string AttrValue { get; set; }

        /// <summary>
        ///     属性值的类型
        /// </summary>
        public string AttrValueType { get; set; }

        /// <summary>
        ///     属性类型{0-疲劳参数，1-实时参数（慢速），2-通信异常默认值，3-实时参数（快速）}
        /// </summary>
        public int AttrType { get; set; }

        /// <summary>
        ///     排序
        /// </summary>
        public int AttrSort { get; set; }
    }

    public void LoadTheConfigData(List<EquipPropertiesMgr.St_AttributeParameter> t_targetDatas)
    {
    }
}
