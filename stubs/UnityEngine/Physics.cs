// Stand-in for UnityEngine's physics (Rigidbody, colliders, raycasts, layers): plain axis-aligned boxes, not a physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse
    }

    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;

        public Bounds(Vector3 center, Vector3 size)
        {
            min = center - size * 0.5f;
            max = center + size * 0.5f;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        [NonSerialized] public Vector3 velocity;
        [SerializeField] private bool m_IsKinematic;

        internal static readonly List<Rigidbody> all = new List<Rigidbody>();

        static Rigidbody()
        {
            Engine.OnFixedStep += Physics.Simulate;
        }

        public Rigidbody()
        {
            all.Add(this);
        }

        public bool isKinematic
        {
            get => m_IsKinematic;
            set
            {
                m_IsKinematic = value;
                velocity = Vector3.zero;
            }
        }

        public Vector3 position => transform.position;

        // Impulse: velocity += force / mass.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!m_IsKinematic)
            {
                velocity += force * (1f / mass);
            }
        }

        public void MovePosition(Vector3 position)
        {
            // Moves the transform at once, whereas Unity's MovePosition applies the move during
            // the next physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            // Turns the transform at once, whereas Unity applies MoveRotation during the next
            // physics step.
            transform.rotation = rotation;
        }
    }

    public abstract class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        public bool isTrigger;

        protected Collider()
        {
            all.Add(this);
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Rotation is ignored: the box is the local center scaled by lossyScale and shifted by
        /// position, with the scaled size, while Unity's bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position + Mul(LocalCenter, transform.lossyScale), LocalSize);

        protected abstract Vector3 LocalCenter { get; }
        protected abstract Vector3 LocalSize { get; }

        protected static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalSize
        {
            get
            {
                var s = Mul(size, transform.lossyScale);
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        protected override Vector3 LocalCenter => center;
        /// <summary>
        /// The sphere is treated as the cube that encloses it in both raycasts and overlaps, so its
        /// corner regions count as hits, unlike Unity.
        /// </summary>
        protected override Vector3 LocalSize
        {
            get
            {
                var s = transform.lossyScale;
                var d = 2f * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Vector3(d, d, d);
            }
        }
    }

    public static class LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 } };

        public static int NameToLayer(string layerName)
        {
            // An unknown name is given the next free number from 8 upward and kept, whereas Unity
            // returns -1; for example, the first unknown name gets Max(8, 0 + 1) = 8 and the next
            // one gets 9, so GetMask never drops a name.
            if (!layers.TryGetValue(layerName, out var layer))
            {
                layer = Math.Max(8, layers.Values.Max() + 1);
                layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Components register themselves when made; the live ones are those in the scene, active and not destroyed.
        static List<T> Live<T>(List<T> all) where T : Component
        {
            all.RemoveAll(c => !c);
            return all.FindAll(c => c.gameObject.Live);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            var best = float.MaxValue;
            foreach (var c in Live(Collider.all))
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0)
                {
                    continue;
                }
                var b = c.bounds;
                float[] o = Arr(origin), d = Arr(dir), lo = Arr(b.min), hi = Arr(b.max);
                float near = float.MinValue, far = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i])
                        {
                            near = float.MaxValue;
                        }
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                // A ray starting inside a collider does not hit it, as in Unity.
                if (near <= far && near >= 0f && near <= maxDistance && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { point = origin + dir * near };
                }
            }
            return best != float.MaxValue;
        }

        // One fixed step: gravity, drag and velocity move the free bodies, solid overlaps are pushed
        // out along the shallowest axis (up when the body came down onto it), then trigger enters are sent.
        internal static void Simulate(float dt)
        {
            var pairs = Live(Collider.all).Select(c => (c, body: c.attachedRigidbody)).ToList();
            foreach (var body in Live(Rigidbody.all))
            {
                if (body.isKinematic)
                {
                    continue;
                }
                if (body.useGravity)
                {
                    body.velocity += gravity * dt;
                }
                body.velocity *= Math.Clamp(1f - body.drag * dt, 0f, 1f);
                var fall = Math.Max(0f, -body.velocity.y * dt);
                body.transform.position += body.velocity * dt;
                foreach (var (own, _) in pairs.Where(p => p.body == body && !p.c.isTrigger))
                {
                    foreach (var (other, _) in pairs.Where(p => p.body != body && !p.c.isTrigger))
                    {
                        // Each dynamic body pushes itself fully out of the other box, with mass
                        // ignored and no OnCollisionEnter sent; Unity shares the response by mass
                        // and reports the contact.
                        PushOut(body, own.bounds, other.bounds, fall);
                    }
                }
            }

            var boxes = pairs.Select(p => p.c.bounds).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < pairs.Count; i++)
            {
                for (int j = i + 1; j < pairs.Count; j++)
                {
                    var (a, ab) = pairs[i];
                    var (b, bb) = pairs[j];
                    if (!(a.isTrigger || b.isTrigger) || (ab == null && bb == null) || ab == bb || !Overlaps(boxes[i], boxes[j]))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                    {
                        // Only enter events are sent, whereas Unity also sends OnTriggerStay while
                        // the pair overlaps and OnTriggerExit when it separates.
                        SendEnter(a, ab, b);
                        SendEnter(b, bb, a);
                    }
                }
            }
            touching = now;
        }

        static void SendEnter(Collider self, Rigidbody body, Collider other)
        {
            if (self == null || other == null)
            {
                return;
            }
            Engine.SendMessage(self.gameObject, "OnTriggerEnter", other);
            if (body != null && body.gameObject != self.gameObject)
            {
                Engine.SendMessage(body.gameObject, "OnTriggerEnter", other);
            }
        }

        static float[] Arr(Vector3 v) => new[] { v.x, v.y, v.z };

        static bool Overlaps(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y
                && a.min.z < b.max.z && b.min.z < a.max.z;
        }

        static void PushOut(Rigidbody body, Bounds a, Bounds b, float fall)
        {
            if (!Overlaps(a, b))
            {
                return;
            }
            var push = new float[3];
            var up = b.max.y - a.min.y;
            if (up <= fall + 0.001f)
            {
                push[1] = up;
            }
            else
            {
                float[] amin = Arr(a.min), amax = Arr(a.max), bmin = Arr(b.min), bmax = Arr(b.max);
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    push[i] = bmax[i] - amin[i] < amax[i] - bmin[i] ? bmax[i] - amin[i] : bmin[i] - amax[i];
                    if (Math.Abs(push[i]) < Math.Abs(push[axis]))
                    {
                        axis = i;
                    }
                }
                for (int i = 0; i < 3; i++)
                {
                    push[i] = i == axis ? push[i] : 0f;
                }
            }
            body.transform.position += new Vector3(push[0], push[1], push[2]);
            var v = Arr(body.velocity);
            for (int i = 0; i < 3; i++)
            {
                // Only the velocity component moving into the other box is zeroed, and no friction
                // or bounce is applied, unlike Unity's default physic material, which has
                // friction.
                if (push[i] * v[i] < 0f)
                {
                    v[i] = 0f;
                }
            }
            body.velocity = new Vector3(v[0], v[1], v[2]);
        }
    }
}
