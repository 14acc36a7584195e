// Stand-in for UnityEngine.Space: the frame a Transform operation is given in.
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
}
