/*
 * Links one remote config key to one member through a generic binding with four thin typed
 * subclasses. The constructor stores the key, default and two delegates, then immediately pushes
 * the default through the setter. RegisterSelfWith adds the default to a shared defaults
 * dictionary once per binding instance. UpdateValue later pulls the value for Key through the
 * getter and writes it through the setter. The manager therefore registers bindings before handing
 * defaults to Firebase and updates them after activation.
 */
using System;
using System.Collections.Generic;

using Firebase.RemoteConfig;

namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// Binding between remote config key and a local field or property.
    /// </summary>
    public class RemoteConfigBinding<T> : RemoteConfigBinding
    {
        /// <summary>
        /// Guards RegisterSelfWith, so a second call on the same instance leaves the dictionary
        /// untouched, even if another binding has since written the same key.
        /// </summary>
        private bool hasRegistered = false;

        public T DefaultValue;

        public Func<string, T> Getter;
        public Action<T> Setter;

        public RemoteConfigBinding(string key, T defaultValue, Func<string, T> getter, Action<T> setter)
        {
            Key = key;

            DefaultValue = defaultValue;

            Getter = getter;
            Setter = setter;

            // Runs inside the constructor, so the bound member is written before the binding is
            // returned, and the setter must already be usable at that point.
            Setter(DefaultValue);
        }

        public override void UpdateValue()
        {
            // The value returned for Key is written unconditionally, even when it equals the
            // member's current value.
            Setter(Getter(Key));
        }

        public override void RegisterSelfWith(Dictionary<string, object> defaults)
        {
            if (hasRegistered)
            {
                return;
            }

            // Indexer assignment replaces an existing entry, so when two bindings share a key, the
            // one that registers last sets the default.
            defaults[Key] = DefaultValue;
            hasRegistered = true;
        }

        public override string ToString()
        {
            return $"RemoteConfigBinding(Name:{ Key}, DefaultValue:{ DefaultValue})";
        }
    }

    /// <summary>
    /// Customize binding for data type.
    /// </summary>
    public class RemoteConfigBindingBool : RemoteConfigBinding<bool>
    {
        public RemoteConfigBindingBool(string name, bool defaultValue, Func<string, bool> getter, Action<bool> setter)
            : base(name, defaultValue, getter, setter) { }
    }

    /// <summary>
    /// Customize binding for data type.
    /// </summary>
    public class RemoteConfigBindingDouble : RemoteConfigBinding<double>
    {
        public RemoteConfigBindingDouble(string name, double defaultValue, Func<string, double> getter, Action<double> setter)
            : base(name, defaultValue, getter, setter) { }
    }


    /// <summary>
    /// Customize binding for data type.
    /// </summary>
    public class RemoteConfigBindingLong : RemoteConfigBinding<long>
    {
        public RemoteConfigBindingLong(string name, long defaultValue, Func<string, long> getter, Action<long> setter)
            : base(name, defaultValue, getter, setter) { }
    }

    /// <summary>
    /// Customize binding for data type.
    /// </summary>
    public class RemoteConfigBindingString : RemoteConfigBinding<string>
    {
        public RemoteConfigBindingString(string name, string defaultValue, Func<string, string> getter, Action<string> setter)
            : base(name, defaultValue, getter, setter) { }
    }
}
