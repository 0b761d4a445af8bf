// Stand-in for the game engine's physics (UnityEngine): rigidbodies moved each fixed step, sphere
// and axis-aligned box colliders, trigger messages, push-out and bounce off static colliders, and
// raycasts. There is no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public RigidbodyConstraints constraints;
        private Vector3 force;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += f / mass;
            }
            else
            {
                force += f;
            }
        }

        internal void Move(float dt)
        {
            if (constraints == RigidbodyConstraints.FreezeAll)
            {
                velocity = Vector3.zero;
                force = Vector3.zero;
                return;
            }
            velocity = (velocity + force / mass * dt) * Mathf.Max(0f, 1f - drag * dt);
            force = Vector3.zero;
            position += velocity * dt;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        // The point of this collider nearest to p.
        internal abstract Vector3 Closest(Vector3 p);
        internal abstract float Radius { get; }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return d.magnitude <= Radius ? p : transform.position + d.normalized * Radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal Vector3 Half => Vector3.Scale(size, transform.lossyScale) / 2f;
        internal override float Radius => 0f;

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = transform.position;
            Vector3 h = Half;
            return new Vector3(Mathf.Clamp(p.x, c.x - Math.Abs(h.x), c.x + Math.Abs(h.x)),
                Mathf.Clamp(p.y, c.y - Math.Abs(h.y), c.y + Math.Abs(h.y)),
                Mathf.Clamp(p.z, c.z - Math.Abs(h.z), c.z + Math.Abs(h.z)));
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static bool Overlap(Collider a, Collider b)
        {
            if (a is BoxCollider ba && b is BoxCollider bb)
            {
                Vector3 d = ba.transform.position - bb.transform.position;
                Vector3 h = ba.Half + bb.Half;
                return Math.Abs(d.x) < Math.Abs(h.x) && Math.Abs(d.y) < Math.Abs(h.y) && Math.Abs(d.z) < Math.Abs(h.z);
            }
            Collider sphere = a is SphereCollider ? a : b;
            Collider other = sphere == a ? b : a;
            Vector3 center = sphere.transform.position;
            return (other.Closest(center) - center).magnitude < sphere.Radius;
        }

        internal static void Simulate(float dt)
        {
            Rigidbody[] bodies = EngineLoop.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Rigidbody>()).ToArray();
            foreach (Rigidbody body in bodies)
            {
                body.Move(dt);
            }
            Collider[] colliders = EngineLoop.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()).Where(c => c.Live).ToArray();
            foreach (Rigidbody body in bodies.Where(b => b.velocity != Vector3.zero))
            {
                foreach (SphereCollider sphere in body.gameObject.GetComponents<SphereCollider>().Where(s => s.Live && !s.isTrigger))
                {
                    foreach (Collider wall in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody>() == null))
                    {
                        Vector3 center = sphere.transform.position;
                        Vector3 push = center - wall.Closest(center);
                        if (push.magnitude < sphere.Radius && push.magnitude > 1e-5f)
                        {
                            Vector3 normal = push.normalized;
                            body.position += normal * (sphere.Radius - push.magnitude);
                            float into = Vector3.Dot(body.velocity, normal);
                            if (into < 0f)
                            {
                                // The speed into the wall is reversed in full, a perfect bounce,
                                // while Unity's default material has no bounciness; no
                                // OnCollisionEnter is sent here either.
                                body.velocity -= 2f * into * normal;
                            }
                        }
                    }
                }
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    // Neither collider needs a Rigidbody here, while Unity sends trigger messages
                    // only when one of the pair has one.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b))
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                        {
                            // Only OnTriggerEnter is sent; Unity also sends OnTriggerStay and
                            // OnTriggerExit.
                            SendTrigger(a, b);
                            SendTrigger(b, a);
                        }
                    }
                }
            }
            touching = now;
        }

        private static void SendTrigger(Collider to, Collider other)
        {
            if (!to.destroyed && !other.destroyed)
            {
                foreach (Behaviour b in to.gameObject.GetComponents<Behaviour>())
                {
                    EngineLoop.Call(b, "OnTriggerEnter", other);
                }
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 dir = direction.normalized;
            foreach (Collider c in EngineLoop.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()))
            {
                // Triggers are skipped here, while Unity's Raycast hits them by default.
                if (!c.Live || c.isTrigger || (c.Closest(origin) - origin).magnitude < 1e-5f)
                {
                    continue;
                }
                // The ray is stepped 0.01 at a time, so the hit distance and point land on those
                // steps rather than on the exact surface as in Unity.
                for (float d = 0f; d <= maxDistance && d < hit.distance; d += 0.01f)
                {
                    Vector3 p = origin + dir * d;
                    if ((c.Closest(p) - p).magnitude < 1e-4f)
                    {
                        hit = new RaycastHit { point = p, distance = d, collider = c };
                        break;
                    }
                }
            }
            return hit.collider != null;
        }
    }
}
