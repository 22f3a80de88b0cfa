// Stand-in for the Unity engine (UnityEngine): Object (Unity's null, Destroy, Find, Instantiate with serialized-field cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum HideFlags { None = 0, NotEditable = 8, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        internal readonly int id = --nextId;
        internal bool destroyed;
        string m_Name = "";

        public string name
        {
            get => this is Component c ? c.go.name : m_Name;
            set { if (this is Component c) c.go.name = value; else m_Name = value; }
        }
        public HideFlags hideFlags { get; set; }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if ((object)obj != null) Player.destroyQueue.Add((obj, Time.t + t)); }
        public static void DestroyImmediate(Object obj) => Player.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g == null) return;
            GameObject root = g.transform.root.gameObject;
            if (root.scn != null) root.scn = SceneManager.ddol;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => Player.Find<T>(false).ToArray();
        public static T FindObjectOfType<T>() where T : Object { var l = Player.Find<T>(false); return l.Count > 0 ? l[0] : null; }

        public static Object Instantiate(Object original) => Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

        static Object Clone(Object orig, Transform parent, bool pose, Vector3 pos, Quaternion rot)
        {
            if (orig == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = orig as GameObject ?? (orig as Component)?.go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                Object o = orig is Material m ? new Material(m) : (Object)Create(orig.GetType());
                CopyFields(orig, o, orig.GetType(), map, 0);
                o.name = orig.name + "(Clone)";
                return o;
            }
            GameObject root;
            Player.defer++;
            try
            {
                var pairs = new List<(Component, Component)>();
                root = CloneTree(src, map, pairs);
                foreach (var (a, b) in pairs) CopyFields(a, b, a.GetType(), map, 0);
                root.name = src.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (pose) { root.transform.position = pos; root.transform.rotation = rot; }
            }
            finally { Player.defer--; }
            Player.Activate(root);
            return orig is Component ? (Object)map[orig] : root;
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name);
            g.layer = s.layer; g.tag = s.tag; g.active = s.active; g.hideFlags = s.hideFlags;
            map[s] = g;
            Transform st = s.transform, gt = g.transform;
            map[st] = gt;
            gt.lp = st.lp; gt.lr = st.lr; gt.ls = st.ls;
            foreach (var c in s.comps)
                if (!(c is Transform) && !c.destroyed) { var d = g.AddRaw(c.GetType()); map[c] = d; pairs.Add((c, d)); }
            foreach (var k in st.kids) CloneTree(k.go, map, pairs).transform.SetParent(gt, false);
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerFields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CanSerialize(f.FieldType, 0))
                        l.Add(f);
            return fieldCache[t] = l.ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool CanSerialize(Type t, int depth)
        {
            // Every value type passes here, so Instantiate copies any struct field, including ones
            // Unity's serializer skips, such as structs without [Serializable] or DateTime.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (depth > 0 && (t.IsArray || IsList(t))) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), 1);
            if (IsList(t)) return CanSerialize(t.GetGenericArguments()[0], 1);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Create(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object src, object dst, Type t, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerFields(t)) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object v, Type t, Dictionary<object, object> map, int depth)
        {
            if (t.IsValueType) return v;
            if (t == typeof(string)) return v ?? "";
            if (typeof(Object).IsAssignableFrom(t)) return v == null ? null : map.TryGetValue(v, out var m) ? m : v;
            if (depth > 7) return null;
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                var s = (Array)v;
                var a = Array.CreateInstance(e, s?.Length ?? 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(s.GetValue(i), e, map, depth + 1), i);
                return a;
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(t);
                if (v != null) foreach (var x in (IList)v) l.Add(CopyValue(x, e, map, depth + 1));
                return l;
            }
            object n = Create(t);
            if (v != null) CopyFields(v, n, t, map, depth + 1);
            return n;
        }
    }
}
