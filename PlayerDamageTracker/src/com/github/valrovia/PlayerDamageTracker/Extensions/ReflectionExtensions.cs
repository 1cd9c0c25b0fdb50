/*
 * Formats a MethodInfo as its return type, declaring class, method name and assembly name for log
 * text. It uses short type names and returns a fixed placeholder for null.
 */
using System.Reflection;

namespace com.github.valrovia.PlayerDamageTracker.Extensions;

internal static class ReflectionExtensions
{
    public static string GetFullName(this MethodInfo methodInfo)
    {
        if (methodInfo is null)
        {
            return "Method is null";
        }

        var returnType = methodInfo.ReturnType;
        var declaringType = methodInfo.DeclaringType;
        string methodName = methodInfo.Name;
        string className = declaringType.Name;
        string assemblyName = declaringType.Assembly.GetName().Name;

        // Parameters always appear as "(...)", whatever the signature.
        return $"{returnType.Name} {className}.{methodName}(...) in assembly: {assemblyName}";
    }
}
