using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace valsaTor.Extension
{
    /// <summary>
    /// Lists of objects to and from CSV: a header row of column names (the field name unless a Column
    /// attribute names it, CsvIgnore fields left out), then one row per object. Cells holding a
    /// comma, quote or line break are quoted.
    /// </summary>
    public static class CsvUtility
    {
        public static List<T> Read<T>(string path) where T : new()
        {
            var rows = ParseRows(File.ReadAllText(path, Encoding.UTF8));
            var list = new List<T>();
            if (rows.Count == 0)
            {
                return list;
            }
            // Columns match fields by name, so the file's column order is free; a header with no
            // matching field gives null, and that column is skipped.
            var fields = rows[0].Select(name => GetFields(typeof(T)).FirstOrDefault(f => ColumnName(f) == name)).ToList();
            foreach (var row in rows.Skip(1))
            {
                // Held as object so that for a struct T the fields are set on one boxed copy,
                // which the cast then unboxes.
                object item = new T();
                for (int i = 0; i < row.Count && i < fields.Count; i++)
                {
                    if (fields[i] == null) continue;
                    var type = fields[i].FieldType;
                    // Enums parse by name or number text, case-sensitive; other types use
                    // invariant culture, so "1.5" reads with a dot. A cell that doesn't convert,
                    // such as an empty cell for an int, throws. Fields past the end of a short row
                    // keep their defaults.
                    fields[i].SetValue(item, type.IsEnum ? Enum.Parse(type, row[i])
                        : Convert.ChangeType(row[i], type, CultureInfo.InvariantCulture));
                }
                list.Add((T)item);
            }
            return list;
        }

        public static void Write<T>(List<T> list, string path)
        {
            var fields = GetFields(typeof(T)).ToList();
            var text = new StringBuilder();
            text.AppendLine(string.Join(",", fields.Select(f => Quote(ColumnName(f)))));
            foreach (var item in list)
            {
                text.AppendLine(string.Join(",", fields.Select(f =>
                    Quote(Convert.ToString(f.GetValue(item), CultureInfo.InvariantCulture)))));
            }
            // Encoding.UTF8 puts a byte-order mark first; ReadAllText strips it, so the first
            // header name still matches.
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
        }

        private static IEnumerable<FieldInfo> GetFields(Type type) =>
            type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetCustomAttribute<CsvIgnoreAttribute>() == null);

        private static string ColumnName(FieldInfo field) => field.GetCustomAttribute<ColumnAttribute>()?.name ?? field.Name;

        private static string Quote(string cell)
        {
            cell ??= string.Empty;
            // For example a,"b becomes "a,""b": wrapped in quotes, with inner quotes doubled.
            return cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? cell : "\"" + cell.Replace("\"", "\"\"") + "\"";
        }

        private static List<List<string>> ParseRows(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes a doubled quote is one literal quote; a single one ends
                    // quoting.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    // "\r\n" counts as one break; a blank line gives a row of one empty cell.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else cell.Append(c);
            }
            // Text that ends in a line break leaves nothing pending, so no empty last row is
            // added.
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
