/*
 * Pairs a 0–1 Slider with a text field that shows the same value scaled to 0–MaxValue, and keeps
 * the two in sync in both directions. Set writes both from code. The two OnValueChanged overloads
 * handle slider moves and typed text, then notify the ColorPicker, and both do nothing while the
 * picker is Locked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleColorPicker.Scripts
{
    public class ColorSlider : MonoBehaviour
    {
        public int MaxValue;

        public Slider Slider;
        public TMP_InputField InputField;

        public ColorPicker ColorPicker;

        public float Value
        {
            get { return Slider.value; }
        }

        public void Set(float value)
        {
            Slider.value = value;

            if (InputField)
            {
                // The field shows the scaled integer: with MaxValue 255, a value of 0.2 is shown
                // as 51.
                InputField.text = Mathf.RoundToInt(value * MaxValue).ToString();
            }
        }

        public void OnValueChanged(float value)
        {
            // While Locked, the text is not rewritten and OnSliderChanged is not called.
            if (ColorPicker.Locked)
            {
                return;
            }

            InputField.text = Mathf.RoundToInt(value * MaxValue).ToString();

            ColorPicker.OnSliderChanged();
        }

        public void OnValueChanged(string value)
        {
            if (ColorPicker.Locked)
            {
                return;
            }

            // Minus signs are removed, so the number can't be negative. An empty result clears the
            // field and leaves the slider as it is.
            value = value.Replace("-", "");

            if (value == "")
            {
                InputField.text = "";
                return;
            }

            // Typed numbers are capped at MaxValue: "300" with MaxValue 255 becomes 255 and moves
            // the slider to 1.
            var size = Mathf.Min(int.Parse(value), MaxValue);
            
            InputField.text = size.ToString();
            Slider.value = (float)size / MaxValue;

            ColorPicker.OnSliderChanged();
        }
    }
}
