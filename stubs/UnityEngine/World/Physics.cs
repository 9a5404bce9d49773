// Stand-in for Unity's 3D physics types: Rigidbody, Collider, BoxCollider, HingeJoint, Collision, ContactPoint,
// RaycastHit, Physics and their enums, and PolygonCollider2D. Written from Unity's
// documented behaviour. One plain physics step runs right after the FixedUpdate messages (PlayerLoop): the forces
// and torques added since the last step act (by their ForceMode, the mass and the drag; kinematic bodies and the
// constraints respected), then each non-kinematic body's velocity and angular velocity move it for the step. There
// is no gravity and no collision response (no ground to stand on): contacts, collision and trigger messages are
// sent by the host or a test. Physics queries test the world bounds of the enabled colliders of the active scene
// objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        [field: SerializeField] public float mass { get; set; } = 1f;
        [field: SerializeField] public float drag { get; set; }
        [field: SerializeField] public float angularDrag { get; set; } = 0.05f;
        [field: SerializeField] public bool useGravity { get; set; } = true;
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public bool detectCollisions { get; set; } = true;
        [field: SerializeField] public float maxAngularVelocity { get; set; } = 7f;
        [field: SerializeField] public RigidbodyConstraints constraints { get; set; }
        [field: SerializeField] public CollisionDetectionMode collisionDetectionMode { get; set; }

        // The velocity changes of the forces and torques added since the last physics step.
        Vector3 addedVelocity, addedAngularVelocity;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Unity moves the body at the next physics step; here it moves at once.
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        // The change a step makes to the velocity (Force and Acceleration act over fixedDeltaTime).
        static Vector3 Change(Vector3 amount, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return amount * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / mass;
                default: return amount;
            }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) addedVelocity += Change(force, mode, mass); }
        public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
        public void AddRelativeForce(float x, float y, float z, ForceMode mode) { AddRelativeForce(new Vector3(x, y, z), mode); }
        // The inertia tensor is taken as the mass (a unit body), so a torque changes the angular velocity like a force.
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) addedAngularVelocity += Change(torque, mode, mass); }
        public void AddRelativeTorque(Vector3 torque) { AddRelativeTorque(torque, ForceMode.Force); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }

        // One physics step of dt: the added forces and torques act, the drags damp, the constraints hold the frozen
        // world axes; returns where the velocities carry the body (a kinematic body stays where it is).
        internal (Vector3, Quaternion) Step(float dt)
        {
            Vector3 v = velocity + addedVelocity, w = angularVelocity + addedAngularVelocity;
            addedVelocity = addedAngularVelocity = Vector3.zero;
            if (isKinematic) return (position, rotation);
            v *= Mathf.Clamp01(1f - drag * dt);
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            for (int axis = 0; axis < 3; axis++)
            {
                if ((constraints & (RigidbodyConstraints)(2 << axis)) != 0) v[axis] = 0f;
                if ((constraints & (RigidbodyConstraints)(16 << axis)) != 0) w[axis] = 0f;
            }
            velocity = v;
            angularVelocity = w;
            return (position + v * dt, Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rotation);
        }
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The world-space box around the collider; a plain Collider has no shape: an empty box at its position.
        public Bounds bounds { get { return Corners(transform, LocalBounds()); } }
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        // The axis-aligned world box around a local box carried through a transform.
        internal static Bounds Corners(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            Bounds b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds() { return new Bounds(center, size); }
    }

    public class Joint : Component
    {
        [field: SerializeField] public Rigidbody connectedBody { get; set; }
    }

    public class HingeJoint : Joint { }

    public struct ContactPoint
    {
        /// <summary>Stand-in only: a contact as the host reports it in a Collision.</summary>
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
        }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    // What OnCollisionEnter/Stay/Exit receive: the other collider and the contacts.
    public class Collision
    {
        readonly ContactPoint[] contactList;

        public Collision() : this(null, Vector3.zero, null) { }
        /// <summary>Stand-in only: the collision the host sends to the object that was hit (collider is the other one).</summary>
        public Collision(Collider collider, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            contactList = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public ContactPoint[] contacts { get { return (ContactPoint[])contactList.Clone(); } }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return hitCollider; } }
        public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : hitCollider != null ? hitCollider.transform : null;
            }
        }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>Stand-in only: the physics step (PlayerLoop runs it after the FixedUpdate messages). Every body's new
        /// place is found first and set parents first, so that a body under another ends where its own velocity takes it.</summary>
        internal static void Simulate()
        {
            List<Rigidbody> bodies = new List<Rigidbody>(Object.FindObjectsOfType<Rigidbody>());
            bodies.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
            var places = new List<(Vector3, Quaternion)>(bodies.Count);
            foreach (Rigidbody body in bodies) places.Add(body.Step(Time.fixedDeltaTime));
            for (int i = 0; i < bodies.Count; i++)
                if (!bodies[i].isKinematic) { bodies[i].position = places[i].Item1; bodies[i].rotation = places[i].Item2; }
        }

        static int Depth(Transform t) { int d = 0; for (; t.parent != null; t = t.parent) d++; return d; }

        // Kept for the host, which sends no collision messages between such a pair.
        public static void IgnoreCollision(Collider collider1, Collider collider2) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) { return ignoredPairs.Contains((collider1, collider2)); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }

        // The nearest enabled collider (triggers too, as by Unity's default) on a layer of the mask whose world bounds
        // the ray enters within maxDistance. As in Unity, a collider that contains the origin is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (!b.IntersectRay(ray, out float d) || d < 0f || d > maxDistance) continue;
                if (found && d >= hitInfo.distance) continue;
                Vector3 point = ray.GetPoint(d);
                hitInfo = new RaycastHit { hitCollider = c, distance = d, point = point, normal = FaceNormal(b, point) };
                found = true;
            }
            return found;
        }

        // The outward normal of the box face the point lies on.
        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 local = p - b.center, ext = b.extents;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float r = ext[i] > 0f ? Mathf.Abs(local[i]) / ext[i] : 1f;
                if (r > best) { best = r; axis = i; }
            }
            Vector3 n = Vector3.zero;
            n[axis] = local[axis] >= 0f ? 1f : -1f;
            return n;
        }
    }

    // 2D physics: only the polygon collider the game reads its corners from.
    public class Collider2D : Behaviour { }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] pointList = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public Vector2[] points { get { return (Vector2[])pointList.Clone(); } set { pointList = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
    }
}
