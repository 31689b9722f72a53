/*
 * Callers on any thread add to the list only under its lock; each Update takes the whole batch and
 * runs it on the main thread.
 */
using System;
using System.Collections.Generic;

namespace HyperCasual
{
    /// <summary>
    /// Runs actions handed over from SDK callbacks (any thread) on the next Update.
    /// </summary>
    public class MainThreadActionContainer : SingletonMonoBehaviour<MainThreadActionContainer>
    {
        private readonly List<Action> actions = new List<Action>();

        public void AddActionOnUpdate(Action action)
        {
            lock (actions)
            {
                actions.Add(action);
            }
        }

        private void Update()
        {
            Action[] queued;
            lock (actions)
            {
                // The actions run outside the lock, so any action one of them adds goes into the
                // emptied list and waits for the next Update.
                queued = actions.ToArray();
                actions.Clear();
            }
            foreach (var action in queued)
            {
                action();
            }
        }
    }
}
