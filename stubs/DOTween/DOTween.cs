// Stand-in for the DOTween tween library (written from the game's callers; not DOTween's code).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, OutQuad, InBack, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public delegate void TweenCallback();

    public class Tween
    {
        internal object target, id;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 end, start, change, punch;
        internal float duration, delay, elapsed, elasticity;
        internal int loops = 1, completed, vibrato;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, unscaled, angles, isPunch, started, killed;
        internal TweenCallback onComplete;

        internal bool TargetDead { get { return target is UnityEngine.Object o && o == null; } }

        internal void Begin()
        {
            if (started) return;
            started = true;
            start = getter();
            if (isPunch) change = punch;
            else if (relative) change = end;
            else if (angles) change = new Vector3(DeltaAngle(start.x, end.x), DeltaAngle(start.y, end.y), DeltaAngle(start.z, end.z));
            else change = end - start;
        }

        static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        internal void Apply(float t, int loop)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            float e = Evaluate(ease, t);
            if (isPunch)
            {
                float s = MathF.Sin(e * MathF.PI * Math.Max(2, (int)(vibrato * duration)));
                if (s < 0f) s *= elasticity;
                setter(start + change * (s * (1f - e)));
            }
            else setter(start + change * e);
        }

        // Returns false once the tween is over.
        internal bool Step(float dt)
        {
            if (killed) return false;
            if (TargetDead) { killed = true; return false; }
            if (delay > 0f) { delay -= dt; if (delay > 0f) return true; dt = -delay; delay = 0f; }
            Begin();
            if (duration <= 0f) { Apply(1f, loops < 0 ? 0 : loops - 1); if (loops < 0) return true; return Finish(); }
            elapsed += dt;
            while (elapsed >= duration)
            {
                completed++;
                if (loops >= 0 && completed >= loops) { Apply(1f, completed - 1); return Finish(); }
                elapsed -= duration;
                if (loopType == LoopType.Incremental) start += change;
            }
            Apply(elapsed / duration, completed);
            return true;
        }

        internal bool Finish()
        {
            killed = true;
            onComplete?.Invoke();
            return false;
        }

        /// <summary>
        /// On a tween with infinite loops, this snaps to the end of the first loop and kills the
        /// tween without its completion callback, whereas DOTween's Complete has no effect on
        /// tweens with infinite loops.
        /// </summary>
        internal void Complete()
        {
            if (killed || TargetDead) { killed = true; return; }
            delay = 0f;
            Begin();
            Apply(1f, loops < 0 ? 0 : loops - 1);
            if (loops < 0) killed = true; else Finish();
        }

        static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * MathF.Pow(t - 1f, 3f) + c1 * MathF.Pow(t - 1f, 2f);
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1f / d) return n * t * t;
                    if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d; return n * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    public class Tweener : Tween { }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime); }
    }

    public static class DOTween
    {
        static readonly List<Tween> sTweens = new List<Tween>();
        static DOTweenComponent sRunner;

        internal static void Add(Tween t)
        {
            if (sRunner == null)
            {
                sTweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                sRunner = go.AddComponent<DOTweenComponent>();
            }
            sTweens.Add(t);
        }

        internal static void Step(float dt, float unscaledDt)
        {
            foreach (Tween t in sTweens.ToArray())
                if (!t.Step(t.unscaled ? unscaledDt : dt)) sTweens.Remove(t);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in sTweens.ToArray())
            {
                if (t.killed || !(Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) continue;
                if (complete) t.Complete();
                t.killed = true;
                sTweens.Remove(t);
                n++;
            }
            return n;
        }

    }
}
