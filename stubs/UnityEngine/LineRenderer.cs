// Stand-in for UnityEngine: LineRenderer keeps its points and widths; nothing is drawn.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }
}
