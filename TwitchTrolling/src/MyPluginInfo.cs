/*
 * The plugin's fixed GUID, display name and version string.
 */
namespace com.github.valrovia.TwitchTrolling
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "com.github.valrovia.TwitchTrolling";
        public const string PLUGIN_NAME = "TwitchTrolling";
        public const string PLUGIN_VERSION = "1.12.0";
    }
}
