/*
 * Reports whether the plugin with PLUGIN_GUID is loaded by checking BepInEx's Chainloader plugin
 * table on the first read.
 */
using BepInEx.Bootstrap;

namespace com.github.valrovia.TwitchTrolling.Dependencies
{
    internal static class MoreHeadProxy
    {
        public const string PLUGIN_GUID = "Mhz.REPOMoreHead";

        private static bool? _enabled;

        public static bool Enabled
        {
            get
            {
                // The answer is cached, so later reads skip the lookup and don't see a plugin
                // loaded afterwards.
                if (_enabled == null)
                {
                    _enabled = Chainloader.PluginInfos.ContainsKey(PLUGIN_GUID);
                }

                return (bool)_enabled;
            }
        }
    }
}
