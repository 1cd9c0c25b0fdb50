/*
 * Lets a developer run a game event on the local player. It uses the same developer,
 * host-or-single-player and CanPlayEvents gates as the enemy command. The event is looked up by
 * name in MEventManager.Events, using the first positional argument or the "event" option. The
 * "random" flag replaces that lookup with MEventManager.TryGetRandomEvent. The chosen event then
 * runs through ExecuteEvent with the credited viewer, the local player and a reason.
 */
using System;
using System.Linq;
using TwitchChatAPI;
using TwitchChatAPI.Objects;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using com.github.valrovia.TwitchTrolling.MEvents;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Developer;

internal class DevEventCommand : TwitchCommand
{
    public override string Name => "devevent";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsDeveloper())
        {
            return;
        }

        if (!SemiFunc.IsMasterClientOrSingleplayer())
        {
            MessageManager.Instance?.ShowMessage("Local player is not the host!", new MessageSettings(color: Color.red));
            return;
        }

        if (!TwitchEventHandler.CanPlayEvents())
        {
            return;
        }

        ParsedArgs parsed = ParsedArgs.Parse(args);
        string targetEventName = parsed.GetPositional(0, "");
        string reason = "by being the mod developer";

        if (parsed.TryGet("event", out string val)) targetEventName = val;
        if (parsed.TryGet("reason", out val)) reason = val;

        // 2) viewer (optional)
        ViewerData viewerData;

        if (parsed.TryGet("viewer", out string viewerName))
        {
            viewerName = ParseUsername(viewerName);
            if (API.TryGetUserByUsername(viewerName, out TwitchUser user))
            {
                viewerData = new ViewerData(user);
            }
            else
            {
                viewerData = new ViewerData(viewerName, viewerName, "#FFFFFF");
            }
        }
        else
        {
            viewerData = new ViewerData(twitchMessage.User);
        }

        // The match ignores case, so "abc" finds an event named "ABC". FirstOrDefault yields null
        // when no event name matches.
        MEvent mEvent = MEventManager.Events.FirstOrDefault(x => x.Name.Equals(targetEventName, StringComparison.OrdinalIgnoreCase));

        // The random flag takes precedence even over a successful name match. If no random event
        // can be obtained, mEvent becomes null and the error branch below runs.
        if (parsed.HasFlag("random"))
        {
            mEvent = MEventManager.TryGetRandomEvent(out MEvent randomEvent) ? randomEvent : null;
        }

        if (mEvent == null)
        {
            // The error text quotes whatever name was parsed, which may be empty when only the
            // random flag was given.
            MessageManager.Instance?.ShowMessage($"Could not find event by name '{targetEventName}'", new MessageSettings(color: Color.red));
            return;
        }

        // The event always targets the local player, whichever viewer is credited.
        mEvent.ExecuteEvent(viewerData, PlayerHelper.GetLocalPlayer(), reason);
    }
}
