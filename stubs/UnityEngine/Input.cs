// Stand-in for UnityEngine.Input: no device, so nothing is pressed unless a test sets it with SetKey
// (mouse buttons are KeyCode.Mouse0..2, as in Unity) and SetMousePosition. A key set held is "down" in
// the first frame that sees it and "up" in the first frame after it is released.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum KeyCode
  {
    None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
  }

  public static class Input
  {
    static HashSet<KeyCode> held = new HashSet<KeyCode>();
    static HashSet<KeyCode> thisFrame = new HashSet<KeyCode>();
    static HashSet<KeyCode> lastFrame = new HashSet<KeyCode>();

    public static Vector3 mousePosition { get; private set; }

    // Test hooks.
    public static void SetKey(KeyCode key, bool isHeld)
    {
      if (isHeld)
        held.Add(key);
      else
        held.Remove(key);
    }

    public static void SetMousePosition(Vector3 position)
    {
      mousePosition = position;
    }

    public static bool GetKey(KeyCode key) { return thisFrame.Contains(key); }
    public static bool GetKeyDown(KeyCode key) { return thisFrame.Contains(key) && !lastFrame.Contains(key); }
    public static bool GetKeyUp(KeyCode key) { return !thisFrame.Contains(key) && lastFrame.Contains(key); }
    // Unity's key names: "a", "escape", "up" (the arrow keys), ...
    public static bool GetKeyDown(string name)
    {
      KeyCode key;
      string arrow = name == "up" || name == "down" || name == "left" || name == "right" ? "Arrow" : "";
      if (!Enum.TryParse(name.Replace(" ", "") + arrow, true, out key))
        throw new ArgumentException("Input Key named: " + name + " is unknown");
      return GetKeyDown(key);
    }

    public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
    public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

    internal static void NextFrame()
    {
      lastFrame = thisFrame;
      thisFrame = new HashSet<KeyCode>(held);
    }

    internal static void Reset()
    {
      held.Clear();
      thisFrame.Clear();
      lastFrame.Clear();
      mousePosition = Vector3.zero;
    }
  }
}
