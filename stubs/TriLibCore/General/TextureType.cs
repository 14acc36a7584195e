// Stand-in for TriLib: the role of a texture in a material.
namespace TriLibCore.General
{
    public enum TextureType
    {
        Diffuse
    }
}
