using System;
using System.Collections;
using UnityEngine;

namespace HyperCasual
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Runs the action after the given seconds of game time, as a coroutine of the behaviour.
        /// </summary>
        public static void DoAfterSeconds(this MonoBehaviour behaviour, float seconds, Action action)
        {
            behaviour.StartCoroutine(WaitAndDo(seconds, action));
        }

        private static IEnumerator WaitAndDo(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
