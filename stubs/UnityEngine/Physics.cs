// Stand-in for the Unity engine, written for this project: 2D colliders, trigger contacts and the point raycast.
// The rule for who meets: pointer picking and raycasts see non-trigger colliders only; trigger messages pass
// between two trigger colliders of which one is under a Rigidbody2D and the other is not. Colliders are
// axis-aligned boxes in world space.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 Size => Vector2.zero;

        internal (Vector3 min, Vector3 max) Rect()
        {
            var scale = transform.lossyScale;
            var centre = transform.position + Vector3.Scale(scale, new Vector3(offset.x, offset.y, 0));
            var half = Vector3.Scale(scale, new Vector3(Size.x, Size.y, 0)) * 0.5f;
            return (centre - half, centre + half);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);
        internal override Vector2 Size => size;
    }

    public class Rigidbody2D : Component
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _contacts = new();

        // The scripts cast with a zero direction: the collider under the origin answers.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => new() { collider = ColliderAt(origin) };

        internal static Collider2D ColliderAt(Vector2 point) => Engine.Active<Collider2D>().FirstOrDefault(c =>
        {
            var (min, max) = c.Rect();
            return !c.isTrigger && min.x <= point.x && point.x <= max.x && min.y <= point.y && point.y <= max.y;
        });

        internal static void EndContacts() => _contacts.Clear();

        // Exits are sent before enters, and a collider that is no longer active ends its contacts.
        internal static void Simulate()
        {
            var rects = Engine.Active<Collider2D>().Where(c => c.isTrigger).ToDictionary(c => c, c => c.Rect());
            var bodies = rects.Keys.Where(HasBody).ToList();
            var others = rects.Keys.Except(bodies).ToList();
            var contacts = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in bodies)
                foreach (var other in others)
                {
                    var (a, b) = (rects[body], rects[other]);
                    if (a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y) contacts.Add((body, other));
                }
            foreach (var (body, other) in _contacts.Except(contacts)) Send("OnTriggerExit2D", body, other);
            foreach (var (body, other) in contacts.Except(_contacts)) Send("OnTriggerEnter2D", body, other);
            _contacts = contacts;
        }

        private static void Send(string message, Collider2D a, Collider2D b)
        {
            Engine.Send(a.gameObject, message, b);
            Engine.Send(b.gameObject, message, a);
        }

        private static bool HasBody(Collider2D collider)
        {
            for (var t = collider.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody2D>() != null) return true;
            return false;
        }
    }
}
