using UnityEngine;

namespace com.github.valrovia.PlayerDamageTracker.Extensions;

internal static class ComponentExtensions
{
    /// <summary>
    /// Looks on the component's own GameObject first, then on each parent up to the root.
    /// </summary>
    public static bool TryGetComponentInParents<T>(this Component component, out T result) where T : Component
    {
        result = component.GetComponentInParent<T>();
        return result != null;
    }
}
