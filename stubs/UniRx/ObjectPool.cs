// Stand-in for UniRx.Toolkit.ObjectPool: Rent activates, Return deactivates, PreloadAsync fills the pool over loop frames (headless; see README).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> where T : Component
    {
        private readonly Queue<T> pool = new Queue<T>();

        protected abstract T CreateInstance();

        /// <summary>
        /// No OnBeforeRent or OnBeforeReturn hook is called in this stub; in UniRx, subclasses
        /// override those hooks to change what renting and returning do.
        /// </summary>
        public T Rent()
        {
            var instance = pool.Count > 0 ? pool.Dequeue() : CreateInstance();
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Return(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            instance.gameObject.SetActive(false);
            pool.Enqueue(instance);
        }

        // Makes `threshold` instances a frame until the pool holds preloadCount, then emits one Unit and completes.
        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold)
        {
            return new AnonymousObservable<Unit>(observer =>
            {
                var cancel = new Disposable();
                RxLoop.Add(() =>
                {
                    if (cancel.IsDisposed)
                    {
                        return true;
                    }
                    if (pool.Count >= preloadCount)
                    {
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                        return true;
                    }
                    int count = Math.Min(preloadCount - pool.Count, threshold);
                    for (int i = 0; i < count; i++)
                    {
                        Return(CreateInstance());
                    }
                    return false;
                });
                return cancel;
            });
        }
    }
}
