namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Moderator;

using TwitchChatAPI.Objects;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;

/// <summary>
/// Plays the waiting event queue now, without waiting for the level to settle.
/// </summary>
internal class PlayQueueCommand : TwitchCommand
{
    public override string Name => "playqueue";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsModeratorOrHigher())
        {
            return;
        }

        TwitchEventQueue.PlayQueue();
    }
}
