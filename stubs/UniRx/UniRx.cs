// Stand-in for the UniRx library: Unit, Subject, ReactiveProperty and the operators the scripts use, run on the engine loop (headless; see README).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public sealed class Subject<T> : IObservable<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public void OnCompleted()
        {
            var all = observers.ToArray();
            observers.Clear();
            foreach (var observer in all)
            {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// In this stub, a subscriber added after OnCompleted is kept but never told anything; a
        /// UniRx Subject completes such a late subscriber at once.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Disposable(() => observers.Remove(observer));
        }
    }

    // Gives its current value on subscribe, then each change (equal values are not sent).
    public class ReactiveProperty<T> : IObservable<T>
    {
        private T value;
        private readonly Subject<T> changed = new Subject<T>();

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = changed.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }
    }

    public static class Observable
    {
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return new AnonymousObservable<T>(observer =>
            {
                // With no sources, left starts at 0 and is never decremented, so in this stub the
                // merge never completes; the UniRx merge completes at once.
                int left = sources.Length;
                var subscriptions = new List<IDisposable>();
                foreach (var source in sources)
                {
                    subscriptions.Add(source.Subscribe(new Observer<T>(observer.OnNext, () =>
                    {
                        if (--left == 0)
                        {
                            observer.OnCompleted();
                        }
                    })));
                }
                return new Disposable(() => subscriptions.ForEach(s => s.Dispose()));
            });
        }

        // Emits 0 after the given number of loop frames, then completes.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount)
        {
            return new AnonymousObservable<long>(observer =>
            {
                var cancel = new Disposable();
                RxLoop.After(dueTimeFrameCount, cancel, () =>
                {
                    observer.OnNext(0);
                    observer.OnCompleted();
                });
                return cancel;
            });
        }

        // Loop time: the due time in whole frames, delivered in the loop's UniRx phase.
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return DelayFrames(source, (int)Math.Ceiling(dueTime.TotalSeconds / Engine.FrameTime - 1e-4));
        }

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
        {
            return DelayFrames(source, frameCount);
        }

        private static IObservable<T> DelayFrames<T>(IObservable<T> source, int frames)
        {
            return new AnonymousObservable<T>(observer =>
            {
                var cancel = new Disposable();
                var subscription = source.Subscribe(new Observer<T>(
                    x => RxLoop.After(frames, cancel, () => observer.OnNext(x)),
                    () => RxLoop.After(frames, cancel, observer.OnCompleted)));
                return new Disposable(() =>
                {
                    cancel.Dispose();
                    subscription.Dispose();
                });
            });
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new Observer<T>(onNext, null));
        }
    }

    internal sealed class Observer<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action onCompleted;

        public Observer(Action<T> onNext, Action onCompleted)
        {
            this.onNext = onNext;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            onNext(value);
        }

        public void OnError(Exception error)
        {
            throw error;
        }

        public void OnCompleted()
        {
            onCompleted?.Invoke();
        }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subscribe(observer);
        }
    }

    internal sealed class Disposable : IDisposable
    {
        private readonly Action action;

        public bool IsDisposed { get; private set; }

        public Disposable(Action action = null)
        {
            this.action = action;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            action?.Invoke();
        }
    }

    // Frame work of the UniRx stand-in, run in the loop's UniRx phase (Engine.OnRx).
    internal static class RxLoop
    {
        private static List<Func<bool>> work = new List<Func<bool>>();

        static RxLoop()
        {
            Engine.OnRx += Tick;
        }

        // Calls step once a loop frame until it returns true.
        public static void Add(Func<bool> step)
        {
            work.Add(step);
        }

        public static void After(int frames, Disposable cancel, Action action)
        {
            int due = Engine.Frame + frames;
            Add(() =>
            {
                if (cancel.IsDisposed)
                {
                    return true;
                }
                if (Engine.Frame < due)
                {
                    return false;
                }
                action();
                return true;
            });
        }

        private static void Tick()
        {
            var current = work;
            int count = current.Count;
            var next = new List<Func<bool>>();
            for (int i = 0; i < count; i++)
            {
                bool done = true;
                try
                {
                    done = current[i]();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                if (!done)
                {
                    next.Add(current[i]);
                }
            }
            for (int i = count; i < current.Count; i++)
            {
                next.Add(current[i]);
            }
            work = next;
        }
    }
}
