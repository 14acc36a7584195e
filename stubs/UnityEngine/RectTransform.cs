// Stand-in for UnityEngine.RectTransform: anchors, pivot and size kept; anchoredPosition and rect worked out
// from the local position and the parent's rect as Unity does. Nothing is laid out or drawn.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        // The parent's rect in the parent's space: a root canvas (not world space) covers the screen,
        // a parent without a RectTransform gives an empty rect.
        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        Vector2 ParentSize => ParentRect.size;

        bool IsScreenRoot
        {
            get
            {
                if (parent is RectTransform) return false;
                var canvas = GetComponent<Canvas>();
                return canvas != null && canvas.renderMode != RenderMode.WorldSpace;
            }
        }

        // Where the pivot sits, in the parent's space, when anchoredPosition is zero.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(
                    pr.xMin + pr.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    pr.yMin + pr.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = IsScreenRoot
                    ? new Vector2(Screen.width, Screen.height)
                    : Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference; }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); Vector3 lp = localPosition; localPosition = new Vector3(lp.x, lp.y, value.z); }
        }

        // Anchors, pivot and size keep the anchored position, as in Unity.
        public Vector2 anchorMin { get => m_AnchorMin; set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => m_AnchorMax; set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get => m_Pivot; set { Vector2 a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            sd[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Vector2 a = anchoredPosition;
            Vector2 min = m_AnchorMin, max = m_AnchorMax, sd = m_SizeDelta;
            min[i] = anchor; max[i] = anchor; sd[i] = size;
            m_AnchorMin = min; m_AnchorMax = max; m_SizeDelta = sd;
            a[i] = end ? -inset - size * (1f - m_Pivot[i]) : inset + size * m_Pivot[i];
            anchoredPosition = a;
        }
    }
}
