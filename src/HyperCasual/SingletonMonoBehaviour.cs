using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// Instance is the scene's T, inactive objects included, found on first access and kept.
    /// Subclasses declare their own Awake, so nothing here relies on it.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);
                }
                return instance;
            }
        }

        /// <summary>
        /// Makes one on a new object kept across scene loads, unless the scene already has one.
        /// </summary>
        public static T CreateInstance()
        {
            if (Instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}
