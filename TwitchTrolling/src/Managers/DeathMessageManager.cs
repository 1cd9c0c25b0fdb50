/*
 * Turns PlayerDamageTracker kill events into a HUD line naming the viewer behind the killer. Each
 * handler gets metadata from the enemy, the object or the explosion and passes it, with a source
 * name and colour, to ShowDeathMessage. No line is shown unless the setting is on and the metadata
 * holds ViewerData. Initialize should run once: each call subscribes again, so every kill would
 * show one extra message.
 */
using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.MetadataUtils.Objects;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using DamageEvents = com.github.valrovia.PlayerDamageTracker.Modules.Events;

namespace com.github.valrovia.TwitchTrolling.Managers;

/// <summary>
/// When an enemy, object or explosion that a viewer caused kills the local player, the HUD says who,
/// styled by the DeathMessage_* settings.
/// </summary>
internal static class DeathMessageManager
{
    public static void Initialize()
    {
        DamageEvents.OnKilledByEnemy += enemyParent => ShowDeathMessage(enemyParent.GetOrCreateMetadata(), enemyParent.enemyName, ConfigManager.MessageColors_EnemyNameColor_Value);
        DamageEvents.OnKilledByPhysGrabObject += physGrabObject => ShowDeathMessage(physGrabObject.GetOrCreateMetadata(), physGrabObject.name, ConfigManager.MessageColors_EventNameColor_Value);
        DamageEvents.OnKilledByExplosion += metadata => ShowDeathMessage(metadata, "explosion", ConfigManager.MessageColors_ExplosionNameColor_Value);
    }

    private static void ShowDeathMessage(Metadata metadata, string sourceName, string sourceColor)
    {
        // ViewerData is found under the same key that SetViewerMetadata writes. An unset key means
        // the killer was not viewer-spawned, and no message appears.
        if (!ConfigManager.DeathMessage_Enabled.Value || !metadata.TryGet(Extensions.GameObjectExtensions.ViewerDataKey, out ViewerData viewerData))
        {
            return;
        }

        string platformIcon = ConfigManager.DeathMessage_ShowPlatformIcon.Value ? "<sprite name=\"Twitch\"> " : "";
        // Example: a viewer's enemy named "Duck" gives "<sprite> Viewer's Duck killed you", with
        // the viewer name and "Duck" each wrapped in their colours.
        string message = $"{platformIcon}{viewerData.GetDisplayNameWithColor()}'s {sourceName.RichColor(sourceColor)} killed you";
        var settings = new MessageSettings(ConfigManager.DeathMessage_FontSize.Value, duration: ConfigManager.DeathMessage_Duration.Value, backgroundTransparency: ConfigManager.DeathMessage_BackgroundTransparency.Value);

        MessageManager.Instance?.ShowMessage(message, settings);
    }
}
