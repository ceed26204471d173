using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Define extension and helper methods.
/// </summary>
internal static class TypeExtensions
{
    /// <summary>
    /// Indicates whether the type is an enum.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    internal static bool IsEnumType(this Type type)
    {
        // Works through TypeInfo because the Type members it stands in for are not in .NET
        // Standard 1.4.
        return type.GetTypeInfo().IsEnum;
    }
    /// <summary>
    /// Indicates whether the type is generic.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    internal static bool IsGenericType(this Type type)
    {
        return type.GetTypeInfo().IsGenericType;
    }
    /// <summary>
    /// Indicates whether the type is a value type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    internal static bool IsValueType(this Type type)
    {
        return type.GetTypeInfo().IsValueType;
    }
    /// <summary>
    /// Indicates whether the parameter has that custom attribute.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns></returns>
    internal static bool HasAttribute<T>(this ParameterInfo parameter) where T : System.Attribute
    {
        // Also matches attributes derived from T. The inherit flag only affects members, not
        // parameters.
        return parameter.GetCustomAttributes<T>().Any();
    }
}
