/*
 * One HUD message. Update counts its duration down and deactivates it when time runs out; the item
 * is not destroyed. OnEnable restarts the countdown, so a reused item shows for its full time
 * again. ApplySettings sets the colour, duration and config look and restarts the timer. The
 * static list set up in Awake and OnDestroy lets a config change restyle every item.
 */
using System.Collections.Generic;
using com.github.valrovia.TwitchTrolling.Enums;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Objects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    /// <summary>
    /// One message on the HUD. It hides itself once its duration has passed.
    /// </summary>
    public class MessageItem : MonoBehaviour
    {
        private static readonly List<MessageItem> _instances = [];

        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _background;

        /// <summary>
        /// The default lets OnEnable find a duration (from config) before ApplySettings is ever
        /// called.
        /// </summary>
        private MessageSettings _settings = new MessageSettings();
        private float _timeLeft;

        private void Awake()
        {
            _instances.Add(this);
        }

        private void OnDestroy()
        {
            _instances.Remove(this);
        }

        private void OnEnable()
        {
            _timeLeft = _settings.Duration;
        }

        private void Update()
        {
            // Time.deltaTime follows Time.timeScale, so the countdown stops while time is scaled
            // to zero.
            _timeLeft -= Time.deltaTime;

            if (_timeLeft <= 0f)
            {
                // A deactivated item stays in the list, because OnDestroy does not run, so config
                // changes still reach hidden items.
                gameObject.SetActive(false);
            }
        }

        public void ApplySettings(MessageSettings messageSettings)
        {
            _settings = messageSettings ?? new MessageSettings();
            // The timer is reset here too, because an item that is already active gets no OnEnable
            // call.
            _timeLeft = _settings.Duration;
            _text.color = _settings.Color;
            ApplyConfigSettings();
        }

        public void SetText(string text)
        {
            _text.text = text;
        }

        /// <summary>
        /// Font size and transparency unset in the message's settings follow the config; the text
        /// lines up with the anchored screen edge.
        /// </summary>
        private void ApplyConfigSettings()
        {
            _text.fontSize = _settings.FontSize;

            Color backgroundColor = _background.color;
            backgroundColor.a = _settings.BackgroundTransparency / 255f;
            _background.color = backgroundColor;

            ScreenAnchor screenAnchor = ConfigManager.Message_ScreenAnchor.Value;
            // Left-side anchors align the text to the left, and every other anchor aligns it to
            // the right.
            _text.alignment = screenAnchor is ScreenAnchor.BottomLeft or ScreenAnchor.TopLeft ? TextAlignmentOptions.Left : TextAlignmentOptions.Right;
        }

        public static void OnConfigSettingsChanged()
        {
            _instances.ForEach(x => x.ApplyConfigSettings());
        }
    }
}
