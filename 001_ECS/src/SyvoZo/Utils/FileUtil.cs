using System.IO;

namespace SyvoZo
{
    public static class FileUtil
    {
        /// <summary>
        /// Creates the target's folder when missing and overwrites an existing target.
        /// </summary>
        public static void CopyFile(string sourcePath, string targetPath)
        {
            var folder = Path.GetDirectoryName(targetPath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.Copy(sourcePath, targetPath, true);
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
