// Stand-in for UnityEngine: Graphics; there is no renderer, so blits and command buffers draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void ExecuteCommandBuffer(CommandBuffer buffer) { }
    }
}
