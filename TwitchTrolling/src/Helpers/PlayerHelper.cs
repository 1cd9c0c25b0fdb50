/*
 * Helpers for the player avatar that do nothing or return null when it is missing.
 */
namespace com.github.valrovia.TwitchTrolling.Helpers;

internal static class PlayerHelper
{
    public static void PlayerTumble(PlayerAvatar playerAvatar, float seconds)
    {
        if (playerAvatar == null || playerAvatar.tumble == null)
        {
            return;
        }

        // Returns quietly when the avatar or its tumble component is missing, so callers may pass
        // null.
        playerAvatar.tumble.TumbleOverrideTime(seconds);
    }

    /// <summary>
    /// Null while no local player is spawned.
    /// </summary>
    public static PlayerAvatar GetLocalPlayer()
    {
        PlayerAvatar playerAvatar = PlayerAvatar.instance;

        return playerAvatar != null && playerAvatar.isLocal ? playerAvatar : null;
    }
}
