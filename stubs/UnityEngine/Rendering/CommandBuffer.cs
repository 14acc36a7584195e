// Stand-in for UnityEngine.Rendering: CommandBuffer records nothing (no renderer); Graphics.ExecuteCommandBuffer runs nothing.
namespace UnityEngine.Rendering
{
    public class CommandBuffer : System.IDisposable
    {
        public string name { get; set; } = "";
        public void SetRenderTarget(RenderTexture rt) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) { }
        public void Clear() { }
        public void Release() { }
        public void Dispose() { }
    }
}
