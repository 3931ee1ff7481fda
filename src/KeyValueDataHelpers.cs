/*
 * Reads one entry from a string dictionary of results and converts it to an int, float or string,
 * logging an error and returning false when the key is missing or the text does not parse.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class KeyValueDataHelpers
{
  public static bool ResultsToInt32(Dictionary<string,string> input, string key, out Int32 value)
  {
    string tokenString = string.Empty;
    // The out value is 0 on any false return, since TryParse also writes 0 on failure.
    value = 0;
    if (input.TryGetValue(key, out tokenString) == false)
    {
      Debug.LogError("Couldn't find index in results data: " + key);
      return false;
    }

    if (Int32.TryParse(tokenString, out value) == false)
    {
      Debug.LogError("Couldn't read int32 from index: " + key);
      return false;
    }

    return true;
  }

  public static bool ResultsToFloat(Dictionary<string, string> input, string key, out float value)
  {
    string tokenString = string.Empty;
    value = 0;
    if (input.TryGetValue(key, out tokenString) == false)
    {
      Debug.LogError("Couldn't find index in results data: " + key);
      return false;
    }

    // Parses with the current culture, so the decimal separator the text needs follows the device
    // locale.
    if (float.TryParse(tokenString, out value) == false)
    {
      Debug.LogError("Couldn't read float from index: " + key);
      return false;
    }

    return true;
  }

  public static bool ResultsToString(Dictionary<string, string> input, string key, out string value)
  {
    string tokenString = string.Empty;
    value = string.Empty;
    if (input.TryGetValue(key, out tokenString) == false)
    {
      Debug.LogError("Couldn't find index in results data: " + key);
      return false;
    }
    value = tokenString;

    return true;
  }
}
