using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A settings asset loaded from Resources under its class name (e.g. "AdManager"). The first
    /// access loads it once and calls Init() when it is IInitializable.
    /// </summary>
    public abstract class SettingsObject<T> : ScriptableObject where T : SettingsObject<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<T>(typeof(T).Name);
                    // Kept before Init, so Init may reach Instance again without a second load.
                    var initializable = instance as IInitializable;
                    if (initializable != null)
                    {
                        initializable.Init();
                    }
                }
                return instance;
            }
        }

        public static bool Exists()
        {
            return Instance != null;
        }

        protected bool IsInitialized { get; set; }
    }
}
