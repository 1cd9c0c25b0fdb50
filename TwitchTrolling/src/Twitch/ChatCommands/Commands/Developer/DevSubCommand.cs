/*
 * Lets a developer fake a subscription. It parses a count, a tier, months, a recipient, an
 * optional explicit type and a viewer, then passes a TwitchSubEvent to
 * TwitchEventHandler.HandleSub. The sub type is derived by later steps overriding earlier ones. A
 * count above 1 gives GiftBomb, otherwise Initial. Months above 1 then switch it to Continued, a
 * count of 1 with a recipient switches it to GiftRecipient, and a parseable "type" option
 * overrides everything.
 */
using System;
using TwitchChatAPI;
using TwitchChatAPI.Enums;
using TwitchChatAPI.Objects;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Developer;

internal class DevSubCommand : TwitchCommand
{
    public override string Name => "devsub";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsDeveloper())
        {
            return;
        }

        ParsedArgs parsed = ParsedArgs.Parse(args);

        // 1) count (default 1)
        int count = parsed.GetPositionalInt(0, 1);

        // 2) tier (default 1). Accept "1", "2", "3", or enum name "Prime", "Tier1/2/3"
        SubTier tier = SubTier.Tier1;
        // The tier comes from the second positional argument, or "1" when absent. A "tier" option
        // read further down replaces it.
        string tierRaw = parsed.GetPositional(1, "1");

        if (parsed.TryGetInt("count", out int amount))
        {
            count = amount;
        }

        if (parsed.TryGetInt("amount", out amount))
        {
            count = amount;
        }

        if (count <= 0)
        {
            return;
        }

        // The count is final at this point, so the initial type depends only on count, e.g. count
        // 5 gives GiftBomb.
        SubType subType = count > 1
            ? SubType.GiftBomb
            : SubType.Initial;

        if (parsed.TryGet("tier", out string val))
        {
            tierRaw = val;
        }

        // This Enum.TryParse overload is case-sensitive and also accepts numeric text, casting it
        // to the underlying value. Exact member names therefore parse here, while text such as
        // "tier2" fails both branches and leaves Tier1.
        if (Enum.TryParse<SubTier>(tierRaw, out SubTier parsedTier))
        {
            tier = parsedTier;
        }
        else if (int.TryParse(tierRaw, out int tierInt))
        {
            // numeric 1/2/3
            tier = (SubTier)tierInt;
        }

        // 3) optional months (default 1)
        int months = parsed.GetInt("months", 1);

        // Months override the gift type, so count 5 with months 3 becomes Continued.
        if (months > 1)
        {
            subType = SubType.Continued;
        }

        // 4) optional recipient (no spaces)
        string recipient = parsed.Get("recipient", "");

        // This check runs after the months check. Count 1 with months 3 and a recipient therefore
        // ends as GiftRecipient.
        if (count == 1 && !string.IsNullOrWhiteSpace(recipient))
        {
            subType = SubType.GiftRecipient;
        }

        // 5) optional type (explicit override, e.g., Initial/Continued/GiftBomb/GiftRecipient/Anonymous)
        if (parsed.TryGet("type", out val) && Enum.TryParse<SubType>(val, out SubType typed))
        {
            // A "type" value that does not parse as a SubType is ignored, and the derived type
            // stays.
            subType = typed;
        }

        // 6) viewer (optional)
        TwitchUser viewer = twitchMessage.User;

        if (parsed.TryGet("viewer", out string name))
        {
            name = ParseUsername(name);
            if (API.TryGetUserByUsername(name, out TwitchUser user))
            {
                viewer = user;
            }
            else
            {
                // An unknown viewer name aborts the command.
                return;
            }
        }

        // RecipientUser is the raw recipient text, "" when absent. GiftCount is the count whatever
        // type was chosen.
        TwitchSubEvent twitchSubEvent = new()
        {
            Channel = twitchMessage.Channel,
            User = viewer,
            Message = "",
            Tags = twitchMessage.Tags,
            Type = subType,
            Tier = tier,
            CumulativeMonths = months,
            RecipientUser = recipient,
            GiftCount = count
        };

        TwitchEventHandler.HandleSub(twitchSubEvent);
    }
}
