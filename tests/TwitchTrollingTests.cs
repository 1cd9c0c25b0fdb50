/*
 * Drives the plugin through fake Twitch chat and checks what lands in the scene, on Loader.Screen
 * and in the config. Cheers, subs and raids go in through the base class helpers. Results are read
 * back by counting live enemies and named objects, reading the accumulated bit balance and
 * matching screen lines. Tests change ConfigManager entries mid-run, and the base class resets
 * them afterwards.
 */
using System.IO;
using System.Linq;
using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.TwitchTrolling.Enums;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MEvents;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

public class TwitchTrollingTests : TwitchTrollingTest
{
    [Fact]
    public void LoadsAfterItsDependenciesWithItsConfigEventsHudAndManager()
    {
        // Gets the index of each plugin's loading line in the log, so comparing the indexes checks
        // that MetadataUtils loads before PlayerDamageTracker, which loads before TwitchTrolling.
        int Loaded(string name) => Loader.Log.FindIndex(line => line.Contains($"Loading [{name} "));
        Assert.True(Loaded("TwitchTrolling") > Loaded("PlayerDamageTracker") && Loaded("PlayerDamageTracker") > Loaded("MetadataUtils"));

        string config = File.ReadAllText(ConfigManager.ConfigFile.ConfigFilePath);
        foreach (string section in new[] { "- Misc -", "- Twitch Integration -", "- Twitch Sub Event -", "- Twitch Cheer Event -", "- Twitch Raid Event -", "- Enemy -", "- Event -", "- Message -", "- Death Message -", "- Message Colors -", "- Enemy Nametag -", "- Twitch Chat Commands -", "Event: Bottle", "Enemy: Huntsman" })
        {
            Assert.Contains($"[{section}]", config);
        }

        Assert.Equal(new[] { "Aggro Beacon", "Animal Crate", "Bottle", "Chomp Book", "Rubber Duck", "Zero Gravity Orb" }, MEventManager.Events.Select(x => x.Name).OrderBy(x => x));
        Assert.NotNull(PluginHUD.Instance);
        Assert.NotNull(PluginManager.Instance);
        Assert.NotNull(PluginTTSAudio.Instance.AudioSource);
    }

    [Fact]
    public void TheHudShowsAtMostThirtyMessagesAnchoredAndStyledByTheSettingsAsTheyChange()
    {
        for (int i = 0; i < 35; i++)
        {
            MessageManager.Instance.ShowMessage($"message {i}");
        }

        // After 35 messages only 30 items are live, yet the last one sent still appears on screen.
        Assert.Equal(30, MessageItems().Length);
        Assert.Contains("message 34", Loader.Screen);

        ConfigManager.Message_ScreenAnchor.Value = ScreenAnchor.TopLeft;
        ConfigManager.Message_XOffset.Value = 20;
        ConfigManager.Message_FontSize.Value = 40;

        // Setting changes apply without a restart: TopLeft with XOffset 20 puts the list anchor at
        // (0, 1) and its position at (20, -50), and it aligns the layout upper-left and the text
        // left at size 40.
        var list = (RectTransform)PluginHUD.Instance.transform.Find("Message List");
        Assert.Equal((0f, 1f, 20f, -50f), (list.anchorMin.x, list.anchorMin.y, list.anchoredPosition.x, list.anchoredPosition.y));
        Assert.Equal(TextAnchor.UpperLeft, list.GetComponent<VerticalLayoutGroup>().childAlignment);
        TextMeshProUGUI text = MessageItems()[0].GetComponentInChildren<TextMeshProUGUI>();
        Assert.Equal((40f, TextAlignmentOptions.Left), (text.fontSize, text.alignment));

        // FindObjectsOfType skips inactive objects, so the sequence is empty once every message
        // has outlived Message_Duration and its item has been hidden.
        EngineLoop.Run(ConfigManager.Message_Duration.Value + 0.1f);
        Assert.Empty(MessageItems().Select(x => x.GetComponentInChildren<TextMeshProUGUI>().text));
    }

    [Fact]
    public void ACheerBuysTheEnemyOrEventAtItsExactPriceElseARandomEvent()
    {
        // Only a cheer of exactly 777 buys the Huntsman. Bob's 111 buys the Bottle event, which
        // places 13 objects named Valuable Manor Bottle. Carol's 150 gets a random event, named on
        // screen.
        EnemyConfigManager.EnemyConfigs.First(x => x.Name == "Huntsman").BitsPrice.Value = 777;

        Cheer("Alice", 777);
        Cheer("Bob", 111);
        Assert.Equal(new[] { "Huntsman" }, Enemies().Select(x => x.enemyName));
        Assert.Equal(13, Spawned("Valuable Manor Bottle").Length);

        Cheer("Carol", 150);
        Assert.Contains("Alice spawned 1x Huntsman by cheering 777 bits", Loader.Screen);
        Assert.Contains("Bob triggered Bottle by cheering 111 bits", Loader.Screen);
        Assert.Contains(Loader.Screen, line => line.StartsWith("Carol triggered ") && line.EndsWith(" by cheering 150 bits"));
    }

    [Fact]
    public void OtherBitsAccumulatePerViewerAndEachWholeRandomEnemyPriceSpawnsOne()
    {
        // Bits that buy nothing are stored per viewer, and "alice" and "Alice" read the same
        // balance. 200 + 600 = 800 buys two random enemies at 350 each and leaves 100.
        Cheer("Alice", 200);
        Assert.Empty(Enemies());
        Assert.Equal(200, AccumulatedBitManger.Get("alice"));

        Cheer("Alice", 600);
        Assert.Equal(2, Enemies().Length);
        Assert.Equal(100, AccumulatedBitManger.Get("Alice"));
        Assert.Contains("Alice spawned 2x random enemies by cheering 600 bits", Loader.Screen);

        // While no random enemy can spawn, the bits are kept; once one can, they are spent.
        ConfigManager.Enemy_Enabled.Value = false;
        Cheer("Alice", 300);
        ConfigManager.Enemy_Enabled.Value = true;
        EnemyConfigManager.EnemyConfigs.ForEach(x => x.Enabled.Value = false);
        Cheer("Alice", 1);
        // 100 + 300 + 1 = 401 stays unspent while enemies are off, first globally and then one by
        // one.
        Assert.Equal((2, 401), (Enemies().Length, AccumulatedBitManger.Get("Alice")));
        EnemyConfigManager.EnemyConfigs.ForEach(x => x.Enabled.Value = true);
        Cheer("Alice", 1);
        // 402 buys one enemy at 350 and leaves 52.
        Assert.Equal((3, 52), (Enemies().Length, AccumulatedBitManger.Get("Alice")));

        // With bits for random enemies off, 400 is still added, making 452, but none of it is
        // spent. With cheers off, the second 400 is ignored entirely.
        ConfigManager.TwitchCheerEvent_EnableBitsForRandomEnemy.Value = false;
        Cheer("Alice", 400);
        ConfigManager.TwitchCheerEvent_Enabled.Value = false;
        Cheer("Alice", 400);
        Assert.Equal((3, 452), (Enemies().Length, AccumulatedBitManger.Get("Alice")));
    }

    [Theory]
    [InlineData("msg-id=sub;msg-param-sub-plan=2000;msg-param-cumulative-months=1", 5, "by subscribing")]
    [InlineData("msg-id=submysterygift;msg-param-sub-plan=1000;msg-param-mass-gift-count=3", 3, "by gifting 3 subs")]
    [InlineData("msg-id=resub;msg-param-sub-plan=Prime;msg-param-cumulative-months=4", 1, "by resubscribing for 4 months")]
    public void SubsAndGiftsSpawnRandomEnemiesByTierMultiplierAndGiftCount(string tags, int enemies, string reason)
    {
        // One plan 2000 sub gives 5 enemies, three gifted plan 1000 subs give 3 and a Prime resub
        // gives 1, and each shows its own reason.
        Notice("Dave", tags);

        Assert.Equal(enemies, Enemies().Length);
        Assert.Contains(Loader.Screen, line => line.StartsWith("Dave spawned ") && line.EndsWith(reason));
    }

    [Theory]
    [InlineData(23, 20, 4)]
    [InlineData(23, 3, 3)]
    [InlineData(4, 20, 0)]
    public void RaidsSpawnARandomEnemyPerViewersPerRandomEnemyUpToTheMax(int viewers, int max, int enemies)
    {
        // 23 viewers give 4 enemies and 4 viewers give none, so leftover viewers short of a full
        // share are dropped. A max of 3 caps the 4 enemies at 3.
        ConfigManager.TwitchRaidEvent_MaxEnemySpawnCount.Value = max;

        Notice("Erin", $"msg-id=raid;msg-param-viewerCount={viewers}");

        Assert.Equal(enemies, Enemies().Length);
    }

    [Fact]
    public void AnEnemySpawnsBetweenTheDistancesMarkedWithItsViewer()
    {
        // With SpawnDespawned on, the enemy is placed 50 to 130 units from the player but stays
        // unspawned for about 3 seconds, and its metadata and nametag carry the viewer's name in a
        // hex color.
        ConfigManager.Enemy_MinSpawnDistance.Value = 50f;
        ConfigManager.Enemy_MaxSpawnDistance.Value = 130f;
        ConfigManager.Enemy_SpawnDespawned.Value = true;

        Cheer("Alice", 350);

        EnemyParent enemy = Enemies().Single();
        Assert.InRange(Vector3.Distance(enemy.transform.position, Player.transform.position), 50f, 130f);
        Assert.Equal("Alice", enemy.GetOrCreateMetadata().Get<ViewerData>("ViewerData").DisplayName);
        TextMeshProUGUI nametag = enemy.GetComponentInChildren<EnemyNametag>().GetComponentInChildren<TextMeshProUGUI>();
        Assert.Matches("^<color=#[0-9A-F]{6}>Alice</color>$", nametag.text);
        Assert.False(enemy.Spawned);
        EngineLoop.Run(3.1f);
        Assert.True(enemy.Spawned);

        // The nametag follows the multiplier live: 2 gives 48, twice a base of 24.
        ConfigManager.EnemyNametag_SizeMultiplier.Value = 2f;
        Assert.Equal(48f, nametag.fontSize);
    }

    [Fact]
    public void DisabledEnemiesOrEnemiesOffSpawnNothing()
    {
        // Only Trudge stays enabled, so the developer command cannot find the Huntsman. Once
        // enemies are off globally, neither a cheer nor the command for Trudge spawns anything.
        EnemyConfigManager.EnemyConfigs.ForEach(x => x.Enabled.Value = x.Name == "Trudge");
        Loader.Chat(Developer, "!devenemy Huntsman");
        Assert.Contains("Could not find enemy 'Huntsman'", Loader.Screen);

        ConfigManager.Enemy_Enabled.Value = false;
        Cheer("Alice", 350);
        Loader.Chat(Developer, "!devenemy Trudge");

        Assert.Empty(Enemies());
    }
}
