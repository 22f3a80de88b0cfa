// Stand-in for the Unity engine (UnityEngine): Player, the host-facing player loop (frames, messages, coroutines, scenes, assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        internal static readonly string[] layers = new string[32];
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
        internal static int defer, assetDepth;
        internal static bool inFrame;

        static Player() { layers[0] = "Default"; }

        static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();

        public static string DataPath { get; set; } = "";
        public static string PersistentDataPath { get; set; } = "";
        public static void AddLayer(int index, string name) => layers[index] = name;
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;
        // As Unity's Script Execution Order setting: Update, FixedUpdate and LateUpdate run by order (default 0), then creation.
        public static void SetExecutionOrder(Type type, int order) => executionOrder[type] = order;
        static int OrderOf(MonoBehaviour mb) => executionOrder.TryGetValue(mb.GetType(), out int o) ? o : 0;
        // behaviours stay sorted by execution order, then creation
        internal static void AddBehaviour(MonoBehaviour mb) => behaviours.Insert(behaviours.FindLastIndex(b => OrderOf(b) <= OrderOf(mb)) + 1, mb);
        public static bool QuitRequested { get; internal set; }

        public static GameObject BuildAsset(Func<GameObject> build)
        {
            assetDepth++; defer++;
            try { return build(); }
            finally { assetDepth--; defer--; }
        }

        internal static GameObject LoadAsset(string path)
        {
            if (assets.TryGetValue(path, out var g) && g != null) return g;
            if (prefabs.TryGetValue(path, out var build)) g = BuildAsset(build);
            else { string n = path.Substring(path.LastIndexOf('/') + 1); g = BuildAsset(() => new GameObject(n)); }
            return assets[path] = g;
        }

        public static void Frame(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = deltaTime;
                Time.unscaledT += deltaTime;
                Time.dt = deltaTime * Time.timeScale;
                Time.t += Time.dt;
                RunStarts();
                // Runs as many fixed steps as needed to catch up with Time.t, with no upper bound,
                // unlike Unity, which caps the catch-up with Time.maximumDeltaTime. For example, a
                // 1 s frame with a 0.02 s step runs FixedUpdate and Physics.Step 50 times.
                while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-7)
                {
                    Time.ft += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try { Call(m => m.FixedUpdate); Physics.Step(Time.fixedDeltaTime); }
                    finally { Time.inFixed = false; }
                    RunStarts();
                }
                Call(m => m.Update);
                RunCoroutines(false);
                Call(m => m.LateUpdate);
                RunCoroutines(true);
                RunDestroys();
                SceneManager.EndOfFrame();
                RunDestroys();
            }
            finally { inFrame = false; }
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.par == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingStart.Clear(); destroyQueue.Clear(); assets.Clear();
            defer = assetDepth = 0;
            QuitRequested = false;
            SceneManager.Clear();
            Physics.Clear();
            Time.Clear();
        }

        internal static bool Live(GameObject g) => defer == 0 && !g.IsAsset;

        // ---- messages ----
        internal sealed class Msgs { public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnTriggerEnter; }
        static readonly Dictionary<Type, Msgs> msgCache = new Dictionary<Type, Msgs>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var r)) return r;
            for (Type b = t; r == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                foreach (var m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { r = m; if (m.GetParameters().Length == 0) break; }
            return methodCache[(t, name)] = r;
        }

        internal static Msgs MsgsOf(Type t)
        {
            if (msgCache.TryGetValue(t, out var m)) return m;
            MethodInfo F(string n, int args) { var x = FindMethod(t, n); return x != null && x.GetParameters().Length == args ? x : null; }
            return msgCache[t] = new Msgs
            {
                Awake = F("Awake", 0), OnEnable = F("OnEnable", 0), Start = F("Start", 0), Update = F("Update", 0),
                FixedUpdate = F("FixedUpdate", 0), LateUpdate = F("LateUpdate", 0), OnDisable = F("OnDisable", 0),
                OnDestroy = F("OnDestroy", 0), OnTriggerEnter = F("OnTriggerEnter", 1)
            };
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object arg, bool runCoroutine = true)
        {
            if (m == null) return null;
            object[] args = null;
            var ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type t = ps[0].ParameterType;
                if (arg == null) args = new[] { t.IsValueType ? Activator.CreateInstance(t) : null };
                else if (t.IsInstanceOfType(arg)) args = new[] { arg };
                else
                {
                    try { args = new[] { Convert.ChangeType(arg, t) }; }
                    catch { Debug.LogError("Failed to call function " + m.Name + " of class " + mb.GetType().Name + ": wrong argument"); return null; }
                }
            }
            try
            {
                object r = m.Invoke(mb, args);
                // Any message whose method returns an IEnumerator is started as a coroutine, Awake
                // and Update included, whereas Unity reports an error for an Awake or Update
                // written as a coroutine.
                if (runCoroutine && r is IEnumerator e) mb.StartCoroutine(e);
                return r;
            }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); return null; }
        }

        static void Call(Func<Msgs, MethodInfo> sel)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.onEnabled && mb.started) { var m = sel(MsgsOf(mb.GetType())); if (m != null) Invoke(mb, m, null); }
        }

        internal static bool Send(GameObject g, string method, object arg)
        {
            bool any = false;
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    var m = FindMethod(mb.GetType(), method);
                    if (m != null) { any = true; Invoke(mb, m, arg); }
                }
            return any;
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var a = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in a)
                    if (!mb.destroyed && mb.onEnabled && !mb.started) { mb.started = true; Invoke(mb, MsgsOf(mb.GetType()).Start, null); }
            }
        }

        // ---- lifecycle ----
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Invoke(mb, MsgsOf(mb.GetType()).Awake, null); }
            if (!mb.destroyed && mb.enabled && !mb.onEnabled && mb.go.activeInHierarchy) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            mb.onEnabled = true;
            if (!mb.started) pendingStart.Add(mb);
            Invoke(mb, MsgsOf(mb.GetType()).OnEnable, null);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Invoke(mb, MsgsOf(mb.GetType()).OnDisable, null);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || mb.destroyed || !mb.go.activeInHierarchy || !Live(mb.go)) return;
            if (mb.enabled) { if (!mb.onEnabled) Enable(mb); }
            else Disable(mb);
        }

        internal static void Activate(GameObject g)
        {
            if (g.destroyed || !g.activeInHierarchy || !Live(g)) return;
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Wake(mb);
            foreach (var k in g.transform.kids.ToArray()) if (k.go.active) Activate(k.go);
        }

        internal static void Deactivate(GameObject g)
        {
            if (g.destroyed || !Live(g)) return;
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) { Disable(mb); mb.StopAllCoroutines(); }
            foreach (var k in g.transform.kids.ToArray()) if (k.go.active) Deactivate(k.go);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                Kill(g);
                g.transform.par?.kids.Remove(g.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (Live(c.go)) { Disable(mb); mb.StopAllCoroutines(); if (mb.awoken) Invoke(mb, MsgsOf(mb.GetType()).OnDestroy, null); }
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            bool live = Live(g);
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    mb.StopAllCoroutines();
                    if (live && mb.awoken) Invoke(mb, MsgsOf(mb.GetType()).OnDestroy, null);
                }
            foreach (var k in g.transform.kids.ToArray()) Kill(k.go);
            foreach (var c in g.comps) { c.destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); }
            g.destroyed = true;
            objects.Remove(g);
        }

        static void RunDestroys()
        {
            if (destroyQueue.Count == 0) return;
            var due = destroyQueue.FindAll(d => d.time <= Time.t);
            destroyQueue.RemoveAll(d => d.time <= Time.t);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static List<T> Find<T>(bool all) where T : Object
        {
            var l = new List<T>();
            foreach (var g in objects)
            {
                if (!all && (!g.activeInHierarchy || g.IsAsset)) continue;
                if (g is T tg) l.Add(tg);
                foreach (var c in g.comps) if (!c.destroyed && c is T tc) l.Add(tc);
            }
            return l;
        }

        // ---- coroutines ----
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co, true); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co, true); return; }
                    continue;
                }
                object y = top.Current;
                co.frame = Time.frameCount;
                co.waitOn = null;
                switch (y)
                {
                    case IEnumerator e: co.stack.Push(e); continue;
                    case Coroutine c when !c.done: co.kind = 3; (c.waiters ??= new List<Coroutine>()).Add(co); return;
                    case WaitForSeconds w: co.kind = 1; co.until = Time.t + w.seconds; return;
                    case WaitForEndOfFrame _: co.kind = 2; if (!inFrame) co.frame++; return;
                    case AsyncOperation _: case WWW _: co.kind = 4; co.waitOn = y; return;
                    default: co.kind = 0; return;
                }
            }
        }

        internal static void Finish(Coroutine co, bool resumeWaiters)
        {
            if (co.done) return;
            co.done = true;
            co.owner.routines.Remove(co);
            if (co.waiters == null) return;
            var w = co.waiters; co.waiters = null;
            foreach (var p in w) if (!p.done && p.kind == 3) { if (resumeWaiters) Step(p); else p.kind = 0; }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool go = endOfFrame ? co.kind == 2 && co.frame <= Time.frameCount
                    : co.kind == 0 ? co.frame < Time.frameCount
                    : co.kind == 1 ? co.frame < Time.frameCount && Time.t >= co.until
                    : co.kind == 4 && co.frame < Time.frameCount && (co.waitOn is AsyncOperation a ? a.isDone : ((WWW)co.waitOn).isDone);
                if (go) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
