using com.github.valrovia.TwitchTrolling.Managers;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Objects
{
    /// <summary>
    /// How one message shows. A value left unset follows its Message_* setting, read when the
    /// message is shown, so a later setting change still reaches it.
    /// </summary>
    public class MessageSettings
    {
        private readonly int? _fontSize;

        public Color Color { get; }
        public int FontSize => _fontSize ?? ConfigManager.Message_FontSize.Value;
        public float Duration => ConfigManager.Message_Duration.Value;
        public int BackgroundTransparency => ConfigManager.Message_BackgroundTransparency.Value;

        public MessageSettings(int? fontSize = null, Color? color = null)
        {
            _fontSize = fontSize;
            Color = color ?? Color.white;
        }
    }
}
