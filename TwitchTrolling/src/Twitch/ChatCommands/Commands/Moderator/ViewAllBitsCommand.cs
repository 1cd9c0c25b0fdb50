/*
 * Moderator-only command that lists every viewer's accumulated bits, largest totals first. It
 * formats them into one on-screen message through Utils.GetFormattedKeyValuePairMessage. With no
 * accumulated entries, it shows a notice instead.
 */
namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Moderator;

using System.Collections.Generic;
using System.Linq;
using TwitchChatAPI.Objects;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;

internal class ViewAllBitsCommand : TwitchCommand
{
    public override string Name => "viewallbits";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsModeratorOrHigher())
        {
            return;
        }

        if (AccumulatedBitManger.AccumulatedBits.Count == 0)
        {
            MessageManager.Instance?.ShowMessage("Nobody has accumulated any bits");
            return;
        }

        // The value passed to the formatter grows with the number of viewers. Fewer than 10
        // entries give 1, 10 to 19 give 2, and 20 or more give 3.
        int messageCount = 1;

        if (AccumulatedBitManger.AccumulatedBits.Count >= 20)
        {
            messageCount = 3;
        }
        else if (AccumulatedBitManger.AccumulatedBits.Count >= 10)
        {
            messageCount = 2;
        }

        // The entries are ordered by descending total before being copied into the dictionary
        // handed to the formatter.
        Dictionary<string, int> bits = AccumulatedBitManger.AccumulatedBits
            .OrderByDescending(x => x.Value)
            .ToDictionary(x => x.Key,
                          x => x.Value);

        MessageManager.Instance?.ShowMessage(Utils.GetFormattedKeyValuePairMessage(bits, messageCount, "{key} {value} bits"));
    }
}
