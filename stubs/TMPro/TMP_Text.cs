// Stand-in for TMPro.TMP_Text: the text and its settings kept; nothing is drawn. The preferred size is estimated
// from the characters and the font size (half an em for narrow characters, one em for wide ones such as CJK,
// rich-text tags not counted, 1.2 em a line).
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_Tags = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set { value ??= string.Empty; if (m_text == value) return; m_text = value; SetVerticesDirty(); }
        }

        public void SetText(string sourceText) => text = sourceText;

        public float fontSize { get => m_fontSize; set { m_fontSize = value; SetVerticesDirty(); } }
        public TMP_FontAsset font { get; set; }
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get; set; } = true;
        public bool enableAutoSizing { get; set; }
        public TextOverflowModes overflowMode { get; set; } = TextOverflowModes.Overflow;
        public bool richText { get; set; } = true;
        public Vector4 margin { get; set; }

        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        string[] Lines() => (richText ? s_Tags.Replace(m_text, "") : m_text).Split('\n');

        static float CharWidth(char c, float size) => c >= 0x2E80 ? size : size * 0.5f;

        static float LineWidth(string line, float size)
        {
            float w = 0f;
            foreach (char c in line) w += CharWidth(c, size);
            return w;
        }

        // The widest line, unwrapped, plus the margins.
        public float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (var line in Lines()) w = Mathf.Max(w, LineWidth(line, m_fontSize));
                return w + margin.x + margin.z;
            }
        }

        // The lines, wrapped at the rect's width when word wrapping is on, plus the margins.
        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width - margin.x - margin.z : 0f;
                int count = 0;
                foreach (var line in Lines())
                {
                    int n = 1;
                    if (enableWordWrapping && width > 0f)
                    {
                        float x = 0f;
                        foreach (char c in line)
                        {
                            float cw = CharWidth(c, m_fontSize);
                            if (x > 0f && x + cw > width) { n++; x = 0f; }
                            x += cw;
                        }
                    }
                    count += n;
                }
                return count * m_fontSize * 1.2f + margin.y + margin.w;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
