// Stand-in for UnityEngine.RectTransformUtility (engine UI helpers): screen point to rectangle space, members the game calls only.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// Meets the rectangle's plane with the ray through the screen point (straight into the screen when
        /// cam is null, as for an overlay canvas) and gives the point in the rectangle's local space.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 position = rect.position;
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, position.z - 1f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            if (!new Plane(rect.rotation * Vector3.back, position).Raycast(ray, out float enter))
            {
                return false;
            }

            Vector3 local = Quaternion.Inverse(rect.rotation) * (ray.GetPoint(enter) - position);
            Vector3 scale = rect.lossyScale;
            localPoint = new Vector2(local.x / scale.x, local.y / scale.y);
            return true;
        }
    }
}
