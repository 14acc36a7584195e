// Stand-in for UnityEngine.RectTransformUtility: screen to rect conversion with real maths. Without a camera
// the screen maps onto the root overlay canvas, whose rect covers the screen.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (cam == null)
            {
                Canvas canvas = rect.GetComponentInParent<Canvas>();
                canvas = canvas != null ? canvas.rootCanvas : null;
                if (canvas != null && canvas.transform is RectTransform root)
                {
                    Rect r = root.rect;
                    world = root.TransformPoint(new Vector3(r.xMin + screenPoint.x, r.yMin + screenPoint.y, 0f));
                }
                else
                {
                    world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                }
            }
            else
            {
                // the ray meets the rect's plane in front of the camera
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.rotation * Vector3.back;
                float denom = Vector3.Dot(ray.direction, normal);
                if (Mathf.Approximately(denom, 0f)) return false;
                float distance = Vector3.Dot(rect.position - ray.origin, normal) / denom;
                if (distance < 0f) return false;
                world = ray.GetPoint(distance);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
