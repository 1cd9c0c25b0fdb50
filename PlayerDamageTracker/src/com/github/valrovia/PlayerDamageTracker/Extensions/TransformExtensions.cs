using UnityEngine;

namespace com.github.valrovia.PlayerDamageTracker.Extensions;

internal static class TransformExtensions
{
    /// <summary>
    /// Gets the full path of the transform in the hierarchy.
    /// </summary>
    /// <param name="transform">The transform.</param>
    /// <returns>
    /// The full path of the transform in the hierarchy.
    /// </returns>
    public static string GetHierarchyPath(this Transform transform)
    {
        // Recurses up to the root, so a child C under B under root A gives "A/B/C". A root returns
        // just its own name.
        if (transform.parent == null)
        {
            return transform.name;
        }

        return transform.parent.GetHierarchyPath() + "/" + transform.name;
    }
}
