// Stand-in for UnityEngine.Application, Screen and SystemInfo: an Android phone. persistentDataPath comes
// from the environment variable PERSISTENT_DATA_PATH (else a folder under the user's local data); the
// device id is made once and kept there.
using System;
using System.IO;

namespace UnityEngine
{
  public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, tvOS = 31 }

  public static class Application
  {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static event LogCallback logMessageReceived;

    /// <summary>
    /// Always Android, whatever machine runs the code.
    /// </summary>
    public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
    public static bool isEditor { get { return false; } }
    public static bool isMobilePlatform { get { return true; } }
    public static string version { get { return "1.0.0"; } }
    public static string identifier { get { return "com.standin.game"; } }

    public static string persistentDataPath
    {
      get
      {
        string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(path))
          path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameStandIn");
        Directory.CreateDirectory(path);
        return path;
      }
    }

    /// <summary>
    /// Only logs the link; Unity opens it.
    /// </summary>
    public static void OpenURL(string url)
    {
      Debug.Log("Application.OpenURL: " + url);
    }

    /// <summary>
    /// Unity shuts the player down here; this stub only logs and saves PlayerPrefs, and the program
    /// goes on.
    /// </summary>
    public static void Quit()
    {
      Debug.Log("Application.Quit");
      PlayerPrefs.Save();
    }

    internal static void RaiseLog(string condition, string stackTrace, LogType type)
    {
      LogCallback handler = logMessageReceived;
      if (handler != null)
        handler(condition, stackTrace, type);
    }
  }

  public static class Screen
  {
    public static int width { get { return 1080; } }
    public static int height { get { return 1920; } }
  }

  public static class SystemInfo
  {
    public static string deviceModel { get { return "Stand-in device"; } }
    public static string operatingSystem { get { return "Android OS (stand-in)"; } }

    public static string deviceUniqueIdentifier
    {
      get
      {
        string file = Path.Combine(Application.persistentDataPath, "device_id.txt");
        if (!File.Exists(file))
          File.WriteAllText(file, Guid.NewGuid().ToString("N"));
        return File.ReadAllText(file).Trim();
      }
    }
  }
}
