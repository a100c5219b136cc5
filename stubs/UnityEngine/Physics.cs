// Stand-in for the Unity engine's physics (Rigidbody, colliders, Collision, Physics, LayerMask),
// written from the game's calls and kept plain: spheres move, boxes stand still, and a body is
// pushed out of colliders that have no Rigidbody.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public sealed class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public Vector3 velocity { get; set; }

        /// <summary>A force acts over one physics step; an impulse at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1f) / mass;

        /// <summary>Pushes away from the position, falling off to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            var share = 1f - away.magnitude / explosionRadius;
            if (share > 0f) AddForce(away.normalized * explosionForce * share);
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>The point of the collider nearest to p; p itself when p is inside.</summary>
        internal abstract Vector3 Closest(Vector3 p);

        internal bool Contains(Vector3 p) => Vector3.Distance(Closest(p), p) < 1e-4f;
        internal Rigidbody body => GetComponent<Rigidbody>();
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Closest(Vector3 p)
        {
            var away = p - transform.position;
            return away.magnitude <= radius ? p : transform.position + away.normalized * radius;
        }
    }

    /// <summary>Axis-aligned: the box is not turned with its transform.</summary>
    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Closest(Vector3 p)
        {
            var c = transform.position;
            float Clamp(float v, float centre, float half) => System.Math.Clamp(v, centre - half, centre + half);
            return new Vector3(Clamp(p.x, c.x, size.x / 2), Clamp(p.y, c.y, size.y / 2), Clamp(p.z, c.z, size.z / 2));
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(GameObject other) { gameObject = other; }
    }

    public static class LayerMask
    {
        /// <summary>The layer's number in the host's table, -1 for a name it lacks.</summary>
        public static int NameToLayer(string layerName) => System.Array.IndexOf(Engine.layers, layerName);
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders(int mask) =>
            Object.FindObjectsOfType<Collider>().Where(c => ((1 << c.gameObject.layer) & mask) != 0).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
            Colliders(layerMask).Where(c => Vector3.Distance(c.Closest(position), position) <= radius).ToArray();

        /// <summary>Walks the ray in steps of 0.05 looking for a collider.</summary>
        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            var colliders = Colliders(layerMask);
            for (float d = 0f; d <= maxDistance; d += 0.05f)
            {
                if (colliders.Any(c => c.Contains(ray.origin + ray.direction * d))) return true;
            }
            return false;
        }

        /// <summary>
        /// One step: bodies fall, slow by drag and move, agents walk, bodies are pushed out of
        /// static colliders, and colliders that start or stop touching are told.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity /= 1f + body.drag * dt;
                body.transform.position += body.velocity * dt;
            }
            foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>()) agent.Walk(dt);

            var colliders = Colliders(-1);
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (a.body == null && b.body == null) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger) PushOut(a, b);
                    if (!Touch(a, b)) continue;
                    touching.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    if (trigger)
                    {
                        Engine.SendAll(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Engine.SendAll(a.gameObject, "OnCollisionEnter", new Collision(b.gameObject));
                        Engine.SendAll(b.gameObject, "OnCollisionEnter", new Collision(a.gameObject));
                    }
                }
            }
            foreach (var (a, b) in contacts)
            {
                if (touching.Contains((a, b)) || !colliders.Contains(a) || !colliders.Contains(b) || !(a.isTrigger || b.isTrigger)) continue;
                Engine.SendAll(a.gameObject, "OnTriggerExit", b);
                Engine.SendAll(b.gameObject, "OnTriggerExit", a);
            }
            contacts.Clear();
            contacts.UnionWith(touching);
        }

        /// <summary>Touching within a skin of 0.01, so a body resting on the floor stays in contact.</summary>
        static bool Touch(Collider a, Collider b)
        {
            if (b is SphereCollider) (a, b) = (b, a);
            return a is SphereCollider sphere && Vector3.Distance(b.Closest(sphere.transform.position), sphere.transform.position) < sphere.radius + 0.01f;
        }

        static void PushOut(Collider a, Collider b)
        {
            if (a.body != null && b.body != null) return;
            if (a.body == null) (a, b) = (b, a);
            if (!(a is SphereCollider sphere)) return;
            var centre = sphere.transform.position;
            var nearest = b.Closest(centre);
            var normal = centre - nearest;
            if (normal.magnitude >= sphere.radius) return;
            normal = normal.magnitude < 1e-5f ? Vector3.up : normal.normalized;
            sphere.transform.position = nearest + normal * sphere.radius;
            var into = Vector3.Dot(a.body.velocity, normal);
            if (into < 0f) a.body.velocity -= normal * into;
        }
    }
}
