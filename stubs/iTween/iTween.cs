// Stand-in for the iTween plug-in: a tween is a component on the tweened object that moves its value
// from where it is to the target over "time" seconds of engine time (after "delay"), eased by
// "easetype" (keys in any case), then sends "oncomplete" (with "oncompleteparams") to
// "oncompletetarget" (default: the tweened object) and removes itself. ValueTo sends each step's value
// to "onupdate" on "onupdatetarget". A new tween of the same kind on an object replaces the old one;
// Stop removes them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
  string kind;
  Hashtable args;
  float startTime, duration;
  bool begun;
  object from, to;
  SpriteRenderer[] sprites;

  /// <summary>
  /// An odd trailing argument is dropped here, whereas iTween logs an error and returns null when
  /// the count is odd.
  /// </summary>
  public static Hashtable Hash(params object[] args)
  {
    Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
    for (int i = 0; i + 1 < args.Length; i += 2)
      table[(string)args[i]] = args[i + 1];
    return table;
  }

  public static void MoveTo(GameObject target, Hashtable args)
  {
    Launch(target, "MoveTo", args);
  }

  public static void ScaleTo(GameObject target, Hashtable args)
  {
    Launch(target, "ScaleTo", args);
  }

  public static void ValueTo(GameObject target, Hashtable args)
  {
    Launch(target, "ValueTo", args);
  }

  public static void FadeTo(GameObject target, float alpha, float time)
  {
    Launch(target, "FadeTo", Hash("alpha", alpha, "time", time));
  }

  public static void Stop(GameObject target)
  {
    Stop(target, "");
  }

  public static void Stop(GameObject target, string type)
  {
    foreach (iTween tween in target.GetComponents<iTween>())
      if (tween.enabled && tween.kind.StartsWith(type, StringComparison.OrdinalIgnoreCase))
        tween.End();
  }

  static void Launch(GameObject target, string kind, Hashtable args)
  {
    if (kind != "ValueTo")
      Stop(target, kind);
    iTween tween = target.AddComponent<iTween>();
    tween.kind = kind;
    tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
    tween.startTime = Time.time + Math.Max(0f, Number(args, "delay", 0f));
    tween.duration = Number(args, "time", 1f);
  }

  static float Number(Hashtable args, string key, float fallback)
  {
    return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
  }

  void End()
  {
    enabled = false;
    Destroy(this);
  }

  bool Local
  {
    get { return args.Contains("islocal") && (bool)args["islocal"]; }
  }

  void Begin()
  {
    begun = true;
    if (kind == "MoveTo")
    {
      from = Local ? transform.localPosition : transform.position;
      to = args["position"];
    }
    else if (kind == "ScaleTo")
    {
      from = transform.localScale;
      to = args["scale"];
    }
    else if (kind == "ValueTo")
    {
      from = args["from"];
      to = args["to"];
    }
    else
    {
      sprites = GetComponentsInChildren<SpriteRenderer>();
      from = sprites.Length > 0 ? sprites[0].color.a : 1f;
      to = args["alpha"];
    }
  }

  void Update()
  {
    if (Time.time < startTime)
      return;
    if (!begun)
      Begin();
    float t = duration > 0f ? Mathf.Clamp01((Time.time - startTime) / duration) : 1f;
    Apply(Lerp(from, to, Ease(args.Contains("easetype") ? (string)args["easetype"] : "easeOutExpo", t)));
    if (t < 1f)
      return;
    End();
    if (args.Contains("oncomplete"))
    {
      GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
      target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }
  }

  void Apply(object value)
  {
    if (kind == "MoveTo" && Local)
      transform.localPosition = (Vector3)value;
    else if (kind == "MoveTo")
      transform.position = (Vector3)value;
    else if (kind == "ScaleTo")
      transform.localScale = (Vector3)value;
    else if (kind == "FadeTo")
      foreach (SpriteRenderer sprite in sprites)
      {
        Color c = sprite.color;
        c.a = (float)value;
        sprite.color = c;
      }
    else if (args.Contains("onupdate"))
    {
      GameObject target = args.Contains("onupdatetarget") ? (GameObject)args["onupdatetarget"] : gameObject;
      target.SendMessage((string)args["onupdate"], value, SendMessageOptions.DontRequireReceiver);
    }
  }

  static object Lerp(object a, object b, float t)
  {
    if (a is Vector3)
      return (Vector3)a + ((Vector3)b - (Vector3)a) * t;
    if (a is Color)
    {
      Color x = (Color)a, y = (Color)b;
      return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }
    // Only Vector3, Color and numbers are handled: iTween's ValueTo also takes Vector2 and Rect,
    // but here such values reach Convert.ToSingle and throw InvalidCastException.
    float f = Convert.ToSingle(a);
    return f + (Convert.ToSingle(b) - f) * t;
  }

  // The easing curves the game names; any other name eases as iTween's default, easeOutExpo.
  static float Ease(string name, float t)
  {
    switch (name)
    {
      case "linear":
        return t;
      case "easeInQuad":
        return t * t;
      case "easeOutQuart":
        return 1f - (float)Math.Pow(1f - t, 4f);
      case "easeInOutCubic":
        return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 3f) / 2f;
      case "easeOutBack":
        return 1f + 2.70158f * (float)Math.Pow(t - 1f, 3f) + 1.70158f * (float)Math.Pow(t - 1f, 2f);
      default:
        return t >= 1f ? 1f : 1f - (float)Math.Pow(2f, -10f * t);
    }
  }
}
