// A stand-in for the Unity engine (see the README): colliders as axis-aligned boxes (rotation is
// not applied), raycasts, trigger messages and a navigation agent that walks straight.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Vector3 center3 => transform.position;
        internal virtual Vector3 half => new Vector3(0.5f, 0.5f, 0.5f);
        internal bool live => enabled && !dead && gameObject.activeInHierarchy;

        internal bool Contains(Vector3 p)
        {
            Vector3 d = p - center3, h = half;
            return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y && Math.Abs(d.z) <= h.z;
        }

        internal bool Overlaps(Collider o)
        {
            Vector3 d = o.center3 - center3, h = half + o.half;
            const float skin = 0.001f;
            return Math.Abs(d.x) < h.x - skin && Math.Abs(d.y) < h.y - skin && Math.Abs(d.z) < h.z - skin;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 center3 => transform.position + center;
        internal override Vector3 half => size / 2;
    }

    public class CharacterController : Collider
    {
        public float height = 2, radius = 0.5f;
        public bool isGrounded;
        internal override Vector3 half => new Vector3(radius, height / 2, radius);

        /// <summary>Moves one axis at a time; an axis that would run into a solid collider stays.</summary>
        public void Move(Vector3 motion)
        {
            // Unity's Move slides the capsule along whatever it hits and returns CollisionFlags.
            // This stub returns nothing and cancels a blocked axis's whole step.
            isGrounded = false;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 step = new Vector3(axis == 0 ? motion.x : 0, axis == 1 ? motion.y : 0, axis == 2 ? motion.z : 0);
                transform.position += step;
                if (Physics.Colliders().Any(c => !c.isTrigger && c.gameObject != gameObject && Overlaps(c)))
                {
                    transform.position -= step;
                    if (axis == 1 && motion.y < 0) isGrounded = true;
                }
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(CharacterController, Collider)> contacts = new HashSet<(CharacterController, Collider)>();

        internal static List<Collider> Colliders() =>
            Host.Active().SelectMany(g => g.components).OfType<Collider>().Where(c => c.live).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit);

        /// <summary>The nearest hit; layer 2 and colliders the ray starts inside are passed over.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            direction.Normalize();
            foreach (Collider c in Colliders())
            {
                if (c.gameObject.layer == 2 || c.Contains(origin)) continue;
                float near = 0, far = maxDistance;
                Vector3 lo = c.center3 - c.half, hi = c.center3 + c.half;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    float o = a == 0 ? origin.x : a == 1 ? origin.y : origin.z;
                    float d = a == 0 ? direction.x : a == 1 ? direction.y : direction.z;
                    float l = a == 0 ? lo.x : a == 1 ? lo.y : lo.z, h = a == 0 ? hi.x : a == 1 ? hi.y : hi.z;
                    if (Math.Abs(d) < 1e-8f) { miss = o < l || o > h; continue; }
                    float t1 = (l - o) / d, t2 = (h - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss && near < hit.distance)
                    hit = new RaycastHit { point = origin + direction * near, distance = near, collider = c };
            }
            return hit.collider != null;
        }

        /// <summary>Sends OnTriggerEnter, OnTriggerStay and OnTriggerExit to both objects.</summary>
        internal static void Triggers()
        {
            List<Collider> all = Colliders();
            // Only pairs of a CharacterController and a trigger get messages here, whereas Unity
            // also sends trigger messages for Rigidbody colliders.
            HashSet<(CharacterController, Collider)> now = new HashSet<(CharacterController, Collider)>(
                from cc in all.OfType<CharacterController>()
                from t in all where t.isTrigger && t.gameObject != cc.gameObject && cc.Overlaps(t)
                select (cc, t));
            foreach (var (cc, t) in now)
                Notify(cc, t, contacts.Contains((cc, t)) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var (cc, t) in contacts.Where(p => !now.Contains(p)).ToList())
                Notify(cc, t, "OnTriggerExit");
            contacts = now;
        }

        static void Notify(CharacterController cc, Collider t, string message)
        {
            foreach (Component c in cc.gameObject.components.ToList()) Host.Invoke(c, message, t);
            foreach (Component c in t.gameObject.components.ToList()) Host.Invoke(c, message, cc);
        }
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>
        /// Unity searches the baked NavMesh and returns false when no path exists. This stub always
        /// returns true with the straight segment as its two corners and ignores areaMask.
        /// </summary>
        public static bool CalculatePath(Vector3 from, Vector3 to, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { from, to };
            return true;
        }
    }

    /// <summary>Walks straight to its destination on x and z, facing where it walks.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity;
        public NavMeshPath path = new NavMeshPath();
        bool moving;
        Vector3 destination;

        /// <summary>
        /// Always returns true here. The agent has none of Unity's acceleration, stopping distance
        /// or obstacle avoidance.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            moving = true;
            path = new NavMeshPath();
            NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, path);
            return true;
        }

        void Update()
        {
            if (!moving) return;
            Vector3 to = new Vector3(destination.x, transform.position.y, destination.z) - transform.position;
            float step = speed * Time.deltaTime;
            if (to.magnitude <= step)
            {
                transform.position += to;
                velocity = Vector3.zero;
                moving = false;
                path.corners = new Vector3[0];
                return;
            }
            transform.rotation = Quaternion.LookRotation(to);
            velocity = to.normalized * speed;
            transform.position += to.normalized * step;
            path.corners[0] = transform.position;
        }
    }
}
