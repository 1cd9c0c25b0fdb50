/*
 * Tells whether a type carries attribute T or one derived from it.
 */
using System;
using System.Reflection;

namespace com.github.valrovia.TwitchTrolling.Extensions
{
    internal static class TypeExtensions
    {
        public static bool HasCustomAttribute<T>(this Type type) where T : Attribute
        {
            return type.GetCustomAttribute<T>() != null;
        }
    }
}
