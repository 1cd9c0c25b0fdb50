// Stand-in for BepInEx's configuration: ConfigFile binds entries and saves them as a .cfg text
// file (reading the values already there); ConfigEntry clamps through its acceptable values and
// raises SettingChanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration;

public sealed class ConfigDefinition
{
    public ConfigDefinition(string section, string key)
    {
        Section = section;
        Key = key;
    }

    public string Section { get; }
    public string Key { get; }
}

public sealed class ConfigDescription
{
    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
    {
        Description = description ?? "";
        AcceptableValues = acceptableValues;
    }

    public string Description { get; }
    public AcceptableValueBase AcceptableValues { get; }
}

public abstract class AcceptableValueBase
{
    public abstract object Clamp(object value);

    public abstract string ToDescriptionString();
}

public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
    /// <summary>
    /// The bounds are not checked here; BepInEx's constructor throws an ArgumentException unless
    /// minValue is below maxValue.
    /// </summary>
    public AcceptableValueRange(T minValue, T maxValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
    }

    public T MinValue { get; }
    public T MaxValue { get; }

    public override object Clamp(object value)
    {
        if (MinValue.CompareTo(value) > 0)
        {
            return MinValue;
        }

        return MaxValue.CompareTo(value) < 0 ? MaxValue : value;
    }

    public override string ToDescriptionString() => $"# Acceptable value range: From {MinValue} to {MaxValue}";
}

public abstract class ConfigEntryBase
{
    protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
    {
        ConfigFile = configFile;
        Definition = definition;
        SettingType = settingType;
        DefaultValue = defaultValue;
        Description = description ?? new ConfigDescription("");
    }

    public ConfigFile ConfigFile { get; }
    public ConfigDefinition Definition { get; }
    public Type SettingType { get; }
    public object DefaultValue { get; }
    public ConfigDescription Description { get; }

    public abstract object BoxedValue { get; set; }

    /// <summary>
    /// Values are written with plain invariant ToString, so a bool is saved as True and a string
    /// unescaped, where BepInEx's TOML converter writes true and escapes strings.
    /// </summary>
    public string GetSerializedValue() => Convert.ToString(BoxedValue, CultureInfo.InvariantCulture);

    public void SetSerializedValue(string value)
    {
        BoxedValue = SettingType.IsEnum
            ? Enum.Parse(SettingType, value.Trim(), true)
            : Convert.ChangeType(value.Trim(), SettingType, CultureInfo.InvariantCulture);
    }
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
    private T _value;

    internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
        : base(configFile, definition, typeof(T), defaultValue, description)
    {
        _value = ClampValue(defaultValue);
    }

    public event EventHandler SettingChanged;

    public T Value
    {
        get => _value;
        set
        {
            value = ClampValue(value);
            if (Equals(_value, value))
            {
                return;
            }

            _value = value;
            ConfigFile.Save();
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public override object BoxedValue
    {
        get => Value;
        set => Value = (T)value;
    }

    private T ClampValue(T value)
    {
        return Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
    }
}

public sealed class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
{
    private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();
    /// <summary>
    /// Loaded values are used only when their key gets bound, and Save writes bound entries alone,
    /// so keys never bound drop out of the file; BepInEx keeps them as orphaned entries and writes
    /// them back.
    /// </summary>
    private readonly Dictionary<(string, string), string> _loadedValues = new Dictionary<(string, string), string>();

    public ConfigFile(string configPath, bool saveOnInit)
    {
        ConfigFilePath = configPath;
        if (File.Exists(configPath))
        {
            string section = "";
            foreach (string line in File.ReadAllLines(configPath).Select(line => line.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && line.Contains('='))
                {
                    int split = line.IndexOf('=');
                    _loadedValues[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                }
            }
        }
        else if (saveOnInit)
        {
            Save();
        }
    }

    public string ConfigFilePath { get; }

    public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator() => _entries.Select(entry => new KeyValuePair<ConfigDefinition, ConfigEntryBase>(entry.Definition, entry)).GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => Bind(section, key, defaultValue, new ConfigDescription(description));

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
    {
        ConfigEntryBase existing = _entries.FirstOrDefault(entry => entry.Definition.Section == section && entry.Definition.Key == key);
        if (existing != null)
        {
            return (ConfigEntry<T>)existing;
        }

        var entry = new ConfigEntry<T>(this, new ConfigDefinition(section, key), defaultValue, configDescription);
        _entries.Add(entry);
        if (_loadedValues.TryGetValue((section, key), out string text))
        {
            try
            {
                entry.SetSerializedValue(text);
            }
            catch (Exception exception) when (exception is FormatException || exception is ArgumentException || exception is OverflowException)
            {
                Console.WriteLine($"[Warning:   BepInEx] {section}.{key}: \"{text}\" is not a {typeof(T).Name}; the default is kept.");
            }
        }

        Save();
        return entry;
    }

    public void Save()
    {
        // Sections come out in the order they were first bound and with no header naming the
        // owning plug-in and GUID; BepInEx sorts sections by name and writes that header.
        var text = new StringBuilder();
        foreach (var section in _entries.GroupBy(entry => entry.Definition.Section))
        {
            text.AppendLine($"[{section.Key}]").AppendLine();
            foreach (ConfigEntryBase entry in section)
            {
                if (entry.Description.Description.Length > 0)
                {
                    text.AppendLine("## " + entry.Description.Description.Replace("\n", "\n## "));
                }

                text.AppendLine($"# Setting type: {entry.SettingType.Name}");
                text.AppendLine($"# Default value: {Convert.ToString(entry.DefaultValue, CultureInfo.InvariantCulture)}");
                if (entry.Description.AcceptableValues != null)
                {
                    text.AppendLine(entry.Description.AcceptableValues.ToDescriptionString());
                }

                text.AppendLine($"{entry.Definition.Key} = {entry.GetSerializedValue()}").AppendLine();
            }
        }

        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
        File.WriteAllText(ConfigFilePath, text.ToString());
    }
}
