/*
 * Scene-persistent singleton that keeps the latest debug-build messages and sets LogChanged so the
 * screen log redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class DebugLogger : MonoBehaviour
{
  [HideInInspector]
  public List<string> DebugText = new List<string>();

  public static DebugLogger Instance { get; private set; }

  public static bool LogChanged { get; set; }

  void Awake()
  {
    if (Instance == null)
    {
      Instance = this;
    }
    else if (Instance != this)
    {
      Destroy(gameObject);
      return;
    }
    DontDestroyOnLoad(gameObject);
  }
  
  public static void Log(string text)
  {
    if (Debug.isDebugBuild == false)
    {
      return;
    }
    // Drops the oldest entry when full, so the list never holds more than 24; Instance must
    // already be set by Awake.
    if (Instance.DebugText.Count == 24)
    {
      Instance.DebugText.RemoveAt(0);
    }
    Instance.DebugText.Add(text);
    DebugLogger.LogChanged = true;
  }
}
