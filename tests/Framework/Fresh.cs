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
    }
}
