// A stand-in for the Unity engine: rigid bodies and colliders as axis-aligned boxes, with
// triggers, ray casts and sphere overlaps; no gravity and no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        private Vector3 force;

        public void AddForce(Vector3 force)
        {
            this.force += force;
        }

        /// <summary>
        /// Mass 1: the force adds to the velocity, drag slows it, then the body moves.
        /// </summary>
        internal void Step()
        {
            velocity += force * Time.fixedDeltaTime;
            force = Vector3.zero;
            velocity *= 1f - drag * Time.fixedDeltaTime;
            transform.position += velocity * Time.fixedDeltaTime;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>
        /// The collider's volume as a world box; false when it has none.
        /// </summary>
        internal abstract bool GetBox(out Vector3 min, out Vector3 max);
    }

    public sealed class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        internal override bool GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 extents = new Vector3(radius, height / 2f, radius);
            min = transform.position - extents;
            max = transform.position + extents;
            return true;
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
            if (sharedMesh == null)
            {
                return false;
            }
            // The mesh bounds are only offset by the position, while Unity's collider also follows
            // the object's rotation and scale.
            min += sharedMesh.bounds.min;
            max += sharedMesh.bounds.max;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Collider collider;
        public float distance;
        public Vector3 point;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear()
        {
            touching.Clear();
        }

        private static List<Collider> Colliders()
        {
            return new List<Collider>(Object.FindObjectsOfType<Collider>());
        }

        private static float Axis(Vector3 vector, int axis)
        {
            return axis == 0 ? vector.x : axis == 1 ? vector.y : vector.z;
        }

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter and OnTriggerExit to both sides of each
        /// pair, one a trigger and one with a body, whose boxes begin or stop overlapping.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Step();
            }

            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger)
                        && (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null) && Overlap(a, b))
                    {
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                    }
                }
            }

            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            // Only entry and exit are sent; Unity also sends OnTriggerStay on each physics step
            // while a pair keeps overlapping.
            foreach ((Collider, Collider) pair in now)
            {
                if (!before.Contains(pair))
                {
                    SendPair(pair, "OnTriggerEnter");
                }
            }
            foreach ((Collider, Collider) pair in before)
            {
                if (!now.Contains(pair) && Engine.IsAlive(pair.Item1) && Engine.IsAlive(pair.Item2))
                {
                    SendPair(pair, "OnTriggerExit");
                }
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (!a.GetBox(out Vector3 minA, out Vector3 maxA) || !b.GetBox(out Vector3 minB, out Vector3 maxB))
            {
                return false;
            }
            return minA.x <= maxB.x && minB.x <= maxA.x && minA.y <= maxB.y && minB.y <= maxA.y
                && minA.z <= maxB.z && minB.z <= maxA.z;
        }

        private static void SendPair((Collider, Collider) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message);
            Send(pair.Item2, pair.Item1, message);
        }

        private static void Send(Collider receiver, Collider other, string message)
        {
            foreach (Component component in receiver.gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && Engine.IsAlive(behaviour))
                {
                    Engine.Send(behaviour, message, other);
                }
            }
        }

        /// <summary>
        /// The nearest box within maxDistance whose object's layer is in the mask; boxes that hold
        /// the origin are passed over.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 unit = direction.normalized;
            float nearest = maxDistance;
            bool found = false;
            foreach (Collider collider in Colliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || !collider.GetBox(out Vector3 min, out Vector3 max))
                {
                    continue;
                }
                float enter = 0f;
                float exit = float.MaxValue;
                bool inside = true;
                for (int axis = 0; axis < 3; axis++)
                {
                    float from = Axis(origin, axis);
                    float step = Axis(unit, axis);
                    float low = Axis(min, axis);
                    float high = Axis(max, axis);
                    inside &= from >= low && from <= high;
                    if (Math.Abs(step) < 1e-7f)
                    {
                        if (from < low || from > high)
                        {
                            exit = -1f;
                        }
                        continue;
                    }
                    float first = (low - from) / step;
                    float second = (high - from) / step;
                    enter = Math.Max(enter, Math.Min(first, second));
                    exit = Math.Min(exit, Math.Max(first, second));
                }
                if (!inside && enter <= exit && enter <= nearest)
                {
                    nearest = enter;
                    found = true;
                    hitInfo.collider = collider;
                    hitInfo.transform = collider.transform;
                    hitInfo.distance = enter;
                    hitInfo.point = origin + unit * enter;
                }
            }
            return found;
        }

        /// <summary>
        /// The colliders whose box comes within radius of position.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().FindAll(collider =>
            {
                if (!collider.GetBox(out Vector3 min, out Vector3 max))
                {
                    return false;
                }
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }
    }
}
