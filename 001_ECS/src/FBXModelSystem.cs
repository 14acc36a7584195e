/*
 * Keeps the custom model catalogue as one static in-memory list of ModelButtonData rows, loaded
 * from and saved to a CSV file in the custom models folder. OnInit must run first: it loads the
 * CSV and drops rows whose model file is gone, and callers check isInit to run it once. Most edit
 * methods change the list, re-sort it by groupIndex and rewrite the whole CSV; ChangeGroupName
 * only edits memory. Group membership is the subClass string on each row, and a group with no
 * models is kept by a row that has no modePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using valsaTor.Extension;
using MainInterfaceUI;
using System.Linq;
using System.Text.RegularExpressions;
using _3D.Model;
using ComsAPI;
using SyvoZo;

public class FBXModelSystem
{
    const string fileName = "FBXModel.csv";
    /// <summary>
    /// Rows are sorted by groupIndex after most edits. OrderBy is stable, so rows in one group keep
    /// their insertion order. The field is reassigned rather than cleared, so a reference taken
    /// earlier through FBXModelListData keeps pointing at the old list.
    /// </summary>
    static List<ModelButtonData> FBXModelList = new();

    /// <summary>
    /// 是否调用过OnInit
    /// </summary>
    public static bool isInit = false;

    public static List<ModelButtonData> FBXModelListData => FBXModelList;
    public static void OnInit()
    {
        ReadCSV();
        if (FBXModelList.Count > 0)
        {
            List<int> remove = new();
            // A row is queued if it has no modePath or its file is missing under the models
            // folder. This also drops the group rows AddGroup writes, since they have no modePath.
            // An ID queued twice makes the second Find return null, which Remove ignores.
            foreach (var item in FBXModelList)
            {
                if (string.IsNullOrEmpty(item.modePath))
                {
                    remove.Add(item.ID);
                }
                if (!File.Exists(GlobalData._CustomModelsPath + item.modePath))
                {
                    remove.Add(item.ID);
                }
            }

            // Sorting and saving happen only when something was removed, so a clean load leaves
            // the CSV untouched.
            if (remove.Count > 0)
            {
                foreach (var item in remove)
                {
                    FBXModelList.Remove(FBXModelList.Find(a => a.ID == item));
                }

                FBXModelList = FBXModelList.OrderBy(data => data.groupIndex).ToList();
                WriteCSV();
            }

        }

        isInit = true;

    }

    /// <summary>
    /// 修改组名称（修改组下的所有组件）
    /// </summary>
    /// <param name="oldName"></param>
    /// <param name="newName"></param>
    public static void ChangeGroupName(string oldName, string newName)
    {
        // Only memory changes here; the CSV keeps the old name until a later call to WriteCSV.
        foreach (var item in FBXModelList)
        {
            if (item.subClass == oldName)
            {
                item.subClass = newName;
            }
        }
    }

    /// <summary>
    /// 获取组数量
    /// </summary>
    /// <returns></returns>
    public static int GetGroupCount()
    {
        // Counts distinct subClass values over all rows, placeholder rows included, and a null
        // subClass counts as one group. For example, the subClasses A, A, B and 未分组 give 3.
        return FBXModelListData.Select(x => x.subClass).ToList().Distinct().ToList().Count();
    }

    /// <summary>
    /// 修改组名称和组顺序
    /// </summary>
    /// <param name="groupNameMap"></param>
    public static void ChangeGroup(Dictionary<string, int> groupNameMap)
    {
        // Groups missing from the map keep their groupIndex, and map keys that match no row are
        // ignored.
        foreach (var item in FBXModelList)
        {
            if (groupNameMap.ContainsKey(item.subClass))
            {
                item.groupIndex = groupNameMap[item.subClass];
            }
        }
        FBXModelList = FBXModelList.OrderBy(data => data.groupIndex).ToList();
        WriteCSV();
    }

    /// <summary>
    /// 获取单个组件data
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public static ModelButtonData GetData(int ID)
    {
        // Returns null both for a null list and for an unknown ID.
        if (FBXModelList == null)
        {
            return null;
        }
        return FBXModelList.Find(x => x.ID == ID);
    }

    /// <summary>
    /// 删除组下的 组件
    /// </summary>
    /// <param name="groupName"></param>
    public static void DeleteGroup(string groupName)
    {
        // Files are deleted before the rows are removed, because the rows are still needed to find
        // the paths. modePath is stored relative to the models folder, iconPath in full.
        foreach (var item in FBXModelList.Where(x => x.subClass == groupName).ToList())
        {
            FileUtil.DeleteFile(GlobalData._CustomModelsPath + item.modePath);
            if (!string.IsNullOrEmpty(item.iconPath))
            {
                FileUtil.DeleteFile(item.iconPath);
            }
        }
        // Removes every row of the group, including a placeholder row without a model file.
        FBXModelList.RemoveAll(x => x.subClass == groupName);
        FBXModelList = FBXModelList.OrderBy(data => data.groupIndex).ToList();
        WriteCSV();
    }

    /// <summary>
    /// 添加组件
    /// </summary>
    /// <param name="model"></param>
    public static bool AddModel(ModelButtonData model, out string filePath, out string iconPath)
    {
        // Both out values are empty strings on a false return. A duplicate modelName is rejected
        // before any path is built.
        filePath = "";
        iconPath = "";
        //重名
        if (FBXModelList.Any(x => x.modelName == model.modelName))
        {
            return false;
        }
        // Only the file name of the incoming path is kept, so the stored modePath is just a name
        // relative to GlobalData._CustomModelsPath. A name with any character in U+4E00–U+9FA5 is
        // replaced by a new GUID.
        string fileNameBack = Path.GetFileNameWithoutExtension(GlobalData._CustomModelsPath + model.modePath);
        if (HasChinese(fileNameBack))
        {
            fileNameBack = Guid.NewGuid().ToString();
        }
        string fileNameCode = Path.GetExtension(GlobalData._CustomModelsPath + model.modePath);
        // Picks the first free name by appending 1, 2, … before the extension. If chair.fbx and
        // chair1.fbx both exist, the result is chair2.fbx.
        if (File.Exists(GlobalData._CustomModelsPath + fileNameBack + fileNameCode))
        {
            int count = 1;
            while (File.Exists(GlobalData._CustomModelsPath + fileNameBack + count.ToString() + fileNameCode))
            {
                count++;
            }
            fileNameBack = fileNameBack + count.ToString();
        }
        // Nothing is copied here, and model.modePath is overwritten. The caller must keep the
        // original source path itself and copy it to GlobalData._CustomModelsPath + filePath after
        // a true return.
        model.modePath = fileNameBack + fileNameCode;
        filePath = model.modePath;
        if (!string.IsNullOrEmpty(model.iconPath))
        {
            // The icon goes through the same renaming, but unlike modePath it is stored as a full
            // path inside the models folder.
            string fileIconBack = Path.GetFileNameWithoutExtension(GlobalData._CustomModelsPath + model.iconPath);
            if (HasChinese(fileIconBack))
            {
                fileIconBack = Guid.NewGuid().ToString();
            }
            string fileIconCode = Path.GetExtension(GlobalData._CustomModelsPath + model.iconPath);
            if (File.Exists(GlobalData._CustomModelsPath + fileIconBack + fileIconCode))
            {
                int num = 1;
                while (File.Exists(GlobalData._CustomModelsPath + fileIconBack + num.ToString() + fileIconCode))
                {
                    num++;
                }
                fileIconBack = fileIconBack + num.ToString();
            }
            model.iconPath = GlobalData._CustomModelsPath + fileIconBack + fileIconCode;
        }
        iconPath = model.iconPath;
        // IDs start at the row count + 1000 and step past taken ones. With 3 rows where 1003 and
        // 1004 are used, the new ID is 1005.
        model.ID = FBXModelList.Count + 1000;
        while (FBXModelList.Any(a => a.ID == model.ID))
        {
            //自动skip到未被占用的ID
            model.ID++;
        }
        // These fixed values mark every row added here as a custom fbx model entry.
        model.modelType = "fbx";
        model.FirstClass = "自定义模型类";
        model.IsTreeRoot = false;
        model.propertyType =10;
        FBXModelList.Add(model);
        FBXModelList = FBXModelList.OrderBy(data => data.groupIndex).ToList();
        WriteCSV();
        return true;
    }

    /// <summary>
    /// 添加组
    /// </summary>
    /// <param name="groupName"></param>
    public static void AddGroup(string groupName)
    {
        // Makes sure a "未分组" placeholder row exists with groupIndex 0 before the new group is
        // added. Its ID, like the group's, is moved up until it is unused, as in AddModel.
        if (!FBXModelList.Any(x => x.subClass == "未分组"))
        {
            ModelButtonData modelButton = new();
            modelButton.subClass = groupName;
            modelButton.modelType = "fbx";
            modelButton.FirstClass = "自定义模型类";
            modelButton.subClass = "未分组";
            modelButton.ID = FBXModelList.Count + 1000;
            while (FBXModelList.Any(a => a.ID == modelButton.ID))
            {
                modelButton.ID++;
            }
            modelButton.groupIndex =0;
            modelButton.IsTreeRoot = false;
            modelButton.propertyType =10;
            FBXModelList.Add(modelButton);
        }
        ModelButtonData model = new();
        model.subClass = groupName;
        model.modelType = "fbx";
        model.FirstClass = "自定义模型类";
        string fileNameBack = groupName;
        int count = 1;
        // A taken name gets _1, _2, … appended. Adding A when A and A_1 exist gives A_2.
        while (FBXModelList.Any(x => x.subClass == groupName))
        {
            groupName = fileNameBack + "_" + count.ToString();
            count++;
        }
        model.subClass = groupName;
        model.ID = FBXModelList.Count + 1000;
        while (FBXModelList.Any(a => a.ID == model.ID))
        {
            model.ID++;
        }
        // GetGroupCount runs before this row is added, so the new group's index equals the number
        // of groups already present, which places it last in the sort.
        model.groupIndex = GetGroupCount();
        model.IsTreeRoot = false;
        model.propertyType =10;
        FBXModelList.Add(model);
        FBXModelList = FBXModelList.OrderBy(data => data.groupIndex).ToList();
        WriteCSV();
    }

    /// <summary>
    /// 修改组件，分类名称和组件图标
    /// </summary>
    /// <param name="id"></param>
    /// <param name="subClass"></param>
    /// <param name="iconPath"></param>
    /// <returns></returns>
    public static bool ChangeData(int id, string subClass, string iconPath)
    {
        // Any exception yields false, including the null model for an unknown id or a failing
        // copy. The list is not re-sorted here; only the CSV is rewritten.
        try
        {
            ModelButtonData model = FBXModelList.Find(a => a.ID == id);
            if (!string.IsNullOrEmpty(iconPath))
            {
                string fileIconBack = Path.GetFileNameWithoutExtension(GlobalData._CustomModelsPath + iconPath);
                if (HasChinese(fileIconBack))
                {
                    fileIconBack = Guid.NewGuid().ToString();
                }
                string fileIconCode = Path.GetExtension(GlobalData._CustomModelsPath + iconPath);
                if (File.Exists(GlobalData._CustomModelsPath + fileIconBack + fileIconCode))
                {
                    int num = 1;
                    while (File.Exists(GlobalData._CustomModelsPath + fileIconBack + num.ToString() + fileIconCode))
                    {
                        num++;
                    }
                    fileIconBack = fileIconBack + num.ToString();
                }
                // The icon is copied from the given source path to the new unique name. An empty
                // iconPath keeps the current icon and only moves the model to subClass.
                model.iconPath = GlobalData._CustomModelsPath + fileIconBack + fileIconCode;
                File.Copy(iconPath, model.iconPath);
            }
            model.subClass = subClass;
            WriteCSV();
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 删除组件
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public static bool DeleteModel(ModelButtonData model)
    {
        // When no row has the ID, the method returns false and touches nothing.
        var file = FBXModelList.Where(a => a.ID == model.ID);
        if (file.Any())
        {
            // Before the row is removed, the create-model state is exited and the ECS entity keyed
            // by the ID string is destroyed.
            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(StatesManager.E_StateType.State_CreateModel);
            Singleton<ECS.Coordinator>.Instance.DestroyEntity(model.ID.ToString());
            FBXModelList.Remove(file.First());

            FBXModelList = FBXModelList.OrderBy(data => data.groupIndex).ToList();
            WriteCSV();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检查是否有中文
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool HasChinese(string str)
    {
        // True if any character falls in U+4E00–U+9FA5, the main CJK ideograph block. It is used
        // to swap such file names for GUIDs.
        return Regex.IsMatch(str, @"[\u4e00-\u9fa5]");
    }


    #region CSV操作

    static void ReadCSV()
    {
        // A missing folder is created and the list starts empty. A CSV that fails to parse also
        // gives an empty list, and the next WriteCSV then replaces the file with that list.
        if (!Directory.Exists(GlobalData._CustomModelsPath))
        {
            FBXModelList = new();
            Directory.CreateDirectory(GlobalData._CustomModelsPath);
            return;
        }
        if (File.Exists(GlobalData._CustomModelsPath + fileName))
        {
            try
            {
                FBXModelList = CsvUtility.Read<ModelButtonData>(GlobalData._CustomModelsPath + fileName);
            }
            catch
            {
                FBXModelList = new();
            }

        }
        else
        {
            FBXModelList = new();
        }
    }

    /// <summary>
    /// 返回模型列表
    /// </summary>
    /// <returns></returns>
    public static List<ModelButtonData> GetModelList()
    {
        // Leaves out rows without modePath, so group placeholder rows never reach the model list.
        // The result is a new list sorted by groupIndex.
        return FBXModelList.Copy().OrderBy(data => data.groupIndex).ToList().Where(data => !string.IsNullOrEmpty(data.modePath)).ToList();
    }

    /// <summary>
    /// 重新生成CSV文件
    /// </summary>
    public static void WriteCSV()
    {
        if (!Directory.Exists(GlobalData._CustomModelsPath))
        {
            Directory.CreateDirectory(GlobalData._CustomModelsPath);
        }
        // The old file is deleted first and then the whole list is written, so each call replaces
        // the file's content with the current list instead of appending to it.
        if (File.Exists(GlobalData._CustomModelsPath + fileName))
        {
            File.Delete(GlobalData._CustomModelsPath + fileName);
        }
        CsvUtility.Write<ModelButtonData>(FBXModelList, GlobalData._CustomModelsPath + fileName);
    }
    #endregion

}
