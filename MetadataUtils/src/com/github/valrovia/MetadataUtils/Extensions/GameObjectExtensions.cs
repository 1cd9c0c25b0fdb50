/*
 * Extension methods for working with a GameObject's metadata directly. Each one forwards to the
 * matching MetadataRegistry call, so all state lives in that registry's shared dictionary and is
 * subject to its scene-unload cleanup.
 */
using com.github.valrovia.MetadataUtils.Modules;
using com.github.valrovia.MetadataUtils.Objects;
using UnityEngine;

namespace com.github.valrovia.MetadataUtils.Extensions;

public static class GameObjectExtensions
{
    public static bool HasMetadata(this GameObject gameObject)
    {
        return MetadataRegistry.HasMetadata(gameObject);
    }

    /// <summary>
    /// On first call this creates an entry tagged with the GameObject's current scene.
    /// </summary>
    public static Metadata GetOrCreateMetadata(this GameObject gameObject)
    {
        return MetadataRegistry.GetOrCreate(gameObject);
    }

    public static bool TryGetMetadata(this GameObject gameObject, out Metadata metadata)
    {
        return MetadataRegistry.TryGet(gameObject, out metadata);
    }

    public static bool RemoveMetadata(this GameObject gameObject)
    {
        return MetadataRegistry.Remove(gameObject);
    }
}
