/*
 * Moderator-only command that shows plugin info on screen at font size 25. It prints the plugin
 * name and version, then how subs, cheers and raids turn into enemies or events under the current
 * config. Each section appears only when its event type is enabled. When none are enabled, a
 * single notice replaces them and the command returns early. The output ends with a debug line
 * giving the count of transpilers created by HurtPatcher.
 */
namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Moderator;

using TwitchChatAPI.Objects;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Helpers;

internal class InfoCommand : TwitchCommand
{
    public override string Name => "info";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsModeratorOrHigher())
        {
            return;
        }

        bool isSubEventEnabled = TwitchIntegrationManager.IsSubEventEnabled;
        bool isCheerEventEnabled = TwitchIntegrationManager.IsCheerEventEnabled;
        bool isRaidEventEnabled = TwitchIntegrationManager.IsRaidEventEnabled;
        MessageSettings settings = new(fontSize: 25);

        MessageManager.Instance?.ShowMessage($"--- {MyPluginInfo.PLUGIN_NAME} v{MyPluginInfo.PLUGIN_VERSION} Info ---", settings);

        // The early return here also skips the debug line at the end.
        if (!isSubEventEnabled && !isCheerEventEnabled && !isRaidEventEnabled)
        {
            MessageManager.Instance?.ShowMessage("subs/cheers/raids are not enabled", settings);
            return;
        }

        if (isSubEventEnabled)
        {
            // Tier 1 is fixed at one enemy, and tiers 2 and 3 multiply it by their config values.
            // A Tier 3 multiplier of 3 prints "Tier 3 sub/gift = 3 Random Enemy".
            int baseSpawn = 1;
            int tier2Multiplier = ConfigManager.TwitchSubEvent_Tier2EnemySpawnCountMultiplier.Value;
            int tier3Multiplier = ConfigManager.TwitchSubEvent_Tier3EnemySpawnCountMultiplier.Value;

            MessageManager.Instance?.ShowMessage($"Tier 1 sub/gift = {baseSpawn} Random Enemy", settings);
            MessageManager.Instance?.ShowMessage($"Tier 2 sub/gift = {baseSpawn * tier2Multiplier} Random Enemy", settings);
            MessageManager.Instance?.ShowMessage($"Tier 3 sub/gift = {baseSpawn * tier3Multiplier} Random Enemy", settings);
        }

        if (isCheerEventEnabled)
        {
            // Each cheer line has its own toggle. With cheers enabled but both toggles off, the
            // cheer section prints nothing.
            if (ConfigManager.TwitchCheerEvent_EnableBitsForRandomEnemy.Value)
            {
                MessageManager.Instance?.ShowMessage($"{ConfigManager.TwitchCheerEvent_BitsForRandomEnemy.Value} bits = Random Enemy", settings);
            }

            if (ConfigManager.Event_EnableBitsForRandomEvent.Value)
            {
                MessageManager.Instance?.ShowMessage($"{ConfigManager.Event_BitsForRandomEvent.Value} bits = Random Event", settings);
            }
        }

        if (isRaidEventEnabled)
        {
            // With 10 viewers per enemy and a maximum of 5, this prints "Raids: Every 10 viewers =
            // Random Enemy (5 max)".
            int viewersPerEnemy = ConfigManager.TwitchRaidEvent_ViewersPerRandomEnemy.Value;
            int maxEnemies = ConfigManager.TwitchRaidEvent_MaxEnemySpawnCount.Value;

            MessageManager.Instance?.ShowMessage($"Raids: Every {viewersPerEnemy} viewers = Random Enemy ({maxEnemies} max)", settings);
        }
        // Shown whenever at least one event type is enabled.
        MessageManager.Instance?.ShowMessage($"DEBUG: {PlayerDamageTracker.Patches.HurtPatcher.TranspilersCreated} transpilers created", settings);
    }
}
