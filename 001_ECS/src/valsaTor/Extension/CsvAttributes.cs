/*
 * Two attributes for mapping fields to CSV: CsvIgnore marks a field to leave out, and Column gives
 * the column name for a field; both may be placed only on fields.
 */
using System;

namespace valsaTor.Extension
{
    /// <summary>
    /// 标记不参与 CSV 读写的字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CsvIgnoreAttribute : Attribute
    {
        public CsvIgnoreAttribute()
        {
        }
    }

    /// <summary>
    /// 指定字段对应的 CSV 列名
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ColumnAttribute : Attribute
    {
        /// <summary>
        /// The column name is stored exactly as passed to the constructor.
        /// </summary>
        public string name;

        public ColumnAttribute(string name)
        {
            this.name = name;
        }
    }
}
