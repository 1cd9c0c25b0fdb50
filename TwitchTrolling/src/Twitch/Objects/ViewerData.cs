/*
 * Holds a fixed snapshot of a chat viewer's id, display name and color, built from raw values or
 * copied from a TwitchUser, and renders the name as rich text in that color.
 */
using com.github.valrovia.TwitchTrolling.Extensions;
using System;
using TwitchChatAPI.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.Objects
{
    [Serializable]
    public class ViewerData
    {
        public string UserId { get; }
        /// <summary>
        /// Computed on each read from DisplayName, so it throws if DisplayName is null.
        /// </summary>
        public string Username => DisplayName.ToLower();
        public string DisplayName { get; }
        public string Color { get; }

        public ViewerData(string userId, string displayName, string color)
        {
            UserId = userId;
            DisplayName = displayName;
            Color = color;
        }

        public ViewerData(TwitchUser twitchUser)
        {
            UserId = twitchUser.UserId;
            DisplayName = twitchUser.DisplayName;
            Color = twitchUser.Color;
        }

        public string GetDisplayNameWithColor() => DisplayName.RichReadableColor(Color, "#000000");
    }
}
