/*
 * Static logging front for the plugin, so other classes can log without a plugin reference. Each
 * level method forwards to Log, which writes to whatever source Initialize stored. Before
 * Initialize runs, or after it is given null, every call is dropped without error.
 */
using BepInEx.Logging;

namespace com.github.valrovia.PlayerDamageTracker;

internal static class Logger
{
    public static ManualLogSource ManualLogSource { get; private set; }

    /// <summary>
    /// Initializes the wrapper with an existing ManualLogSource.
    /// </summary>
    public static void Initialize(ManualLogSource manualLogSource)
    {
        ManualLogSource = manualLogSource;
    }

    public static void LogDebug(object data) => Log(LogLevel.Debug, data);
    public static void LogInfo(object data) => Log(LogLevel.Info, data);
    public static void LogMessage(object data) => Log(LogLevel.Message, data);
    public static void LogWarning(object data) => Log(LogLevel.Warning, data);
    public static void LogError(object data) => Log(LogLevel.Error, data);
    public static void LogFatal(object data) => Log(LogLevel.Fatal, data);

    public static void Log(LogLevel logLevel, object data)
    {
        ManualLogSource?.Log(logLevel, data);
    }
}
