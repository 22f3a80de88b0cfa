// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy, local and world pose).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Self is named here. Unity also has Space.World, which is 0. A cast 0 takes the
    /// world-space branch in Turn.
    /// </summary>
    public enum Space { Self = 1 }

    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        public bool hasChanged { get; set; } = true;
        public Vector3 localPosition { get => lp; set { lp = value; hasChanged = true; } }
        public Quaternion localRotation { get => lr; set { lr = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get => ls; set { ls = value; hasChanged = true; } }
        public Vector3 position
        {
            get => par == null ? lp : par.TransformPoint(lp);
            set => localPosition = par == null ? value : par.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => par == null ? lr : par.rotation * lr;
            set => localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        /// <summary>
        /// Scales are multiplied per axis here, ignoring rotation. Unity derives lossyScale from
        /// the full matrix, so a rotated parent with non-uniform scale gives other values there.
        /// </summary>
        public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Transform parent { get => par; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == par) return;
            for (var t = p; t != null; t = t.par) if (t == this) return;
            bool was = go.activeInHierarchy;
            var scene = root.go.scn;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (p == null) go.scn = scene;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (p != null) { var s = p.lossyScale; ws = new Vector3(D(ws.x, s.x), D(ws.y, s.y), D(ws.z, s.z)); }
                localScale = ws;
            }
            hasChanged = true;
            if (was != go.activeInHierarchy) { if (was) Player.Deactivate(go); else Player.Activate(go); }
        }
        static float D(float a, float b) => b == 0 ? 0 : a / b;

        public void DetachChildren() { foreach (var k in kids.ToArray()) k.SetParent(null, true); }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform f = null;
                foreach (var k in t.kids) if (k.go.name == part) { f = k; break; }
                if (f == null) return null;
                t = f;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            p = lp + lr * Vector3.Scale(ls, p);
            return par == null ? p : par.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            p = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(D(p.x, ls.x), D(p.y, ls.y), D(p.z, ls.z));
        }
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo) => Turn(Quaternion.Euler(eulers), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
        void Turn(Quaternion q, Space s)
        {
            if (s == Space.Self) localRotation = lr * q;
            else rotation = q * rotation;
        }
    }
}
