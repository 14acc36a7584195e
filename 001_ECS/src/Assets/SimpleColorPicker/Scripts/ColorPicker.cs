/*
 * A colour picker that holds the current hue and alpha in the H and A sliders, and saturation and
 * value in two fields, because the pad is driven from outside. Open seeds all of them from a
 * colour without a callback. OnSliderChanged rebuilds the colour from the sliders plus the stored
 * saturation and value and reports it. DrawThePad repaints Texture for the slider's hue.
 */
using System;
using UnityEngine;

namespace Assets.SimpleColorPicker.Scripts
{
    /// <summary>
    /// 取色器：色相滑条 H、透明度滑条 A，饱和度/明度面板（Texture 画出当前色相，由 ColorJoystick 拖动取值）。
    /// 每次改变都把颜色回调给 Open 的调用者。
    /// </summary>
    public class ColorPicker : MonoBehaviour
    {
        public Texture2D Texture;
        public ColorSlider H;
        public ColorSlider A;
        //代码设置滑条期间为 true，滑条回调不处理
        public bool Locked;

        private float _saturation;
        private float _value;
        private Action<Color> _selectEvent;

        public void Open(Color t_color, Action<Color> t_selectEvent)
        {
            _selectEvent = t_selectEvent;
            // Every part is set but the callback is off, so opening reports nothing until
            // something changes.
            SetColor(t_color, true, true, true, false);
        }

        public void OnSliderChanged()
        {
            Color t_color = Color.HSVToRGB(H.Value, _saturation, _value);
            t_color.a = A.Value;
            // Nothing is written back here, only reported. The pad is redrawn next because
            // SetColor redraws it only when it sets the hue.
            SetColor(t_color, false, false, false, true);
            DrawThePad();
        }

        /// <summary>
        /// 设置颜色：是否设置色相滑条、饱和度与明度、透明度滑条，是否回调
        /// </summary>
        public void SetColor(Color t_color, bool t_setHue, bool t_setSaturationAndValue, bool t_setAlpha, bool t_invoke)
        {
            Color.RGBToHSV(t_color, out float t_h, out float t_s, out float t_v);
            Locked = true;
            if (t_setHue) H.Set(t_h);
            if (t_setSaturationAndValue)
            {
                _saturation = t_s;
                _value = t_v;
            }
            if (t_setAlpha) A.Set(t_color.a);
            Locked = false;
            // The pad depends only on hue, so only a hue change repaints it.
            if (t_setHue) DrawThePad();
            if (t_invoke) _selectEvent?.Invoke(t_color);
        }

        private void DrawThePad()
        {
            if (Texture == null) return;
            Color[] t_pixels = new Color[Texture.width * Texture.height];
            for (int y = 0; y < Texture.height; y++)
            {
                for (int x = 0; x < Texture.width; x++)
                {
                    // Saturation runs left to right and value bottom to top, each from 0 up to
                    // just under 1. On a 100-pixel-wide texture, column 50 gets saturation 0.5.
                    t_pixels[y * Texture.width + x] = Color.HSVToRGB(H.Value, (float)x / Texture.width, (float)y / Texture.height);
                }
            }
            Texture.SetPixels(t_pixels);
            // Without Apply the new pixels would not reach the GPU and the pad would look
            // unchanged.
            Texture.Apply();
        }
    }
}
