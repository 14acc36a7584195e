// Stand-in for TriLib: a texture a model refers to.
namespace TriLibCore.Interfaces
{
    public interface ITexture
    {
        string Filename { get; }
    }
}
