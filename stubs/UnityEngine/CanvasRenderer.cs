// Stand-in for UnityEngine.CanvasRenderer: keeps the colour, alpha and the last mesh a Graphic built.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        Mesh m_Mesh;

        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public int materialCount { get; set; }

        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) => m_Color.a = alpha;
        public float GetAlpha() => m_Color.a;
        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
        public Mesh GetMesh() => m_Mesh;
        public void Clear() => m_Mesh = null;
    }
}
