// Stand-in for the DOTween tween library's shortcuts and settings (written from the game's callers).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only these shortcuts exist here; DOTween has many more per target type.
    /// </summary>
    public static class ShortcutExtensions
    {
        static Tweener Make(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool angles = false)
        {
            Tweener t = new Tweener { target = target, getter = get, setter = set, end = end, duration = duration, angles = angles };
            DOTween.Add(t);
            return t;
        }

        public static Tweener DOScale(this Transform tr, float end, float duration) { return tr.DOScale(new Vector3(end, end, end), duration); }
        public static Tweener DOScale(this Transform tr, Vector3 end, float duration) { return Make(tr, () => tr.localScale, v => tr.localScale = v, end, duration); }
        public static Tweener DOMove(this Transform tr, Vector3 end, float duration) { return Make(tr, () => tr.position, v => tr.position = v, end, duration); }
        public static Tweener DOLocalMove(this Transform tr, Vector3 end, float duration) { return Make(tr, () => tr.localPosition, v => tr.localPosition = v, end, duration); }
        public static Tweener DOLocalMoveX(this Transform tr, float end, float duration)
        {
            return Make(tr, () => new Vector3(tr.localPosition.x, 0f, 0f), v => { Vector3 p = tr.localPosition; p.x = v.x; tr.localPosition = p; }, new Vector3(end, 0f, 0f), duration);
        }
        public static Tweener DOLocalMoveY(this Transform tr, float end, float duration)
        {
            return Make(tr, () => new Vector3(tr.localPosition.y, 0f, 0f), v => { Vector3 p = tr.localPosition; p.y = v.x; tr.localPosition = p; }, new Vector3(end, 0f, 0f), duration);
        }
        public static Tweener DOLocalRotate(this Transform tr, Vector3 end, float duration) { return Make(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v, end, duration, true); }
        public static Tweener DORotate(this Transform tr, Vector3 end, float duration) { return Make(tr, () => tr.eulerAngles, v => tr.eulerAngles = v, end, duration, true); }
        public static Tweener DOPunchScale(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Tweener t = Make(tr, () => tr.localScale, v => tr.localScale = v, Vector3.zero, duration);
            t.isPunch = true; t.punch = punch; t.vibrato = vibrato; t.elasticity = Math.Clamp(elasticity, 0f, 1f);
            return t;
        }
        public static Tweener DOFade(this CanvasGroup cg, float end, float duration)
        {
            return Make(cg, () => new Vector3(cg.alpha, 0f, 0f), v => cg.alpha = v.x, new Vector3(end, 0f, 0f), duration);
        }
        public static Tweener DOFade(this Image img, float end, float duration)
        {
            return Make(img, () => new Vector3(img.color.a, 0f, 0f), v => { Color c = img.color; c.a = v.x; img.color = c; }, new Vector3(end, 0f, 0f), duration);
        }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
