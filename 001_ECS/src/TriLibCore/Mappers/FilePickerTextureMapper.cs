/*
 * Looks up a texture among the files chosen in a file picker, which the loader context carries as
 * a list of ItemWithStream. The texture's filename and each item's name both go through
 * GetShortFilename, Trim and ToLowerInvariant, so "Wood.PNG " and "wood.png" match. Items without
 * data are skipped.
 */
namespace TriLibCore.Mappers
{
    using System.Collections.Generic;
    using TriLibCore.SFB;
    using TriLibCore.Utils;
    using UnityEngine;

    /// <summary>
    /// Represents a File Picker implementation of a Texture Mapper.
    /// </summary>
    [CreateAssetMenu(menuName = "TriLib/Mappers/Texture/File Picker Texture Mapper")]
    public class FilePickerTextureMapper : TextureMapper
    {
        /// <summary>
        /// Maps a given texture mapped from a File Picker.
        /// </summary>
        /// <param name="textureLoadingContext">The context that owns the texture.</param>
        public override void Map(TextureLoadingContext textureLoadingContext)
        {
            if (string.IsNullOrEmpty(textureLoadingContext.Texture.Filename))
            {
                // A texture without a filename is left unchanged.
                return;
            }
            var texturesFilesNames = textureLoadingContext.Context.CustomData.GetCustomData<IList<ItemWithStream>>();
            if (texturesFilesNames != null)
            {
                var texturesFilesShortNames = textureLoadingContext.Texture.Filename.GetShortFilename().Trim().ToLowerInvariant();
                // The loop does not stop at a match, so a later matching item replaces the stream
                // set by an earlier one.
                foreach (var texturesFilesName in texturesFilesNames)
                {
                    if (!texturesFilesName.HasData)
                    {
                        continue;
                    }
                    var textureFileName = texturesFilesName.Name.GetShortFilename().Trim().ToLowerInvariant();
                    if (texturesFilesShortNames == textureFileName)
                    {
                        textureLoadingContext.Stream = texturesFilesName.OpenStream();
                    }
                }
            }
            else
            {
                // Without the list, the texture's stream is left unchanged.
                Debug.LogWarning("Missing custom context data.");
            }
        }
    }
}
