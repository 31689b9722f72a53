/*
 * Marks a field or property for binding; Key names the remote config key, and when Key is left
 * null the member name is used.
 */
using System;

namespace HyperCasual.RemoteConfig
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class RemoteConfigValueAttribute : Attribute
    {
        public RemoteConfigValueAttribute()
        {
        }

        public RemoteConfigValueAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
    }
}
