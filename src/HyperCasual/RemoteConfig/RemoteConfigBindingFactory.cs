/*
 * Turns one reflected field or property of a Unity component into a typed remote config binding.
 * Each Create overload branches on the member's declared type and reads the member's current value
 * as the binding's default. It then gives the binding two closures: one reads the key's value from
 * FirebaseRemoteConfig, the other writes a value back into the member on the same component. bool
 * maps to the bool binding, float and double to the double binding, int and long to the long
 * binding, and string to the string binding; any other type throws. The binding constructor calls
 * the setter at once, so creating a binding already writes the default back through it.
 */
using System;
using System.Reflection;
using UnityEngine;

using Firebase.RemoteConfig;

namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// Stateless; both overloads are static, and the manager calls one of them for each tagged
    /// member it finds during scene registration.
    /// </summary>
    public class RemoteConfigBindingFactory
    {
        /// <summary>
        /// Field overload: the closures capture fieldInfo and component, so the returned binding
        /// keeps writing to this exact component instance for as long as it is held.
        /// </summary>
        public static RemoteConfigBinding Create(string key, Component component, FieldInfo fieldInfo)
        {
            // Matching is by exact type equality, so an enum, nullable or other type falls through
            // to the throwing branch.
            Type dataType = fieldInfo.FieldType;

            if (dataType == typeof(bool))
            {
                // The boxed current value becomes DefaultValue, which is later registered with
                // Firebase as this key's default.
                return new RemoteConfigBindingBool(
                    key,
                    Convert.ToBoolean(fieldInfo.GetValue(component)),
                    delegate (string _key)
                    {
                        // The binding passes its own Key as _key when UpdateValue calls the
                        // getter.
                        return FirebaseRemoteConfig.GetValue(_key).BooleanValue;
                    },
                    delegate (bool value)
                    {
                        fieldInfo.SetValue(component, value);
                    }
                );
            }
            else if (dataType == typeof(float))
            {
                // A float field uses the double binding: the current value is widened to double
                // for the default, and the setter narrows it back, so a remote 0.1 is stored as
                // the nearest float.
                return new RemoteConfigBindingDouble(
                    key,
                    Convert.ToDouble(fieldInfo.GetValue(component)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).DoubleValue;
                    },
                    delegate (double value)
                    {
                        // The cast is required because reflection will not narrow a boxed double
                        // into a float field.
                        fieldInfo.SetValue(component, (float)value);
                    }
                );
            }
            else if (dataType == typeof(double))
            {
                // double needs no conversion in either direction.
                return new RemoteConfigBindingDouble(
                    key,
                    Convert.ToDouble(fieldInfo.GetValue(component)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).DoubleValue;
                    },
                    delegate (double value)
                    {
                        fieldInfo.SetValue(component, value);
                    }
                );
            }
            else if (dataType == typeof(int))
            {
                // An int field shares the long binding; Convert.ToInt64 widens the current value
                // for the default.
                return new RemoteConfigBindingLong(
                    key,
                    Convert.ToInt64(fieldInfo.GetValue(component)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).LongValue;
                    },
                    delegate (long value)
                    {
                        // Explicit narrowing, needed because reflection will not store a boxed
                        // long in an int field; only remote values within int range come through
                        // unchanged.
                        fieldInfo.SetValue(component, (int)value);
                    }
                );
            }
            else if (dataType == typeof(long))
            {
                // long is stored directly, with no conversion.
                return new RemoteConfigBindingLong(
                    key,
                    Convert.ToInt64(fieldInfo.GetValue(component)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).LongValue;
                    },
                    delegate (long value)
                    {
                        fieldInfo.SetValue(component, value);
                    }
                );
            }
            else if (dataType == typeof(string))
            {
                // Convert.ToString returns an empty string for a null field value, so a null
                // string field registers an empty default, not null.
                return new RemoteConfigBindingString(
                    key,
                    Convert.ToString(fieldInfo.GetValue(component)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).StringValue;
                    },
                    delegate (string value)
                    {
                        fieldInfo.SetValue(component, value);
                    }
                );
            }
            else
            {
                // The exception propagates out of the manager's scene scan, so SetDefaults is not
                // reached for that scan.
                throw new NotImplementedException("RemoteConfigBinding currently doesn't support " + dataType);
            }
        }

        /// <summary>
        /// Same type mapping as the field overload, reading and writing through non-indexed
        /// property accessors. The property needs both a getter and a setter: its value is read
        /// here, and the binding constructor writes it straight back.
        /// </summary>
        public static RemoteConfigBinding Create(string key, Component component, PropertyInfo propertyInfo)
        {
            var dataType = propertyInfo.PropertyType;

            if (dataType == typeof(bool))
            {
                return new RemoteConfigBindingBool(
                    key,
                    Convert.ToBoolean(propertyInfo.GetValue(component, null)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).BooleanValue;
                    },
                    delegate (bool value)
                    {
                        propertyInfo.SetValue(component, value, null);
                    }
                );
            }
            else if (dataType == typeof(float))
            {
                // As with fields, a float property is widened for the default and narrowed back
                // when set.
                return new RemoteConfigBindingDouble(
                    key,
                    Convert.ToDouble(propertyInfo.GetValue(component, null)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).DoubleValue;
                    },
                    delegate (double value)
                    {
                        // The float cast is needed because the property setter will not accept a
                        // boxed double.
                        propertyInfo.SetValue(component, (float)value, null);
                    }
                );
            }
            else if (dataType == typeof(double))
            {
                return new RemoteConfigBindingDouble(
                    key,
                    Convert.ToDouble(propertyInfo.GetValue(component, null)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).DoubleValue;
                    },
                    delegate (double value)
                    {
                        propertyInfo.SetValue(component, value, null);
                    }
                );
            }
            else if (dataType == typeof(int))
            {
                // int properties share the long binding, widened here for the default.
                return new RemoteConfigBindingLong(
                    key,
                    Convert.ToInt64(propertyInfo.GetValue(component, null)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).LongValue;
                    },
                    delegate (long value)
                    {
                        // Narrowed from long, so only remote values within int range come through
                        // unchanged.
                        propertyInfo.SetValue(component, (int)value, null);
                    }
                );
            }
            else if (dataType == typeof(long))
            {
                return new RemoteConfigBindingLong(
                    key,
                    Convert.ToInt64(propertyInfo.GetValue(component, null)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).LongValue;
                    },
                    delegate (long value)
                    {
                        propertyInfo.SetValue(component, value, null);
                    }
                );
            }
            else if (dataType == typeof(string))
            {
                return new RemoteConfigBindingString(
                    key,
                    Convert.ToString(propertyInfo.GetValue(component, null)),
                    delegate (string _key)
                    {
                        return FirebaseRemoteConfig.GetValue(_key).StringValue;
                    },
                    delegate (string value)
                    {
                        propertyInfo.SetValue(component, value, null);
                    }
                );
            }
            else
            {
                // Other property types are rejected in the same way as field types.
                throw new NotImplementedException("RemoteConfigBinding currently doesn't support " + dataType);
            }
        }
    }
}
