// Stand-in for the tween package (DG.Tweening): local x moves, y scaling and position shakes on a
// Transform, advanced each frame in scaled time with the default ease (out quad).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal Transform target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
    }

    public static class ShortcutExtensions
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        private static Tween Add(Transform target, float duration, Action<float> apply)
        {
            Tween tween = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// snapping is ignored here.
        /// </summary>
        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = target.localPosition.x;
            return Add(target, duration, t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(start + (endValue - start) * t, p.y, p.z);
            });
        }

        public static Tween DOScaleY(this Transform target, float endValue, float duration)
        {
            float start = target.localScale.y;
            return Add(target, duration, t =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, start + (endValue - start) * t, s.z);
            });
        }

        /// <summary>
        /// vibrato, randomness and snapping are ignored: each step draws a fresh offset inside
        /// strength, shrinking toward the end when fadeOut is set, and the last step lands on the
        /// start position.
        /// </summary>
        public static Tween DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = target.localPosition;
            return Add(target, duration, t =>
            {
                float left = t >= 1f ? 0f : fadeOut ? 1f - t : 1f;
                target.localPosition = start + Vector3.Scale(strength, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * left;
            });
        }

        public static int DOComplete(this Transform target)
        {
            int completed = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.target == target)
                {
                    tween.elapsed = tween.duration;
                    completed += Finish(tween) ? 1 : 0;
                }
            }
            return completed;
        }

        internal static void Advance(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                tween.elapsed += deltaTime;
                Finish(tween);
            }
        }

        private static bool Finish(Tween tween)
        {
            if (tween.target == null)
            {
                tweens.Remove(tween);
                return false;
            }
            float t = tween.duration <= 0f ? 1f : Math.Min(tween.elapsed / tween.duration, 1f);
            tween.apply(t * (2f - t));
            if (t >= 1f)
            {
                tweens.Remove(tween);
            }
            return true;
        }
    }
}
