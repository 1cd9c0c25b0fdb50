// Stand-in for the MenuLib mod: popup pages, buttons, labels and input fields made of plain UI
// objects, the calls that create them, and elements added to the main menu when it opens.
using System;
using System.Collections.Generic;
using BepInEx;
using MenuLib.MonoBehaviors;
using TMPro;
using UnityEngine;

namespace MenuLib
{
    [BepInPlugin(PLUGIN_GUID, "MenuLib", "2.5.0")]
    public class Plugin : BaseUnityPlugin
    {
        public const string PLUGIN_GUID = "MenuLib";

        private MenuPageMain _builtFor;

        // Each main menu that opens gets the elements added to it.
        private void Update()
        {
            if (MenuPageMain.instance != null && MenuPageMain.instance != _builtFor)
            {
                _builtFor = MenuPageMain.instance;
                MenuAPI.MainMenuBuilders.ForEach(builder => builder(_builtFor.transform));
            }
        }
    }

    public static class MenuAPI
    {
        internal static readonly List<Action<Transform>> MainMenuBuilders = new List<Action<Transform>>();

        /// <summary>
        /// The builder is called with the main menu's page each time the main menu opens.
        /// </summary>
        public static void AddElementToMainMenu(Action<Transform> builder) => MainMenuBuilders.Add(builder);

        /// <summary>
        /// The page is open once created; its object is named "Menu Page " and the header.
        /// </summary>
        public static REPOPopupPage CreateREPOPopupPage(string headerText)
        {
            var page = new GameObject("Menu Page " + headerText, typeof(RectTransform)).AddComponent<REPOPopupPage>();
            page.headerTMP = CreateREPOLabel(headerText, page.transform).labelTMP;
            return page;
        }

        public static REPOButton CreateREPOButton(string buttonText, Action onClick, Transform parent)
        {
            var button = Element<REPOButton>("Button - " + buttonText, parent);
            button.labelTMP = Text(button.transform, buttonText);
            button.onClick = onClick;
            return button;
        }

        public static REPOLabel CreateREPOLabel(string text, Transform parent)
        {
            var label = Element<REPOLabel>("Label - " + text, parent);
            label.labelTMP = Text(label.transform, text);
            return label;
        }

        public static REPOInputField CreateREPOInputField(string labelText, Action<string> onValueChanged, Transform parent)
        {
            var inputField = Element<REPOInputField>("Input Field - " + labelText, parent);
            // This field has no typing area or text object, so its value changes only through
            // SetValue, which also raises onValueChanged; in MenuLib the player types into the
            // field.
            inputField.inputStringSystem = new REPOTextInputSystem { onValueChanged = onValueChanged };
            return inputField;
        }

        private static T Element<T>(string name, Transform parent) where T : Component
        {
            var element = new GameObject(name, typeof(RectTransform));
            element.transform.SetParent(parent, false);
            return element.AddComponent<T>();
        }

        private static TextMeshProUGUI Text(Transform parent, string text)
        {
            var label = new GameObject("Text", typeof(RectTransform));
            label.transform.SetParent(parent, false);
            var textMesh = label.AddComponent<TextMeshProUGUI>();
            textMesh.text = text;
            return textMesh;
        }
    }
}

namespace MenuLib.MonoBehaviors
{
    public class REPOPopupPage : MonoBehaviour
    {
        public TextMeshProUGUI headerTMP;

        private void Awake()
        {
        }

        /// <summary>
        /// closePagesAddedOnTop is ignored here, so only this page's object is destroyed and any
        /// page created after it stays open; in MenuLib, true also closes the pages opened over
        /// this one.
        /// </summary>
        public void ClosePage(bool closePagesAddedOnTop) => Destroy(gameObject);
    }

    public class REPOButton : MonoBehaviour
    {
        public TextMeshProUGUI labelTMP;
        public Action onClick;
    }

    public class REPOLabel : MonoBehaviour
    {
        public TextMeshProUGUI labelTMP;
    }

    public class REPOInputField : MonoBehaviour
    {
        public REPOTextInputSystem inputStringSystem;
    }

    public class REPOTextInputSystem
    {
        public Action<string> onValueChanged;

        public string currentValue { get; private set; } = "";

        public void SetValue(string value)
        {
            currentValue = value ?? "";
            onValueChanged?.Invoke(currentValue);
        }
    }
}
