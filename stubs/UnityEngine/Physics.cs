// Stand-in for the Unity engine (UnityEngine): plain physics (colliders, rigidbodies, triggers, ray and sweep casts, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    public struct Ray
    {
        Vector3 o, d;
        public Vector3 origin { get => o; set => o = value; }
        public Vector3 direction { get => d; set => d = value.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        int m;
        public static implicit operator int(LayerMask mask) => mask.m;
        public static implicit operator LayerMask(int v) => new LayerMask { m = v };
        public static int NameToLayer(string layerName) => Array.IndexOf(Player.layers, layerName);
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.par) { var r = t.go.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
        public Bounds bounds
        {
            get
            {
                if (this is SphereCollider s) { Vector3 c = s.WorldCenter(out float r); return new Bounds(c, Vector3.one * (2 * r)); }
                var b = (BoxCollider)this;
                Vector3 h = b.HalfExtents(), bc = transform.TransformPoint(b.center);
                Quaternion q = transform.rotation;
                Vector3 ax = Abs(q * new Vector3(h.x, 0, 0)) + Abs(q * new Vector3(0, h.y, 0)) + Abs(q * new Vector3(0, 0, h.z));
                return new Bounds(bc, ax * 2);
            }
        }
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal Vector3 ClosestPoint(Vector3 p, float inflate)
        {
            if (this is SphereCollider s)
            {
                Vector3 c = s.WorldCenter(out float r), d = p - c;
                r += inflate;
                return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
            }
            var b = (BoxCollider)this;
            Vector3 h = b.HalfExtents() + Vector3.one * inflate, bc = transform.TransformPoint(b.center);
            Quaternion q = transform.rotation;
            Vector3 l = Quaternion.Inverse(q) * (p - bc);
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return bc + q * l;
        }

        internal bool Cast(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 n)
        {
            n = Vector3.zero; t = 0;
            if (this is SphereCollider s)
            {
                Vector3 c = s.WorldCenter(out float r), m = o - c;
                r += inflate;
                float bq = Vector3.Dot(m, d), cq = m.sqrMagnitude - r * r;
                if (cq > 0 && bq > 0) return false;
                float disc = bq * bq - cq;
                if (disc < 0) return false;
                t = Math.Max(0, -bq - (float)Math.Sqrt(disc));
                n = (o + d * t - c).normalized;
                return true;
            }
            var b = (BoxCollider)this;
            Vector3 h = b.HalfExtents() + Vector3.one * inflate, bc = transform.TransformPoint(b.center);
            Quaternion q = transform.rotation, iq = Quaternion.Inverse(q);
            Vector3 lo = iq * (o - bc), ld = iq * d;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, di = i == 0 ? ld.x : i == 1 ? ld.y : ld.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
                if (Math.Abs(di) < 1e-8f) { if (oi < -hi || oi > hi) return false; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                float sg = -Math.Sign(di);
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            t = Math.Max(0, tmin);
            n = q * (axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign));
            return true;
        }

        internal bool Usable => !destroyed && m_Enabled && go.activeInHierarchy && !go.IsAsset;
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal Vector3 WorldCenter(out float r)
        {
            Vector3 s = transform.lossyScale;
            r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return transform.TransformPoint(m_Center);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal Vector3 HalfExtents()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), Math.Abs(m_Size.z * s.z)) * 0.5f;
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / m_Mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m_Mass; break;
                default: velocity += force; break;
            }
        }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int mask)
        {
            var l = new List<Collider>();
            foreach (var g in Player.objects)
                if ((mask & (1 << g.layer)) != 0)
                    foreach (var c in g.comps) if (c is Collider k && k.Usable) l.Add(k);
            return l;
        }

        /// <summary>
        /// Only trigger pairs with at least one rigidbody are checked, and only OnTriggerEnter is
        /// sent; unlike Unity, bodies pass through solid colliders with no collision response, and
        /// no OnTriggerStay, OnTriggerExit or OnCollision messages are sent.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var g in Player.objects.ToArray())
            {
                var rb = g.GetComponent<Rigidbody>();
                if (rb == null || rb.isKinematic || !g.activeInHierarchy || g.IsAsset) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                Transform t = g.transform;
                t.position += rb.velocity * dt;
                Vector3 w = rb.angularVelocity;
                // Angular velocity never decays here, while Unity's default angular drag of 0.05
                // slows a spinning body.
                if (w.sqrMagnitude > 0) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
            }
            var cols = Colliders(-1);
            var bodies = cols.ConvertAll(c => c.attachedRigidbody);
            var bounds = cols.ConvertAll(c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            var enter = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!(a.isTrigger || b.isTrigger) || (bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] && bodies[i] != null) continue;
                    if (!bounds[i].Intersects(bounds[j]) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) enter.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in enter) { Trigger(a, b); Trigger(b, a); }
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) { Vector3 c = sa.WorldCenter(out float r); return (b.ClosestPoint(c, 0) - c).sqrMagnitude <= r * r; }
            if (b is SphereCollider) return Overlap(b, a);
            // Two boxes count as overlapping as soon as their world bounds intersect, so rotated
            // boxes can trigger early; Unity tests the exact shapes.
            return true;
        }

        static void Trigger(Collider self, Collider other)
        {
            var targets = new List<GameObject> { self.go };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.go != self.go) targets.Add(rb.go);
            foreach (var g in targets)
                if (g.activeInHierarchy && !self.destroyed && !other.destroyed)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken)
                            Player.Invoke(mb, Player.MsgsOf(mb.GetType()).OnTriggerEnter, other);
        }

        internal static void Clear() => touching.Clear();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        /// <summary>
        /// An origin inside a collider hits it at distance 0 here, because Cast clamps t to 0;
        /// Unity's Raycast does not report colliders the ray starts inside.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            bool hit = false;
            foreach (var c in Colliders(layerMask))
                if (c.Cast(origin, d, 0, out float t, out Vector3 n) && t <= maxDistance && (!hit || t < hitInfo.distance))
                {
                    hit = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                }
            return hit;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask) =>
            Sweep(new[] { ray.origin }, radius, ray.direction, maxDistance, layerMask);

        /// <summary>
        /// Approximates the capsule by sweeping spheres spaced along the segment, whereas Unity
        /// sweeps the exact capsule, so hits near the gaps between spheres can differ. For example,
        /// ends 2 apart with radius 0.5 give ceil(4)+1 = 5 spheres, and the count is clamped to
        /// 2..16.
        /// </summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layermask)
        {
            int n = Mathf.Clamp(Mathf.CeilToInt((point2 - point1).magnitude / Math.Max(radius, 0.01f)) + 1, 2, 16);
            var pts = new Vector3[n];
            for (int i = 0; i < n; i++) pts[i] = Vector3.Lerp(point1, point2, i / (float)(n - 1));
            return Sweep(pts, radius, direction, maxDistance, layermask);
        }

        static RaycastHit[] Sweep(Vector3[] origins, float radius, Vector3 direction, float maxDistance, int mask)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(mask))
            {
                bool hit = false; float best = 0; Vector3 from = Vector3.zero;
                foreach (var o in origins)
                    if (c.Cast(o, d, radius, out float t, out _) && t <= maxDistance && (!hit || t < best)) { hit = true; best = t; from = o + d * t; }
                if (!hit) continue;
                Vector3 p = c.ClosestPoint(from, 0);
                hits.Add(new RaycastHit { point = p, normal = (from - p).normalized, distance = best, collider = c });
            }
            return hits.ToArray();
        }
    }
}
