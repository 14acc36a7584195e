/*
 * Rewrites paths for Windows APIs. One helper adds the extended-length prefix. The other asks
 * kernel32 for the 8.3 short form and, when the path is empty, missing or rejected, logs the
 * problem and returns the input unchanged.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public static class PathHelper
{
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, int cchBuffer);

    /// <summary>
    /// 转换路径为Unicode路径
    /// </summary>
    /// <param name="path">路径</param>
    /// <returns>Unicode路径</returns>
    public static string GetUnicodeSafePath(string path)
    {
        // Windows treats the \\?\ prefix on a full path as extended-length, which lifts the usual
        // path-length limit.
        return "\\\\?\\" + Path.GetFullPath(path);
    }

    /// <summary>
    /// 将可能包含非ASCII字符的路径转换为纯ASCII格式的短文件名路径。
    /// 这在向Unity AssetBundle传递路径时可以解决一些Unicode兼容性问题，尤其是在Windows上。
    /// 注意：启用8.3文件名创建可能会有轻微性能影响且消耗磁盘空间。
    /// </summary>
    /// <param name="longPath">原始长路径</param>
    /// <returns>转换后的短路径，如果失败则返回原始路径</returns>
    public static string GetSafePathForWindows(string longPath)
    {
        if (string.IsNullOrEmpty(longPath))
        {
            Debug.LogWarning("[PathHelper] Input path is null or empty.");
            return longPath; // 返回原始路径而不是null
        }

        // 检查路径本身是否存在
        if (!File.Exists(longPath) && !Directory.Exists(longPath))
        {
            Debug.LogError($"[PathHelper] Path does not exist: {longPath}");
            return longPath; // 返回原始路径，让外部处理
        }

        // Capacity is passed as the buffer size, so the API writes at most 1000 characters.
        StringBuilder shortPath = new StringBuilder(1000); // 缓冲区大小

        // 调用Windows API获取短路径
        int result = GetShortPathName(longPath, shortPath, shortPath.Capacity);

        // A positive result is the length of the short path that was written into the buffer.
        if (result > 0) // API调用成功
        {
            string convertedShortPath = shortPath.ToString();
            Debug.Log($"[PathHelper] Converted '{longPath}' -> '{convertedShortPath}'");
            return convertedShortPath;
        }
        else // API调用失败
        {
            // The error code is readable here because the import declares SetLastError = true.
            int error = Marshal.GetLastWin32Error();
            // 常见错误：
            // 1: ERROR_INVALID_FUNCTION (特性禁用?)
            // 38: ERROR_HANDLE_EOF (可能路径组件无效?)
            // 87: ERROR_INVALID_PARAMETER (参数问题)
            Debug.LogError($"[PathHelper] Failed to get short path for: {longPath}. Win32 Error Code: {error} (0x{error:X}). Returned original path.");
            return longPath; // 返回原始路径，让外部处理或重试
        }
    }
}
