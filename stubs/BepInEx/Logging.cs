// Stand-in for BepInEx's logging: log sources that write their lines to the console.
using System;

namespace BepInEx.Logging;

[Flags]
public enum LogLevel
{
    None = 0,
    Fatal = 1,
    Error = 2,
    Warning = 4,
    Message = 8,
    Info = 16,
    Debug = 32,
    All = Fatal | Error | Warning | Message | Info | Debug,
}

public static class Logger
{
    /// <summary>
    /// Raised with each line a log source writes, after it is on the console.
    /// </summary>
    public static event Action<string> LineWritten;

    public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);

    internal static void Write(string line)
    {
        Console.WriteLine(line);
        LineWritten?.Invoke(line);
    }
}

public class ManualLogSource
{
    public ManualLogSource(string sourceName) => SourceName = sourceName;

    public string SourceName { get; }

    public void Log(LogLevel level, object data) => Logger.Write($"[{level,-7}:{SourceName,10}] {data}");
}
