using com.github.valrovia.TwitchTrolling.Dependencies.REPOConfigMod;
using com.github.valrovia.TwitchTrolling.Website;
using MenuLib;
using MenuLib.MonoBehaviors;

namespace com.github.valrovia.TwitchTrolling.Dependencies.MenuLibMod;

/// <summary>
/// The plugin's button in the main menu opens its page: the viewer page's address, or why there is
/// none yet, with buttons to create the page and to open the plugin's settings.
/// </summary>
internal static class PluginMenu
{
    private static REPOLabel _statusLabel;

    public static void Initialize()
    {
        MenuAPI.AddElementToMainMenu(parent => MenuAPI.CreateREPOButton(MyPluginInfo.PLUGIN_NAME, OpenPage, parent));

        PageManager.OnValidateTwitchChannelResult += _ => UpdateStatus();
        PageManager.OnCheckPageExistsResult += _ => UpdateStatus();
        PageManager.OnCreatePageResult += response => UpdateStatus(response.Success ? null : response.Error);
    }

    private static void OpenPage()
    {
        REPOPopupPage page = MenuAPI.CreateREPOPopupPage(MyPluginInfo.PLUGIN_NAME);
        _statusLabel = MenuAPI.CreateREPOLabel("", page.transform);
        UpdateStatus();

        MenuAPI.CreateREPOButton("Create Page", CreatePage, page.transform);
        MenuAPI.CreateREPOButton("Settings", () => REPOConfigHelper.OpenSettingsMenu(MyPluginInfo.PLUGIN_NAME), page.transform);
        MenuAPI.CreateREPOButton("Close", () => page.ClosePage(true), page.transform);
    }

    /// <summary>
    /// A page needs a channel that passed the check.
    /// </summary>
    private static void CreatePage()
    {
        if (PageManager.LastValidateTwitchChannelResponse?.Success == true)
        {
            PageManager.CreatePage();
        }
    }

    private static void UpdateStatus(string error = null)
    {
        if (_statusLabel == null)
        {
            return;
        }

        var channelCheck = PageManager.LastValidateTwitchChannelResponse;

        _statusLabel.labelTMP.text = error
            ?? (PageManager.HasPage ? PageManager.CurrentPage.PageUrl
            : channelCheck == null ? "Checking your Twitch channel..."
            : channelCheck.Success ? "No page yet"
            : channelCheck.Error);
    }
}
