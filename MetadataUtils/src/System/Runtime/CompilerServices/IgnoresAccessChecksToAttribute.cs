/*
 * Declares a repeatable assembly-level attribute whose constructor takes an assembly name and
 * stores nothing.
 */
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class IgnoresAccessChecksToAttribute : Attribute
{
    public IgnoresAccessChecksToAttribute(string assemblyName)
    {
    }
}
