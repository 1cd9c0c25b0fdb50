/*
 * Moderator-only. TryGetEntry finds the entry by section and key and reports its own errors. A
 * third argument is then required and handed to SetSerializedValue, which parses it into the
 * entry's type. Parse failures show an error in red; otherwise the value is read back and shown.
 */
namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Moderator;

using System;
using BepInEx.Configuration;
using TwitchChatAPI.Objects;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;

/// <summary>
/// "!setconfig section key value" sets one config entry, within its acceptable values, and shows
/// the value it now holds.
/// </summary>
internal class SetConfigCommand : TwitchCommand
{
    public override string Name => "setconfig";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsModeratorOrHigher())
        {
            return;
        }

        // TryGetEntry has already shown the usage or the not-found message.
        if (!ViewConfigCommand.TryGetEntry(args, out ConfigEntryBase entry))
        {
            return;
        }

        // This is checked after the lookup, so an unknown entry reports the miss rather than this
        // usage line.
        if (args.Length < 3)
        {
            MessageManager.Instance?.ShowMessage("Usage: section key value", new MessageSettings(color: Color.red));
            return;
        }

        try
        {
            entry.SetSerializedValue(args[2]);
        }
        catch (Exception ex) when (ex is FormatException or ArgumentException or OverflowException)
        {
            // Only parse-type exceptions are caught; any other exception propagates.
            MessageManager.Instance?.ShowMessage($"\"{args[2]}\" is not a valid {entry.SettingType.Name}", new MessageSettings(color: Color.red));
            return;
        }

        // BoxedValue is read after the set, so the message shows what the entry now holds: if the
        // entry adjusted the input, the adjusted value appears.
        MessageManager.Instance?.ShowMessage($"{entry.Definition.Section} {entry.Definition.Key} set to {entry.BoxedValue}");
    }
}
