using UnityEngine;

namespace Game.Utility.general
{
    /// <summary>
    /// The window resolution the user last chose, kept in PlayerPrefs.
    /// </summary>
    public static class ResolutionPrefs
    {
        private const string WidthKey = "ResolutionWidth";
        private const string HeightKey = "ResolutionHeight";

        /// <summary>
        /// Both keys must exist; GetInt returns 0 for a missing key, so check this before reading.
        /// </summary>
        public static bool IsSaveResolution() => PlayerPrefs.HasKey(WidthKey) && PlayerPrefs.HasKey(HeightKey);

        public static int GetResolutionWidth() => PlayerPrefs.GetInt(WidthKey);

        public static int GetResolutionHeight() => PlayerPrefs.GetInt(HeightKey);

        public static void SaveResolution(int width, int height)
        {
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            // Writes to disk now rather than on quit.
            PlayerPrefs.Save();
        }
    }
}
