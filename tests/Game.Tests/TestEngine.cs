using System;
using System.IO;
using UnityEngine;

// Gives each test a fresh engine and its own persistent-data folder.
public static class TestEngine
{
  public static string Fresh()
  {
    string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(folder);
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
    EngineLoop.Reset();
    return folder;
  }
}
