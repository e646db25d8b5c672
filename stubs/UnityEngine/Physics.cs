// Stands in for Unity's physics and navigation, plainly: colliders are axis-aligned boxes, no real physics engine, no path finding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        internal virtual Vector3 Extents => Vector3.zero;
        internal Vector3 Min => transform.position + center - Extents;
        internal Vector3 Max => transform.position + center + Extents;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parent) if (t.gameObject.TryGetComponent(out Rigidbody body)) return body;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Extents => size / 2;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 Extents => Vector3.one * radius;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        internal override Vector3 Extents => new Vector3(radius, height / 2, radius);
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2f;
        internal override Vector3 Extents => new Vector3(radius, height / 2, radius);

        // Moves the transform, axis by axis, up to the colliders without a rigidbody that stand in the way.
        public void Move(Vector3 motion)
        {
            Collider[] others = Physics.Colliders(~0).Where(c => c != this && c.attachedRigidbody == null).ToArray();
            for (int axis = 0; axis < 3; axis++)
            {
                float distance = motion[axis];
                foreach (Collider other in others)
                {
                    Vector3 min = Min, max = Max, step = Vector3.zero;
                    step[axis] = distance;
                    if (Physics.Overlaps(min, max, other) || !Physics.Overlaps(min + step, max + step, other)) continue;
                    distance = distance > 0 ? Math.Max(0, other.Min[axis] - max[axis]) : Math.Min(0, other.Max[axis] - min[axis]);
                }
                Vector3 move = Vector3.zero;
                move[axis] = distance;
                transform.position += move;
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true, freezeRotation;
        public Vector3 linearVelocity, angularVelocity;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        /// <summary>
        /// The mode is ignored and the force goes straight into the velocity, unlike Unity, where
        /// Force and Acceleration scale by the time step and Force and Impulse divide by mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => linearVelocity += force;
        /// <summary>
        /// The mode is ignored here too, unlike Unity, which scales the torque by the mode.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Transform transform => collider.attachedRigidbody?.transform ?? collider.transform;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static HashSet<(Rigidbody, Collider)> contacts = new HashSet<(Rigidbody, Collider)>();

        internal static IEnumerable<Collider> Colliders(int layerMask) => Engine.objects.ToArray()
            .Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
            .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled);

        internal static bool Overlaps(Vector3 min, Vector3 max, Collider other)
        {
            Vector3 otherMin = other.Min, otherMax = other.Max;
            for (int i = 0; i < 3; i++) if (min[i] >= otherMax[i] - 1e-5f || max[i] <= otherMin[i] + 1e-5f) return false;
            return true;
        }

        // Where along the ray the box is entered (in units of direction); negative when the origin is inside, infinity on a miss.
        private static float Cast(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return float.PositiveInfinity;
                    continue;
                }
                float t0 = (min[i] - origin[i]) / direction[i], t1 = (max[i] - origin[i]) / direction[i];
                enter = Math.Max(enter, Math.Min(t0, t1));
                exit = Math.Min(exit, Math.Max(t0, t1));
            }
            return enter <= exit && exit >= 0 ? enter : float.PositiveInfinity;
        }

        // A collider that holds the ray's origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = ~0)
        {
            hitInfo = default;
            Vector3 unit = direction.normalized;
            float nearest = maxDistance;
            foreach (Collider collider in Colliders(layerMask))
            {
                float t = Cast(origin, unit, collider.Min, collider.Max);
                if (t < 0 || t > nearest) continue;
                nearest = t;
                hitInfo = new RaycastHit { collider = collider, point = origin + unit * t };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) => Colliders(layerMask).Where(c =>
        {
            Vector3 min = c.Min, max = c.Max;
            Vector3 closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
            return Vector3.Distance(closest, position) <= radius;
        }).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = ~0) => OverlapSphere(position, radius, layerMask).Length > 0;

        // Moves the bodies by their velocity, stops each at the first collider it meets and tells both sides of a new contact.
        internal static void Step(float deltaTime)
        {
            foreach (GameObject walker in Engine.objects.ToArray().Where(o => o.activeInHierarchy))
            {
                if (walker.TryGetComponent(out AI.NavMeshAgent agent) && agent.enabled) agent.Walk(deltaTime);
            }
            HashSet<(Rigidbody, Collider)> touching = new HashSet<(Rigidbody, Collider)>();
            foreach (Rigidbody body in Engine.objects.ToArray().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null && !b.isKinematic))
            {
                if (body.useGravity) body.linearVelocity += gravity * deltaTime;
                Vector3 move = body.linearVelocity * deltaTime;
                if (move == Vector3.zero) continue;
                Collider[] own = body.transform.Hierarchy().SelectMany(t => t.gameObject.activeInHierarchy ? t.gameObject.components.OfType<Collider>() : Enumerable.Empty<Collider>()).Where(c => c.enabled).ToArray();
                Collider first = null;
                float firstT = 1;
                if (own.Length > 0)
                {
                    Vector3 min = own[0].Min, max = own[0].Max;
                    foreach (Collider c in own)
                    {
                        Vector3 colliderMin = c.Min, colliderMax = c.Max;
                        for (int i = 0; i < 3; i++) { min[i] = Math.Min(min[i], colliderMin[i]); max[i] = Math.Max(max[i], colliderMax[i]); }
                    }
                    Vector3 middle = (min + max) / 2, half = (max - min) / 2;
                    foreach (Collider other in Colliders(~0).Where(c => !own.Contains(c) && c.attachedRigidbody != body))
                    {
                        float t = Cast(middle, move, other.Min - half, other.Max + half);
                        if (t < 0 || t > firstT) continue;
                        first = other;
                        firstT = t;
                    }
                }
                if (first == null)
                {
                    body.transform.position += move;
                    continue;
                }
                // The body stops just short of the collider and loses all its velocity, unlike
                // Unity, where a contact cancels only the blocked motion and friction and bounce
                // apply.
                body.transform.position += move * firstT - move.normalized * Math.Min(1e-3f, move.magnitude * firstT);
                body.linearVelocity = Vector3.zero;
                touching.Add((body, first));
            }
            HashSet<(Rigidbody, Collider)> previous = contacts;
            contacts = touching;
            // Only OnCollisionEnter is sent, and no OnCollisionStay or OnCollisionExit, unlike
            // Unity.
            foreach ((Rigidbody body, Collider other) in touching.Where(c => !previous.Contains(c)))
            {
                GameObject otherObject = other.attachedRigidbody?.gameObject ?? other.gameObject;
                SendCollision(body.gameObject, otherObject);
                SendCollision(otherObject, body.gameObject);
            }
        }

        private static void SendCollision(GameObject target, GameObject other)
        {
            if (target.destroyed) return;
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.awoken) Engine.Send(behaviour, "OnCollisionEnter", new Collision { gameObject = other });
            }
        }
    }
}

namespace UnityEngine.AI
{
    // Walks in a straight line to its destination at a fixed speed, on the agent's own height.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        private Vector3? target;
        public Vector3 velocity { get; private set; }
        public float remainingDistance { get; private set; }
        public Vector3 destination { get => target ?? transform.position; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            remainingDistance = Flat(target - transform.position).magnitude;
            // Always true here.
            return true;
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        internal void Walk(float deltaTime)
        {
            Vector3 toTarget = Flat(destination - transform.position);
            float step = Math.Min(speed * deltaTime, toTarget.magnitude);
            velocity = toTarget.magnitude > 1e-4f ? toTarget.normalized * speed : Vector3.zero;
            transform.position += toTarget.normalized * step;
            remainingDistance = toTarget.magnitude - step;
        }
    }
}
