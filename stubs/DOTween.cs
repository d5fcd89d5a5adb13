// Stand-in for DOTween (DG.Tweening): a tween reaches its end value after its duration in simulated time, then calls
// OnComplete. Not the real library.
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1
    }

    public class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal float elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            Player.tweens.Add(this);
        }

        /// <summary>Moves on by dt seconds; on the last loop's end the end value is set and OnComplete called.</summary>
        internal void Advance(float dt)
        {
            elapsed += dt;
            float total = duration * loops;
            if (elapsed + 1e-4f < total)
            {
                apply(duration <= 0 ? 1f : (elapsed % duration) / duration);
                return;
            }
            apply(1f);
            Player.tweens.Remove(this);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration, Action<float> apply) : base(duration, apply)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = Math.Max(1, loops);
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(Text target, float endValue, float duration)
        {
            Color start = target.color;
            return new Tweener(duration, p =>
            {
                Color c = target.color;
                c.a = start.a + (endValue - start.a) * p;
                target.color = c;
            });
        }

        /// <summary>Types endValue in from the text the label holds now.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string start = target.text;
            return new Tweener(duration, p =>
            {
                target.text = p >= 1f ? endValue : endValue.Substring(0, (int)(endValue.Length * p));
            });
        }
    }
}
