namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Moderator;

using System;
using System.Linq;
using BepInEx.Configuration;
using TwitchChatAPI.Objects;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;

/// <summary>
/// "!viewconfig section key" shows one config entry's value. The section matches with or without
/// its "- " marks, ignoring case, so "enemy" finds "- Enemy -".
/// </summary>
internal class ViewConfigCommand : TwitchCommand
{
    public override string Name => "viewconfig";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsModeratorOrHigher())
        {
            return;
        }

        if (TryGetEntry(args, out ConfigEntryBase entry))
        {
            MessageManager.Instance?.ShowMessage($"{entry.Definition.Section} {entry.Definition.Key} = {entry.BoxedValue}");
        }
    }

    /// <summary>
    /// Shows the usage or the miss in red and returns false when the entry is not found.
    /// </summary>
    public static bool TryGetEntry(string[] args, out ConfigEntryBase entry)
    {
        entry = null;

        if (args.Length < 2)
        {
            MessageManager.Instance?.ShowMessage("Usage: section key", new MessageSettings(color: Color.red));
            return false;
        }

        static string Plain(string section) => section.Trim().Trim('-').Trim();

        entry = ConfigManager.ConfigFile
            .Select(x => x.Value)
            .FirstOrDefault(x => Plain(x.Definition.Section).Equals(Plain(args[0]), StringComparison.OrdinalIgnoreCase)
                && x.Definition.Key.Equals(args[1], StringComparison.OrdinalIgnoreCase));

        if (entry == null)
        {
            MessageManager.Instance?.ShowMessage($"Could not find config \"{args[0]}\" \"{args[1]}\"", new MessageSettings(color: Color.red));
            return false;
        }

        return true;
    }
}
