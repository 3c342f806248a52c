// Stand-in for the DOTween library, written for this project: the tweens that the scripts start, advanced
// with the engine's frames by Time.deltaTime, as DOTween does from a component of its own.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode
    {
        LocalAxisAdd
    }

    /// <summary>
    /// Takes its start value from the target when it first advances, moves linearly and ends exactly
    /// at its end value, then runs onComplete.
    /// </summary>
    public class Tween
    {
        public TweenCallback onComplete;
        private readonly float _duration;
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;
        private float _elapsed;

        internal Tween(float duration, Func<Action<float>> begin)
        {
            _duration = duration;
            _begin = begin;
        }

        internal bool Advance(float deltaTime)
        {
            _apply ??= _begin();
            _elapsed += deltaTime;
            var t = _duration > 0 ? Math.Min(_elapsed / _duration, 1f) : 1f;
            _apply(t);
            if (t < 1f) return true;
            onComplete?.Invoke();
            return false;
        }
    }

    public static class DOTween
    {
        private static DOTweenComponent _component;

        public static int TotalPlayingTweens() => _component ? _component.Tweens.Count : 0;

        internal static Tween Play(float duration, Func<Action<float>> begin)
        {
            if (!_component)
            {
                _component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(_component.gameObject);
            }
            var tween = new Tween(duration, begin);
            _component.Tweens.Add(tween);
            return tween;
        }
    }

    // Tweens advance in the order they were started, so the newest one on a target sets it last.
    public class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> Tweens = new();

        private void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.Advance(Time.deltaTime)) Tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) => DOTween.Play(duration, () =>
        {
            var start = target.position;
            return t => target.position = Vector3.Lerp(start, endValue, t);
        });

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) => DOTween.Play(duration, () =>
        {
            var start = target.localScale;
            return t => target.localScale = Vector3.Lerp(start, endValue, t);
        });

        // LocalAxisAdd, the one mode the scripts use: the angles are added to the rotation the target has.
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) => DOTween.Play(duration, () =>
        {
            var start = target.localRotation;
            return t => target.localRotation = start * Quaternion.Euler(endValue * t);
        });
    }
}
