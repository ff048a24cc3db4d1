// Engine stand-in: UnityEngine.RectTransformUtility, screen points against UI rectangles; written from its callers in src.
namespace UnityEngine
{
    /// <summary>
    /// Every canvas of the stand-in works as Screen Space - Overlay (root canvases sit on the screen in pixel units),
    /// so a screen point is the world line through (x, y) along the z axis, and the camera argument is not needed.
    /// </summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world;
            if (rect == null || !ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
            {
                return false;
            }
            Vector3 local = rect.InverseTransformPoint(world);
            Rect r = rect.rect;
            return local.x >= r.x && local.x < r.x + r.width && local.y >= r.y && local.y < r.y + r.height;
        }

        /// <summary>
        /// The world point where the screen point meets the plane of the rectangle; false when the rectangle is seen
        /// edge-on.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null)
            {
                return false;
            }
            Vector3 normal = rect.rotation * Vector3.back;
            Vector3 planePoint = rect.position;
            Vector3 direction = Vector3.forward;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, planePoint.z - 1000f);
            float facing = Vector3.Dot(normal, direction);
            if (Mathf.Abs(facing) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(normal, planePoint - origin) / facing;
            worldPoint = origin + direction * distance;
            return true;
        }
    }
}
