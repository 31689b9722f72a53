/*
 * Collects remote-configurable values from the active scene, registers their defaults with
 * Firebase Remote Config, fetches remote values and writes activated values back into the scene's
 * components. Init switches on developer mode in debug builds and hooks activation to application
 * quit. Scene registration scans root objects for tagged components, builds a binding for each
 * tagged member through the factory, stores the bindings by key and passes all defaults to
 * Firebase. FetchAsyncAndActivateFetched fetches, activates and updates every binding on the
 * calling context. The Get wrappers read single keys directly and fall back to a caller-supplied
 * default when a key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

using Firebase.InstanceId;
using Firebase.RemoteConfig;

namespace HyperCasual.RemoteConfig
{
    public class RemoteConfigManager : SettingsObject<RemoteConfigManager>, IInitializable
    {
        bool IInitializable.IsInitialized => IsInitialized;

        /// <summary>
        /// Used only outside debug builds; debug builds fetch with zero expiration instead.
        /// </summary>
        [SerializeField]
        UnityTimeSpan cacheExpiration = DefaultCacheExpiration;
        /// <summary>
        /// Twelve hours; static fields are initialized before any instance exists, so this value is
        /// ready for the field initializer above.
        /// </summary>
        private static readonly UnityTimeSpan DefaultCacheExpiration = UnityTimeSpan.CreateFromTotalHours(12);

        /// <summary>
        /// Keeps every default ever registered and is passed whole to Firebase on each
        /// registration, so defaults from earlier scans stay in effect.
        /// </summary>
        Dictionary<string, object> defaults = new Dictionary<string, object>();
        /// <summary>
        /// Keyed by remote config key; a later member with the same key replaces the earlier
        /// binding, so only the last one is updated on activation.
        /// </summary>
        Dictionary<string, RemoteConfigBinding> remoteConfigBindings = new Dictionary<string, RemoteConfigBinding>();
        /// <summary>
        /// Cache of reflected fields and properties, filled the first time each component type is
        /// scanned.
        /// </summary>
        Dictionary<Type, RemoteConfigMemberInfoPackage> remoteConfigMemberInfoPerType = new Dictionary<Type, RemoteConfigMemberInfoPackage>();

        public void Init()
        {
            // Repeat calls return early, so the quit listener is added only once.
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;
            SetForDebug();

            // On quit, fetched values are activated and every binding's setter runs.
            SingletonMonoBehaviour<ApplicationStatusDetector>.Instance.OnQuit.AddListener(delegate ()
            {
                ActivateFetched();
            });
        }

        private void SetForDebug()
        {
            // Non-debug builds keep the Firebase settings unchanged.
            if (!Debug.isDebugBuild)
            {
                return;
            }

            // Settings is read, changed and assigned back as a whole for the change to apply.
            var settings = FirebaseRemoteConfig.Settings;
            settings.IsDeveloperMode = true;
            FirebaseRemoteConfig.Settings = settings;

            if (!Application.isEditor)
            {
                // Runs on devices only; the continuation is scheduled on the default scheduler,
                // not on Unity's main thread.
                FirebaseInstanceId.DefaultInstance.GetIdAsync().ContinueWith(delegate (Task<string> task)
                {
                    // IsCompleted is also true for faulted or canceled tasks, so those are
                    // excluded before Result is read.
                    if (!task.IsCanceled && !task.IsFaulted && task.IsCompleted)
                    {
                        Debug.Log($"Firebase Instance ID Token: {task.Result}");
                    }
                });
            }
        }

        /// <summary>
        /// Register remote config key and binding.
        /// </summary>
        public void RegisterRemoteConfigValuesInCurrentScene()
        {
            RegisterRemoteConfigValuesInScene(SceneManager.GetActiveScene());
        }

        private void RegisterRemoteConfigValuesInScene(Scene scene)
        {
            GameObject[] rootGameObjects = scene.GetRootGameObjects();
            // GetComponents looks only at each root object, so tagged behaviours on child objects
            // get no binding.
            var componentsEnumerable = rootGameObjects.SelectMany(go => go.GetComponents<MonoBehaviour>());

            var remoteConfigBehaviourTypeEnumerable = componentsEnumerable.Where(mb => mb.GetType().HasCustomAttribute<RemoteConfigurableAttribute>(true));

            foreach (var mb in remoteConfigBehaviourTypeEnumerable)
            {
                Type scriptType = mb.GetType();

                // On a cache miss the package stays null, which selects the reflection branch
                // below.
                remoteConfigMemberInfoPerType.TryGetValue(scriptType, out var fieldsAndPropertiesPackage);
                FieldInfo[] fields;
                PropertyInfo[] properties;
                
                if (fieldsAndPropertiesPackage != null)
                {
                    fields = fieldsAndPropertiesPackage.fieldInfo;
                    properties = fieldsAndPropertiesPackage.propertyInfo;
                }
                else
                {
                    // Private members of base classes are found only on the class that declares them.
                    var types = new List<Type>();
                    // Walks from the concrete type up through every base class to object.
                    for (var type = scriptType; type != null; type = type.BaseType)
                    {
                        types.Add(type);
                    }
                    // DeclaredOnly on each level lists every member once, including private
                    // members that each base class declares.
                    fields = types.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)).ToArray();
                    properties = types.SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)).ToArray();
                    remoteConfigMemberInfoPerType[scriptType] = new RemoteConfigMemberInfoPackage(fields, properties);
                }
                foreach (FieldInfo fieldInfo in fields)
                {
                    var possibleAttributes = fieldInfo.GetCustomAttributes(typeof(RemoteConfigValueAttribute), true);
                    if (possibleAttributes.Length == 0)
                    {
                        continue;
                    }

                    // AllowMultiple is false on the attribute, so the first entry is the only one.
                    var remoteConfigAttribute = possibleAttributes[0] as RemoteConfigValueAttribute;

                    // With no explicit key the member name is used; a field named speed marked
                    // [RemoteConfigValue] binds the key speed.
                    var remoteConfigKey = remoteConfigAttribute.Key ?? fieldInfo.Name;

                    // Creating the binding writes the member's current value back into it, and it
                    // throws for an unsupported type, which ends the scan.
                    var remoteConfigBinding = RemoteConfigBindingFactory.Create(remoteConfigKey, mb, fieldInfo);
                    remoteConfigBindings[remoteConfigKey] = remoteConfigBinding;
                }

                foreach (PropertyInfo propertyInfo in properties)
                {
                    var possibleAttributes = propertyInfo.GetCustomAttributes(typeof(RemoteConfigValueAttribute), true);
                    if (possibleAttributes.Length == 0)
                    {
                        continue;
                    }

                    var remoteConfigAttribute = possibleAttributes[0] as RemoteConfigValueAttribute;
                    var remoteConfigKey = remoteConfigAttribute.Key ?? propertyInfo.Name;

                    var remoteConfigBinding = RemoteConfigBindingFactory.Create(remoteConfigKey, mb, propertyInfo);
                    remoteConfigBindings[remoteConfigKey] = remoteConfigBinding;
                }
            }

            // Runs after the whole scene has been scanned, so Firebase receives every default in
            // one call.
            SetDefaults();
        }

        private void SetDefaults()
        {
            foreach (var pair in remoteConfigBindings)
            {
                var binding = pair.Value;
                // Bindings that are already registered skip themselves, leaving their earlier
                // entries as they were.
                binding.RegisterSelfWith(defaults);
            }

            FirebaseRemoteConfig.SetDefaults(defaults);
        }

        private TimeSpan GetCacheExpiration()
        {
            if (Debug.isDebugBuild)
            {
                // With zero expiration, each fetch in a debug build goes to the server instead of
                // reusing a cached result.
                return TimeSpan.Zero;
            }
            return cacheExpiration.ToTimeSpan();
        }

        /// <summary>
        /// Remote server fetch.
        /// </summary>
        /// <param name="fetched">invoked when the fetch request has completed.</param>
        /// <returns>Task for actual request.</returns>
        public Task FetchAsync(Action fetched = null)
        {
            return FetchAsync(GetCacheExpiration(), fetched);
        }

        /// <summary>
        /// Remote server fetch for specified expiriation.
        /// </summary>
        /// <param name="cacheExpiration">if fetch request exiting cacheExpiration, it performs actual request.</param>
        /// <returns>Task for actual request.</returns>
        public Task FetchAsync(TimeSpan cacheExpiration, Action fetched = null)
        {
            // FromCurrentSynchronizationContext captures the caller's context and throws if there
            // is none, so this must be called from Unity's main thread or another thread that has
            // a context; fetched then runs on that thread.
            return FirebaseRemoteConfig.FetchAsync(cacheExpiration).ContinueWith(delegate (Task task)
            {
                // IsCompleted is also true when the fetch faulted or was canceled, so fetched runs
                // whenever the request ends.
                if (task.IsCompleted)
                {
                    fetched?.Invoke();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Remote server fetch.
        /// </summary>
        /// <param name="activated">invoked with true if remote's contents are changed.</param>
        /// <returns>Task for actual request.</returns>
        public Task FetchAsyncAndActivateFetched(Action<bool> activated = null)
        {
            return FetchAsyncAndActivateFetched(GetCacheExpiration(), activated);
        }

        /// <summary>
        /// Remote server fetch for specified expiriation.
        /// </summary>
        /// <param name="cacheExpiration">if fetch request exiting cacheExpiration, it performs actual request.</param>
        /// <param name="activated">invoked with true if remote's contents are changed.</param>
        /// <returns>Task for actual request.</returns>
        public Task FetchAsyncAndActivateFetched(TimeSpan cacheExpiration, Action<bool> activated = null)
        {
            return FirebaseRemoteConfig.FetchAsync(cacheExpiration).ContinueWith(delegate (Task task)
            {
                if (task.IsCompleted)
                {
                    // The continuation runs on the main thread's context, where setters on Unity
                    // components may be called.
                    bool changed = ActivateFetched();
                    activated?.Invoke(changed);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public bool ActivateFetched()
        {
            // The returned flag comes from Firebase alone; the bindings are updated whether or not
            // it reports a change.
            bool changed = FirebaseRemoteConfig.ActivateFetched();

            // Every binding re-reads its key, so members changed locally since the last update are
            // overwritten with the active value.
            foreach (var pair in remoteConfigBindings)
            {
                var binding = pair.Value;
                binding.UpdateValue();
            }

            return changed;
        }

        #region Wrapper Methods

        public bool GetBool(string key, bool defaultValue)
        {
            // A missing key makes ContainsKey log a warning, and the caller's default is returned
            // instead.
            if (!ContainsKey(key))
            {
                return defaultValue;
            }

            return FirebaseRemoteConfig.GetValue(key).BooleanValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            if (!ContainsKey(key))
            {
                return defaultValue;
            }

            // Narrowed from long, so only values within int range come through unchanged.
            return (int)FirebaseRemoteConfig.GetValue(key).LongValue;
        }

        public long GetLong(string key, long defaultValue)
        {
            if (!ContainsKey(key))
            {
                return defaultValue;
            }

            return FirebaseRemoteConfig.GetValue(key).LongValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            if (!ContainsKey(key))
            {
                return defaultValue;
            }

            // Narrowed from double to the nearest float.
            return (float)FirebaseRemoteConfig.GetValue(key).DoubleValue;
        }

        public double GetDouble(string key, double defaultValue)
        {
            if (!ContainsKey(key))
            {
                return defaultValue;
            }

            return FirebaseRemoteConfig.GetValue(key).DoubleValue;
        }

        public string GetString(string key, string defaultValue)
        {
            if (!ContainsKey(key))
            {
                return defaultValue;
            }

            return FirebaseRemoteConfig.GetValue(key).StringValue;
        }

        public T GetResource<T>(string key, T defaultValue = default(T)) where T : UnityEngine.Object
        {
            // Passing null as the fallback means a missing key and an empty value both end up
            // returning defaultValue below.
            var resourcePath = GetString(key, null);

            if (string.IsNullOrEmpty(resourcePath))
            {
                return defaultValue;
            }

            var resource = Resources.Load<T>(resourcePath);

            // A path that matches no asset of type T also yields the default.
            if (resource == null)
            {
                return defaultValue;
            }

            return resource;
        }

        public T GetJson<T>(string key, T defaultValue = null) where T : RemoteConfigJson
        {
            var jsonString = GetString(key, null);

            if (string.IsNullOrEmpty(jsonString))
            {
                return defaultValue;
            }

            // JsonUtility fills only serialized fields, not the Json and ConfigKey properties,
            // which are set afterward so the result records its source string and key.
            var result = JsonUtility.FromJson<T>(jsonString);
            if (result == null)
            {
                return defaultValue;
            }

            result.Json = jsonString;
            result.ConfigKey = key;
            return result;
        }

        #endregion // Wrapper Methods

        public bool ContainsKey(string key)
        {
            bool contains = FirebaseRemoteConfig.Keys.Contains(key);

            if (contains)
            {
                return true;
            }

            // This warning is logged on every wrapper read of a missing key, not just the first.
            Debug.LogWarningFormat("FirebaseRemoteConfig does not contains key: {0}", key);
            return false;
        }

        /// <summary>
        /// One cache entry per component type, holding the fields and properties of its whole base
        /// chain.
        /// </summary>
        public class RemoteConfigMemberInfoPackage
        {
            public FieldInfo[] fieldInfo;
            public PropertyInfo[] propertyInfo;

            public RemoteConfigMemberInfoPackage(FieldInfo[] fieldInfo, PropertyInfo[] propertyInfo)
            {
                this.fieldInfo = fieldInfo;
                this.propertyInfo = propertyInfo;
            }
        }
    }
}
