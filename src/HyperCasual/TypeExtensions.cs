/*
 * Tells whether a type carries attribute T, with base classes searched when inherit is true.
 */
using System;

namespace HyperCasual
{
    public static class TypeExtensions
    {
        public static bool HasCustomAttribute<T>(this Type type, bool inherit) where T : Attribute
        {
            return type.IsDefined(typeof(T), inherit);
        }
    }
}
