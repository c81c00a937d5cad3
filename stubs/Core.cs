// Stand-in for the engine's core library: the UniLog events and the time format of log lines.
using System;

namespace Elements.Core;

public static class UniLog
{
    public static event Action<string>? OnLog;
    public static event Action<string>? OnWarning;
    public static event Action<string>? OnError;
    public static event Action? OnFlush;

    public static void Log(string message) => OnLog?.Invoke(message);
    public static void Warning(string message) => OnWarning?.Invoke(message);
    public static void Error(string message) => OnError?.Invoke(message);
    public static void Flush() => OnFlush?.Invoke();
}

public static class DateTimeExtensions
{
    public static string ToMillisecondTimeString(this DateTime time) => time.ToString("HH:mm:ss.fff");
}
