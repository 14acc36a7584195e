// Stand-in for UnityEngine.RectTransformUtility: screen/rect conversions with real maths. Without a camera
// the screen maps onto the root overlay canvas, whose rect covers the screen.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (cam == null)
            {
                Canvas canvas = rect.GetComponentInParent<Canvas>();
                canvas = canvas != null ? canvas.rootCanvas : null;
                if (canvas != null && canvas.transform is RectTransform root)
                {
                    Rect r = root.rect;
                    worldPoint = root.TransformPoint(new Vector3(r.xMin + screenPoint.x, r.yMin + screenPoint.y, 0f));
                }
                else
                {
                    worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                }
                return true;
            }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            // the ray meets the rect's plane in front of the camera
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Approximately(denom, 0f)) return false;
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (distance < 0f) return false;
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
