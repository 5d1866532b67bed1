// Stand-in for UnityEngine.Physics, Collider, BoxCollider, MeshCollider and RaycastHit (Unity engine):
// a ray cast against the enabled box and quad colliders of the active objects, nearest hit first.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { internal get; set; } = true;

        // Distance along the ray (a unit direction) to this collider, and the world normal there;
        // a ray starting inside the shape does not hit it, as in Unity.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            return false;
        }

        // The ray in the collider's local space (same ray parameter as in world space).
        internal bool ToLocal(Ray ray, out Vector3 origin, out Vector3 direction, out Vector3 scale)
        {
            scale = transform.lossyScale;
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            origin = Quaternion.Rotate(inverse, ray.origin - transform.position);
            direction = Quaternion.Rotate(inverse, ray.direction);
            if (scale.x == 0 || scale.y == 0 || scale.z == 0)
                return false;
            Vector3 inv = new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z);
            origin = Vector3.ScaleBy(origin, inv);
            direction = Vector3.ScaleBy(direction, inv);
            return true;
        }

        // A local-space normal to world space (inverse transpose of the scale, then rotation).
        internal Vector3 NormalToWorld(Vector3 local, Vector3 scale)
        {
            Vector3 n = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            return Quaternion.Rotate(transform.rotation, n).normalized;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        internal Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            if (!ToLocal(ray, out Vector3 o, out Vector3 d, out Vector3 scale))
                return false;
            float[] os = { o.x - center.x, o.y - center.y, o.z - center.z };
            float[] ds = { d.x, d.y, d.z };
            float[] half = { size.x / 2, size.y / 2, size.z / 2 };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0)
                {
                    if (Math.Abs(os[i]) > half[i])
                        return false;
                    continue;
                }
                float t1 = (-half[i] - os[i]) / ds[i];
                float t2 = (half[i] - os[i]) / ds[i];
                float enter = Math.Min(t1, t2);
                if (enter > near)
                {
                    near = enter;
                    axis = i;
                    sign = ds[i] > 0 ? -1 : 1;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (axis < 0 || near > far || near < 0)
                return false;
            Vector3 local = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            distance = near;
            normal = NormalToWorld(local, scale);
            return true;
        }
    }

    // The collider of a Quad primitive: a unit quad in the local XY plane, facing -Z; both sides hit.
    internal sealed class MeshCollider : Collider
    {
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            if (!ToLocal(ray, out Vector3 o, out Vector3 d, out Vector3 scale) || d.z == 0)
                return false;
            float t = -o.z / d.z;
            Vector3 p = o + d * t;
            if (t < 0 || Math.Abs(p.x) > 0.5f || Math.Abs(p.y) > 0.5f)
                return false;
            distance = t;
            normal = NormalToWorld(new Vector3(0, 0, o.z > 0 ? 1 : -1), scale);
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        internal Vector3 normal { get; set; }
        internal float distance { get; set; }
        internal Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        // Bit n of layerMask set means objects on layer n can be hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                if (c.Intersect(ray, out float distance, out Vector3 normal) && distance <= maxDistance
                    && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * distance, normal = normal, distance = distance };
                }
            }
            return found;
        }
    }
}
