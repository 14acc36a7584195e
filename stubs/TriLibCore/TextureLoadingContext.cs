// Stand-in for TriLib: the texture a texture mapper is asked to find a stream for.
using System.IO;
using TriLibCore.General;
using TriLibCore.Interfaces;

namespace TriLibCore
{
    public class TextureLoadingContext
    {
        public AssetLoaderContext Context;

        public ITexture Texture;

        public TextureType TextureType;

        /// <summary>The texture data the mapper found.</summary>
        public Stream Stream;
    }
}
