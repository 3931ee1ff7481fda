// Stand-in for UnityEngine.PlayerPrefs: int, float and string values kept in PlayerPrefs.json under
// Application.persistentDataPath (read on first use, written on each change and on Save).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
  public static class PlayerPrefs
  {
    static Dictionary<string, object> values;
    static string filePath;

    static Dictionary<string, object> Values
    {
      get
      {
        if (values == null)
        {
          filePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
          values = File.Exists(filePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(filePath))
            : new Dictionary<string, object>();
        }
        return values;
      }
    }

    static T Get<T>(string key, T defaultValue)
    {
      object value;
      if (!Values.TryGetValue(key, out value))
        return defaultValue;
      if (typeof(T) == typeof(int) && value is long)
        return (T)(object)(int)(long)value;
      if (typeof(T) == typeof(float) && value is double)
        return (T)(object)(float)(double)value;
      return value is T ? (T)value : defaultValue;
    }

    static void Set(string key, object value)
    {
      Values[key] = value;
      // Unity keeps changes in memory until Save or quit; here every Set writes the whole file at
      // once.
      Save();
    }

    public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
    public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
    public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
    public static void SetInt(string key, int value) { Set(key, (long)value); }
    public static void SetFloat(string key, float value) { Set(key, (double)value); }
    public static void SetString(string key, string value) { Set(key, value); }
    public static bool HasKey(string key) { return Values.ContainsKey(key); }

    public static void DeleteKey(string key)
    {
      if (Values.Remove(key))
        Save();
    }

    public static void DeleteAll()
    {
      Values.Clear();
      Save();
    }

    public static void Save()
    {
      if (values != null)
        File.WriteAllText(filePath, JsonConvert.SerializeObject(values, Formatting.Indented));
    }

    // The next use reads the file again (from the current persistentDataPath).
    internal static void Reset()
    {
      values = null;
    }
  }
}
