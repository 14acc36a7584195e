/*
 * Builds a static catalogue of models from the Models CSV table, grouping rows by their
 * CLASSIFICATION cell, and looks entries up by ID. UpdateModeButtonData must run before
 * GetModelButtonDataById, since the lookup reads modelButtonData, which stays null until a load
 * succeeds. The lookup compares the ID's decimal text with the argument, so "7" matches ID 7 but
 * "007" does not. ModelButtonData holds one row's values plus tree and path fields that the load
 * leaves at their defaults.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UnityEngine;
namespace MainInterfaceUI
{
    public class AnalysisModeEX
    {
        /// <summary>
        /// Replaced as a whole on each successful load; a failed load leaves the previous
        /// dictionary, or null, in place.
        /// </summary>
        public static Dictionary<string, List<ModelButtonData>> modelButtonData = null;

        /// <summary>
        /// Column headers read from each table row; note that SUBCLASS reads the MODELTYPE column,
        /// while modelType comes from TYPE.
        /// </summary>
        private static string MODELID = "ID";
        private static string TYPE = "TYPE";
        private static string NAME = "NAME";
        private static string SUBCLASS = "MODELTYPE"; //类型
        private static string PROPERTYTYPE = "PROPERTYTYPE"; //类型
        private static string CANMOVE = "CANMOVE";
        private static string CLASSIFICATION = "CLASSIFICATION";
        private static string NAMEID = "NAMEID";

        /// <summary>
        /// 更新模型数据字典
        /// </summary>
        public static void UpdateModeButtonData()
        {
            DataTable modelData = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models);
            // Returns before the dictionary is rebuilt, so callers keep whatever data they had
            // before.
            if (modelData == null) { Debug.LogError("模型数据不存在"); return; }
            int count = modelData.Select().Length;
            modelButtonData = new Dictionary<string, List<ModelButtonData>>();
            for (int i = 0; i < count; i++)
            {
                string key = modelData.Select()[i][CLASSIFICATION].ToString();                                    //分类
                // The first row of a classification creates its list; rows are then appended in
                // table order, so each list keeps the table's row order.
                if (!modelButtonData.ContainsKey(key)) { modelButtonData.Add(key, new List<ModelButtonData>()); }
                modelButtonData[key].Add(new ModelButtonData()
                {
                    modelName = modelData.Select()[i][NAME].ToString(),                                         //模型名字
                    modelType = modelData.Select()[i][TYPE].ToString(),                                         //类型
                    ID = int.Parse(modelData.Select()[i][MODELID].ToString()),                                  //ID
                    FirstClass = modelData.Select()[i][CLASSIFICATION].ToString(),                              //一级分区
                    subClass = modelData.Select()[i][SUBCLASS].ToString(),                                      //二级分区
                    propertyType = int.Parse(modelData.Select()[i][PROPERTYTYPE].ToString()),                   //属性类型
                    CanMove = modelData.Select()[i][CANMOVE].ToString().Equals("TRUE"),
                    nameID = int.Parse(modelData.Select()[i][NAMEID].ToString())

                });
            }
        }


        // 根据 ID 查找 modelButtonData 中满足条件的元素
        public static ModelButtonData GetModelButtonDataById(string id)
        {
            // 遍历字典中的所有列表
            // 在每个列表中查找 ID 等于 id 的第一个元素
            // 返回第一个找到的非 null 的元素
            // 如果没有找到，返回 null
            return modelButtonData.Values
                .Select(dValue => dValue.FirstOrDefault(a => a.ID.ToString() == id)) // 查找每个列表中的第一个元素
                .FirstOrDefault(data => data != null); // 返回第一个非 null 的元素
        }



    }


    /// <summary>
    /// IsTreeRoot, iconPath, modePath, groupIndex and scale are not set by UpdateModeButtonData and
    /// keep their defaults unless other code assigns them.
    /// </summary>
    public class ModelButtonData
    {
        public bool IsTreeRoot;  //用作判断是否为父节点
        public string modelName;      //名字
        public string FirstClass;  //一级分类
        public string modelType;  //类型
        public int propertyType;  //属性类型
        public string subClass;     //二级分类
        public int ID;         //编号
        public string iconPath;                      //图片路径
        public string modePath;                      //模型路径
        public bool CanMove = false;                //能否可移动模型
        public int groupIndex;                       //父节点ID
        public int nameID;
        public float scale = 1;

        public ModelButtonData()
        {

        }

        /// <summary>
        /// Copies every field except CanMove, groupIndex and scale, which take their defaults of
        /// false, 0 and 1 in the new object.
        /// </summary>
        public ModelButtonData(ModelButtonData data)
        {
            this.IsTreeRoot = data.IsTreeRoot;
            this.modelName = data.modelName;
            this.modelType = data.modelType;
            this.modePath = data.modePath;
            this.ID = data.ID;
            this.iconPath = data.iconPath;
            this.FirstClass = data.FirstClass;
            this.subClass = data.subClass;
            this.propertyType = data.propertyType;
            this.nameID = data.nameID;
        }
    }

}
