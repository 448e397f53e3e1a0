// Stand-in for the Unity engine (UnityEngine): rays, colliders and raycasts against oriented box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 o, d;
        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
        public Vector3 origin { get { return o; } }
        public Vector3 direction { get { return d; } }
        public Vector3 GetPoint(float distance) { return o + d * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    /// <summary>
    /// Only BoxCollider overrides Hit, so a collider of any other type is never hit by these
    /// raycasts; Unity tests every collider shape.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        // Distance along the ray where it enters the collider, or -1.
        internal virtual float Hit(Ray ray, float maxDistance) { return -1f; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override float Hit(Ray ray, float maxDistance)
        {
            // The ray in the box's local space; the ray parameter is unchanged by the affine map.
            Vector3 o = transform.InverseTransformPoint(ray.origin), e = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float[] org = { o.x, o.y, o.z }, dir = { e.x, e.y, e.z };
            float[] min = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 };
            float[] max = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (org[i] < min[i] || org[i] > max[i]) return -1f;
                    continue;
                }
                float a = (min[i] - org[i]) / dir[i], b = (max[i] - org[i]) / dir[i];
                enter = Math.Max(enter, Math.Min(a, b));
                exit = Math.Min(exit, Math.Max(a, b));
            }
            return enter <= exit && enter >= 0f && enter <= maxDistance ? enter : -1f;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = default(RaycastHit);
            foreach (RaycastHit h in hits) if (hitInfo.collider == null || h.distance < hitInfo.distance) hitInfo = h;
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layermask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), distance, layermask);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                {
                    if (!(c is Collider col) || !col.enabled) continue;
                    float t = col.Hit(ray, distance);
                    if (t >= 0f) hits.Add(new RaycastHit { point = ray.GetPoint(t), distance = t, collider = col });
                }
            }
            return hits.ToArray();
        }
    }
}
