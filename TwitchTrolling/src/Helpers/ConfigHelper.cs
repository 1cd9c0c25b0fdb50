/*
 * Thin helpers over ConfigManager.ConfigFile.Bind. The first overload can mark a setting as
 * needing a restart. The second takes acceptable values without the restart flag.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Managers;

namespace com.github.valrovia.TwitchTrolling.Helpers;

/// <summary>
/// Binds entries into the plugin's config file.
/// </summary>
internal static class ConfigHelper
{
    public static ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = "", bool requiresRestart = false, AcceptableValueBase acceptableValues = null)
    {
        if (requiresRestart)
        {
            // Example: "Enable this." is stored as "Enable this. (Requires restart)".
            description += " (Requires restart)";
        }

        return ConfigManager.ConfigFile.Bind(section, key, defaultValue, new ConfigDescription(description, acceptableValues));
    }

    public static ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description, AcceptableValueBase acceptableValues)
    {
        return Bind(section, key, defaultValue, description, false, acceptableValues);
    }
}
