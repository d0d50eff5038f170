// Stand-in for DOTween (DG.Tweening), not the real library: linear transform tweens, advanced by UnityEngine.EngineLoop.Step.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear }

    public class Tweener
    {
        static readonly List<Tweener> active = new List<Tweener>();

        internal Transform target;
        internal bool look;        // false: moves the position; true: turns the forward
        internal Vector3 from, to;
        internal float duration, elapsed;
        internal Ease ease;

        internal static Tweener Start(Transform target, bool look, Vector3 from, Vector3 to, float duration)
        {
            var t = new Tweener { target = target, look = look, from = from, to = to, duration = duration };
            active.Add(t);
            return t;
        }

        // Called by EngineLoop.Step; a finished tween sets the exact end value and is dropped
        internal static void UpdateAll(float dt)
        {
            foreach (Tweener t in active.ToArray())
            {
                t.elapsed += dt;
                bool done = t.elapsed >= t.duration;
                Vector3 v = done ? t.to : t.from + (t.to - t.from) * (t.elapsed / t.duration);
                if (t.look)
                {
                    t.target.rotation = Quaternion.LookRotation(v);
                }
                else
                {
                    t.target.position = v;
                }
                if (done)
                {
                    active.Remove(t);
                }
            }
        }

        internal static int Kill(Transform target) { return active.RemoveAll(t => t.target == target); }

        internal static void KillAll() { active.Clear(); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Start(target, false, target.position, endValue, duration);
        }

        // Turns the forward from the current one to (towards - position)
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            return Tweener.Start(target, true, target.forward, (towards - target.position).normalized, duration);
        }

        // Kills the transform's tweens; returns how many
        public static int DOKill(this Transform target) { return Tweener.Kill(target); }
    }

    public static class TweenSettingsExtensions
    {
        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            t.ease = ease;
            return t;
        }
    }
}
