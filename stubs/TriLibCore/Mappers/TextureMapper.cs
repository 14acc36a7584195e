// Stand-in for TriLib: base of the assets that find the stream of a model's texture.
using UnityEngine;

namespace TriLibCore.Mappers
{
    public abstract class TextureMapper : ScriptableObject
    {
        public abstract void Map(TextureLoadingContext textureLoadingContext);
    }
}
