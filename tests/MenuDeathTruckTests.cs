/*
 * Checks the plugin's menu, the death message shown when something a viewer caused kills the
 * player, and the truck's credits. Click finds a MenuLib button by its label text and fires it.
 * SetCurrentPage replaces PageManager's current page through reflection, with null meaning no
 * page. The menu status follows PageManager's channel validation, which IRC JOIN lines drive.
 * Death messages rely on viewer metadata attached to spawned objects.
 */
using System.Linq;
using com.github.valrovia.TwitchTrolling.Dependencies.MenuLibMod.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using com.github.valrovia.TwitchTrolling.Website;
using MenuLib.MonoBehaviors;
using TMPro;
using TwitchChatAPI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

public class MenuDeathTruckTests : TwitchTrollingTest
{
    /// <summary>
    /// Last picks the most recently created match, since earlier menus with the same label can
    /// still exist.
    /// </summary>
    private static void Click(string label) => Object.FindObjectsOfType<REPOButton>().Last(x => x.labelTMP.text == label).onClick();

    private static void SetCurrentPage(object page) => typeof(PageManager).GetProperty(nameof(PageManager.CurrentPage)).SetValue(null, page);

    [Fact]
    public void ThePluginsMenuCreatesThePageShowsItsAddressOrTheChannelErrorAndOpensItsSettings()
    {
        // Starting with no page makes the status read "No page yet" when the menu opens.
        SetCurrentPage(null);
        Loader.EnterLevel(RunManager.MenuName);
        EngineLoop.Step(0.02f);

        Click("TwitchTrolling");
        // The status line is taken to be the last label created by opening the plugin's menu.
        TextMeshProUGUI status = Object.FindObjectsOfType<REPOLabel>().Last().labelTMP;
        Assert.Equal("No page yet", status.text);
        Click("Create Page");
        Loader.WaitFor(() => PageManager.HasPage);
        // After creation the status shows the page's address instead.
        Assert.Equal(PageManager.CurrentPage.PageUrl, status.text);

        Click("Settings");
        EngineLoop.Run(0.1f);
        Assert.Equal("Twitch Trolling", Object.FindObjectsOfType<REPOInputField>().Single().inputStringSystem.currentValue);
        REPOPopupPage settings = REPOPopupPageLifetime.Instances.Single(x => x.name == "Menu Page Twitch Trolling");
        // Settings labels combine section and key as "section / key = value".
        Assert.Contains("- Enemy - / MinSpawnDistance = 25", settings.GetComponentsInChildren<REPOLabel>().Select(x => x.labelTMP.text));

        SetCurrentPage(null);
        // Joining a channel the lookup does not know switches the status to the error, and Create
        // Page then does nothing.
        API.ReceiveLine(":nobody!nobody@tmi.twitch.tv JOIN #nobody");
        Loader.WaitFor(() => status.text == "Twitch user not found");
        Click("Create Page");
        EngineLoop.Run(0.1f);
        Assert.False(PageManager.HasPage);
        // Rejoining the streamer's channel brings the status back to "No page yet".
        API.ReceiveLine(":streamer!streamer@tmi.twitch.tv JOIN #streamer");
        Loader.WaitFor(() => status.text == "No page yet");
    }

    [Fact]
    public void AKillByWhatAViewerCausedSaysWhoStyledByTheDeathMessageSettings()
    {
        // 350 bits spawn one enemy credited to Alice, which the Single below relies on.
        Cheer("Alice", 350);
        EnemyParent enemy = Enemies().Single();
        // Revives the player at 5 health and clears the screen. It then puts the killer on the
        // player for one step and moves it away, so it cannot hit again in later steps.
        void KillWith(Component killer)
        {
            Player.deadSet = false;
            Player.playerHealth.health = 5;
            Loader.Screen.Clear();
            killer.transform.position = Player.transform.position;
            EngineLoop.Step(0.02f);
            killer.transform.position = new Vector3(100f, 0f, 0f);
        }

        KillWith(enemy);
        // The leading space belongs to the platform icon, which is shown here; once the icon is
        // switched off, the message starts with the name.
        Assert.Equal($" Alice's {enemy.enemyName} killed you", Loader.Screen.Single());
        MessageItem message = MessageItems().Single(x => x.GetComponentInChildren<TMPro.TextMeshProUGUI>().text.Contains("killed you"));
        // The font size and background alpha are those of the death message settings in effect for
        // this test.
        Assert.Equal(30f, message.GetComponentInChildren<TextMeshProUGUI>().fontSize);
        Assert.Equal(229 / 255f, message.GetComponent<Image>().color.a, 3);
        // Death messages disappear by themselves; 8.1 s later the item is inactive.
        EngineLoop.Run(8.1f);
        Assert.False(message.gameObject.activeSelf);

        ConfigManager.DeathMessage_ShowPlatformIcon.Value = false;
        PhysGrabObject anvil = StandInWorld.SpawnPhysObject("Anvil", new Vector3(100f, 0f, 0f), harmful: true);
        anvil.gameObject.SetViewerMetadata(new ViewerData("2", "Bobby", "#00FF00"));
        KillWith(anvil);
        Assert.Equal("Bobby's Anvil killed you", Loader.Screen.Single());

        PhysGrabObject barrel = StandInWorld.SpawnPhysObject("Barrel", new Vector3(100f, 0f, 0f), explosive: true);
        barrel.gameObject.SetViewerMetadata(new ViewerData("3", "Carol", "#FF00FF"));
        // The explosion comes from the barrel's own ParticleScriptExplosion. It is credited to
        // Carol through the barrel's metadata and named only as "explosion".
        KillWith(barrel.GetComponent<ParticleScriptExplosion>().Spawn(new Vector3(100f, 0f, 0f), 2f, 20, 0));
        Assert.Equal("Carol's explosion killed you", Loader.Screen.Single());

        // An enemy with no viewer metadata still kills, but no message is shown.
        KillWith(StandInWorld.SpawnEnemy("Trudge", new Vector3(100f, 0f, 0f)));
        Assert.True(Player.deadSet);
        Assert.Empty(Loader.Screen);
    }

    [Fact]
    public void TheTruckShowsThePluginsCreditsOnTheHostOnly()
    {
        Loader.EnterLevel(RunManager.TruckName);
        EngineLoop.Step(0.02f);
        Assert.Single(Spawned("ModCredits"));
        Assert.Contains("TwitchTrolling by Valrovia", Loader.Screen);

        // As a client the truck still loads, as the non-null TruckProps shows, but no credits are
        // spawned.
        RunManager.IsMasterClientOrSingleplayer = false;
        Loader.EnterLevel(RunManager.TruckName);
        EngineLoop.Step(0.02f);
        Assert.NotNull(TruckProps.Instance);
        Assert.Empty(Spawned("ModCredits"));
    }
}
