/*
 * Extension helpers route Type checks through GetTypeInfo() and test a parameter for an attribute,
 * so callers can write type.IsEnum().
 */
using System;
using System.Linq;
using System.Reflection;

namespace AlveMex.Communication
{
    static class ReflectionExtensions
    {
        internal static bool IsEnum(this Type type)
        {
            return type.GetTypeInfo().IsEnum;
        }
        internal static bool IsGenericType(this Type type)
        {
            return type.GetTypeInfo().IsGenericType;
        }
        internal static bool IsValueType(this Type type)
        {
            return type.GetTypeInfo().IsValueType;
        }
        /// <summary>
        /// True when GetCustomAttributes&lt;T&gt; returns at least one attribute for the parameter.
        /// </summary>
        internal static bool HasAttribute<T>(this ParameterInfo member)
            where T : Attribute
        {
            return member.GetCustomAttributes<T>().Any();
        }
    }
}
