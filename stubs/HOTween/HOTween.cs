// Small working replacement of the HOTween members the toolkit calls: it tweens a named float
// field or property of a target from its value at the start to the given one, linearly, over the
// given seconds, advanced by the stand-in engine's frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { Linear }

    public class TweenParms
    {
        internal string property;
        internal float endValue, timeScale = 1;

        public TweenParms Prop(string propertyName, object endValue)
        {
            property = propertyName;
            this.endValue = Convert.ToSingle(endValue);
            return this;
        }

        // Linear is the only ease here.
        public TweenParms Ease(EaseType easeType) => this;

        public TweenParms TimeScale(float scale)
        {
            timeScale = scale;
            return this;
        }
    }

    public static class HOTween
    {
        public static void To(object target, float duration, TweenParms parms)
        {
            if (TweenRunner.instance == null) new GameObject("HOTween").AddComponent<TweenRunner>();
            TweenRunner.instance.tweens.Add(new Tween(target, duration, parms));
        }

        public static void Kill(object target) => TweenRunner.instance?.tweens.RemoveAll(t => t.target == target);
    }

    class Tween
    {
        internal readonly object target;
        readonly FieldInfo field;
        readonly PropertyInfo property;
        readonly float from, to, duration, timeScale;
        float elapsed;

        internal Tween(object target, float duration, TweenParms parms)
        {
            this.target = target;
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            field = target.GetType().GetField(parms.property, any);
            property = field == null ? target.GetType().GetProperty(parms.property, any) : null;
            from = (float)(field != null ? field.GetValue(target) : property.GetValue(target));
            to = parms.endValue;
            this.duration = duration;
            timeScale = parms.timeScale;
        }

        // Returns true once the end value is reached.
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime * timeScale;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            object value = from + (to - from) * t;
            if (field != null) field.SetValue(target, value); else property.SetValue(target, value);
            return t >= 1;
        }
    }

    // The hidden object whose Update advances every tween, as HOTween's own does.
    class TweenRunner : MonoBehaviour
    {
        internal static TweenRunner instance;
        internal readonly List<Tween> tweens = new List<Tween>();

        void Awake() => instance = this;
        void OnDestroy() => instance = null;
        void Update() => tweens.RemoveAll(t => t.Advance(Time.deltaTime));
    }
}
