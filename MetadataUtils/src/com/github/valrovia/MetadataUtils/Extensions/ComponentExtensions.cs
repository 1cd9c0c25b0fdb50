/*
 * Extension methods that send a Component's metadata checks, creation, lookup and removal to
 * MetadataRegistry. Each public method first resolves the key object through GetObject and then
 * makes one registry call, so the choice between the GameObject and the component itself is made
 * in one place.
 */
using com.github.valrovia.MetadataUtils.Modules;
using com.github.valrovia.MetadataUtils.Objects;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.github.valrovia.MetadataUtils.Extensions;

public static class ComponentExtensions
{
    /// <summary>
    /// With targetGameObject true, the key is the component's GameObject, so all of its components
    /// and GameObjectExtensions share one Metadata. With false, the key is the component itself.
    /// </summary>
    public static bool HasMetadata(this Component component, bool targetGameObject = _defaultTargetGameObject)
    {
        Object obj = GetObject(component, targetGameObject);
        return MetadataRegistry.HasMetadata(obj);
    }

    /// <summary>
    /// Each public method takes this as its optional argument's default, so changing it changes the
    /// default key for all four at once.
    /// </summary>
    private const bool _defaultTargetGameObject = true;

    public static Metadata GetOrCreateMetadata(this Component component, bool targetGameObject = _defaultTargetGameObject)
    {
        Object obj = GetObject(component, targetGameObject);
        return MetadataRegistry.GetOrCreate(obj);
    }

    public static bool TryGetMetadata(this Component component, out Metadata metadata, bool targetGameObject = _defaultTargetGameObject)
    {
        Object obj = GetObject(component, targetGameObject);
        return MetadataRegistry.TryGet(obj, out metadata);
    }

    /// <summary>
    /// With the default, this removes the Metadata that every other component on the same
    /// GameObject also sees.
    /// </summary>
    public static bool RemoveMetadata(this Component component, bool targetGameObject = _defaultTargetGameObject)
    {
        Object obj = GetObject(component, targetGameObject);
        return MetadataRegistry.Remove(obj);
    }

    private static Object GetObject(Component component, bool targetGameObject)
    {
        // The two choices give different keys for the same component, so metadata stored under one
        // is not found under the other.
        return targetGameObject ? component.gameObject : component;
    }
}
