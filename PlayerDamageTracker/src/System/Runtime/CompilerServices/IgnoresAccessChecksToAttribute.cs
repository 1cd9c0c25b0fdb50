/*
 * Declares an assembly-level, repeatable marker attribute whose assembly-name argument is not
 * stored.
 */
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class IgnoresAccessChecksToAttribute : Attribute
{
    public IgnoresAccessChecksToAttribute(string assemblyName) { }
}
