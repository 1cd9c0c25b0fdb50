/*
 * Keeps one process-wide dictionary mapping Unity objects to their Metadata. GetOrCreate lazily
 * creates an entry tagged with the object's scene. Once Initialize has subscribed to scene
 * unloads, every entry tagged with the unloaded scene is dropped. Lookups and removals act on that
 * same dictionary.
 */
using System.Collections.Generic;
using com.github.valrovia.MetadataUtils.Objects;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.github.valrovia.MetadataUtils.Modules;

public static class MetadataRegistry
{
    private static readonly Dictionary<Object, Metadata> _entries = new Dictionary<Object, Metadata>();

    /// <summary>
    /// Run this once before scene cleanup can happen; a second call adds the handler again.
    /// </summary>
    internal static void Initialize()
    {
        SceneManager.sceneUnloaded += HandleSceneUnloaded;
    }

    public static bool HasMetadata(Object obj)
    {
        return _entries.ContainsKey(obj);
    }

    public static Metadata GetOrCreate(Object obj)
    {
        if (_entries.TryGetValue(obj, out Metadata metadata))
        {
            return metadata;
        }

        // The scene is captured only at creation, so an object later moved to another scene keeps
        // its original tag.
        Scene scene = ExtractScene(obj);
        metadata = new Metadata(scene);
        _entries[obj] = metadata;

        return metadata;
    }

    public static bool TryGet(Object obj, out Metadata metadata)
    {
        return _entries.TryGetValue(obj, out metadata);
    }

    public static bool Remove(Object obj)
    {
        return _entries.Remove(obj);
    }

    private static Scene ExtractScene(Object obj)
    {
        if (obj is GameObject gameObject)
        {
            return gameObject.scene;
        }

        if (obj is Component component)
        {
            return component.gameObject.scene;
        }

        // Objects that are neither GameObjects nor Components get a default Scene value rather
        // than a real one.
        return default;
    }

    private static void RemoveMetadataForScene(Scene scene)
    {
        // Enumerate a snapshot, because removing from a Dictionary while enumerating it throws
        // InvalidOperationException.
        var entriesCopy = new Dictionary<Object, Metadata>(_entries);

        foreach (var entry in entriesCopy)
        {
            if (entry.Value.Scene == scene)
            {
                _entries.Remove(entry.Key);
            }
        }
    }

    private static void HandleSceneUnloaded(Scene scene)
    {
        RemoveMetadataForScene(scene);
    }
}
