/*
 * Holds string-keyed values of any type for one object, plus the scene it was tagged with. Reads
 * are type-checked, and Get falls back to a supplied default.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace com.github.valrovia.MetadataUtils.Objects;

public class Metadata
{
    public Scene Scene { get; private set; }

    private Dictionary<string, object> _entries = new Dictionary<string, object>();

    public Metadata(Scene scene)
    {
        Scene = scene;
    }

    public bool Has(string key)
    {
        return _entries.ContainsKey(key);
    }

    public T Get<T>(string key, T defaultValue = default)
    {
        if (TryGet(key, out T result))
        {
            return result;
        }

        return defaultValue;
    }

    public bool TryGet<T>(string key, out T value)
    {
        // A key holding an int that is read as a string fails this check, so Get<string> returns
        // the default rather than throwing.
        if (_entries.TryGetValue(key, out object currentValue) && currentValue is T cast)
        {
            value = cast;
            return true;
        }

        value = default;
        return false;
    }

    public void Set<T>(string key, T value)
    {
        _entries[key] = value;
    }

    public void Set(Metadata metadata)
    {
        if (metadata == null)
        {
            return;
        }

        // The other instance's dictionary is shared rather than copied, so later edits through
        // either instance show in both. Scene is unchanged.
        _entries = metadata._entries;
    }

    public bool Remove(string key)
    {
        return _entries.Remove(key);
    }
}
