/*
 * Reports whether the plugin with PLUGIN_GUID is loaded, checking BepInEx's Chainloader plugin
 * table once and caching the answer for later reads.
 */
using BepInEx.Bootstrap;

namespace com.github.valrovia.TwitchTrolling.Dependencies
{
    internal static class SpawnManagerProxy
    {
        public const string PLUGIN_GUID = "soundedsquash.spawnmanager";

        private static bool? _enabled;

        public static bool Enabled
        {
            get
            {
                if (_enabled == null)
                {
                    _enabled = Chainloader.PluginInfos.ContainsKey(PLUGIN_GUID);
                }

                return (bool)_enabled;
            }
        }
    }
}
