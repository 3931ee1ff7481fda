// Stand-in for UnityEngine.Debug (log lines go to the console and to Application.logMessageReceived)
// and UnityException.
using System;

namespace UnityEngine
{
  /// <summary>
  /// Each log call writes one console line, prefixed with its type unless it is a plain Log, and
  /// raises Application's log event; the context argument is ignored.
  /// </summary>
  public enum LogType { Error, Assert, Warning, Log, Exception }

  public class UnityException : Exception
  {
    public UnityException()
    {
    }

    public UnityException(string message) : base(message)
    {
    }
  }

  public static class Debug
  {
    // A player (release) build.
    public static bool isDebugBuild { get { return false; } }

    public static void Log(object message) { Write(LogType.Log, message); }
    public static void Log(object message, Object context) { Write(LogType.Log, message); }
    public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
    public static void LogWarning(object message) { Write(LogType.Warning, message); }
    public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
    public static void LogError(object message) { Write(LogType.Error, message); }
    public static void LogError(object message, Object context) { Write(LogType.Error, message); }
    public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

    static void Write(LogType type, object message)
    {
      string text = message == null ? "Null" : message.ToString();
      string prefix = type == LogType.Log ? "" : type + ": ";
      Console.WriteLine(prefix + text);
      Application.RaiseLog(text, type == LogType.Exception ? message.ToString() : "", type);
    }
  }
}
