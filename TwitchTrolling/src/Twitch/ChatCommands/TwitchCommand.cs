using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using TwitchChatAPI.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands;

/// <summary>
/// A chat command, found by Name. A command that opts in with EnableConfigs gets an Enabled entry
/// in its own config section; the others are always enabled.
/// </summary>
internal abstract class TwitchCommand
{
    public abstract string Name { get; }
    public abstract bool EnabledByDefault { get; }
    public abstract bool EnableConfigs { get; }

    public ConfigEntry<bool> Enabled { get; private set; }

    public bool IsEnabled => Enabled?.Value ?? EnabledByDefault;

    public void PreBindConfigs()
    {
        Enabled = ConfigHelper.Bind($"Command: {Name}", "Enabled", EnabledByDefault, $"Enable the {Name} chat command.");
    }

    public abstract void Execute(TwitchMessage twitchMessage, string[] args);

    public virtual void SetConfigSettingsForSpecificPlayers()
    {
    }

    /// <summary>
    /// "@Someone" gives "Someone".
    /// </summary>
    protected static string ParseUsername(string username)
    {
        return username?.Trim().TrimStart("@");
    }
}
