// Stand-in for the REPOConfig mod: its "Mods" page lists the loaded plug-ins as buttons, filtered by
// its search field; a button opens a page of that plug-in's config entries.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Bootstrap;
using MenuLib;
using MenuLib.MonoBehaviors;
using UnityEngine;

namespace REPOConfig
{
    [BepInPlugin(PLUGIN_GUID, "REPOConfig", "1.2.0")]
    [BepInDependency(MenuLib.Plugin.PLUGIN_GUID)]
    public class Plugin : BaseUnityPlugin
    {
        public const string PLUGIN_GUID = "REPOConfig";
    }

    public static class ConfigMenu
    {
        public static readonly List<REPOButton> currentModButtons = new List<REPOButton>();

        /// <summary>
        /// "TwitchTrolling" reads "Twitch Trolling".
        /// </summary>
        public static string FixNaming(string input) => Regex.Replace(input ?? "", "(?<=[a-z0-9])(?=[A-Z])", " ").Trim();

        public static void CreateModMenu()
        {
            REPOPopupPage page = MenuAPI.CreateREPOPopupPage("Mods");
            currentModButtons.Clear();
            MenuAPI.CreateREPOInputField("Mod Search", search =>
            {
                foreach (REPOButton button in currentModButtons)
                {
                    button.gameObject.SetActive(button.labelTMP.text.IndexOf(search, System.StringComparison.OrdinalIgnoreCase) >= 0);
                }
            }, page.transform);

            foreach (PluginInfo plugin in Chainloader.PluginInfos.Values.OrderBy(plugin => plugin.Metadata.Name))
            {
                currentModButtons.Add(MenuAPI.CreateREPOButton(FixNaming(plugin.Metadata.Name), () => OpenModPage(plugin), page.transform));
            }
        }

        private static void OpenModPage(PluginInfo plugin)
        {
            REPOPopupPage page = MenuAPI.CreateREPOPopupPage(FixNaming(plugin.Metadata.Name));
            foreach (var entry in plugin.Instance.Config.Select(pair => pair.Value))
            {
                // Each entry here is only a read-only label of its section, key and boxed value;
                // REPOConfig gives each entry an element that changes the value.
                MenuAPI.CreateREPOLabel($"{entry.Definition.Section} / {entry.Definition.Key} = {entry.BoxedValue}", page.transform);
            }
        }
    }
}
