// Stand-in for DOTween (DG.Tweening): DORotate, DOMoveZ, DOScale and DOPunchScale on a Transform,
// SetRelative and OnComplete. Tweens start on the next frame and ease (OutQuad) over scaled time,
// run by a hidden script of the engine stand-in; a tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal bool relative;
        internal TweenCallback onComplete = () => { };
    }

    public sealed class Tweener : Tween
    {
        readonly Transform target;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 endValue;
        readonly float duration;
        readonly Func<Vector3, Vector3, float, Vector3> evaluate;
        Vector3 start, end;
        float elapsed = -1;

        internal Tweener(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration,
            Func<Vector3, Vector3, float, Vector3> evaluate = null)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.evaluate = evaluate ?? ((from, to, t) => Vector3.Lerp(from, to, 1 - (1 - t) * (1 - t)));
            DOTweenComponent.Run(this);
        }

        /// <summary>Advances the tween; returns false once it has finished or lost its target.</summary>
        internal bool Update()
        {
            if (!target) return false;
            if (elapsed < 0)
            {
                start = getter();
                end = relative ? start + endValue : endValue;
                elapsed = 0;
                return true;
            }
            elapsed += Time.deltaTime;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            setter(evaluate(start, end, t));
            if (t < 1) return true;
            onComplete();
            return false;
        }
    }

    /// <summary>The hidden script that runs every tween once a frame.</summary>
    public sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Run(Tweener tween)
        {
            if (!instance)
            {
                var host = new GameObject("[DOTween]");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<DOTweenComponent>();
            }
            instance.tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
                if (!tween.Update()) tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.position, v => target.position = new Vector3(target.position.x, target.position.y, v.z),
                new Vector3(0, 0, endValue), duration, (from, to, t) => new Vector3(0, 0, Mathf.Lerp(from.z, to.z, 1 - (1 - t) * (1 - t))));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);
        }

        /// <summary>Shakes the scale by punch, vibrato times, fading out, and ends at the scale it began with.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, Vector3.zero, duration,
                (from, to, t) => t >= 1 ? from : from + punch * (Mathf.Sin(t * Mathf.PI * 2 * vibrato) * (1 - t)));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T tween, bool isRelative) where T : Tween
        {
            tween.relative = isRelative;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }
}
