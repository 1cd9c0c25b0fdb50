/*
 * Lets a developer fake a bits cheer from chat. It builds a TwitchCheerEvent from the parsed
 * arguments and passes it to TwitchEventHandler.HandleCheer, the same handler used for cheers. The
 * amount defaults to the configured bits-for-random-enemy value. The named "count" option
 * overrides it and is then overridden by "amount", so "amount" wins when both are given.
 */
using TwitchChatAPI;
using TwitchChatAPI.Objects;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Developer;

internal class DevCheerCommand : TwitchCommand
{
    public override string Name => "devcheer";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsDeveloper())
        {
            return;
        }

        ParsedArgs parsed = ParsedArgs.Parse(args);

        // 1) amount (default from config)
        int amount = parsed.GetPositionalInt(0, ConfigManager.TwitchCheerEvent_BitsForRandomEnemy.Value);
        if (parsed.TryGetInt("count", out int count))
        {
            amount = count;
        }

        if (parsed.TryGetInt("amount", out count))
        {
            amount = count;
        }

        // A zero or negative amount, whether typed or taken from the config, ends the command
        // without building an event.
        if (amount <= 0)
        {
            return;
        }

        // 2) viewer (optional)
        TwitchUser viewer = twitchMessage.User;

        // A named viewer must resolve through the chat API. An unknown name aborts the whole
        // command instead of falling back to the sender.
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

        // The message text is built as "cheer" plus the amount, so an amount of 100 gives
        // "cheer100". Channel and tags are reused from the developer's own chat message.
        TwitchCheerEvent twitchCheerEvent = new()
        {
            Channel = twitchMessage.Channel,
            User = viewer,
            Message = $"cheer{amount}",
            Tags = twitchMessage.Tags,
            CheerAmount = amount
        };

        TwitchEventHandler.HandleCheer(twitchCheerEvent);
    }
}
