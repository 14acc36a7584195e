/*
 * Reads a GB2312-encoded comma-separated file into a table and wraps it in CSVValue for lookups.
 * ReadCsv takes the first kept line as the column titles. Each later kept line becomes a
 * title-to-cell dictionary, keyed by its zero-based data-row index. AnalyzeComma rejoins cells
 * that a quoted field containing commas was split into. CSVValue only reads the dictionary it is
 * given; its row getters log an error and return null when the row index is not below the row
 * count.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
namespace CsvReadUtility
{
    public class CSVValue
    {
        /// <summary>
        /// 第一个参数 为按行读取， 第二个参数 是 按列名读取
        /// </summary>
        public Dictionary<int, Dictionary<string, string>> KeyValuePairs;

        public CSVValue(Dictionary<int, Dictionary<string, string>> keyValuePairs)
        {
            this.KeyValuePairs = keyValuePairs;
        }

        /// <summary>
        /// 获取所有列的名称
        /// </summary>
        /// <returns></returns>
        public string[] GetTitles()
        {
            // Reads the keys of data row 0, so a file with no data rows throws here instead of
            // returning an empty array.
            return KeyValuePairs[0].Keys.ToArray();
        }

        /// <summary>
        /// 获取具体的值
        /// </summary>
        /// <param name="row">第几行</param>
        /// <param name="title">所属列名</param>
        /// <returns></returns>
        public string GetValue(int row, string title)
        {
            if (row < KeyValuePairs.Keys.Count)
            {
                if (!string.IsNullOrEmpty(title))
                {
                    if (KeyValuePairs[row].ContainsKey(title))
                    {
                        return KeyValuePairs[row][title];
                    }
                    else
                    {
                        Debug.LogError(title + "出错");
                        return null;
                    }
                }
                else
                {
                    Debug.LogError("row 超过限定值");
                    return null;
                }
            }
            else
            {
                Debug.LogError("row 超过限定值");
                return null;
            }
        }

        /// <summary>
        /// 获取某一行的所有数据
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public string[] GetRow(int row)
        {
            if (row < KeyValuePairs.Keys.Count)
            {
                return KeyValuePairs[row].Values.ToArray();
            }
            else
            {
                Debug.LogError("row 超过限定值");
                return null;
            }
        }

        /// <summary>
        /// 获取某一行的映射表
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetRowMap(int row)
        {
            if (row < KeyValuePairs.Keys.Count)
            {
                return KeyValuePairs[row];
            }
            else
            {
                Debug.LogError("row 超过限定值");
                return null;
            }
        }

        /// <summary>
        /// Counts data rows, not columns; the header line is not stored as a row.
        /// </summary>
        public int GetColun => KeyValuePairs.Keys.Count;
    }

    public class CSVReadUtility
    {
        public static CSVValue ReadCsv(string filenamePath)
        {
            Dictionary<int, Dictionary<string, string>> readData = new Dictionary<int, Dictionary<string, string>>();
            List<string> titles = new List<string>();
            CSVValue csvValue;
            try
            {
                // Any exception inside this block is caught below, so the caller gets null. This
                // covers a missing file, a read failure, or a header with a repeated title, which
                // makes keyValues.Add throw.
                using (StreamReader streamReader = new StreamReader(filenamePath, Encoding.GetEncoding("GB2312")))
                {
                    string s;
                    int i = 0;
                    while ((s = streamReader.ReadLine()) != null)
                    {
                        // This is a plain split, so a quoted field such as "x,y" is cut in two;
                        // only data lines are rejoined by AnalyzeComma, never the header.
                        var words = s.Split(',');

                        // A line is skipped when its first cell is empty or contains '#'. This
                        // includes blank lines and any data line that starts with a comma.
                        if ((!string.IsNullOrEmpty(words[0])) && (!words[0].Contains("#")))
                        {
                            if (i == 0)
                            {
                                titles = new List<string>(words);
                                i++;
                            }
                            else
                            {
                                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                                var cotent = AnalyzeComma(words);
                                // Cells are matched to titles by position. Cells past the last
                                // title are dropped, and missing or empty cells are stored as "".
                                for (int j = 0; j < titles.Count; j++)
                                {
                                    string rv = "";
                                    if ((cotent.Count > j) && (!string.IsNullOrEmpty(cotent[j])))
                                    {
                                        rv = cotent[j];
                                    }
                                    keyValues.Add(titles[j], rv);
                                }
                                // The header used i = 0, so the first data row is stored under key
                                // 0.
                                readData.Add(i - 1, keyValues);

                                i++;
                            }
                        }
                    }
                }
            }
            catch
            {
                Debug.LogError(filenamePath + "文件出错");
                return null;
            }
            csvValue = new CSVValue(readData);

            return csvValue;
        }

        /// <summary>
        /// Rejoins adjacent split cells that belonged to one quoted field. For example, the line
        /// a,"x,y",b splits into a, "x, y", b and comes back as a, " x,y ", b. Quote marks are
        /// replaced by spaces, not removed.
        /// </summary>
        static List<string> AnalyzeComma(string[] array)
        {
            string temp = "";
            List<string> words = new List<string>();
            bool isOpen = false;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Contains('"') && (!isOpen))
                {
                    temp += array[i].Replace('"', ' ');
                    // A cell with an even number of quotes, such as "x", opens and closes in
                    // itself and is added at once. An odd count leaves the field open for the
                    // following cells.
                    isOpen = array[i].Count(c => c == '"') % 2 != 0;
                    if (!isOpen)
                    {
                        words.Add(temp);
                        temp = "";
                    }
                }
                else if (isOpen)
                {
                    // The next cell with a quote closes a quoted cell that was split by commas.
                    if (array[i].Contains('"'))
                    {
                        temp += "," + array[i].Replace('"', ' ');
                        isOpen = false;
                        words.Add(temp);
                        temp = "";
                    }
                    else
                    {
                        // A middle piece with no quote is appended with the comma that the split
                        // removed.
                        temp += "," + array[i];
                    }
                }
                else
                {
                    words.Add(array[i]);
                }
            }
            return words;
        }
    }
}
