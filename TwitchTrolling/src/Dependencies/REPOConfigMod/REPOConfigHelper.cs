/*
 * Opens the REPOConfig mod menu and jumps to one mod's settings. A coroutine builds the mod menu
 * and waits one frame. It then finds the mods popup page among the pages tracked by
 * REPOPopupPageLifetime, types the normalized mod name into the search field and clicks the
 * matching mod button. If the page is not found, the coroutine stops. A missing input field or
 * button is skipped.
 */
using System;
using System.Collections;
using System.Linq;
using com.github.valrovia.TwitchTrolling.Dependencies.MenuLibMod.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using MenuLib.MonoBehaviors;

namespace com.github.valrovia.TwitchTrolling.Dependencies.REPOConfigMod
{
    internal static class REPOConfigHelper
    {
        public static void OpenSettingsMenu(string modName)
        {
            CoroutineRunner.Start(OpenSettingsMenu_Coroutine(modName));
        }

        private static IEnumerator OpenSettingsMenu_Coroutine(string modName)
        {
            REPOConfig.ConfigMenu.CreateModMenu();
            // Gives the new menu a frame before its page is searched for.
            yield return null;

            var modsPopupPage = GetPopupPageByObjectName("Menu Page Mods");
            if (modsPopupPage == null)
            {
                yield break;
            }

            var inputField = GetInputFieldByObjectName(modsPopupPage, "Input Field - Mod Search");
            var modNameFixed = REPOConfig.ConfigMenu.FixNaming(modName);

            if (inputField != null)
            {
                inputField.inputStringSystem.SetValue(modNameFixed);
            }

            // The name was already passed through FixNaming above, so normalizing is turned off
            // here.
            var modButton = GetModButton(modNameFixed, false);
            modButton?.onClick?.Invoke();
        }

        private static REPOPopupPage GetPopupPageByObjectName(string name)
        {
            return REPOPopupPageLifetime.Instances.FirstOrDefault(x => x.gameObject.name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static REPOInputField GetInputFieldByObjectName(REPOPopupPage page, string name)
        {
            if (page == null)
            {
                return null;
            }

            var inputFields = page.GetComponentsInChildren<REPOInputField>();

            return inputFields.FirstOrDefault(x => x.gameObject.name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static REPOButton GetModButton(string name, bool fixNaming = true)
        {
            if (fixNaming)
            {
                name = REPOConfig.ConfigMenu.FixNaming(name);
            }

            // Matches the button label text, ignoring case, and returns null when no button
            // matches.
            return REPOConfig.ConfigMenu.currentModButtons.FirstOrDefault(x => x.labelTMP.text.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
