using BepInEx.Logging;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling;

/// <summary>
/// Shared wrapper so modules can log without holding a reference to the plugin. An extended line is
/// written only while extended logging is on; showMessage also shows the line in red on the HUD.
/// </summary>
internal static class Logger
{
    public static ManualLogSource ManualLogSource { get; private set; }

    public static bool IsExtendedLoggingEnabled => ConfigManager.Misc_ExtendedLogging?.Value ?? false;

    public static void Initialize(ManualLogSource manualLogSource)
    {
        ManualLogSource = manualLogSource;
    }

    public static void LogDebug(object data, bool extended = false) => Log(LogLevel.Debug, data, extended);
    public static void LogInfo(object data, bool extended = false, bool showMessage = false) => Log(LogLevel.Info, data, extended, showMessage);
    public static void LogWarning(object data, bool extended = false, bool showMessage = false) => Log(LogLevel.Warning, data, extended, showMessage);
    public static void LogError(object data, bool extended = false, bool showMessage = false) => Log(LogLevel.Error, data, extended, showMessage);

    public static void Log(LogLevel logLevel, object data, bool extended = false, bool showMessage = false)
    {
        if (extended && !IsExtendedLoggingEnabled)
        {
            return;
        }

        ManualLogSource?.Log(logLevel, data);

        if (showMessage)
        {
            MessageManager.Instance?.ShowMessage(data?.ToString(), new MessageSettings(color: Color.red));
        }
    }
}
