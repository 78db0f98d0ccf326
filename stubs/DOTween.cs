// Stand-in for the DOTween library (DG.Tweening): DOScale with OnComplete, run frame by frame on the
// engine stand-in's coroutines.
using System.Collections;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();

    public class Tweener {
        internal TweenCallback onComplete;

        public Tweener OnComplete(TweenCallback action) {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions {
        /// <summary>Changes localScale evenly to endValue over duration seconds, then calls OnComplete.</summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            Tweener tween = new Tweener();
            Engine.Run(target, Scale(target, endValue, duration, tween));
            return tween;
        }

        static IEnumerator Scale(Transform target, Vector3 endValue, float duration, Tweener tween) {
            Vector3 from = target.localScale;
            for (float elapsed = 0; elapsed < duration; ) {
                yield return null;
                elapsed += Time.deltaTime;
                target.localScale = from + (endValue - from) * Mathf.Min(1, elapsed / duration);
            }
            tween.onComplete?.Invoke();
        }
    }
}
