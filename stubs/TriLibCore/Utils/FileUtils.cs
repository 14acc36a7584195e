// Stand-in for TriLib: file-name helpers.
using System;
using System.Collections.Generic;

namespace TriLibCore.Utils
{
    public static class FileUtils
    {
        private static readonly HashSet<string> TextureExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".png", ".jpg", ".jpeg", ".bmp", ".tga", ".tif", ".tiff", ".gif", ".psd", ".exr", ".hdr", ".dds"
        };

        /// <summary>The name after the last '/' or '\'.</summary>
        public static string GetShortFilename(this string path)
        {
            if (path == null) return null;
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        /// <summary>The short name without its extension.</summary>
        public static string GetFilenameWithoutExtension(this string path)
        {
            var shortName = path.GetShortFilename();
            if (shortName == null) return null;
            var dot = shortName.LastIndexOf('.');
            return dot < 0 ? shortName : shortName.Substring(0, dot);
        }

        /// <summary>Whether the file name ends in an image extension.</summary>
        public static bool IsValidTextureFileType(this string filename)
        {
            if (filename == null) return false;
            var dot = filename.LastIndexOf('.');
            return dot >= 0 && TextureExtensions.Contains(filename.Substring(dot));
        }
    }
}
