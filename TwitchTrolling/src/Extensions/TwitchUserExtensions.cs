/*
 * Returns the user's display name in a color tag made readable against black.
 */
using TwitchChatAPI.Objects;

namespace com.github.valrovia.TwitchTrolling.Extensions
{
    internal static class TwitchUserExtensions
    {
        public static string GetDisplayNameWithColor(this TwitchUser twitchUser)
        {
            return twitchUser.DisplayName.RichReadableColor(twitchUser.Color, "#000000");
        }
    }
}
