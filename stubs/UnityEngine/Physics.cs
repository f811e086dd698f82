// Stand-in for the Unity engine's physics: colliders on layers and the queries the game makes
// (Raycast, Linecast, OverlapSphere, CheckSphere) with layer masks. No forces, no contacts.
// Own code, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int m) { return new LayerMask { mask = m }; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public abstract class Collider : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }

        internal abstract bool RaycastLocal(Ray ray, out float distance, out Vector3 normal);
        internal abstract Vector3 ClosestPoint(Vector3 point);
        public abstract Bounds bounds { get; }

        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float d; Vector3 n;
            if (!RaycastLocal(ray, out d, out n) || d > maxDistance) return false;
            hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
            return true;
        }

        internal float Scale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        internal static bool RaySphere(Ray ray, Vector3 center, float radius, out float distance)
        {
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - radius * radius;
            distance = 0f;
            if (c <= 0f) return true;
            float disc = b * b - c;
            if (disc < 0f || b > 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        float WorldRadius { get { return radius * Scale; } }
        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f); } }
        internal override bool RaycastLocal(Ray ray, out float distance, out Vector3 normal)
        {
            bool hit = RaySphere(ray, WorldCenter, WorldRadius, out distance);
            normal = (ray.GetPoint(distance) - WorldCenter).normalized;
            return hit;
        }
        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 d = point - WorldCenter;
            return d.magnitude <= WorldRadius ? point : WorldCenter + d.normalized * WorldRadius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                Vector3 e = size * 0.5f;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
        internal override bool RaycastLocal(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 end = transform.InverseTransformPoint(ray.origin + ray.direction);
            Vector3 dir = end - o;
            float scale = dir.magnitude;
            Bounds local = new Bounds(center, size);
            float d;
            normal = Vector3.up;
            distance = 0f;
            if (scale < 1e-8f || !local.IntersectRay(new Ray(o, dir), out d)) return false;
            distance = d / scale;
            Vector3 p = o + dir.normalized * d - center, e = size * 0.5f;
            Vector3 n = Vector3.zero;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = Mathf.Abs(Mathf.Abs(p[i]) - e[i]);
                if (gap < best) { best = gap; n = Vector3.zero; n[i] = Mathf.Sign(p[i]); }
            }
            normal = transform.TransformDirection(n);
            return true;
        }
        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 local = transform.InverseTransformPoint(point);
            return transform.TransformPoint(new Bounds(center, size).ClosestPoint(local));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            r = radius * Scale;
            Vector3 axis = Vector3.zero;
            axis[direction] = Mathf.Max(0f, height * 0.5f - radius);
            a = transform.TransformPoint(center + axis);
            b = transform.TransformPoint(center - axis);
        }
        public override Bounds bounds
        {
            get
            {
                Vector3 a, b; float r;
                Segment(out a, out b, out r);
                Bounds box = new Bounds(a, Vector3.one * r * 2f);
                box.Encapsulate(new Bounds(b, Vector3.one * r * 2f));
                return box;
            }
        }
        internal override bool RaycastLocal(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 a, b; float r;
            Segment(out a, out b, out r);
            return RayCapsule(ray, a, b, r, out distance, out normal);
        }
        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 a, b; float r;
            Segment(out a, out b, out r);
            return CapsuleClosest(point, a, b, r);
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            return len < 1e-10f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }
        internal static Vector3 CapsuleClosest(Vector3 p, Vector3 a, Vector3 b, float r)
        {
            Vector3 c = ClosestOnSegment(p, a, b), d = p - c;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }
        internal static bool RayCapsule(Ray ray, Vector3 a, Vector3 b, float r, out float distance, out Vector3 normal)
        {
            // March along the ray to the first point within r of the segment, then refine.
            distance = float.MaxValue;
            normal = Vector3.up;
            float reach = Vector3.Distance(ray.origin, (a + b) * 0.5f) + Vector3.Distance(a, b) + r;
            float step = Mathf.Max(r * 0.25f, 0.01f);
            float prev = 0f;
            for (float t = 0f; t <= reach + step; t += step)
            {
                Vector3 p = ray.GetPoint(t);
                if ((p - ClosestOnSegment(p, a, b)).magnitude <= r)
                {
                    float lo = prev, hi = t;
                    for (int i = 0; i < 16; i++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        Vector3 q = ray.GetPoint(mid);
                        if ((q - ClosestOnSegment(q, a, b)).magnitude <= r) hi = mid; else lo = mid;
                    }
                    distance = t == 0f ? 0f : hi;
                    Vector3 hitPoint = ray.GetPoint(distance);
                    normal = (hitPoint - ClosestOnSegment(hitPoint, a, b)).normalized;
                    return true;
                }
                prev = t;
            }
            return false;
        }
    }

    // A capsule standing upright, as Unity's is.
    public class CharacterController : CapsuleCollider
    {

    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in Scene.Objects.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components.ToArray())
                {
                    Collider col = c as Collider;
                    if (col != null && col.enabled && !col.destroyed) yield return col;
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            float best = distance;
            foreach (Collider c in Colliders(layerMask))
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, best)) { best = hit.distance; hitInfo = hit; any = true; }
            }
            return any;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit hit; return Raycast(ray, out hit, distance, layerMask); }
        public static bool Raycast(Ray ray, float distance) { return Raycast(ray, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            return Raycast(new Ray(origin, direction), distance, DefaultRaycastLayers);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(new Ray(start, end - start), out hitInfo, Vector3.Distance(start, end), layerMask);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit hit; return Linecast(start, end, out hit, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, DefaultRaycastLayers); }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
                if (Vector3.Distance(c.ClosestPoint(position), position) <= radius) found.Add(c);
            return found.ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }
        public static bool CheckSphere(Vector3 position, float radius) { return CheckSphere(position, radius, DefaultRaycastLayers); }
    }
}
