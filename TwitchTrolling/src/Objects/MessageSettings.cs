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
        private readonly float? _duration;
        private readonly int? _backgroundTransparency;

        public Color Color { get; }
        public int FontSize => _fontSize ?? ConfigManager.Message_FontSize.Value;
        public float Duration => _duration ?? ConfigManager.Message_Duration.Value;
        public int BackgroundTransparency => _backgroundTransparency ?? ConfigManager.Message_BackgroundTransparency.Value;

        public MessageSettings(int? fontSize = null, Color? color = null, float? duration = null, int? backgroundTransparency = null)
        {
            _fontSize = fontSize;
            _duration = duration;
            _backgroundTransparency = backgroundTransparency;
            Color = color ?? Color.white;
        }
    }
}
