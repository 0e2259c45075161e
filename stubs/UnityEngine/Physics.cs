// Stand-in for the Unity engine: rigidbodies, sphere colliders, contacts and their messages, and
// the sphere and ray queries.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }

    public class Rigidbody : Component
    {
        internal Vector3 force;

        public Vector3 velocity { get; set; }

        [field: SerializeField] public bool freezeRotation { get; set; }

        [field: SerializeField] public bool isKinematic { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force) => this.force += force;

        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));

        public void AddRelativeForce(Vector3 force) => AddForce(Quaternion.Rotate(transform.rotation, force));

        public void AddRelativeForce(float x, float y, float z) => AddRelativeForce(new Vector3(x, y, z));

        // Pushes away from the centre, less with distance, nothing past the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = position - explosionPosition;
            if (explosionRadius > 0 && away.magnitude > explosionRadius) return;
            float falloff = explosionRadius > 0 ? 1 - away.magnitude / explosionRadius : 1;
            AddForce(away.normalized * explosionForce * falloff);
        }

        public void WakeUp()
        {
        }

        internal bool Dynamic => !isKinematic;
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool isTrigger { get; set; }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }

        internal Vector3 center => transform.position;

        internal virtual float worldRadius => 0;
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override float worldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; }

        internal Collision(Collider other)
        {
            gameObject = other.attachedRigidbody?.gameObject ?? other.gameObject;
        }
    }

    /// <summary>
    /// Only distance and point are filled in this stub, unlike Unity, whose hit also gives the
    /// collider, normal and transform.
    /// </summary>
    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        // Bodies this close still touch, so a body resting on another keeps its contact.
        const float contactOffset = 0.01f;

        static List<Collider> Colliders() =>
            Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().ToList();

        static bool Touches(Collider c, Vector3 position, float radius) =>
            Vector3.Distance(c.center, position) < c.worldRadius + radius;

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Colliders().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Touches(c, position, radius));

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders().Where(c => Touches(c, position, radius)).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, Mathf.Infinity);

        // The nearest sphere the ray enters; a ray that starts inside a collider doesn't hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var d = direction.normalized;
            float best = Mathf.Infinity;
            foreach (var c in Colliders().Where(c => c.gameObject.layer != 2))
            {
                var oc = origin - c.center;
                float b = Vector3.Dot(oc, d);
                float cc = Vector3.Dot(oc, oc) - c.worldRadius * c.worldRadius;
                float disc = b * b - cc;
                if (cc < 0 || disc < 0) continue;
                float t = -b - (float)System.Math.Sqrt(disc);
                if (t < 0 || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { distance = t, point = origin + d * t };
            }
            return best < Mathf.Infinity;
        }

        // One step: forces become velocity, velocity becomes movement, then contacts and messages.
        internal static void Step()
        {
            float dt = Time.deltaTime;
            var colliders = Colliders();
            foreach (var rb in Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                         .OfType<Rigidbody>().ToList())
            {
                if (rb.Dynamic)
                {
                    // There is no mass or gravity here: force times the step's time adds straight
                    // to velocity, unlike Unity, which divides by mass and pulls a body with
                    // useGravity down.
                    rb.velocity += rb.force * dt;
                    rb.position += rb.velocity * dt;
                }
                rb.force = Vector3.zero;
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                if (ra == null && rb == null || ra == rb) continue;
                if (!Touches(a, b.center, b.worldRadius + contactOffset)) continue;
                var pair = (a, b);
                now.Add(pair);
                bool begins = !contacts.Contains(pair);
                if (a.isTrigger || b.isTrigger)
                {
                    if (begins) Tell(a, b, "OnTriggerEnter", b, a);
                    Tell(a, b, "OnTriggerStay", b, a);
                    continue;
                }
                // The message goes out even when neither body is dynamic, unlike Unity, where a
                // kinematic body sends no collision message on touching another kinematic body or
                // a static collider.
                if (begins) Tell(a, b, "OnCollisionEnter", new Collision(b), new Collision(a));
                Separate(a, ra, b, rb);
            }
            // A pair that stops touching is dropped silently: this stub never sends
            // OnCollisionStay, OnCollisionExit or OnTriggerExit, which Unity does.
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Tell(Collider a, Collider b, string message, object toA, object toB)
        {
            foreach (var target in Receivers(a)) Engine.Send(target, message, toA);
            foreach (var target in Receivers(b)) Engine.Send(target, message, toB);
        }

        // The collider's object and the body's object, if they differ, hear of the contact.
        static IEnumerable<MonoBehaviour> Receivers(Collider c)
        {
            var objects = new[] { c.gameObject, c.attachedRigidbody?.gameObject }.Where(g => g != null).Distinct();
            // Disabled scripts get nothing here, unlike Unity, which also sends collision and
            // trigger messages to disabled MonoBehaviours.
            return objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(mb => mb && mb.enabled).ToList();
        }

        // A solid contact pushes the moving bodies out and stops them moving into each other.
        static void Separate(Collider a, Rigidbody ra, Collider b, Rigidbody rb)
        {
            bool da = ra != null && ra.Dynamic, db = rb != null && rb.Dynamic;
            if (!da && !db) return;
            var normal = a.center - b.center;
            normal = normal.magnitude > 0 ? normal.normalized : Vector3.up;
            float depth = a.worldRadius + b.worldRadius - Vector3.Distance(a.center, b.center);
            if (depth <= 0) return;
            float share = da && db ? depth / 2 : depth;
            if (da) Push(ra, normal, share);
            if (db) Push(rb, -normal, share);
        }

        static void Push(Rigidbody body, Vector3 normal, float depth)
        {
            body.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0) body.velocity -= normal * into;
        }
    }
}
