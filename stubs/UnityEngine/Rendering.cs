// Stand-in for the Unity engine, written for this project: the camera, the screen and sprites. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.Active<Camera>().FirstOrDefault();

        // Orthographic: the screen's centre lies at the camera's position, and its height spans twice orthographicSize.
        private float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            var centre = transform.position;
            return new Vector3(centre.x + (point.x - Screen.width / 2f) * UnitsPerPixel,
                centre.y + (point.y - Screen.height / 2f) * UnitsPerPixel, centre.z + point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            var centre = transform.position;
            return new Vector3((point.x - centre.x) / UnitsPerPixel + Screen.width / 2f,
                (point.y - centre.y) / UnitsPerPixel + Screen.height / 2f, point.z - centre.z);
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public class SpriteRenderer : Component
    {
        public Color color = new(1, 1, 1, 1);

        // The placeholder sprite is a blank square one unit wide.
        public Bounds bounds => new(transform.position, transform.lossyScale);
    }
}
