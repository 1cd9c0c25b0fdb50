/*
 * Key-value store backed by one JSON file. The constructor reads the whole file into memory once,
 * Load converts values from that copy, and each Save rewrites the full file.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace com.github.valrovia.TwitchTrolling;

/// <summary>
/// Values kept between runs, by key, in one small JSON file. A missing or unreadable value loads as
/// the default.
/// </summary>
internal class LocalSave
{
    private readonly string _path;
    private readonly JObject _data;

    public LocalSave(string path)
    {
        _path = path;

        try
        {
            // Invalid JSON or a read error leaves an empty store instead of throwing, and the next
            // Save then overwrites the unreadable file.
            _data = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }
        catch (Exception ex)
        {
            Logger.LogError($"LocalSave: Failed to read \"{path}\". {ex.Message}");
            _data = new JObject();
        }
    }

    public T Load<T>(string key, T defaultValue = default)
    {
        try
        {
            // A JSON null loads as the default, the same as a missing key or a value that won't
            // convert to T.
            return _data.TryGetValue(key, out JToken token) && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;
        }
        catch (Exception ex)
        {
            Logger.LogError($"LocalSave: Failed to load \"{key}\". {ex.Message}");
            return defaultValue;
        }
    }

    public void Save<T>(string key, T value)
    {
        _data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        // Creates the folder on the first save. File system errors here are not caught and reach
        // the caller.
        Directory.CreateDirectory(Path.GetDirectoryName(_path));
        File.WriteAllText(_path, _data.ToString());
    }
}
