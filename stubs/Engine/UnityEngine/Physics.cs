// Stand-ins for Unity's input, camera and physics. The camera looks straight down: screen (x, y)
// is world (x, z) and the screen z is the distance below the camera. Raycast hits the nearest
// active box collider the ray crosses. A thrown Rigidbody moves and spins with damping, then rests
// with the right-angle rotation nearest to where it is. No collisions are reported.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButton, mouseButtonUp, mouseButtonDown;
        /// <summary>
        /// Only button 0 is ever reported; buttons 1 and 2 always give false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseButton;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseButtonUp;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first enabled camera on an active object; Unity's Camera.main requires the
        /// MainCamera tag.
        /// </summary>
        public static Camera main => EngineHost.Objects.Where(o => !o.destroyed && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public Ray ScreenPointToRay(Vector3 screen) => new Ray(new Vector3(screen.x, transform.position.y, screen.y), Vector3.down);
        public Vector3 WorldToScreenPoint(Vector3 world) => new Vector3(world.x, world.z, transform.position.y - world.y);
        public Vector3 ScreenToWorldPoint(Vector3 screen) => new Vector3(screen.x, transform.position.y - screen.z, screen.y);
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            float best = maxDistance;
            foreach (var go in EngineHost.Objects.ToList())
            {
                if (go.destroyed || go.isPrefab || !go.activeInHierarchy) continue;
                foreach (var box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    // The box is treated as lined up with the world axes, so the object's rotation
                    // is ignored, unlike Unity's oriented box colliders.
                    var half = Vector3.Scale(box.transform.lossyScale, box.size) * 0.5f;
                    var c = box.transform.TransformPoint(box.center);
                    // A ray that starts inside a box hits it at distance 0 here; Unity's Raycast
                    // does not detect colliders that contain the origin.
                    if (Slab(ray, c - Abs(half), c + Abs(half), out float d) && d <= best)
                    {
                        best = d;
                        hit = new RaycastHit { collider = box };
                    }
                }
            }
            return hit.collider != null;
        }

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        static bool Slab(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            float tMin = 0, tMax = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;
        public float floor;
        public Vector3 velocity, angularVelocity;
        /// <summary>
        /// A new body rests until AddForce or AddTorque wakes it, so setting velocity alone moves
        /// nothing; in Unity a new body is awake and falls.
        /// </summary>
        bool sleeping = true;
        float moving;
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();

        static Rigidbody() { EngineHost.AfterUpdate += StepAll; }

        public void AddForce(Vector3 force) { velocity += force / mass * 0.02f; Wake(); }
        public void AddTorque(Vector3 torque) { angularVelocity += torque * 0.02f; Wake(); }
        public bool IsSleeping() => sleeping;

        void Wake()
        {
            sleeping = false;
            moving = 0;
            if (!bodies.Contains(this)) bodies.Add(this);
        }

        static void StepAll()
        {
            bodies.RemoveAll(b => b.destroyed);
            foreach (var b in bodies.ToList()) b.Step(Time.deltaTime);
        }

        void Step(float dt)
        {
            if (sleeping || isKinematic || !gameObject.activeInHierarchy) return;
            moving += dt;
            if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
            var t = transform;
            var p = t.position + velocity * dt;
            if (p.y < floor) { p.y = floor; velocity = new Vector3(velocity.x, -velocity.y * 0.3f, velocity.z); }
            t.position = p;
            t.rotation = Quaternion.Euler(angularVelocity * (dt * 57.2958f)) * t.rotation;
            float damping = (float)Math.Exp(-2.5 * dt);
            velocity = new Vector3(velocity.x * damping, velocity.y, velocity.z * damping);
            angularVelocity *= damping;
            bool slow = velocity.magnitude < 0.3f && angularVelocity.magnitude < 0.5f && p.y <= floor + 0.01f;
            if (slow || moving > 3)
            {
                t.rotation = Snap(t.rotation);
                t.position = new Vector3(p.x, floor, p.z);
                velocity = angularVelocity = Vector3.zero;
                sleeping = true;
            }
        }

        /// <summary>The right-angle rotation nearest to q: of the 64 Euler triples of right angles
        /// (all 24 such rotations), the one whose quaternion is closest.</summary>
        static Quaternion Snap(Quaternion q)
        {
            Quaternion best = q;
            float bestDot = -1;
            for (int i = 0; i < 64; i++)
            {
                var r = Quaternion.Euler(i % 4 * 90, i / 4 % 4 * 90, i / 16 * 90);
                float dot = Math.Abs(q.x * r.x + q.y * r.y + q.z * r.z + q.w * r.w);
                if (dot > bestDot) { bestDot = dot; best = r; }
            }
            return best;
        }
    }
}
