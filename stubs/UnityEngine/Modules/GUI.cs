// Stand-in for Unity's GUI and Gizmos (headless: Gizmos do nothing; GUI.Button answers the host's clicks).
namespace UnityEngine
{
    public static class GUI
    {
        static Vector2 clickPoint;
        static int clickFrame = -1;

        // Host hook: during the next frame's OnGUI pass, the GUI.Button whose rect contains the point returns true.
        public static void Click(Vector2 point)
        {
            clickPoint = point;
            clickFrame = Time.frameCount + 1;
        }

        public static bool Button(Rect position, string text)
        {
            if (clickFrame != Time.frameCount || !position.Contains(clickPoint)) return false;
            clickFrame = -1;
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
