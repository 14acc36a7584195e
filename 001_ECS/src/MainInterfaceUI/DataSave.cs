/*
 * Static state shared across screens for the current project. projectName reads and writes the
 * Name of the entry at projectIndex in projectManagementInterfaceDatas, so that list must be
 * filled and projectIndex in range first. GetID pulls the number after the last underscore.
 */
using System.Collections.Generic;
using UnityEngine;
///--------------------
namespace MainInterfaceUI
{
    /// <summary>
    /// 通用性数据存储
    /// </summary>
    public static class DataSave
    {
        /// <summary>
        /// Both accessors index the list directly and throw ArgumentOutOfRangeException when the
        /// list is empty or projectIndex is out of range.
        /// </summary>
        public static string projectName
        {
            get
            {
                return projectManagementInterfaceDatas[projectIndex].Name;
            }
            set
            {
                projectManagementInterfaceDatas[projectIndex].Name = value;
            }
        }

        public static string useName;  //当前状态下项目是否合法,为空或""或"退出"则没有选中模型进行操作，界面不合法
        public static int projectIndex;
        public static int sceneIndex;  //使用中scene的skybox索引
        public static int interfaIndex = 0;  //使用中的界面风格ID
        public static List<ProjectManagementInterfaceData> projectManagementInterfaceDatas = new List<ProjectManagementInterfaceData>();

        public static string savePath;  //保存添加文件的路径

        public static string isReturn; //是否点击返回按钮回退界面

        /// <summary>
        /// Example: "scene_12" gives 12, and "a_b_7" gives 7; text with no underscore is parsed
        /// whole. When parsing fails, TryParse sets indexID to 0, so the method logs and returns 0.
        /// </summary>
        public static int GetID(string ID)
        {
            string[] strings = ID.Split('_');
            string useID = strings[strings.Length - 1];
            int indexID = -1;
            if (!int.TryParse(useID, out indexID))
            {
                Debug.LogError("转换ID失败：" + useID + "(" + ID + ")");
            }
            return indexID;
        }
    }
}
