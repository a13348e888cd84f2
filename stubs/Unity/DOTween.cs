// Stand-in for the DOTween package (DG.Tweening): DOFade on a CanvasGroup and OnComplete, advanced by
// Host.RunFrame with the frame's Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal float duration;
        internal float elapsed;

        /// <summary>
        /// Sets the value for the given share (0..1) of the duration; false when the target is destroyed.
        /// </summary>
        internal abstract bool Apply(float share);
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>
    /// A float tweened linearly from its value at creation to the end value.
    /// </summary>
    internal sealed class FloatTweener : Tweener
    {
        private readonly UnityEngine.Object _target;
        private readonly float _from;
        private readonly float _to;
        private readonly Action<float> _setter;

        internal FloatTweener(UnityEngine.Object target, float from, float to, float duration, Action<float> setter)
        {
            _target = target;
            _from = from;
            _to = to;
            _setter = setter;
            this.duration = duration;
        }

        internal override bool Apply(float share)
        {
            if (_target == null)
            {
                return false;
            }
            _setter(_from + (_to - _from) * share);
            return true;
        }
    }

    /// <summary>
    /// The running tweens. A tween whose target is destroyed is dropped without its OnComplete.
    /// </summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        internal static void Add(Tween tween) => Tweens.Add(tween);

        internal static void Update(float deltaTime)
        {
            foreach (var tween in Tweens.ToArray())
            {
                tween.elapsed += deltaTime;
                float share = tween.duration <= 0f ? 1f : Math.Min(1f, tween.elapsed / tween.duration);
                if (!tween.Apply(share))
                {
                    Tweens.Remove(tween);
                }
                else if (share >= 1f)
                {
                    Tweens.Remove(tween);
                    try
                    {
                        tween.onComplete?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        internal static void Clear() => Tweens.Clear();
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var tween = new FloatTweener(target, target.alpha, endValue, duration, value => target.alpha = value);
            TweenManager.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The callback runs once, when the tween ends.
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
