/*
 * Reads the Models CSV table and, for each row whose TYPE is 'equipment', builds a Sys_DeviceType
 * from fixed column positions. Each pass overwrites _tempDeviceType, so after the loop only the
 * last matching row's object is kept. OnInitialized has an empty body.
 */
using System.Data;
using UnityEngine;
using Newtonsoft.Json;
using Unity.VisualScripting;
/// <summary>
/// 管理加载的场景微缩模型，动态模型，后台配置表和系统模型，#默认读取后台模型
/// </summary>
public class SystemModelMgr
{
    /// <summary>
    /// 设备类型
    /// </summary>
    private Sys_DeviceType _tempDeviceType;

    /// <summary>
    /// 初始化默认加载最新模型数据
    /// </summary>
    public void OnInitialized()
    {
    }
    
    /// <summary>
    /// Contains no await, so it runs synchronously on the caller. A null table skips all the work.
    /// </summary>
    private async void AddTheModelTypeDatas()
    {
        DataTable dt = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models);
        if (dt != null)
        {
            var tempDataRow = dt.Select("TYPE = 'equipment'");
            for (int i = 0; i < tempDataRow.Length; i++)
            {
                // The code is the row's position among the matches, so the third match gets "2".
                // The name comes from column 2 and the parent ID from column 3.
                _tempDeviceType = new Sys_DeviceType
                {
                    SysDeviceTypeCode = i.ToString(),
                    SysDeviceTypeName = tempDataRow[i][2].ToString(),
                    SysDeviceTypeRemark = "",
                    SysDeviceTypeParentID = tempDataRow[i][3].ToString(),
                    SysDeviceTypeSort = 0,
                    SysDeviceTypeImg = ""
                };
                // The image name is built from the name, so a name of Valve gives Valve.jpg.
                _tempDeviceType.SysDeviceTypeImg = _tempDeviceType.SysDeviceTypeName + ".jpg";
            }
        }
    }

    /// <summary>
    /// 设备类型
    /// </summary>
    public class Sys_DeviceType
    {
       /// <summary>
       /// Never assigned by AddTheModelTypeDatas, so it stays null there.
       /// </summary>
       public string SysDeviceTypeID { get;set;}

       /// <summary>
       /// 设备类型编码
       /// </summary>
       public string SysDeviceTypeCode {get;set;}
       /// <summary>
       /// 设备类型名称
       /// </summary>
       public string SysDeviceTypeName {get;set;}
       
       /// <summary>
       /// 设备类型备注
       /// </summary>
       public string SysDeviceTypeRemark {get;set;}
       /// <summary>
       /// 父级ID
       /// </summary>
       public string SysDeviceTypeParentID {get;set;}
       /// <summary>
       /// 排序
       /// </summary>
       public int SysDeviceTypeSort {get;set;}
       /// <summary>
       /// 图标，存储名字
       /// </summary>
       public string SysDeviceTypeImg {get;set;}
    }
}
