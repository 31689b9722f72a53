/*
 * Marks a component class whose tagged members the scene scan binds.
 */
using System;

namespace HyperCasual.RemoteConfig
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RemoteConfigurableAttribute : Attribute
    {
    }
}
