/*
 * Reads per-model deformation settings from CSV tables and either copies them into ChangeDataSave
 * objects or returns end-cap and algorithm name lists. LoadModelData turns a table name into a key
 * under ModelDeformationParameters, reads the matching CSV below GlobalData._TablePath and caches
 * the result in the static saveData dictionary. The lookups then take the first row whose Name
 * column equals the model name and convert its cells with the GetDataTo helpers.
 */
using System.Collections.Generic;
using System.Linq;
using ChangeTransform;
using CsvReadUtility;
using UnityEngine;
using static ChangeTransform.ChangeScale;

public class LoadModelDeformationParameters : MonoBehaviour
{
    /// <summary>
    /// Shared cache from key to parsed table; a key is mapped to null while its table is read, and
    /// stays null if the read fails.
    /// </summary>
    public static Dictionary<string, CSVValue> saveData;
    public static string path = "ModelDeformationParameters";
    /// <summary>
    /// 加载模型形变数据
    /// </summary>
    /// <param name="csvName"></param>
    /// <returns></returns>
    public static string LoadModelData(string csvName, bool isUpdate = false)
    {
        string key = GetKeyNameToModeName(csvName);
        if (key == null) return null;
        if (saveData == null)
            saveData = new Dictionary<string, CSVValue>();
        if (!saveData.ContainsKey(key))
        {
            saveData.Add(key, null);
        }
        else
        {
            // A cached key is returned at once unless isUpdate forces a reread. After a failed
            // read, later calls return the key with a null table, and the lookups then find no
            // row, because GetAllIndicesUnderACertainType returns null for a null table.
            if (!isUpdate)
                return key;
        }
        // For csvName Pump the key is ModelDeformationParameters/Pump and the file is that key
        // plus .csv under GlobalData._TablePath.
        string path = GlobalData._TablePath + key + ".csv";
        CSVValue res = CSVReadUtility.ReadCsv(path);
        if (res == null)
        {
            Debug.LogError("数据加载失败：" + path);
            return null;
        }
        saveData[key] = res;
        return key;
    }
    /// <summary>
    /// 获取某一个类型内所有相同的
    /// 返回Index
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static List<int> GetAllIndicesUnderACertainType(CSVValue allData, string typeName,string value)
    {
        // Null or blank arguments give null, which GetFirstIndicesUnderACertainType turns into -1.
        if (allData==null|| typeName==null|| typeName.Trim() == ""|| value==null|| value.Trim()=="")
        {
            return null;
        }
        var titles=allData.GetTitles();
        // A table that reports no titles skips this check and is scanned anyway.
        if (titles!=null&& titles.ToList().IndexOf(typeName) < 0) 
        {
            Debug.LogError("不包含该标题");
            return null;
        }
        
        // Every index below the count from GetColun is checked with exact string equality, so a
        // cell with extra spaces or different case does not match.
        int count = allData.GetColun;
        List<int> indices=new List<int>();
        for (int i = 0; i < count; i++)
        {
            var s= allData.GetValue(i, typeName);
            if (s== value)
            indices.Add(i);
        }
        
        return indices;
    }
    /// <summary>
    /// 获取某一个类型内第一个相同的
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int  GetFirstIndicesUnderACertainType(CSVValue allData, string typeName, string value)
    {
        List<int> list=GetAllIndicesUnderACertainType(allData, typeName, value);
        if (list!=null&& list.Count>0)
        {
            return list[0];
        }
        return -1;
    }
    /// <summary>
    /// 配置文件路径
    /// </summary>
    /// <param name="modelName"></param>
    /// <returns></returns>
    public static string GetKeyNameToModeName(string modelName)
    {
        if (modelName == null) return null;
        return path + "/" + modelName;
    }


    /// <summary>
    /// 将String转为普通数据
    /// </summary>
    /// <returns></returns>
    
    public static float GetDataToFloat(string s)
    {
        // A failed parse leaves res at 0, so 2.5 gives 2.5 while abc or an empty cell gives 0.
        float res=0;
        float.TryParse(s,out res);
        return res;
    }
    /// <summary>
    /// 将String转为普通数据
    /// </summary>
    /// <returns></returns>

    public static bool GetDataToBool(string s)
    {
        // Only TRUE in any letter case, with surrounding spaces allowed, gives true; values such
        // as 1 or yes give false.
        if (s.Trim().ToUpper()=="TRUE")
            return true;
        return false;
    }
    /// <summary>
    /// 将String转为普通数据
    /// </summary>
    /// <returns></returns>
    public static string GetDataToString(string s)
    {
        // Blank cells and the text NULL in any case become null; other values come back untrimmed.
        if (s.Trim().ToUpper() == "NULL" || s.Trim()=="")
        {
            s = null;
        }
        return s;
    }
    public static string[] GetDataToStringArray(string s,char split= '|')
    {
        if (s == null || split == ' ')
        {
            return null;
        }
        string[] res = s.Split(split);
        List<string> data = new List<string>();
        for (int i = 0; i < res.Length; i++)
        {
            // Whitespace-only pieces and pieces equal to null in any case are dropped, and kept
            // pieces stay untrimmed; for example, A||null|B gives A and B.
            if (res[i]!=null&& res[i].Trim() != "" && res[i].ToLower() != "null")
            {
                data.Add(res[i]); 
            }
        }
        return data.ToArray();
    }

    /// <summary>
    /// 为一个物体添加变形信息
    /// </summary>
    /// <param name="c"></param>
    /// <param name="modelName"></param>
    /// <param name="pf"></param>
    /// <returns></returns>
    public static ChangeDataSave AddInformation(ChangeDataSave c, string modelName,string pf)
    {
        // pf names the table and modelName the row; if the table or the row is missing, c is
        // returned unchanged.
        string key = LoadModelData(pf);
        if (key != null)
        {
            var allData = saveData[key];
            int index = GetFirstIndicesUnderACertainType(allData, "Name", modelName);
            if (index > -1)
            {
                var rowData=allData.GetRowMap(index);
               
                Vector3 thickness = Vector3.zero;
                // Unparseable thickness or ratio cells become 0, and an axis flag is set only by a
                // TRUE cell.
                thickness.x=GetDataToFloat( rowData["XThickness"]);
                thickness.y = GetDataToFloat(rowData["YThickness"]);
                thickness.z= GetDataToFloat(rowData["ZThickness"]);
                c.thickness = thickness;
                c.conversionRatio= GetDataToFloat(rowData["ConversionRatio"]);
                c.xDeformation = GetDataToBool(rowData["XDeformation"]);
                c.yDeformation = GetDataToBool(rowData["YDeformation"]);
                c.zDeformation = GetDataToBool(rowData["ZDeformation"]);                
                // Blank or NULL algorithm cells are stored as null keys.
                c.xAlgroithmKey = GetDataToString(rowData["xAlgorithmName"]);
                c.yAlgroithmKey = GetDataToString(rowData["yAlgorithmName"]);
                c.zAlgroithmKey = GetDataToString(rowData["zAlgorithmName"]);
            }
        }
        return c;
    }
    /// <summary>
    /// 获取端盖名称
    /// </summary>
    /// <param name="pf"></param>
    /// <param name="modelName"></param>
    /// <param name="axis"></param>
    /// <returns></returns>
    public static string[] GteEndCap(string pf, string modelName,AxisType axis)
    {
        
        string key = LoadModelData(pf);
        var columnName = "";
        switch (axis)
        {
            case AxisType.X:
                columnName = "XEndCapName";
                break;
            case AxisType.Y:
                columnName = "YEndCapName";
                break;
            case AxisType.Z:
                columnName = "ZEndCapName";
                break;
        }
        if (key != null)
        {
            var allData = saveData[key];
            int index = GetFirstIndicesUnderACertainType(allData, "Name", modelName);
            if (index > -1)
            {
                var rowData = allData.GetRowMap(index);
                // For example, a cell capA|capB|null yields capA and capB; a missing table or row
                // returns null.
                return LoadModelDeformationParameters.GetDataToStringArray(rowData[columnName], '|');
            }
        }
        return null;
    }
    /// <summary>
    /// 获取变形算法,得到大量顶点坐标信息
    /// </summary>
    /// <param name="pf"></param>
    /// <param name="modelName"></param>
    /// <param name="axis"></param>
    /// <returns></returns>
    public static string[] GteAlgorithm(string pf, string modelName, AxisType axis)
    {

        // Uses the same table and row lookup as GteEndCap, but reads the xAlgorithm, yAlgorithm or
        // zAlgorithm column and splits it on |.
        string key = LoadModelData(pf);
        var columnName = "";
        switch (axis)
        {
            case AxisType.X:
                columnName = "xAlgorithm";
                break;
            case AxisType.Y:
                columnName = "yAlgorithm";
                break;
            case AxisType.Z:
                columnName = "zAlgorithm";
                break;
        }
        if (key != null)
        {
            var allData = saveData[key];
            int index = GetFirstIndicesUnderACertainType(allData, "Name", modelName);
            if (index > -1)
            {
                var rowData = allData.GetRowMap(index);
                return LoadModelDeformationParameters.GetDataToStringArray(rowData[columnName], '|');
            }
        }
        return null;
    }

}
