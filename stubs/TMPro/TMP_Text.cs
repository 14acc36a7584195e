// Stand-in for TMPro.TMP_Text: the text and its size kept; nothing is drawn. The preferred width is estimated
// from the characters and the font size: half an em for narrow characters, one em for wide ones such as CJK,
// rich-text tags not counted.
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

        public virtual string text { get => m_text; set => m_text = value ?? string.Empty; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public bool enableWordWrapping { get; set; } = true;

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        // The widest line, unwrapped.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (var line in s_Tags.Replace(m_text, "").Split('\n'))
                {
                    float w = 0f;
                    foreach (char c in line) w += c >= 0x2E80 ? m_fontSize : m_fontSize * 0.5f;
                    widest = Mathf.Max(widest, w);
                }
                return widest;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
