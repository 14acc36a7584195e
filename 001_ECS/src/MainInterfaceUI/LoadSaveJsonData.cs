/*
 * Reads and writes JSON text files named fileName plus ".json", under a directory that defaults to
 * StreamingAssets/Configs/. Paths are joined by plain concatenation, so a path argument must end
 * with a separator. Only raw text is moved; nothing here parses JSON.
 */
using System.IO;
using UnityEngine;
namespace MainInterfaceUI
{
    /// <summary>
    /// json文件读写操作
    /// </summary>
    public class LoadSaveJsonData
    {
        /// <summary>
        /// Built from Application.streamingAssetsPath when the class is first used, and it already
        /// ends in a slash, which the concatenation below depends on.
        /// </summary>
        public static string defaultPath = Application.streamingAssetsPath + "/Configs/";

        /// <summary>
        /// Returns the whole file as one string, or null when fileName is null or the file is
        /// missing; both cases are logged. For example, LoadJsonFromPath("Projects") reads
        /// defaultPath + "Projects.json".
        /// </summary>
        public static string LoadJsonFromPath(string fileName = null, string path = null)
        {
            string jsonStr = null;
            if (path == null) { path = defaultPath; }
            if (fileName == null) { Debug.LogError("加载不合法：fileName为空"); return null; }
            string filePath = path + fileName + ".json";
            if (File.Exists(filePath))
            {
                using (StreamReader file = File.OpenText(filePath))
                {
                    jsonStr = file.ReadToEnd();
                    file.Close();
                }
            }
            else
            {
                Debug.LogError("文件不存在：" + filePath);
            }
            return jsonStr;
        }

        /// <summary>
        /// The text comes first and the file name second. The file is overwritten, not appended to,
        /// as UTF-8, and WriteLine adds a line break after the text. The directory must already
        /// exist; CreateFile can make it.
        /// </summary>
        public static void WriteJsonFromPath(string waiterInformation, string fileName = null, string path = null)
        {
            if (path == null) { path = defaultPath; }
            if (fileName == null) { Debug.LogError("文件不合法：fileName为空"); return; }

            using (StreamWriter sw = new StreamWriter(path + fileName + ".json", false, System.Text.Encoding.UTF8))
            {
                sw.WriteLine(waiterInformation);
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Returns true if it created the directory or the file, and false if both already existed.
        /// The directory is created before fileName is checked, so a null fileName can still create
        /// the folder while returning false.
        /// </summary>
        public static bool CreateFile(string fileName, string path = null)
        {
            if (path == null) { path = defaultPath; }
            bool isCreate = false;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                Debug.Log("创建文件夹:" + path);
                isCreate = true;
            }
            else
            {
                isCreate = false;
                Debug.Log("路劲已经存在:" + path);
            }

            if (fileName == null) { Debug.LogError("文件不合法：fileName为空"); return false; }
            string filePath = path + fileName + ".json";
            if (!File.Exists(filePath))
            {
                // Creates an empty file and closes its stream at once, so a later write can open
                // the file.
                FileStream fs1 = File.Create(filePath);
                isCreate = true;
                Debug.Log("创建信息表:" + path);
                fs1.Close();
            }

            return isCreate;
        }
    }
}
