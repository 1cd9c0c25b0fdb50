/*
 * Lets a developer spawn enemies on behalf of a viewer. The command passes three gates in order:
 * the sender must be a developer, the local game must be the host or single-player, and
 * TwitchEventHandler.CanPlayEvents must allow events. It then reads the enemy name, count and
 * reason from positional or named arguments, builds ViewerData for the credited viewer and hands a
 * ViewerSpawnData to EnemyManager.SpawnEnemy. Unlike the cheer, raid and sub commands, an unknown
 * viewer name does not abort here.
 */
using TwitchChatAPI;
using TwitchChatAPI.Objects;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Developer;

internal class DevEnemyCommand : TwitchCommand
{
    public override string Name => "devenemy";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsDeveloper())
        {
            return;
        }

        // Non-host clients get a red on-screen notice and spawn nothing.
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

        // The positional form is "<enemy> <count>". Named options are read afterwards and override
        // the positional values. "amount" is read after "count", so it wins when both appear.
        string enemyName = parsed.GetPositional(0, "");
        int spawnCount = parsed.GetPositionalInt(1, 1);
        string spawnReason = "by being the mod developer";

        if (parsed.TryGet("enemy", out string val)) enemyName = val;
        if (parsed.TryGetInt("count", out int cnt)) spawnCount = cnt;
        if (parsed.TryGetInt("amount", out cnt)) spawnCount = cnt;
        if (parsed.TryGet("reason", out val)) spawnReason = val;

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
                // A name the API does not know is still credited. The parsed name fills both name
                // fields and white is used as the colour.
                viewerData = new ViewerData(viewerName, viewerName, "#FFFFFF");
            }
        }
        else
        {
            viewerData = new ViewerData(twitchMessage.User);
        }

        ViewerSpawnData spawnData = new(viewerData, spawnCount, spawnReason, enemyName);
        EnemyManager.SpawnEnemy(spawnData);
    }
}
