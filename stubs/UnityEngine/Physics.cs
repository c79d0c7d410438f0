// Stand-in for the Unity engine: Physics queries over the scene's colliders, Collider, SphereCollider, BoxCollider, Ray, RaycastHit, Camera, Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Queries see the enabled colliders of active scene objects, triggers included; a collider is in mask m when (m &amp; (1 &lt;&lt; layer)) != 0.</summary>
    public static class Physics
    {
        static List<Collider> Live(int layerMask) =>
            EngineLoop.colliders.FindAll(c => c.enabled && EngineLoop.Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        /// <summary>The nearest hit; a collider that contains the origin is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Live(layerMask))
            {
                if (c.Ray(ray.origin, ray.direction, out float t) && t <= maxDistance && (!found || t < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t };
                }
            }
            return found;
        }

        /// <summary>Every collider the swept sphere touches; one already overlapping at the start has distance 0 and point zero, as in Unity.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Live(layerMask))
            {
                if (c.Sweep(origin, d, radius, maxDistance, out float t))
                {
                    hits.Add(new RaycastHit { collider = c, distance = t, point = t == 0 ? new Vector3(0, 0, 0) : c.Closest(origin + d * t) });
                }
            }
            return hits.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1)
        {
            int count = 0;
            foreach (Collider c in Live(layerMask))
            {
                if (count < results.Length && c.Distance(position) <= radius)
                {
                    results[count++] = c;
                }
            }
            return count;
        }

        /// <summary>Positions are read live from the transforms, so there is nothing to do.</summary>
        public static void SyncTransforms()
        {
        }
    }

    /// <summary>Shapes are placed by the transform: centre at TransformPoint(center), scaled by the lossy scale, boxes oriented by the rotation.</summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal abstract Vector3 WorldCenter { get; }
        internal abstract float Extent { get; }
        /// <summary>Distance from a point to the shape (0 inside).</summary>
        internal abstract float Distance(Vector3 p);
        internal abstract Vector3 Closest(Vector3 p);
        /// <summary>Entry distance along a unit direction; false when missed or when the origin is inside.</summary>
        internal abstract bool Ray(Vector3 origin, Vector3 direction, out float t);

        /// <summary>First distance at which a sphere of radius r moving along a unit direction touches the shape (0 when it already does).
        /// The distance to a convex shape is convex along a line: ternary search for a touching point, then bisection for the first one.</summary>
        internal virtual bool Sweep(Vector3 origin, Vector3 direction, float r, float maxDistance, out float t)
        {
            t = 0;
            if (Distance(origin) <= r)
            {
                return true;
            }
            float a = 0, b = Math.Min(maxDistance, (WorldCenter - origin).magnitude + Extent + r), hit = -1;
            for (int i = 0; i < 100 && hit < 0; i++)
            {
                float m1 = a + (b - a) / 3, m2 = b - (b - a) / 3;
                float f1 = Distance(origin + direction * m1), f2 = Distance(origin + direction * m2);
                if (f1 <= r) hit = m1;
                else if (f2 <= r) hit = m2;
                else if (f1 <= f2) b = m2;
                else a = m1;
            }
            if (hit < 0)
            {
                return false;
            }
            float lo = 0;
            for (int i = 0; i < 60; i++)
            {
                float m = (lo + hit) / 2;
                if (Distance(origin + direction * m) <= r) hit = m;
                else lo = m;
            }
            t = hit;
            return true;
        }

        internal bool Overlaps(Collider other)
        {
            if (this is SphereCollider s)
            {
                return other.Distance(s.WorldCenter) <= s.WorldRadius;
            }
            if (other is SphereCollider o)
            {
                return Distance(o.WorldCenter) <= o.WorldRadius;
            }
            return BoxCollider.Overlap((BoxCollider)this, (BoxCollider)other);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
        internal override float Extent => WorldRadius;
        internal override float Distance(Vector3 p) => Math.Max(0, (p - WorldCenter).magnitude - WorldRadius);

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = WorldCenter, v = p - c;
            return v.magnitude <= WorldRadius ? p : c + v.normalized * WorldRadius;
        }

        internal override bool Ray(Vector3 origin, Vector3 direction, out float t) => Hit(origin, direction, WorldRadius, out t) && t > 0;

        internal override bool Sweep(Vector3 origin, Vector3 direction, float r, float maxDistance, out float t) =>
            Hit(origin, direction, WorldRadius + r, out t) && t <= maxDistance;

        // Ray against a sphere of radius R round the centre: t = 0 when the origin is inside.
        bool Hit(Vector3 origin, Vector3 direction, float R, out float t)
        {
            Vector3 oc = origin - WorldCenter;
            float b = Vector3.Dot(oc, direction), c = Vector3.Dot(oc, oc) - R * R, disc = b * b - c;
            t = 0;
            if (c <= 0)
            {
                return true;
            }
            if (disc < 0)
            {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            return t >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal Vector3 Half
        {
            get
            {
                Vector3 s = Transform.Mul(size, transform.lossyScale);
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
            }
        }
        internal override float Extent => Half.magnitude;
        Vector3 Local(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - WorldCenter);

        internal override float Distance(Vector3 p)
        {
            Vector3 l = Local(p), h = Half;
            return new Vector3(Math.Max(Math.Abs(l.x) - h.x, 0), Math.Max(Math.Abs(l.y) - h.y, 0), Math.Max(Math.Abs(l.z) - h.z, 0)).magnitude;
        }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 l = Local(p), h = Half;
            Vector3 clamped = new Vector3(Math.Clamp(l.x, -h.x, h.x), Math.Clamp(l.y, -h.y, h.y), Math.Clamp(l.z, -h.z, h.z));
            return WorldCenter + transform.rotation * clamped;
        }

        // Slabs in the box's frame.
        internal override bool Ray(Vector3 origin, Vector3 direction, out float t)
        {
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 lo = inverse * (origin - WorldCenter), ld = inverse * direction, h = Half;
            float[] p = { lo.x, lo.y, lo.z }, v = { ld.x, ld.y, ld.z }, e = { h.x, h.y, h.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(v[i]) < 1e-9f)
                {
                    if (Math.Abs(p[i]) > e[i]) return false;
                    continue;
                }
                float t1 = (-e[i] - p[i]) / v[i], t2 = (e[i] - p[i]) / v[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            t = near;
            return near <= far && near > 0;
        }

        // Separating axis test of two oriented boxes.
        internal static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Quaternion ra = a.transform.rotation, rb = b.transform.rotation;
            Vector3[] A = { ra * new Vector3(1, 0, 0), ra * new Vector3(0, 1, 0), ra * new Vector3(0, 0, 1) };
            Vector3[] B = { rb * new Vector3(1, 0, 0), rb * new Vector3(0, 1, 0), rb * new Vector3(0, 0, 1) };
            Vector3 ha = a.Half, hb = b.Half, d = b.WorldCenter - a.WorldCenter;
            List<Vector3> axes = new List<Vector3>(A);
            axes.AddRange(B);
            foreach (Vector3 x in A)
            {
                foreach (Vector3 y in B)
                {
                    axes.Add(Vector3.Cross(x, y));
                }
            }
            foreach (Vector3 L in axes)
            {
                if (L.sqrMagnitude < 1e-10f)
                {
                    continue;
                }
                float extentA = ha.x * Math.Abs(Vector3.Dot(A[0], L)) + ha.y * Math.Abs(Vector3.Dot(A[1], L)) + ha.z * Math.Abs(Vector3.Dot(A[2], L));
                float extentB = hb.x * Math.Abs(Vector3.Dot(B[0], L)) + hb.y * Math.Abs(Vector3.Dot(B[1], L)) + hb.z * Math.Abs(Vector3.Dot(B[2], L));
                if (Math.Abs(Vector3.Dot(d, L)) > extentA + extentB)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>
    /// A perspective camera looking along its transform's forward (vertical fieldOfView, aspect Screen.width/height,
    /// screen origin bottom-left). Camera.main: the first-created enabled camera on an active scene object tagged
    /// "MainCamera"; when there is none, the first-created enabled camera on an active scene object.
    /// </summary>
    public class Camera : Behaviour
    {
        const float nearClipPlane = 0.3f;

        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in EngineLoop.cameras)
                {
                    if (c.enabled && EngineLoop.Live(c))
                    {
                        if (c.gameObject.tag == "MainCamera")
                        {
                            return c;
                        }
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360);
        static float Aspect => (float)Screen.width / Screen.height;

        /// <summary>A ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 local = new Vector3((2 * position.x / Screen.width - 1) * TanHalf * Aspect, (2 * position.y / Screen.height - 1) * TanHalf, 1);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * nearClipPlane), rotation * local);
        }

        /// <summary>Screen x, y in pixels and z = depth along the camera's forward in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1) * 0.5f * Screen.width, (l.y / (l.z * TanHalf) + 1) * 0.5f * Screen.height, l.z);
        }
    }
}
