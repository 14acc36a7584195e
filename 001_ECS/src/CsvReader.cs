/*
 * Loads CSV files into DataTables: the first line gives the column names and each later line gives
 * a row of string cells. OnFirstInitialized must run first, because it builds the map from table
 * type to path and the cache. The table-type ReadCsvFile reads each file once, keys it on its ID
 * column and serves later calls from the cache. The path overload fills a table the caller
 * supplies, with no caching and no key. Both overloads report failures through SepLog and signal
 * them by returning null or false.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

public class CsvReader : Singleton<CsvReader>
{
    /// <summary>
    /// 模型表
    /// </summary>
    public DataTable modelTable;
    /// <summary>
    /// Each value needs an entry in the path map in OnFirstInitialized, or reading it throws
    /// KeyNotFoundException, which the catch turns into a null result.
    /// </summary>
    public enum TableType
    {
        Models,
        EntityComponents,
        TransformComponent,
        AdsorptionComponent,
        AnimatorComponent,
        DeformationComponent,
        AppearanceComponent,
    }
    private Dictionary<TableType, string> _dataTablesPath;
    private Dictionary<TableType, DataTable> _dataTables;

    public void OnFirstInitialized()
    {
        _dataTablesPath = new Dictionary<TableType, string>()
        {
            {TableType.Models, Path.Combine(GlobalData._TablePath, "model.csv")},
            {TableType.EntityComponents, Path.Combine(GlobalData._TablePath,"ComponentTables","EntityComponents.csv")},
            {TableType.TransformComponent, Path.Combine(GlobalData._TablePath,"ComponentTables","TransformComponent.csv")},
            {TableType.AdsorptionComponent, Path.Combine(GlobalData._TablePath,"ComponentTables","AdsorptionComponent.csv")},
            {TableType.AnimatorComponent, Path.Combine(GlobalData._TablePath,"ComponentTables","AnimatorComponent.csv")},
            {TableType.DeformationComponent, Path.Combine(GlobalData._TablePath,"ComponentTables","DeformationComponent.csv")},
            {TableType.AppearanceComponent, Path.Combine(GlobalData._TablePath,"ComponentTables","AppearanceComponent.csv")},
        };

        // Sized to the number of mapped tables, since each one is cached at most once.
        _dataTables = new Dictionary<TableType, DataTable>(_dataTablesPath.Count);
    }

    //读CSV文件
    public DataTable ReadCsvFile(TableType t_type)
    {
        try
        {
            // A cached table is returned as the same instance, so a caller's edits are seen by
            // every later reader.
            if (_dataTables.ContainsKey(t_type))
            {
                return _dataTables[t_type];
            }

            int columnCount = 0;
            // True only until the header line has been consumed.
            bool isChecked = true;
            DataColumn column;
            DataRow row;

            using StreamReader fileReader = File.OpenText(_dataTablesPath[t_type]);
            DataTable csvDt = new DataTable(t_type.ToString());
            string strLine;
            string[] aryLine;

            while ((strLine = fileReader.ReadLine()) != null)
            {
                // Cells are split on every comma, so a quoted field that contains a comma spreads
                // over extra cells.
                aryLine = strLine.Split(',');
                if (isChecked)
                {
                    isChecked = false;
                    columnCount = aryLine.Length;
                    for (int i = 0; i < aryLine.Length; i++)
                    {
                        column = new DataColumn(aryLine[i]);
                        csvDt.Columns.Add(column);
                    }
                }
                else
                {
                    row = csvDt.NewRow();
                    // Only as many cells as there are header columns are copied. Extra cells are
                    // dropped, and a short line throws IndexOutOfRangeException, which makes the
                    // whole read return null.
                    for (int i = 0; i < columnCount; i++)
                    {
                        row[i] = aryLine[i];
                    }
                    csvDt.Rows.Add(row);
                }
            }

            // An empty file or a header without ID makes Columns["ID"] null, so this throws.
            // Duplicate IDs throw a constraint error. Either case ends in null.
            csvDt.Columns["ID"].Unique = true;
            csvDt.PrimaryKey = new DataColumn[] { csvDt.Columns["ID"] };
            // Only a table that has been fully read and keyed reaches the cache, so a failed read
            // is attempted again on the next call.
            _dataTables.TryAdd(t_type, csvDt);

            return csvDt;
        }
        catch (System.Exception ex)
        {
            // Errors are shown to the user through SepLog, and the method then falls through to
            // return null.
            SepLog.Log(LogCategory.Error, string.Format("ReadCsvFile方法1读取CSV文件中的数据出错：Error:{0}", ex));
        }
        return null;
    }

    /// <summary>
    /// Columns and rows are added to the table the caller passes in. If it already has a column
    /// with a header's name, the read fails. If the read fails partway, whatever was added before
    /// the failure stays in the table.
    /// </summary>
    public bool ReadCsvFile(ref DataTable mycsvdt, string filepath)
    {
        string strReadCsvFilePath = filepath;

        try
        {
            int columnCount = 0;
            bool isChecked = true;
            DataColumn column;
            DataRow row;

            using StreamReader sr = new StreamReader(strReadCsvFilePath, Encoding.Default);
            string strLine;
            //除了标题行之外的数据都存于数组之中
            string[] aryLine;
            //循环读取，直到到达文本最后一行
            while ((strLine = sr.ReadLine()) != null)
            {
                //提取正文
                aryLine = strLine.Split(',');
                if (isChecked)    //只针对第一行
                {
                    isChecked = false;
                    columnCount = aryLine.Length;
                    for (int i = 0; i < aryLine.Length; i++)
                    {
                        column = new DataColumn(aryLine[i]);
                        mycsvdt.Columns.Add(column);
                    }
                }
                else
                {
                    //创建新的行
                    row = mycsvdt.NewRow();
                    //按正文的列数循环
                    for (int i = 0; i < columnCount; i++)
                    {
                        row[i] = aryLine[i];
                    }
                    //将添加了数据的一行行添加到，同时这个语句包含创建列的新行函数和从建立的新行复制数据的函数
                    mycsvdt.Rows.Add(row);
                }
            }
            // True means every line was read; the table gets no primary key here.
            return true;
        }
        catch (System.Exception ex)
        {
            // Same rules as the other overload: a short line or an unreadable file ends here with
            // false.
            SepLog.Log(LogCategory.Error, string.Format("ReadCsvFile方法2读取CSV文件中的数据出错：Error:{0}", ex));
            return false;
        }
    }
}
