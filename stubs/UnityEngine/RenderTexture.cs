// Stand-in for UnityEngine: RenderTexture, a blank render target (nothing is rendered into it).
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }

    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat = RenderTextureFormat.Default, int depthBufferBits = 0)
        {
            this.width = width; this.height = height; this.colorFormat = colorFormat; this.depthBufferBits = depthBufferBits; msaaSamples = 1;
        }
        public int width { get; set; }
        public int height { get; set; }
        public RenderTextureFormat colorFormat { get; set; }
        public int depthBufferBits { get; set; }
        public int msaaSamples { get; set; }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() : this(256, 256, 0) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
            : this(new RenderTextureDescriptor(width, height, format, depth)) { }
        public RenderTexture(RenderTextureDescriptor desc)
        {
            m_Width = desc.width; m_Height = desc.height;
            format = desc.colorFormat; depth = desc.depthBufferBits; antiAliasing = System.Math.Max(desc.msaaSamples, 1);
        }

        /// <summary>The render target that ReadPixels reads from (null: the screen).</summary>
        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTextureDescriptor descriptor => new RenderTextureDescriptor(m_Width, m_Height, format, depth) { msaaSamples = antiAliasing };

        /// <summary>
        /// Allocates nothing and always returns true, and Release frees nothing; Unity's Create
        /// makes the GPU texture and Release frees it.
        /// </summary>
        public bool Create() => true;
        public void Release() { }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
            => GetTemporary(new RenderTextureDescriptor(width, height, format, depthBuffer));

        /// <summary>
        /// Each call makes a new texture; Unity hands out pooled textures, and ReleaseTemporary
        /// gives them back for reuse.
        /// </summary>
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            var rt = new RenderTexture(desc) { name = "TempBuffer" };
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            temp.Release();
        }
    }
}
