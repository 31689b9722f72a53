using UnityEngine;

namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// Base class of remote config json.
    /// </summary>
    public abstract class RemoteConfigJson
    {
        /// <summary>
        /// Set only by GetJson: the raw string the object was parsed from.
        /// </summary>
        public string Json { get; internal set; }
        /// <summary>
        /// Set only by GetJson: the remote config key the JSON was read from.
        /// </summary>
        public string ConfigKey { get; internal set; }
    }
}
