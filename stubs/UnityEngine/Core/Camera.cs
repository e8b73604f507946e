// Stand-in for Unity's Camera (headless, orthographic: nothing renders; it maps screen and world points).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var b in Host.behaviours)
                    if (b is Camera c && c.enabledApplied && !c.destroyed && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// Always taken from the fixed screen size; Unity's camera aspect also follows its viewport
        /// rect.
        /// </summary>
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Always orthographic here: perspective projection and the viewport rect are ignored,
        /// unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var local = new Vector3(
                (p.x / Screen.width - 0.5f) * 2f * orthographicSize * Aspect,
                (p.y / Screen.height - 0.5f) * 2f * orthographicSize,
                p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(
                (local.x / (2f * orthographicSize * Aspect) + 0.5f) * Screen.width,
                (local.y / (2f * orthographicSize) + 0.5f) * Screen.height,
                local.z);
        }
    }
}
