// Stand-in for the Unity engine's object bookkeeping: the live objects, component messages (found by
// name through reflection, private methods too), activation, destruction, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
  /// <summary>
  /// Static lists hold the live objects, running coroutines, pending Invoke calls and delayed
  /// destructions. Frame walks them in a fixed order each frame, and Reset empties them. Activation
  /// and deactivation recurse only into children whose own flag is on. Destroying a GameObject
  /// first disables it and detaches it from its parent. It then sends OnDestroy and stops
  /// coroutines and Invokes for every component in its tree. Message methods are looked up by name
  /// once per type and cached, including a null result for a type that lacks the method.
  /// </summary>
  internal static class Engine
  {
    sealed class InvokeCall
    {
      public MonoBehaviour target;
      public string method;
      public float time, repeat;
      public int frame;
    }

    static List<GameObject> objects = new List<GameObject>();
    static List<Coroutine> routines = new List<Coroutine>();
    static List<InvokeCall> invokes = new List<InvokeCall>();
    static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();

    internal static void Register(GameObject go)
    {
      objects.Add(go);
      go.sceneData = SceneManager.TargetScene;
    }

    internal static GameObject[] AllObjects()
    {
      return objects.ToArray();
    }

    internal static void Wake(Component c)
    {
      if (c.awoken)
        return;
      c.awoken = true;
      Messages.Call(c, "Awake", null);
      Behaviour b = c as Behaviour;
      if (b != null && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
        Messages.Call(c, "OnEnable", null);
    }

    internal static void ActiveChanged(GameObject go, bool wasActive)
    {
      bool now = go.activeInHierarchy;
      if (now && !wasActive)
        Activate(go);
      else if (!now && wasActive)
        Deactivate(go);
    }

    // Awakes what never ran, enables the rest, then does the same for the active children.
    internal static void Activate(GameObject go)
    {
      foreach (Component c in go.components.ToArray())
      {
        if (c.destroyed || !go.activeInHierarchy)
          continue;
        if (!c.awoken)
          Wake(c);
        else if (c is Behaviour && ((Behaviour)c).enabled)
          Messages.Call(c, "OnEnable", null);
      }
      foreach (Transform child in go.transform.children.ToArray())
        if (child.gameObject.activeSelf)
          Activate(child.gameObject);
    }

    static void Deactivate(GameObject go)
    {
      foreach (Component c in go.components.ToArray())
      {
        if (c.awoken && c is Behaviour && ((Behaviour)c).enabled)
          Messages.Call(c, "OnDisable", null);
        if (c is MonoBehaviour)
          StopCoroutines((MonoBehaviour)c, r => true);
      }
      foreach (Transform child in go.transform.children.ToArray())
        if (child.gameObject.activeSelf)
          Deactivate(child.gameObject);
    }

    internal static void ScheduleDestroy(Object obj, float delay)
    {
      doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
    }

    internal static void DestroyNow(Object obj)
    {
      GameObject go = obj as GameObject;
      Component component = obj as Component;
      if (go != null)
      {
        if (go.activeInHierarchy)
          Deactivate(go);
        Transform parent = go.transform.parent;
        if (parent != null)
          parent.children.Remove(go.transform);
        EndTree(go);
      }
      else if (component is Transform)
        Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
      else if (component != null)
      {
        Behaviour b = component as Behaviour;
        if (b != null && b.isActiveAndEnabled)
          Messages.Call(b, "OnDisable", null);
        End(component);
        component.gameObject.components.Remove(component);
      }
      else
        obj.destroyed = true;
    }

    static void EndTree(GameObject go)
    {
      foreach (Component c in go.components.ToArray())
        End(c);
      foreach (Transform child in go.transform.children.ToArray())
        EndTree(child.gameObject);
      go.destroyed = true;
      objects.Remove(go);
    }

    static void End(Component c)
    {
      if (c.awoken)
        Messages.Call(c, "OnDestroy", null);
      MonoBehaviour mb = c as MonoBehaviour;
      if (mb != null)
      {
        StopCoroutines(mb, r => true);
        CancelInvokes(mb, null);
      }
      c.destroyed = true;
    }

    internal static void KeepOnLoad(Object target)
    {
      GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
      if (go != null)
        go.transform.root.gameObject.sceneData = SceneManager.KeptScene;
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
      if (routine == null)
        throw new NullReferenceException("routine is null");
      if (!owner.gameObject.activeInHierarchy)
      {
        Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
        return null;
      }
      Coroutine c = new Coroutine(owner, routine);
      routines.Add(c);
      c.Step(true);
      return c;
    }

    internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
    {
      foreach (Coroutine c in routines)
        if (c.owner == (object)owner && match(c))
          c.done = true;
    }

    static void StepCoroutines(bool endOfFrame)
    {
      foreach (Coroutine c in routines.ToArray())
        if (!c.done && c.AtEndOfFrame == endOfFrame)
          c.Step(false);
      routines.RemoveAll(c => c.done);
    }

    internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
    {
      invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + delay, repeat = repeat, frame = Time.frameCount });
    }

    internal static void CancelInvokes(MonoBehaviour target, string method)
    {
      invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
    }

    internal static bool IsInvoking(MonoBehaviour target, string method)
    {
      return invokes.Exists(i => i.target == (object)target && (method == null || i.method == method));
    }

    static void RunInvokes()
    {
      foreach (InvokeCall call in invokes.ToArray())
      {
        if (call.target.destroyed || call.time > Time.time || call.frame >= Time.frameCount || !invokes.Contains(call))
          continue;
        if (call.repeat < 0f)
          invokes.Remove(call);
        else
          call.time += Math.Max(call.repeat, Time.Step);
        if (!Messages.Call(call.target, call.method, null))
          Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
      }
    }

    static List<MonoBehaviour> Behaviours()
    {
      List<MonoBehaviour> list = new List<MonoBehaviour>();
      foreach (GameObject go in objects.ToArray())
        foreach (Component c in go.components)
          if (c is MonoBehaviour)
            list.Add((MonoBehaviour)c);
      return list;
    }

    // One frame after the NextFrame work: Start, Update, coroutines and Invoke, LateUpdate, end of frame.
    internal static void Frame()
    {
      foreach (MonoBehaviour mb in Behaviours())
        if (!mb.started && mb.isActiveAndEnabled && !DueToEnd(mb))
        {
          mb.started = true;
          IEnumerator routine = Messages.Invoke(mb, "Start", null) as IEnumerator;
          if (routine != null)
            StartCoroutine(mb, routine);
        }
      foreach (MonoBehaviour mb in Behaviours())
        if (mb.started && mb.isActiveAndEnabled)
          Messages.Call(mb, "Update", null);
      StepCoroutines(false);
      RunInvokes();
      foreach (MonoBehaviour mb in Behaviours())
        if (mb.started && mb.isActiveAndEnabled)
          Messages.Call(mb, "LateUpdate", null);
      StepCoroutines(true);
      foreach (KeyValuePair<Object, float> entry in doomed.ToArray())
        if (entry.Value <= Time.time)
        {
          doomed.Remove(entry);
          if (!entry.Key.destroyed)
            DestroyNow(entry.Key);
        }
    }

    // A component destroyed this frame (say, in its Awake) never starts.
    static bool DueToEnd(Component c)
    {
      return doomed.Exists(e => e.Value <= Time.time && (ReferenceEquals(e.Key, c) || ReferenceEquals(e.Key, c.gameObject)));
    }

    internal static void Reset()
    {
      foreach (GameObject go in objects.ToArray())
        if (!go.destroyed && go.transform.parent == null)
          DestroyNow(go);
      objects.Clear();
      routines.Clear();
      invokes.Clear();
      doomed.Clear();
    }
  }

  // Calls a component's message method by name (any access level, zero or one parameter).
  internal static class Messages
  {
    static Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

    static MethodInfo Find(Type type, string name)
    {
      KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
      MethodInfo found;
      if (cache.TryGetValue(key, out found))
        return found;
      for (Type t = type; t != null && found == null; t = t.BaseType)
        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
          {
            found = m;
            break;
          }
      cache[key] = found;
      return found;
    }

    // Calls the method if there is one; an exception it throws is logged, as Unity does.
    internal static bool Call(object target, string name, object arg)
    {
      if (Find(target.GetType(), name) == null)
        return false;
      Invoke(target, name, arg);
      return true;
    }

    internal static object Invoke(object target, string name, object arg)
    {
      MethodInfo m = Find(target.GetType(), name);
      if (m == null)
        return null;
      try
      {
        return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
      }
      catch (TargetInvocationException e)
      {
        Debug.LogException(e.InnerException);
        return null;
      }
    }
  }
}
