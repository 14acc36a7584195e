namespace TriLibCore.Mappers
{
    using System;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;
    using TriLibCore.Utils;
    using UnityEngine;

    /// <summary>
    /// Represents a Zip File External Data implementation of a External Data Mapper.
    /// </summary>
    [CreateAssetMenu(menuName = "TriLib/Mappers/External Data/Zip File External Data Mapper")]
    public class ZipFileExternalDataMapper : ExternalDataMapper
    {
        /// <summary>
        /// Maps a given External Data mapped from the Zip File.
        /// </summary>
        /// <param name="assetLoaderContext">Asset Loader Context to be used.</param>
        /// <param name="originalFilename">Original filename to be converted.</param>
        /// <param name="finalPath">Final path for the converted Stream.</param>
        /// <returns>Converted Stream.</returns>
        public override Stream Map(AssetLoaderContext assetLoaderContext, string originalFilename, out string finalPath)
        {
            // Without zip context data this mapper returns a null stream and a null path instead
            // of throwing.
            var zipLoadCustomContextData = assetLoaderContext.CustomData.GetCustomData<ZipLoadCustomContextData>();
            if (zipLoadCustomContextData == null)
            {
                finalPath = null;
                return null;
            }
            // Context data that holds no archive is treated as an error, unlike missing context
            // data.
            var zipFile = zipLoadCustomContextData.ZipFile;
            if (zipFile == null)
            {
                throw new Exception("Zip file instance is null.");
            }
            // Names are compared after GetShortFilename, Trim and ToLowerInvariant, so case and
            // surrounding spaces don't matter. Directory entries are skipped, and the first
            // matching entry wins.
            var externalData = originalFilename.GetShortFilename().Trim().ToLowerInvariant();
            foreach (ZipEntry entry in zipFile)
            {
                if (!entry.IsFile)
                {
                    continue;
                }
                var entryExternalDataName = entry.Name.GetShortFilename().Trim().ToLowerInvariant();
                if (externalData == entryExternalDataName)
                {
                    // The path handed back is the archive's name, not the entry's name.
                    finalPath = zipFile.Name;
                    return AssetLoaderZip.ZipFileEntryToStream(out var _, entry, zipFile);
                }
            }
            finalPath = null;
            return null;
        }
    }
}
