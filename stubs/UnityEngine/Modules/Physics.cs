// Stand-in for UnityEngine's physics module (Rigidbody, colliders, PhysicMaterial, Collision, Physics queries): holds values only; nothing is simulated and every query reports no hit.

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        // Position and rotation are the transform's: with no simulation the two never drift apart.
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { this.position = position; }
        public void MoveRotation(Quaternion rot) { rotation = rot; }
        public void WakeUp() { }

        // Forces change the velocities at once (one fixed step for Force/Acceleration); nothing integrates them.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += Change(force, mode);
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Torque goes through Change, so it is divided by mass like a force. Unity scales
            // torque by the body's inertia tensor instead.
            Vector3 w = angularVelocity + Change(torque, mode);
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }

        Vector3 Change(Vector3 v, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / m;
                default: return v;
            }
        }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        PhysicMaterial m_Material;
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        // As in Unity, reading material gives this collider its own copy of the shared one.
        public PhysicMaterial material
        {
            get
            {
                if (m_Material == null || m_Material != sharedMaterial)
                {
                    m_Material = sharedMaterial != null ? CopyOf(sharedMaterial) : new PhysicMaterial();
                    sharedMaterial = m_Material;
                }
                return m_Material;
            }
            set { m_Material = value; sharedMaterial = value; }
        }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        static PhysicMaterial CopyOf(PhysicMaterial m)
        {
            return new PhysicMaterial(m.name + " (Instance)") { bounciness = m.bounciness };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point; this.normal = normal;
        }
    }

    // Never raised by the stand-in (nothing collides); a test may build one and pass it to a handler.
    public class Collision
    {
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public GameObject gameObject { get { return collider != null ? collider.gameObject : rigidbody != null ? rigidbody.gameObject : null; } }
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = new RaycastHit(); return false; }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { return false; }
    }
}
