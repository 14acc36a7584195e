/*
 * Finds a model's texture inside the zip it was loaded from. Entry names and the texture filename
 * are compared after GetShortFilename, Trim and ToLowerInvariant. If no entry matches exactly, a
 * diffuse texture can fall back to a texture-type entry whose name without extension equals that
 * of the model's own entry.
 */
namespace TriLibCore.Mappers
{
    using System;
    using ICSharpCode.SharpZipLib.Zip;
    using TriLibCore.General;
    using TriLibCore.Utils;
    using UnityEngine;

    /// <summary>
    /// Represents a Zip File implementation of a Texture Mapper.
    /// </summary>
    [CreateAssetMenu(menuName = "TriLib/Mappers/Texture/Zip File Texture Mapper")]
    public class ZipFileTextureMapper : TextureMapper
    {
        /// <summary>
        /// Maps a given texture mapped from the zip file.
        /// </summary>
        /// <param name="textureLoadingContext">The context with the data associated to the texture.</param>
        public override void Map(TextureLoadingContext textureLoadingContext)
        {
            var zipLoadCustomContextData = textureLoadingContext.Context.CustomData.GetCustomData<ZipLoadCustomContextData>();
            if (zipLoadCustomContextData == null)
            {
                // Loads that did not come from a zip are left alone.
                return;
            }
            var zipFile = zipLoadCustomContextData.ZipFile;
            if (zipFile == null)
            {
                // Zip context data without an open archive is treated as an error, not skipped.
                throw new Exception("Zip file instance is null.");
            }
            if (string.IsNullOrWhiteSpace(textureLoadingContext.Texture.Filename))
            {
                if (textureLoadingContext.Context.Options.ShowLoadingWarnings)
                {
                    Debug.LogWarning("Texture name is null.");
                }
                return;
            }
            // The model entry's name without extension is what the fallback compares against.
            var modelFilenameSlot = zipLoadCustomContextData.ZipEntry.Name.GetFilenameWithoutExtension().Trim().ToLowerInvariant();
            var textureFilename = textureLoadingContext.Texture.Filename.GetShortFilename().Trim().ToLowerInvariant();
            // An exact file name match is used at once. Otherwise the last base-name match in
            // archive order is the one kept.
            ZipEntry baseNameEntry = null;
            foreach (ZipEntry entry in zipFile)
            {
                if (!entry.IsFile)
                {
                    continue;
                }
                var entryTextureName = entry.Name.GetShortFilename().Trim().ToLowerInvariant();
                var entryTextureNameWithoutExtension = entry.Name.GetFilenameWithoutExtension().Trim().ToLowerInvariant();
                if (textureFilename == entryTextureName)
                {
                    textureLoadingContext.Stream = AssetLoaderZip.ZipFileEntryToStream(out var _, entry, zipFile);
                    return;
                }
                // With model entry "chair.fbx" and a missing "wood.png", a texture entry
                // "chair.jpg" gives "chair", which equals the slot and becomes the fallback for a
                // diffuse texture.
                if (entryTextureName.IsValidTextureFileType() && textureLoadingContext.TextureType == TextureType.Diffuse && modelFilenameSlot == entryTextureNameWithoutExtension)
                {
                    baseNameEntry = entry;
                }
            }
            if (baseNameEntry != null)
            {
                textureLoadingContext.Stream = AssetLoaderZip.ZipFileEntryToStream(out var _, baseNameEntry, zipFile);
            }
        }
    }
}
