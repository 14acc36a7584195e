using System.IO;
using UnityEngine;

namespace Tests.Framework
{
    static class Fresh
    {
        /// <summary>A new scene, with a persistent data folder of its own (PlayerPrefs, saved files).</summary>
        public static string Scene()
        {
            EngineHost.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "fw-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.DeleteAll();
            return Application.persistentDataPath;
        }

        /// <summary>The hotkey asset the build keeps in Resources as "热键配置", made from the shipped defaults.</summary>
        public static void HotKeyDefaults()
        {
            var asset = ScriptableObject.CreateInstance<EditorMode.HotkeyMapAsset>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "HotKeyMaps.json")), asset);
            EngineHost.Assets["热键配置"] = asset;
        }
    }
}
