// Stand-in for the engine's CanvasGroup, ICanvasRaycastFilter and RectTransformUtility (written from the game's calls; real plane math).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        // Without a camera (an overlay canvas) screen pixels are world units; with one, the camera's ray is used.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f), dir = new Vector3(0f, 0f, 1f);
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
                origin = ray.origin;
                dir = ray.direction;
            }
            Vector3 n = rect.rotation * new Vector3(0f, 0f, -1f);
            Vector3 p = rect.position;
            float denom = dir.x * n.x + dir.y * n.y + dir.z * n.z;
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = ((p.x - origin.x) * n.x + (p.y - origin.y) * n.y + (p.z - origin.z) * n.z) / denom;
            Vector3 local = rect.InverseTransformPoint(new Vector3(origin.x + dir.x * t, origin.y + dir.y * t, origin.z + dir.z * t));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
