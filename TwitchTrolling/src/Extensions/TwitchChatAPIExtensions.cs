/*
 * Twitch user helpers: a display name colored to be readable on black, and a moderator check that
 * also counts the broadcaster and one hard-coded username.
 */
using System;
using TwitchChatAPI.Objects;

namespace com.github.valrovia.TwitchTrolling.Extensions
{
    internal static class TwitchChatAPIExtensions
    {
        public static string GetDisplayNameWithReadableColor(this TwitchUser twitchUser)
        {
            return twitchUser.DisplayName.RichReadableColor(twitchUser.Color, "#000000");
        }

        public static bool IsModeratorOrHigher(this TwitchUser twitchUser)
        {
            return twitchUser.IsModerator || twitchUser.IsBroadcaster || twitchUser.IsDeveloper();
        }

        public static bool IsDeveloper(this TwitchUser twitchUser)
        {
            // Compares the login username to a fixed name, ignoring case.
            return twitchUser.Username.Equals("ExampleDeveloper", StringComparison.OrdinalIgnoreCase);
        }
    }
}
