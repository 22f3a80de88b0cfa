// Stand-in for HOTween (Holoville.HOTween): tweens named public fields/properties by reflection over scaled game time.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween;

public class HOTweenComponent : MonoBehaviour
{
    /// <summary>
    /// Nothing here fills generatedTweeners, so it stays null; HOTween's own component builds its
    /// tweeners from settings made in the editor.
    /// </summary>
    public List<Tweener> generatedTweeners;
}

namespace Holoville.HOTween.Core
{
    internal class CorePlaceholder { }
}

namespace Holoville.HOTween.Core.Easing
{
    internal class EasingPlaceholder { }
}

namespace Holoville.HOTween
{
    public enum EaseType { EaseOutQuad, EaseInOutQuad, EaseOutCubic, EaseInOutCubic, EaseOutQuint, EaseOutBack, EaseOutElastic }

    public interface IHOTweenComponent { }

    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal abstract float Length { get; }

        // Advances by dt; returns the time left over once complete, or -1 while running.
        internal abstract float Advance(float dt);
        internal abstract void Rewind();
        internal abstract bool Has(object target);

        public void Play()
        {
            HOTween.Run(this);
        }

        public void Restart()
        {
            Rewind();
            HOTween.Run(this);
        }
    }

    public class TweenParms
    {
        internal readonly List<(string name, object val, bool rel)> props = new List<(string, object, bool)>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float delay;

        public TweenParms Prop(string p_propName, object p_endValObject)
        {
            return Prop(p_propName, p_endValObject, false);
        }

        public TweenParms Prop(string p_propName, object p_endValObject, bool p_isRelative)
        {
            props.Add((p_propName, p_endValObject, p_isRelative));
            return this;
        }

        public TweenParms Ease(EaseType p_easeType)
        {
            ease = p_easeType;
            return this;
        }

        public TweenParms Delay(float p_delay)
        {
            delay = p_delay;
            return this;
        }
    }

    public class SequenceParms
    {
        /// <summary>
        /// The flag is ignored: a finished sequence only leaves the running list and can be
        /// restarted, whereas in HOTween AutoKill(true) destroys the sequence once it completes.
        /// </summary>
        public SequenceParms AutoKill(bool p_active)
        {
            return this;
        }
    }

    public class Tweener : ABSTweenComponent
    {
        class PropTween
        {
            public MemberInfo member;
            public Type type;
            public object val, from, to;
            public bool rel;
        }

        readonly object target;
        readonly float duration, delay;
        readonly List<PropTween> props = new List<PropTween>();
        internal EaseType ease;
        internal float period = 0.3f;
        float elapsed;
        bool started;

        internal Tweener(object p_target, float p_duration, TweenParms p_parms, bool p_from)
        {
            target = p_target;
            duration = p_duration;
            delay = p_parms.delay;
            ease = p_parms.ease;
            foreach (var p in p_parms.props)
            {
                Type t = target.GetType();
                MemberInfo m = (MemberInfo)t.GetProperty(p.name, BindingFlags.Public | BindingFlags.Instance) ?? t.GetField(p.name, BindingFlags.Public | BindingFlags.Instance);
                if (m == null)
                {
                    Debug.LogWarning("HOTween: no property " + p.name + " on " + t.Name);
                    continue;
                }
                Type mt = m is PropertyInfo pi ? pi.PropertyType : ((FieldInfo)m).FieldType;
                props.Add(new PropTween { member = m, type = mt, val = Convert(mt, p.val), rel = p.rel });
            }
            if (p_from)
            {
                foreach (PropTween p in props)
                {
                    p.to = Get(p);
                    p.from = p.rel ? Add(p.type, p.to, p.val) : p.val;
                    Set(p, p.from);
                }
                started = true;
            }
        }

        internal override float Length
        {
            get { return delay + duration; }
        }

        internal override bool Has(object p_target)
        {
            return ReferenceEquals(target, p_target);
        }

        internal override float Advance(float dt)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                return 0;
            }
            elapsed += dt;
            if (elapsed < delay)
            {
                return -1;
            }
            if (!started)
            {
                foreach (PropTween p in props)
                {
                    p.from = Get(p);
                    p.to = p.rel ? Add(p.type, p.from, p.val) : p.val;
                }
                started = true;
            }
            float k = duration > 0 ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
            Apply(Ease(ease, k, period));
            return k >= 1 ? elapsed - delay - duration : -1;
        }

        internal override void Rewind()
        {
            elapsed = 0;
            if (started && !(target is UnityEngine.Object o && o == null))
            {
                Apply(0);
            }
        }

        void Apply(float e)
        {
            foreach (PropTween p in props)
            {
                if (p.type == typeof(Quaternion))
                {
                    Set(p, Quaternion.Slerp((Quaternion)p.from, (Quaternion)p.to, e));
                    continue;
                }
                float[] a = ToArr(p.from), b = ToArr(p.to);
                for (int i = 0; i < a.Length && i < b.Length; i++)
                {
                    a[i] += (b[i] - a[i]) * e;
                }
                Set(p, FromArr(p.type, a));
            }
        }

        object Get(PropTween p)
        {
            return p.member is PropertyInfo pi ? pi.GetValue(target) : ((FieldInfo)p.member).GetValue(target);
        }

        void Set(PropTween p, object v)
        {
            if (p.member is PropertyInfo pi)
            {
                pi.SetValue(target, v);
            }
            else
            {
                ((FieldInfo)p.member).SetValue(target, v);
            }
        }

        static object Convert(Type t, object v)
        {
            return t == typeof(Quaternion) || v == null ? v : FromArr(t, ToArr(v));
        }

        static object Add(Type t, object a, object b)
        {
            if (t == typeof(Quaternion))
            {
                return (Quaternion)a * (Quaternion)b;
            }
            float[] x = ToArr(a), y = ToArr(b);
            for (int i = 0; i < x.Length && i < y.Length; i++)
            {
                x[i] += y[i];
            }
            return FromArr(t, x);
        }

        static float[] ToArr(object v)
        {
            switch (v)
            {
                case Vector2 a: return new[] { a.x, a.y };
                case Vector3 a: return new[] { a.x, a.y, a.z };
                case Color a: return new[] { a.r, a.g, a.b, a.a };
                case Color32 a: return new float[] { a.r, a.g, a.b, a.a };
                default: return new[] { System.Convert.ToSingle(v) };
            }
        }

        static object FromArr(Type t, float[] a)
        {
            if (t == typeof(Vector2)) return new Vector2(a[0], a.Length > 1 ? a[1] : 0);
            if (t == typeof(Vector3)) return new Vector3(a[0], a.Length > 1 ? a[1] : 0, a.Length > 2 ? a[2] : 0);
            if (t == typeof(Color)) return new Color(a[0], a[1], a[2], a[3]);
            if (t == typeof(Color32)) return new Color32(B(a[0]), B(a[1]), B(a[2]), B(a[3]));
            if (t == typeof(int)) return (int)Math.Round(a[0]);
            if (t == typeof(uint)) return (uint)Math.Max(0, Math.Round(a[0]));
            return System.Convert.ChangeType(a[0], t);
        }

        static byte B(float f)
        {
            return (byte)Math.Clamp(Math.Round(f), 0, 255);
        }

        static float Ease(EaseType e, float t, float p)
        {
            switch (e)
            {
                case EaseType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : -2 * t * t + 4 * t - 1;
                case EaseType.EaseOutCubic: t -= 1; return t * t * t + 1;
                case EaseType.EaseInOutCubic:
                    if (t < 0.5f) return 4 * t * t * t;
                    t = 2 * t - 2;
                    return 0.5f * t * t * t + 1;
                case EaseType.EaseOutQuint: t -= 1; return t * t * t * t * t + 1;
                case EaseType.EaseOutBack: t -= 1; return t * t * (2.70158f * t + 1.70158f) + 1;
                case EaseType.EaseOutElastic:
                    if (t <= 0 || t >= 1) return t;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * 2 * Math.PI / p) + 1);
                default: return -t * (t - 2);
            }
        }
    }

    public class Sequence : ABSTweenComponent
    {
        readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>();
        int index;

        public Sequence()
        {
        }

        /// <summary>
        /// The parameters are dropped here, unlike HOTween, which applies them, such as AutoKill,
        /// to the sequence.
        /// </summary>
        public Sequence(SequenceParms p_parms)
        {
        }

        public float Append(IHOTweenComponent p_twMember)
        {
            ABSTweenComponent c = (ABSTweenComponent)p_twMember;
            HOTween.Remove(c);
            items.Add(c);
            return Length;
        }

        internal override float Length
        {
            get
            {
                float d = 0;
                foreach (ABSTweenComponent c in items)
                {
                    d += c.Length;
                }
                return d;
            }
        }

        internal override bool Has(object p_target)
        {
            return items.Exists(c => c.Has(p_target));
        }

        internal override float Advance(float dt)
        {
            for (; index < items.Count; index++)
            {
                dt = items[index].Advance(dt);
                if (dt < 0)
                {
                    return -1;
                }
            }
            return dt;
        }

        internal override void Rewind()
        {
            index = 0;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].Rewind();
            }
        }
    }

    public class HOTween
    {
        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (ABSTweenComponent c in running.ToArray())
                {
                    if (running.Contains(c) && c.Advance(Time.deltaTime) >= 0)
                    {
                        running.Remove(c);
                    }
                }
            }
        }

        static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
        static Runner runner;

        internal static void Run(ABSTweenComponent c)
        {
            if (runner == null)
            {
                running.Clear();
                GameObject go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            if (!running.Contains(c))
            {
                running.Add(c);
            }
        }

        internal static void Remove(ABSTweenComponent c)
        {
            running.Remove(c);
        }

        static Tweener Start(Tweener t)
        {
            Run(t);
            return t;
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
        {
            return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal, bool p_isRelative)
        {
            return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal, p_isRelative));
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal, bool p_isRelative, EaseType p_easeType, float p_delay)
        {
            return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal, p_isRelative).Ease(p_easeType).Delay(p_delay));
        }

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            return Start(new Tweener(p_target, p_duration, p_parms, false));
        }

        public static Tweener From(object p_target, float p_duration, string p_propName, object p_fromVal, bool p_isRelative, EaseType p_easeType, float p_delay)
        {
            return From(p_target, p_duration, new TweenParms().Prop(p_propName, p_fromVal, p_isRelative).Ease(p_easeType).Delay(p_delay));
        }

        public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
        {
            return Start(new Tweener(p_target, p_duration, p_parms, true));
        }

        // A From tween out of value+offset with an elastic ease: a damped shake around the value.
        public static Tweener Shake(object p_target, float p_duration, TweenParms p_parms, float p_amplitude, float p_period)
        {
            Tweener t = new Tweener(p_target, p_duration, p_parms, true);
            t.ease = EaseType.EaseOutElastic;
            // p_amplitude is never read, so the size of the shake comes only from the offsets in
            // p_parms, whereas HOTween scales the shake by the amplitude.
            if (p_period > 0 && p_duration > 0)
            {
                t.period = p_period / p_duration;
            }
            return Start(t);
        }

        public static int Kill(Tweener p_tweener)
        {
            return running.Remove(p_tweener) ? 1 : 0;
        }

        public static int Kill(object p_target)
        {
            return running.RemoveAll(c => c.Has(p_target));
        }
    }
}
