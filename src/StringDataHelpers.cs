/*
 * Splits delimited strings into a key/value dictionary or into a list of strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class StringDataHelpers
{
  public static Dictionary<string, string> GetKeyValuePairs(string data, char entrySeparator, char valueSeparator)
  {
    Dictionary<string, string> values = new Dictionary<string, string>();
    string[] entries = data.Split(entrySeparator);
    for (int i = 0; i < entries.Length; ++i)
    {
      var keyValuePair = entries[i].Split(valueSeparator);
      // Only entries with exactly one value separator are kept: with ';' and '=', "a=1;b;c=2=3"
      // yields just a→1; a repeated key makes Add throw.
      if (keyValuePair.Length == 2)
      {
        values.Add(keyValuePair[0], keyValuePair[1]);
      }
    }
    return values;
  }

  public static List<string> GetArrayList(string data, char separator)
  {
    List<string> values = new List<string>();
    // Empty pieces are kept, e.g. "a,,b" gives three items.
    string[] entries = data.Split(separator);
    for (int i = 0; i < entries.Length; ++i)
    {
      values.Add(entries[i]);
    }
    return values;
  }
}
