/*
 * Plain data types for projects. A project holds its ID, name, time strings, full lists of scenes
 * and interfaces, and a UseSceneAndInterface naming the scene and interface in use plus in-use
 * subsets of each list. DictionaryToList.GetUseIndex searches either the full lists or the
 * UseInformation lists, matching by ID.
 */
using System.Collections.Generic;
///--------------------
namespace MainInterfaceUI
{
    /// <summary>
    /// 项目管理数据类型
    /// </summary>
    public class ProjectManagementInterfaceData
    {
        public string ID;
        public string Name;
        public string CreationTime;  //创建时间
        public string EditingTime;   //修改时间
        /// <summary>
        /// Not created by the constructor, so it stays null until assigned; GetUseIndex tolerates
        /// that with ?.
        /// </summary>
        public UseSceneAndInterface UseInformation;
        /// <summary>
        /// Both full lists start empty but non-null, so adding to them needs no setup.
        /// </summary>
        public List<ScenarioManagementData> scenes = new List<ScenarioManagementData>();
        public List<InterfaceManagementData> interfaces = new List<InterfaceManagementData>();
        public ProjectManagementInterfaceData(string id = null, string name = null, string creationtime = null)
        {
            ID = id;
            Name = name;
            CreationTime = creationtime;
        }
    }

    /// <summary>
    /// 场景管理基本数据类型
    /// </summary>
    public class ScenarioManagementData
    {
        public string ID;
        public string Name;
        public string SceneName;     //使用中的的背景板名字
        public string ThumbnailPath;   //缩略图路径
        public string ProjectType;  //3D、VR、AR
        public ScenarioManagementData(string id, string name)
        {
            ID = id;
            Name = name;
        }
    }

    /// <summary>
    /// 界面管理基本数据类型
    /// </summary>
    public class InterfaceManagementData
    {
        public string ID;
        public string Name;
        public string InterfacesName;  //界面名字
        public string ThumbnailPath;   //缩略图路径
        public string ProjectType;  //3D、VR、AR
        public string projectName;
        public InterfaceManagementData(string id, string name)
        {
            ID = id;
            Name = name;
        }
    }


    public class UseSceneAndInterface
    {
        public ScenarioManagementData useScene;
        public InterfaceManagementData useInterface;

        /// <summary>
        /// Unlike the project's lists, these have no initializer and stay null until assigned.
        /// </summary>
        public List<ScenarioManagementData> scenes;
        public List<InterfaceManagementData> interfaces;
    }
}
