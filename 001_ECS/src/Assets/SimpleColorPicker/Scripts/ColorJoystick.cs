/*
 * Moves a drag handle inside a saturation/value area and turns the handle's position into a picker
 * color. On each drag, OnDrag converts the screen point into the area's local space and clamps it
 * to the area's rect. It then moves the handle there and builds an HSV color whose hue and alpha
 * come from the picker's H and A sliders. The canvas used to pick a camera is fetched lazily
 * through the UISystem reached from the architecture that GetArchitecture returns.
 */
using SyvoZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.SimpleColorPicker.Scripts
{
    public class ColorJoystick : MonoBehaviour, IDragHandler, IController
    {
        /// <summary>
        /// Cached canvas, filled on the first read of Canvas and reused afterwards.
        /// </summary>
        private Canvas mCanvas;

        public Canvas Canvas
        {
            get
            {
                // Unity's implicit bool check also treats a destroyed canvas as missing, so the
                // canvas is fetched again from the UI root.
                if (!mCanvas)
                {
                    mCanvas = this.GetSystem<UISystem>().UiRoot.GetComponent<Canvas>();
                }

                return mCanvas;
            }    
        }

        public Image Center;
        public RectTransform RectTransform;
        public ColorPicker ColorPicker;


        public void OnDrag(PointerEventData eventData)
        {
            // A screen-space overlay canvas needs a null camera for this conversion, and other
            // render modes use the main camera. If the point cannot be mapped onto the rectangle's
            // plane, the drag is ignored.
            if (
                !RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    RectTransform, 
                    eventData.position, 
                    this.Canvas.renderMode == RenderMode.ScreenSpaceOverlay
                        ? null
                        : Camera.main,
                    out var localMousePosition))
            {
                return;
            }

            // These four lines clamp the point into the rect, so the handle stays inside the area
            // even when the pointer leaves it.
            localMousePosition.x = Mathf.Max(localMousePosition.x, RectTransform.rect.min.x);
            localMousePosition.y = Mathf.Max(localMousePosition.y, RectTransform.rect.min.y);
            localMousePosition.x = Mathf.Min(localMousePosition.x, RectTransform.rect.max.x);
            localMousePosition.y = Mathf.Min(localMousePosition.y, RectTransform.rect.max.y);

            transform.localPosition = localMousePosition;

            var texture = ColorPicker.Texture;

            // Multiplying by the texture size here and dividing by it again below cancels out.
            // Saturation is local x over rect width and value is local y over rect height, so x =
            // 50 in a 200-wide rect gives saturation 0.25.
            var x = localMousePosition.x / RectTransform.rect.width * texture.width;
            var y = localMousePosition.y / RectTransform.rect.height * texture.height;

            var color = Color.HSVToRGB(ColorPicker.H.Value, x / texture.width, y / texture.height);
            // Alpha is taken from the A slider because HSVToRGB returns an opaque color.
            color.a = ColorPicker.A.Value;
            ColorPicker.SetColor(color, false, true, true, true);
        }

        public IArchitecture GetArchitecture()
        {
            return UIArch.Interface;
        }
    }
}
