/*
 * Sets up and tears down each plugin test. The constructor loads the game, enters a level and
 * clears the screen, and Dispose undoes what a test changed, so tests can run one after another
 * without sharing state. The static helpers look up live scene objects and feed fake cheers and
 * Twitch notices into chat.
 */
using System;
using System.Linq;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using TwitchChatAPI;
using UnityEngine;

namespace Tests;

/// <summary>
/// Each test starts in a fresh level with an empty screen and the settings at their defaults,
/// which it puts back afterwards.
/// </summary>
public abstract class TwitchTrollingTest : IDisposable
{
    /// <summary>
    /// Chat name the tests send !devenemy commands from.
    /// </summary>
    protected const string Developer = "ExampleDeveloper";
    protected readonly PlayerAvatar Player;

    /// <summary>
    /// Loading has to come before entering the level. Clearing the screen last drops text logged
    /// along the way, so Screen asserts only see the test's own messages.
    /// </summary>
    protected TwitchTrollingTest()
    {
        Loader.Load();
        Player = Loader.EnterLevel();
        Loader.Screen.Clear();
    }

    public virtual void Dispose()
    {
        foreach (var entry in ConfigManager.ConfigFile.Select(pair => pair.Value))
        {
            entry.BoxedValue = entry.DefaultValue;
        }

        RunManager.IsMasterClientOrSingleplayer = true;
        Loader.PointHostsAt(Loader.Servers);
        com.github.valrovia.TwitchTrolling.Twitch.Managers.AccumulatedBitManger.AccumulatedBits.Clear();
        MessageItems().ToList().ForEach(item => item.gameObject.SetActive(false));
    }

    protected static MessageItem[] MessageItems() => UnityEngine.Object.FindObjectsOfType<MessageItem>();

    protected static EnemyParent[] Enemies() => UnityEngine.Object.FindObjectsOfType<EnemyParent>();

    protected static GameObject[] Spawned(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Where(x => x.name == name).Select(x => x.gameObject).ToArray();

    protected static void Cheer(string user, int bits) => Loader.Chat(user, $"Cheer{bits}", $"bits={bits}");

    /// <summary>
    /// The test's own tags come first, followed by the display name and the same name lowercased as
    /// the login.
    /// </summary>
    protected static void Notice(string user, string tags) => API.ReceiveLine($"@{tags};display-name={user};login={user.ToLowerInvariant()};user-id=7 :tmi.twitch.tv USERNOTICE #streamer");
}
