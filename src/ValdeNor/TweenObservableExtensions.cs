/*
 * Wraps a DOTween tween as a one-shot observable that emits once and then completes when the tween
 * finishes.
 */
using System;
using DG.Tweening;
using UniRx;

namespace ValdeNor
{
    /// <summary>
    /// TweenをObservableとして扱う拡張
    /// </summary>
    public static class TweenObservableExtensions
    {
        /// <summary>
        /// Tweenの完了で値を一つ流して完了する。購読解除時にkillTweenWhenDisposeならTweenをKillする。
        /// 既に設定されているOnCompleteはそのまま呼ばれる。
        /// </summary>
        public static IObservable<Unit> AsObservable(this Tween tween, bool killTweenWhenDispose = true)
        {
            return Observable.Create<Unit>(observer =>
            {
                // The callback is captured when subscribing, so an onComplete assigned afterwards
                // replaces the wrapper and the observer is never notified.
                var onComplete = tween.onComplete;
                tween.onComplete = () =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                };
                return Disposable.Create(() =>
                {
                    // IsActive keeps Kill from being called on a tween that is no longer active,
                    // such as one already killed.
                    if (killTweenWhenDispose && tween.IsActive())
                    {
                        tween.Kill();
                    }
                });
            });
        }
    }
}
