/*
 * Read-only row with a title on this object and a value text on child 0; both are sized at
 * initialize and set from string values.
 */
using TMPro;
using UnityEngine;

namespace EditorMode.UI.RightTools
{
    public class SimpleTitleText_UIEditorItem : Base_UIEditorItem
    {
        private TextMeshProUGUI _titleText;

        private TextMeshProUGUI _text;

        public override void OnInitializedUI(RightToolBarControl t)
        {
            _ItemType = RightToolBarControl._UIEditorItemType.titleText;

            base.OnInitializedUI(t);

            _titleText = transform.GetComponent<TextMeshProUGUI>();
            _titleText.fontSize = 17.0f;

            _text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            _text.fontSize = 15.0f;
        }

        public override float SetPosOfTheUIItem(float t_toTopSide)
        {
            // The title sits at x 40, centered in the 30-high row; there is no editing state to
            // reset here.
            _titleText.rectTransform.anchoredPosition = new Vector2(40.0f, t_toTopSide - _selfHight * 0.5f);

            return base.SetPosOfTheUIItem(t_toTopSide);
        }

        public override void SetTheValueOfUIItem(params string[] t_values)
        {
            base.SetTheValueOfUIItem(t_values);

            _titleText.text = t_values[0];

            // Needs at least two values: the title, then the value text.
            _text.text = t_values[1];
        }

        public override void SetTheValueOfUIItem(int t_index, params string[] t_values)
        {
            // Index 0 sets the title; every other index sets the value text.
            switch (t_index)
            {
                case 0:
                    _titleText.text = t_values[0];
                    break;
                default:
                    _text.text = t_values[0];
                    break;
            }
        }
    }
}
