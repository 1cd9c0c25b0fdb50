/*
 * Compile-time constants supplying the plugin's GUID, display name and version to its registration
 * attribute.
 */
namespace com.github.valrovia.MetadataUtils;

public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "com.github.valrovia.MetadataUtils";
    public const string PLUGIN_NAME = "MetadataUtils";
    public const string PLUGIN_VERSION = "1.1.0";
}
