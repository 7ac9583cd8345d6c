// Stands in for the Unity engine's physics, plainly: thrown bodies roll a while and land on a random face; rays hit spheres on the masked layers.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 v;
        float roll;
        public Vector3 angularVelocity;

        /// <summary>A non-zero velocity throws the body: it rolls for about a second, then sleeps turned to a random face.</summary>
        public Vector3 velocity { get => v; set { v = value; if (value != Vector3.zero) roll = 1f; } }
        public bool IsSleeping() => roll <= 0f;

        internal void Tick(float dt)
        {
            if (roll <= 0f || (roll -= dt) > 0f) return;
            v = angularVelocity = Vector3.zero;
            int f = Random.Range(0, 6);
            var face = Quaternion.Euler(f < 4 ? 0f : f == 4 ? 90f : 270f, f < 4 ? 90f * f : 0f, 0f);
            transform.localRotation = Quaternion.Euler(0f, 0f, 90f * Random.Range(0, 4)) * face * transform.localRotation;
        }
    }

    /// <summary>Treated as a sphere of <c>radius</c> (scaled) at its object's world position.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool enabled = true;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => Host.Layers.TryGetValue(layerName, out var l) ? l : -1;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var c in Host.all)
            {
                if (c is not Collider k || k.dead || !k.enabled || !k.go.activeInHierarchy || (layerMask & 1 << k.go.layer) == 0) continue;
                var s = k.transform.lossyScale;
                float r = k.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                var m = origin - k.transform.position;
                float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - r * r, disc = b * b - q;
                if (q > 0f && b > 0f || disc < 0f) continue;
                float t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
                if (t > maxDistance || hitInfo.collider != null && t >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = k, point = origin + d * t, distance = t };
            }
            return hitInfo.collider != null;
        }
    }
}
