/*
 * Lets a developer fake an incoming raid. It parses a viewer total (default 1) and an optional
 * viewer, builds a TwitchRaidEvent and passes it to TwitchEventHandler.HandleRaid. Unlike the
 * enemy and event commands, it makes no host or CanPlayEvents check itself.
 */
using TwitchChatAPI;
using TwitchChatAPI.Objects;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Developer;

internal class DevRaidCommand : TwitchCommand
{
    public override string Name => "devraid";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsDeveloper())
        {
            return;
        }

        ParsedArgs parsed = ParsedArgs.Parse(args);

        // 1) amount (default 1)
        int amount = parsed.GetPositionalInt(0, 1);
        // The "count" option overrides the positional total, and "amount" overrides both.
        if (parsed.TryGetInt("count", out int count))
        {
            amount = count;
        }

        if (parsed.TryGetInt("amount", out count))
        {
            amount = count;
        }

        // Non-positive totals produce no raid.
        if (amount <= 0)
        {
            return;
        }

        // 2) viewer (optional)
        TwitchUser viewer = twitchMessage.User;

        // An unresolvable viewer name aborts the command rather than crediting the sender.
        if (parsed.TryGet("viewer", out string name))
        {
            name = ParseUsername(name);
            if (API.TryGetUserByUsername(name, out TwitchUser user))
            {
                viewer = user;
            }
            else
            {
                return;
            }
        }

        // The raid size is carried in ViewerCount, set to the parsed amount.
        TwitchRaidEvent twitchRaidEvent = new()
        {
            Channel = twitchMessage.Channel,
            User = viewer,
            Message = $"cheer{amount}",
            Tags = twitchMessage.Tags,
            ViewerCount = amount
        };

        TwitchEventHandler.HandleRaid(twitchRaidEvent);
    }
}
