// Stand-in for the Unity engine (UnityEngine): GameObject (activation, components, messages).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal SceneData scn;
        internal bool active = true;
        readonly Transform tr;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scn = Player.assetDepth > 0 ? null : SceneManager.active;
            Player.objects.Add(this);
            tr = (Transform)AddRaw(typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        /// <summary>
        /// This stub keeps any layer number and any tag string, unlike Unity, which logs an error
        /// for layers outside 0 to 31 and throws for a tag that is not defined.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (tr.par == null || tr.par.go.activeInHierarchy);
        internal bool IsAsset => tr.root.go.scn == null;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) { if (value) Player.Activate(this); else Player.Deactivate(this); }
        }

        internal Component AddRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) Player.AddBehaviour(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add " + t);
                return null;
            }
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && !r.IsAbstract && GetComponent(r) == null) AddComponent(r);
            var c = AddRaw(t);
            if (c is MonoBehaviour mb && activeInHierarchy && Player.Live(this)) Player.Wake(mb);
            return c;
        }

        public Component GetComponent(Type t)
        {
            foreach (var c in comps) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in comps) if (!c.destroyed && c is T r) return r;
            return default;
        }

        void Collect<T>(List<T> l, bool inactive, bool first)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (var c in comps) if (!c.destroyed && c is T r) { l.Add(r); if (first) return; }
            foreach (var k in tr.kids.ToArray()) { if (first && l.Count > 0) return; k.go.Collect(l, inactive, first); }
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>(); Collect(l, includeInactive, true);
            return l.Count > 0 ? l[0] : default;
        }
        public Component GetComponentInChildren(Type t) => GetComponentInChildren(t, false);
        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            var l = new List<Component>(); Collect(l, includeInactive, false);
            return l.Find(t.IsInstanceOfType);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>(); Collect(l, includeInactive, false);
            return l.ToArray();
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Broadcast(string m, object p)
        {
            if (!activeInHierarchy) return false;
            bool any = Player.Send(this, m, p);
            foreach (var k in tr.kids.ToArray()) any |= k.go.Broadcast(m, p);
            return any;
        }
    }
}
