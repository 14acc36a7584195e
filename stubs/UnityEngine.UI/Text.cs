// Stand-in for UnityEngine.UI.Text (the legacy text): the string and size kept; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set { value ??= string.Empty; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); }
        }

        public int fontSize { get; set; } = 14;
        public bool supportRichText { get; set; } = true;
    }
}
