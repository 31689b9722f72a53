using System;
using UnityEngine;
using UnityEngine.Events;

namespace HyperCasual
{
    /// <summary>
    /// Turns the engine's application messages into events: OnSuspend when the app goes to the
    /// background, OnQuit on quit, OnChangeOrientation with the new orientation's name.
    /// </summary>
    public class ApplicationStatusDetector : SingletonMonoBehaviour<ApplicationStatusDetector>
    {
        [Serializable]
        public class OrientationUnityEvent : UnityEvent<string> { }

        public UnityEvent OnSuspend = new UnityEvent();
        public UnityEvent OnQuit = new UnityEvent();
        public OrientationUnityEvent OnChangeOrientation = new OrientationUnityEvent();

        [NonSerialized]
        private ScreenOrientation orientation;

        /// <summary>
        /// Settings assets subscribe during their Init, before the first scene is built, so the
        /// detector exists from the start.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Create()
        {
            CreateInstance();
        }

        public static bool IsOrientationRotatable()
        {
            return Screen.orientation == ScreenOrientation.AutoRotation;
        }

        private void Start()
        {
            orientation = Screen.orientation;
        }

        private void Update()
        {
            if (orientation != Screen.orientation)
            {
                orientation = Screen.orientation;
                OnChangeOrientation.Invoke(orientation.ToString());
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                OnSuspend.Invoke();
            }
        }

        private void OnApplicationQuit()
        {
            OnQuit.Invoke();
        }
    }
}
