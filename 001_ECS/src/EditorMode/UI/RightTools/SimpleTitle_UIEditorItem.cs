/*
 * Header row holding a single title text at font size 20, centered at x 100; both setters write
 * the title and can override the font size.
 */
using TMPro;
using UnityEngine;

namespace EditorMode.UI.RightTools
{
    public class SimpleTitle_UIEditorItem : Base_UIEditorItem
    {
        private TextMeshProUGUI _titleText;

        public override void OnInitializedUI(RightToolBarControl t)
        {
            _ItemType = RightToolBarControl._UIEditorItemType.title;

            base.OnInitializedUI(t);

            _titleText = transform.GetComponent<TextMeshProUGUI>();
            _titleText.fontSize = 20.0f;
        }

        public override float SetPosOfTheUIItem(float t_toTopSide)
        {
            _titleText.rectTransform.anchoredPosition = new Vector2(100.0f, t_toTopSide - _selfHight * 0.5f);

            return base.SetPosOfTheUIItem(t_toTopSide);
        }

        public override void SetTheValueOfUIItem(params string[] t_values)
        {
            base.SetTheValueOfUIItem(t_values);

            _titleText.text = t_values[0];

            if (t_values.Length > 1)
            {
                // An optional second value is parsed as the font size; text that float.Parse
                // cannot read throws.
                _titleText.fontSize = float.Parse(t_values[1]);
            }
        }

        public override void SetTheValueOfUIItem(int t_index, params string[] t_values)
        {
            // The index is ignored, so this behaves like the full setter.
            _titleText.text = t_values[0];

            if (t_values.Length > 1)
            {
                _titleText.fontSize = float.Parse(t_values[1]);
            }
        }
    }
}
