/*
 * Registry and dispatcher for chat commands. Initialize registers a fixed set of commands into a
 * dictionary keyed by each command's Name, and Register also pre-binds configs for commands that
 * opt in. Dispatch runs several checks in turn: the global toggle, an empty message, the
 * configured prefix, the command lookup and the per-command toggle. It then tokenizes the message
 * and calls Execute with the remaining tokens, logging any exception instead of letting it escape.
 * A command can only be dispatched after it has been registered.
 */
using System;
using System.Collections.Generic;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Developer;
using com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Moderator;
using com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Public;
using System.Text;
using TwitchChatAPI.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands;

internal static class TwitchCommandManager
{
    public static bool IsEnabled => ConfigManager.TwitchChatCommands_Enabled.Value;
    public static string Prefix => ConfigManager.TwitchChatCommands_Prefix.Value;

    /// <summary>
    /// Lookup ignores case, so "DEVENEMY" and "devenemy" after the prefix reach the same command.
    /// </summary>
    private static readonly Dictionary<string, TwitchCommand> _commands = new(StringComparer.OrdinalIgnoreCase);
    public static IReadOnlyDictionary<string, TwitchCommand> Commands => _commands;

    public static void Initialize()
    {
        Register(new DevEnemyCommand());
        Register(new DevEventCommand());
        Register(new DevCheerCommand());
        Register(new DevSubCommand());
        Register(new DevRaidCommand());
        Register(new DevTTSCommand());
        Register(new PlayQueueCommand());
        Register(new ViewConfigCommand());
        Register(new SetConfigCommand());
        Register(new InfoCommand());
        Register(new ViewAllBitsCommand());
        Register(new ViewBitsCommand());
    }

    public static void Register(TwitchCommand command)
    {
        // The indexer replaces an earlier command with the same name instead of throwing.
        // PreBindConfigs runs only for commands with EnableConfigs set, and none of the commands
        // in this folder set it.
        _commands[command.Name] = command;

        if (command.EnableConfigs)
        {
            command.PreBindConfigs();
        }
    }

    public static void Dispatch(TwitchMessage twitchMessage)
    {
        if (!IsEnabled) return;

        string raw = twitchMessage.Message;
        if (string.IsNullOrWhiteSpace(raw)) return;
        // The prefix is checked on the untrimmed message, so a message with leading whitespace is
        // ignored.
        if (!raw.StartsWith(Prefix)) return;

        // Inline tokenizer (handles quotes)
        string[] tokens = Tokenize(raw.Trim());
        if (tokens.Length == 0) return;

        // With prefix "!", the message "!devenemy Gnome 3" tokenizes to ["!devenemy", "Gnome",
        // "3"]. Stripping the prefix length gives the name "devenemy", and the arguments become
        // ["Gnome", "3"].
        string name = tokens[0].Substring(Prefix.Length);
        if (!_commands.TryGetValue(name, out TwitchCommand cmd)) return;
        if (!cmd.IsEnabled) return; // config toggle

        // A message holding only the command name yields an empty argument array, never null.
        string[] args = tokens[1..];
        // Failures are logged with the command's type name, so one faulty command does not break
        // dispatch of later messages.
        try
        {
            cmd.Execute(twitchMessage, args);
        }
        catch (Exception ex)
        {
            Logger.LogError($"[{nameof(TwitchCommandManager)}] Error running command \"{cmd.GetType().Name}\". {ex}");
        }
    }

    /// <summary>
    /// Whitespace separates tokens except inside quotes. A quote opened with ' or " closes only on
    /// the same character, so the other kind is kept literally. The quote characters are dropped
    /// and quoted text joins adjacent text: a"b c"d becomes the single token "ab cd". An unclosed
    /// quote runs to the end of the input. An empty pair "" adds no token when it stands alone.
    /// </summary>
    private static string[] Tokenize(string input)
    {
        // Splits on whitespace while honoring "quoted segments"
        List<string> parts = [];
        StringBuilder current = new();
        bool inQuotes = false;
        char quoteChar = '"';

        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];

            if (inQuotes)
            {
                if (c == quoteChar)
                {
                    inQuotes = false;
                }
                else
                {
                    current.Append(c);
                }
                continue;
            }

            if (c == '"' || c == '\'')
            {
                inQuotes = true;
                quoteChar = c;
                continue;
            }

            if (char.IsWhiteSpace(c))
            {
                if (current.Length > 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                continue;
            }

            current.Append(c);
        }

        if (current.Length > 0)
        {
            parts.Add(current.ToString());
        }

        return [.. parts];
    }

    /// <summary>
    /// Returns the first registered command assignable to T, in dictionary enumeration order. When
    /// nothing matches, the out value is null and the method returns false.
    /// </summary>
    public static bool TryGetCommandOfType<T>(out T twitchCommand) where T : TwitchCommand
    {
        foreach (TwitchCommand command in _commands.Values)
        {
            if (command is T typedCommand)
            {
                twitchCommand = typedCommand;
                return true;
            }
        }

        twitchCommand = null;
        return false;
    }

    /// <summary>
    /// Forwards the call to every registered command, whether or not it is enabled.
    /// </summary>
    public static void SetConfigSettingsForSpecificPlayers()
    {
        foreach (TwitchCommand command in _commands.Values)
        {
            command.SetConfigSettingsForSpecificPlayers();
        }
    }
}
