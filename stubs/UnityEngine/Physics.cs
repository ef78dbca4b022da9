// Stand-in for Unity's physics, plainly: Rigidbody integrates force, torque, gravity and drag on each
// fixed step; a jointed body follows the body it is connected to; colliders have world bounds
// (axis-aligned boxes); overlapping bounds of layers that collide send trigger and collision
// messages, and a body resting on a static collider stops and feels friction; Raycast and
// OverlapSphere test those bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public PhysicMaterialCombine frictionCombine { get; set; }
    }

    public sealed class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        internal float angularDrag = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        /// <summary>
        /// Only stored here: Simulate tests a body's colliders and sends their messages whatever
        /// this value is, while Unity turns off collision detection for the body when it is false.
        /// </summary>
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        /// <summary>
        /// Fixed at one on each axis unless set, in this stub; Unity derives the inertia tensor
        /// from the mass and the attached colliders.
        /// </summary>
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        internal Vector3 force, torque;
        internal bool sleeping;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        // As in Unity, a body whose object is inactive takes no force or torque.
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (!gameObject.activeInHierarchy) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode) => AddForce(transform.rotation * f, mode);
        public void AddRelativeForce(Vector3 f) => AddRelativeForce(f, ForceMode.Force);
        public void AddForceAtPosition(Vector3 f, Vector3 at)
        {
            if (!gameObject.activeInHierarchy) return;
            AddForce(f);
            torque += Vector3.Cross(at - transform.position, f);
        }
        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            if (!gameObject.activeInHierarchy) return;
            sleeping = false;
            // Acceleration acts as Force and Impulse as VelocityChange here, since Integrate
            // divides all torque by inertiaTensor and impulses skip it; Unity divides Force and
            // Impulse by the inertia tensor and lets Acceleration and VelocityChange ignore it.
            if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) angularVelocity += t; else torque += t;
        }
        public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() => sleeping = false;

        internal void Integrate(float dt)
        {
            if (isKinematic || sleeping) { force = torque = Vector3.zero; return; }
            Vector3 a = force / mass + (useGravity ? Physics.gravity : Vector3.zero);
            Vector3 v = (velocity + a * dt) * (1f / (1f + drag * dt));
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            velocity = v;
            transform.position += v * dt;
            Vector3 w = (angularVelocity + Vector3.Scale(torque, new Vector3(1 / inertiaTensor.x, 1 / inertiaTensor.y, 1 / inertiaTensor.z)) * dt) * (1f / (1f + angularDrag * dt));
            if (freezeRotation) w = Vector3.zero;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            angularVelocity = w;
            if (w.sqrMagnitude > 0) transform.rotation = Quaternion.Euler(w * (dt * Mathf.Rad2Deg)) * transform.rotation;
            force = torque = Vector3.zero;
        }
    }

    /// <summary>
    /// A joint links its own body to connectedBody as they stand at the first step after the link:
    /// a FixedJoint keeps its offset and turn, a CharacterJoint keeps within its distance (a rope),
    /// so the body hangs below.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        internal Rigidbody linkedTo;
        internal Vector3 anchor;
        internal Quaternion turn;
        internal float length;

        internal void Follow(Rigidbody body)
        {
            Transform to = connectedBody.transform;
            if (!ReferenceEquals(linkedTo, connectedBody))
            {
                linkedTo = connectedBody;
                anchor = to.InverseTransformPoint(body.position);
                turn = Quaternion.Inverse(to.rotation) * body.transform.rotation;
                length = Vector3.Distance(body.position, to.position);
            }
            if (this is FixedJoint)
            {
                body.position = to.TransformPoint(anchor);
                body.transform.rotation = to.rotation * turn;
                body.velocity = connectedBody.velocity;
                return;
            }
            Vector3 d = body.position - to.position;
            if (d.magnitude <= length) return;
            Vector3 n = d.normalized;
            body.position = to.position + n * length;
            float away = Vector3.Dot(body.velocity - connectedBody.velocity, n);
            if (away > 0) body.velocity -= n * away;
        }
    }
    public sealed class FixedJoint : Joint { }
    public sealed class CharacterJoint : Joint { }

    public abstract class Collider : Component
    {
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger { get; set; }
        PhysicMaterial mat;
        public PhysicMaterial material { get => mat ?? (mat = new PhysicMaterial()); set => mat = value; }
        internal Rigidbody attachedRigidbody => owner.GetComponentInParent<Rigidbody>();
        // The object a hit on this collider reports: the one holding its Rigidbody, where there is one.
        internal GameObject hitObject => (attachedRigidbody ?? (Component)this).gameObject;
        internal abstract Vector3 LocalSize { get; }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // Rotation is ignored: the local size is only scaled and laid on world axes, while
                // Unity's bounds enclose the rotated shape; a 2 by 1 by 1 box turned 90 degrees
                // about Y stays 2, 1, 1 here but is 1, 1, 2 in Unity.
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(LocalCenter), size);
            }
        }
    }
    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalSize => size;
        internal override Vector3 LocalCenter => center;
    }
    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// Bounds scale per axis, so this sphere under a scale of 2, 1, 1 spans 2 by 1 by 1 here;
        /// Unity keeps it round, using the largest absolute scale axis, so 2 by 2 by 2.
        /// </summary>
        internal override Vector3 LocalSize => Vector3.one * (radius * 2);
        internal override Vector3 LocalCenter => center;
    }
    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// Always along local Y in this stub; Unity's capsule has a direction setting that can lay
        /// it along X or Z.
        /// </summary>
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
        internal override Vector3 LocalCenter => center;
    }

    /// <summary>The object hit is the one that holds the collider's Rigidbody, where there is one.</summary>
    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.hitObject;
        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        // The project's layer collision settings; the host sets them, as project data.
        static readonly bool[,] ignored = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        // The colliders in play, gathered again at each physics step and each frame; a query checks
        // that the ones it uses are still on.
        static List<Collider> live;
        static int liveFrame = -1, liveStep = -1, step;
        static List<Collider> Colliders()
        {
            if (live == null || liveFrame != Time.frameCount || liveStep != step)
            {
                live = EngineHost.Active<Collider>().Where(c => c.enabled).ToList();
                liveFrame = Time.frameCount;
                liveStep = step;
            }
            return live;
        }
        static bool On(Collider c) => !c.isDestroyed && c.enabled && c.gameObject.activeInHierarchy;
        internal static void Reset() { gravity = new Vector3(0, -9.81f, 0); live = null; contacts.Clear(); }

        internal static void Simulate(float dt)
        {
            foreach (var rb in EngineHost.Active<Rigidbody>()) rb.Integrate(dt);
            var followed = new HashSet<Joint>();
            foreach (var j in EngineHost.Active<Joint>()) FollowJoints(j.gameObject, followed);

            step++;
            var cols = Colliders();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var bounds = cols.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    if (ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    now.Add((a, b));
                }
            foreach (var p in now)
                if (!p.Item1.isTrigger && !p.Item2.isTrigger) Resolve(p.Item1, p.Item2);
            foreach (var p in now)
            {
                bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
                bool stay = contacts.Contains(p);
                if (trigger) Send(p, stay ? "OnTriggerStay" : "OnTriggerEnter");
                else if (!stay) SendCollision(p, "OnCollisionEnter");
            }
            foreach (var p in contacts)
            {
                if (now.Contains(p)) continue;
                if (p.Item1.isDestroyed || p.Item2.isDestroyed) continue;
                if (p.Item1.isTrigger || p.Item2.isTrigger) Send(p, "OnTriggerExit"); else SendCollision(p, "OnCollisionExit");
            }
            contacts = now;
        }

        // A body's joints follow their connected body after that body's own joints have.
        static void FollowJoints(GameObject go, HashSet<Joint> followed)
        {
            var body = go.GetComponent<Rigidbody>();
            foreach (var j in go.components.OfType<Joint>().ToList())
            {
                // A joint with no connectedBody is skipped here; Unity instead holds such a joint
                // to a fixed point in the world.
                if (j.isDestroyed || !followed.Add(j) || !j.connectedBody || body == null || body.isKinematic) continue;
                FollowJoints(j.connectedBody.gameObject, followed);
                j.Follow(body);
            }
        }

        // A moving body that overlaps a static collider is pushed out along the shallowest axis,
        // stops moving into it and loses sliding speed to friction, so bodies rest on the ground.
        static void Resolve(Collider a, Collider b)
        {
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
            if (da == db) return;
            if (db) { (a, b) = (b, a); ra = rb; }
            Bounds ba = a.bounds, bb = b.bounds;
            float best = float.MaxValue; int axis = 0; float sign = 1;
            for (int i = 0; i < 3; i++)
            {
                float up = bb.max[i] - ba.min[i], down = ba.max[i] - bb.min[i];
                if (up < best) { best = up; axis = i; sign = 1; }
                if (down < best) { best = down; axis = i; sign = -1; }
            }
            var push = Vector3.zero; push[axis] = best * sign;
            ra.transform.position += push;
            var v = ra.velocity;
            if (v[axis] * sign < 0) v[axis] = 0;
            var slide = v; slide[axis] = 0;
            float brake = Friction(a.material, b.material) * gravity.magnitude * Time.fixedDeltaTime;
            ra.velocity = v - (slide.magnitude <= brake ? slide : slide.normalized * brake);
        }

        // Unity's combine rule: the mode of higher priority wins (Average < Minimum < Multiply < Maximum).
        static float Friction(PhysicMaterial a, PhysicMaterial b)
        {
            int Rank(PhysicMaterialCombine c) => c == PhysicMaterialCombine.Average ? 0 : c == PhysicMaterialCombine.Minimum ? 1 : c == PhysicMaterialCombine.Multiply ? 2 : 3;
            var mode = Rank(a.frictionCombine) >= Rank(b.frictionCombine) ? a.frictionCombine : b.frictionCombine;
            float x = a.dynamicFriction, y = b.dynamicFriction;
            switch (mode)
            {
                case PhysicMaterialCombine.Minimum: return Math.Min(x, y);
                case PhysicMaterialCombine.Multiply: return x * y;
                case PhysicMaterialCombine.Maximum: return Math.Max(x, y);
                default: return (x + y) / 2;
            }
        }

        static void Send((Collider a, Collider b) p, string msg)
        {
            Deliver(p.a, msg, p.b);
            if (!p.b.isDestroyed && !p.a.isDestroyed) Deliver(p.b, msg, p.a);
        }
        static void SendCollision((Collider a, Collider b) p, string msg)
        {
            Deliver(p.a, msg, new Collision(p.b));
            Deliver(p.b, msg, new Collision(p.a));
        }
        static void Deliver(Collider self, string msg, object arg)
        {
            if (self.isDestroyed) return;
            EngineHost.SendToObject(self.gameObject, msg, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject)) EngineHost.SendToObject(rb.gameObject, msg, arg);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (var c in Colliders())
            {
                // Triggers are always skipped here, while Unity's Raycast hits them by default, as
                // Physics.queriesHitTriggers starts true.
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0 || !On(c)) continue;
                if (Slab(ray, c.bounds, out float d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, distance = d, collider = c };
                }
            }
            return best < float.MaxValue;
        }
        static bool Slab(Ray r, Bounds b, out float dist)
        {
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) { dist = 0; return false; } continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { dist = 0; return false; }
            }
            // tmin starts at zero, so a ray whose origin is inside the bounds hits at distance 0
            // here; Unity's Raycast reports no hit on a collider containing its origin.
            dist = tmin;
            return true;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders().Where(c =>
            {
                if (!On(c)) return false;
                var b = c.bounds;
                Vector3 q = Vector3.Max(b.min, Vector3.Min(position, b.max));
                return (q - position).sqrMagnitude <= radius * radius;
            }).ToArray();
    }
}
