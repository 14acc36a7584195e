namespace TriLibCore.Mappers
{
    using System.Collections.Generic;
    using System.IO;
    using TriLibCore.SFB;
    using TriLibCore.Utils;
    using UnityEngine;

    /// <summary>
    /// Represents a File Picker External Data implementation of a External Data Mapper.
    /// </summary>
    [CreateAssetMenu(menuName = "TriLib/Mappers/External Data/File Picker External Data Mapper")]
    public class FilePickerExternalDataMapper : ExternalDataMapper
    {
        /// <summary>
        /// Maps a given External Data mapped from the File Picker.
        /// </summary>
        /// <param name="assetLoaderContext">Asset Loader Context to be used.</param>
        /// <param name="originalFilename">Original filename to be converted.</param>
        /// <param name="finalPath">Final path for the converted Stream.</param>
        /// <returns>Converted Stream.</returns>
        public override Stream Map(AssetLoaderContext assetLoaderContext, string originalFilename, out string finalPath)
        {
            // A null or empty name maps to nothing: the stream and the path are both null.
            if (!string.IsNullOrEmpty(originalFilename))
            {
                // The picked files must be stored in the context as IList<ItemWithStream>. When
                // they are absent, only a warning is logged.
                var externalData = assetLoaderContext.CustomData.GetCustomData<IList<ItemWithStream>>();
                if (externalData != null)
                {
                    // Names are compared after GetShortFilename, Trim and ToLowerInvariant. Items
                    // without data are skipped. The first match returns its stream, with the
                    // item's full name as the path.
                    var shortExternalDataName = originalFilename.GetShortFilename().Trim().ToLowerInvariant();
                    foreach (var item in externalData)
                    {
                        if (!item.HasData)
                        {
                            continue;
                        }
                        var itemShortName = item.Name.GetShortFilename().Trim().ToLowerInvariant();
                        if (shortExternalDataName == itemShortName)
                        {
                            finalPath = item.Name;
                            return item.OpenStream();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Missing custom context data.");
                }
            }
            finalPath = null;
            return null;
        }
    }
}
