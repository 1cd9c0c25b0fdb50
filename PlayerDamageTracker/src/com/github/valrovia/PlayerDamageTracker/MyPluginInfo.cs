/*
 * Holds the plugin identifier, display name and version as public compile-time string constants.
 */
namespace com.github.valrovia.PlayerDamageTracker;

public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "com.github.valrovia.PlayerDamageTracker";
    public const string PLUGIN_NAME = "PlayerDamageTracker";
    public const string PLUGIN_VERSION = "1.4.0";
}
