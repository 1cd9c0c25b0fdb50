using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using BepInEx.Bootstrap;
using com.github.valrovia.TwitchTrolling.Website;
using StandIn.Servers;
using TwitchChatAPI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// Starts what the host starts, once for the test run: the stand-in servers, the game and the
/// loader with the plug-ins. Keeps every log line and every text shown on screen.
/// </summary>
internal static class Loader
{
    public static readonly List<string> Log = new List<string>();
    public static readonly List<string> Screen = new List<string>();
    public static readonly string Servers;

    static Loader()
    {
        if (Directory.Exists(BepInEx.Paths.BepInExRootPath))
        {
            Directory.Delete(BepInEx.Paths.BepInExRootPath, true);
        }

        File.Delete(Path.Combine(AppContext.BaseDirectory, "pages.json"));
        BepInEx.Logging.Logger.LineWritten += Log.Add;
        TMPro.TextMeshProUGUI.Rendered += text => Screen.Add(Regex.Replace(text.text, "<[^>]*>", ""));
        Servers = StandInServers.StartAsync("YOUR_CREATE_PAGE_TOKEN").GetAwaiter().GetResult().BaseUrl;
        PointHostsAt(Servers);
        StandInWorld.StartGame();
        Chainloader.LoadPlugins(
            typeof(com.github.valrovia.PlayerDamageTracker.MyPluginInfo).Assembly,
            typeof(com.github.valrovia.TwitchTrolling.MyPluginInfo).Assembly,
            typeof(API).Assembly,
            typeof(com.github.valrovia.MetadataUtils.MyPluginInfo).Assembly);
        EngineLoop.Step(0.02f);

        // The channel check of the start, and the one of joining the streamer's channel.
        WaitFor(() => PageManager.LastValidateTwitchChannelResponse != null);
        API.ReceiveLine(":streamer!streamer@tmi.twitch.tv JOIN #streamer");
        WaitFor(() => PageManager.LastValidateTwitchChannelResponse.Success);
    }

    public static void Load()
    {
    }

    public static void PointHostsAt(string url) => Environment.SetEnvironmentVariable("STANDIN_HOSTS", $"page-backend.example={url};api.ivr.fi={url};streamlabs.com={url}");

    /// <summary>
    /// A fresh level with the local player at its centre.
    /// </summary>
    public static PlayerAvatar EnterLevel(string level = RunManager.LevelName)
    {
        RunManager.instance.ChangeLevel(level);
        EngineLoop.Step(0.02f);
        return PlayerAvatar.instance;
    }

    /// <summary>
    /// Steps the clock in short frames until the condition holds, letting requests on loopback
    /// finish meanwhile.
    /// </summary>
    public static void WaitFor(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), "timed out");
            EngineLoop.Step(0.002f);
            Thread.Yield();
        }
    }

    /// <summary>
    /// A chat message as Twitch's IRC sends it; extra tags such as "mod=1" or "bits=100" go first.
    /// </summary>
    public static void Chat(string user, string text, string tags = "")
    {
        API.ReceiveLine($"@{tags};color=#1E90FF;display-name={user};user-id={user.Length} :{user.ToLowerInvariant()}!{user.ToLowerInvariant()}@tmi.twitch.tv PRIVMSG #streamer :{text}");
    }
}
