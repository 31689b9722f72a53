// Stand-in for UniRx.Triggers: OnDestroyAsObservable through a small component whose OnDestroy fires it, and AddTo (headless; see README).
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly Subject<Unit> onDestroy = new Subject<Unit>();

        public IObservable<Unit> OnDestroyAsObservable()
        {
            return onDestroy;
        }

        private void OnDestroy()
        {
            onDestroy.OnNext(Unit.Default);
            onDestroy.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            }
            return trigger.OnDestroyAsObservable();
        }
    }
}

namespace UniRx
{
    public static class DisposableExtensions
    {
        // Disposed when the component's game object is destroyed.
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            UniRx.Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(gameObjectComponent.gameObject).Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }
}
