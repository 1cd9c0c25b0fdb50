/*
 * Gives the rest of the mod one place to read whether Twitch integration is on and to start its
 * Twitch subsystems. The cheer, sub and raid flags combine the master switch with each event's own
 * config setting.
 */
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.ChatCommands;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;

namespace com.github.valrovia.TwitchTrolling.Twitch
{
    internal static class TwitchIntegrationManager
    {
        public static bool IsEnabled => ConfigManager.TwitchIntegration_Enabled.Value;
        /// <summary>
        /// Every event flag is false whenever the master switch is off, whatever its own setting
        /// is.
        /// </summary>
        public static bool IsCheerEventEnabled => IsEnabled && ConfigManager.TwitchCheerEvent_Enabled.Value;
        public static bool IsSubEventEnabled => IsEnabled && ConfigManager.TwitchSubEvent_Enabled.Value;
        public static bool IsRaidEventEnabled => IsEnabled && ConfigManager.TwitchRaidEvent_Enabled.Value;

        public static void Initialize()
        {
            // The four subsystems are started in this fixed sequence.
            TwitchEventHandler.Initialize();
            TwitchEventQueue.Initialize();
            AccumulatedBitManger.Initialize();
            TwitchCommandManager.Initialize();
        }
    }
}
