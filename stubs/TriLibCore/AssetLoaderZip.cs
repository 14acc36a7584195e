// Stand-in for TriLib: reads zip archive entries for the mappers.
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace TriLibCore
{
    public static class AssetLoaderZip
    {
        /// <summary>The entry's bytes in a memory stream at position 0, and the entry's extension.</summary>
        public static Stream ZipFileEntryToStream(out string fileExtension, ZipEntry zipEntry, ZipFile zipFile)
        {
            fileExtension = Path.GetExtension(zipEntry.Name);
            var memoryStream = new MemoryStream();
            using (var entryStream = zipFile.GetInputStream(zipEntry))
            {
                entryStream.CopyTo(memoryStream);
            }
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
