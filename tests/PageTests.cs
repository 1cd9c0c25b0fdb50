/*
 * Checks the viewer page PageManager keeps on the page server. The page is created, receives
 * setting changes, is found again from saved data, and is dropped when the server no longer holds
 * it. Every IRC JOIN makes PageManager validate the channel. ServerPage reads the page straight
 * back from the server Loader started, and Join feeds a JOIN line. Tests that repoint the hosts or
 * swap CurrentPage put them back before they end, because later tests share the same static state.
 */
using System.Linq;
using System.Net.Http;
using com.github.valrovia.TwitchTrolling.Enums;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MEvents;
using com.github.valrovia.TwitchTrolling.Website;
using com.github.valrovia.TwitchTrolling.Website.Objects;
using Newtonsoft.Json.Linq;
using TwitchChatAPI;
using Xunit;

namespace Tests;

public class PageTests : TwitchTrollingTest
{
    private static readonly HttpClient s_Client = new HttpClient();

    /// <summary>
    /// The lookup uses CurrentPage.UrlId, so it needs a page to exist.
    /// </summary>
    private static JObject ServerPage() => JObject.Parse(s_Client.GetStringAsync($"{Loader.Servers}/page?id={PageManager.CurrentPage.UrlId}").Result);

    private static void Join(string channel) => API.ReceiveLine($":{channel}!{channel}@tmi.twitch.tv JOIN #{channel}");

    [Fact]
    public void APageIsCreatedFoundAgainAtTheNextStartAndFollowsTheSettings()
    {
        PageManager.CreatePage();
        // The wait needs both a page locally and all 12 effects listed on the server.
        Loader.WaitFor(() => PageManager.HasPage && ServerPage()["effects"].Count() == 12);

        JObject page = ServerPage();
        Assert.Equal("streamer", (string)page["payload"]["username"]);
        // The first six effects are the enemy choices in this order.
        Assert.Equal(new[] { "Random Enemy", "Huntsman", "Trudge", "Headman", "Apex Predator", "Random Event" }, page["effects"].Take(6).Select(x => (string)x["name"]));
        Assert.True(PageDataSaveHelper.TryLoadData(out PageData saved));
        Assert.Equal(PageManager.CurrentPage.UrlId, saved.UrlId);

        ConfigManager.TwitchRaidEvent_MaxEnemySpawnCount.Value = 7;
        MEventManager.Events.First(x => x.Name == "Bottle").BitsPrice.Value = 222;
        // Config and event price changes are pushed to the server without any call here, so the
        // wait polls until both show up.
        Loader.WaitFor(() => (int)ServerPage()["payload"]["raidMaxEnemySpawnCount"] == 7
            && ServerPage()["effects"].Any(x => (string)x["name"] == "Bottle" && (int)x["bitPrice"] == 222));
        // Once the server has the Bottle's change, nothing is left to send again.
        var changedEffects = typeof(PageManager).GetMethod("GetChangedEffectsPayload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // The private static GetChangedEffectsPayload is invoked through reflection; an empty list
        // means every change has been acknowledged.
        Loader.WaitFor(() => ((System.Collections.Generic.List<EffectPayload>)changedEffects.Invoke(null, null)).Count == 0);

        // The next start has only the saved page to go by.
        typeof(PageManager).GetProperty(nameof(PageManager.CurrentPage)).SetValue(null, null);
        // With CurrentPage cleared, the check can only use the saved data, and it must restore the
        // same UrlId.
        PageManager.CheckPageExists();
        Loader.WaitFor(() => PageManager.HasPage);
        Assert.Equal(saved.UrlId, PageManager.CurrentPage.UrlId);
    }

    [Fact]
    public void ASavedPageTheServerDoesNotHoldIsForgotten()
    {
        PageData current = PageManager.CurrentPage;
        typeof(PageManager).GetProperty(nameof(PageManager.CurrentPage)).SetValue(null, null);
        // Saves a page id the server has never created.
        PageDataSaveHelper.SaveData(new PageData("gone", "token"));
        CheckPageExistsRequestResponse response = null;
        PageManager.OnCheckPageExistsResult += x => response = x;

        // A check that cannot reach the server keeps the saved page.
        Loader.PointHostsAt("http://127.0.0.1:9");
        // The check fails to reach the server at all, yet the saved data stays.
        PageManager.CheckPageExists();
        Loader.WaitFor(() => response != null);
        Assert.True(PageDataSaveHelper.TryLoadData(out _));
        Loader.PointHostsAt(Loader.Servers);
        response = null;

        PageManager.CheckPageExists();
        Loader.WaitFor(() => response != null);

        // A reachable server answering "Page not found" makes PageManager delete the saved data.
        Assert.Equal("Page not found", response.ServerResponse.Error);
        Assert.False(PageDataSaveHelper.TryLoadData(out _));
        // Restores the page this test started with, for the tests after it.
        typeof(PageManager).GetProperty(nameof(PageManager.CurrentPage)).SetValue(null, current);
    }

    /// <summary>
    /// Each row gives a channel, whether the lookup service is unreachable, and the expected error;
    /// null means the channel is valid.
    /// </summary>
    [Theory]
    [InlineData("nobody", false, "Twitch user not found")]
    [InlineData("bannedstreamer", false, "Twitch user is banned")]
    [InlineData("newstreamer", false, "Twitch user is not affiliate or partner")]
    [InlineData("offlinestreamer", false, "Twitch user is not live")]
    [InlineData("otherstreamer", false, "Twitch user is not in the R.E.P.O. category")]
    [InlineData("partnerstreamer", true, "Failed to connect to Twitch API server")]
    [InlineData("partnerstreamer", false, null)]
    public void TheChannelIsCheckedAgainstTheLookupServiceAndEachRefusalReported(string channel, bool offline, string error)
    {
        ValidateTwitchChannelResponse response = null;
        void Record(ValidateTwitchChannelResponse x) => response = x;
        PageManager.OnValidateTwitchChannelResult += Record;
        // Joining another channel first and waiting for its answer makes sure the next recorded
        // response comes from the channel under test.
        Join("somewhere");
        Loader.WaitFor(() => response != null);
        response = null;
        Loader.Screen.Clear();
        if (offline)
        {
            Loader.PointHostsAt("http://127.0.0.1:9");
        }

        Join(channel);
        Loader.WaitFor(() => response != null);

        Assert.Equal(error, response.Error);
        // A refusal puts exactly one validation error line on screen; success puts none.
        Assert.Equal(error == null ? 0 : 1, Loader.Screen.Count(x => x == $"Twitch validation error: {error}"));
        Loader.PointHostsAt(Loader.Servers);
        response = null;
        // Ends joined to the valid streamer channel, with the handler removed below, as other
        // tests expect.
        Join("streamer");
        Loader.WaitFor(() => response != null);
        PageManager.OnValidateTwitchChannelResult -= Record;
    }

    [Fact]
    public void TheOneTimePresetsRunOnce()
    {
        // The one-time font reset flag is already stored as done by the time tests run.
        Assert.True(com.github.valrovia.TwitchTrolling.Plugin.LocalSave.Load("ForceResetFontSizes", false));

        // Joining this channel applies its preset once: anchor at bottom left and a Y offset of
        // 100.
        Join("NorsaFen");
        Assert.Equal((ScreenAnchor.BottomLeft, 100), (ConfigManager.Message_ScreenAnchor.Value, ConfigManager.Message_YOffset.Value));

        // After the anchor is changed, leaving and rejoining the channel does not apply the preset
        // again.
        ConfigManager.Message_ScreenAnchor.Value = ScreenAnchor.TopRight;
        Join("streamer");
        Join("NorsaFen");
        Assert.Equal(ScreenAnchor.TopRight, ConfigManager.Message_ScreenAnchor.Value);
        Join("streamer");
        // Waits until the streamer's channel is valid again before the next test.
        Loader.WaitFor(() => PageManager.LastValidateTwitchChannelResponse.Success);
    }
}
