/*
 * Public command that shows one viewer's accumulated bit total. The target is the first positional
 * argument, cleaned by ParseUsername, or the sender when no usable name is given. The name and
 * colour come from the chat API when the user is known; otherwise the typed name is shown in
 * white. The total is looked up in AccumulatedBitManger by that display name.
 */
using TwitchChatAPI;
using TwitchChatAPI.Objects;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Public;

internal class ViewBitsCommand : TwitchCommand
{
    public override string Name => "viewbits";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        ParsedArgs parsed = ParsedArgs.Parse(args);

        string viewerName;
        string viewerColor;

        string inputUsername = ParseUsername(parsed.GetPositional(0, ""));
        // Names shorter than four characters after ParseUsername count as not provided, so the
        // sender's own total is shown instead.
        bool isUsernameProvided = !string.IsNullOrWhiteSpace(inputUsername) && inputUsername.Length >= 4;

        if (isUsernameProvided)
        {
            if (API.TryGetUserByUsername(inputUsername, out TwitchUser user))
            {
                viewerName = user.DisplayName;
                viewerColor = user.Color;
            }
            else
            {
                viewerName = inputUsername;
                viewerColor = "#FFFFFF";
            }
        }
        else
        {
            viewerName = twitchMessage.User.DisplayName;
            viewerColor = twitchMessage.User.Color;
        }

        int bits = AccumulatedBitManger.Get(viewerName);
        // Plural suffix: 1 gives "bit", while 0 or 2 give "bits".
        string s = bits == 1 ? "" : "s";
        MessageManager.Instance?.ShowMessage($"{viewerName.RichReadableColor(viewerColor)} has {bits} accumulated bit{s}");
    }
}
