using System;
using TwitchChatAPI;

namespace com.github.valrovia.TwitchTrolling.Helpers;

/// <summary>
/// Tells specific players apart by what the plugin can know of them: the Twitch channel it is
/// connected to.
/// </summary>
internal static class PlayerIdentityUtils
{
    public const string NorsaFenIdentity = "NorsaFen";

    public static bool IsLocalPlayer(string twitchChannel)
    {
        return API.Channel.Equals(twitchChannel, StringComparison.OrdinalIgnoreCase);
    }
}
