// Stand-in for UnityEngine.Object: the base of every engine object. A destroyed object compares equal
// to null (as in Unity); Instantiate clones, Destroy ends an object at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Object
  {
    static int nextId;
    [NonSerialized] internal bool destroyed;
    [NonSerialized] int instanceId = ++nextId;
    [NonSerialized] string objectName;

    public virtual string name
    {
      // A destroyed object still gives its name here, where Unity throws a
      // MissingReferenceException.
      get { return objectName; }
      set { objectName = value; }
    }

    public override string ToString()
    {
      return name + " (" + GetType().FullName + ")";
    }

    static bool IsNull(Object o)
    {
      return ReferenceEquals(o, null) || o.destroyed;
    }

    public static bool operator ==(Object a, Object b)
    {
      bool an = IsNull(a), bn = IsNull(b);
      if (an || bn)
        return an && bn;
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b)
    {
      return !(a == b);
    }

    public static implicit operator bool(Object o)
    {
      return !IsNull(o);
    }

    public override bool Equals(object other)
    {
      if (other != null && !(other is Object))
        return false;
      return this == (Object)other;
    }

    public override int GetHashCode()
    {
      return instanceId;
    }

    public static T Instantiate<T>(T original) where T : Object
    {
      return (T)Cloner.Clone(original, null, false, null, null);
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
      return (T)Cloner.Clone(original, parent, false, null, null);
    }

    public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
    {
      return (T)Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
      return (T)Cloner.Clone(original, null, false, position, rotation);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
      return (T)Cloner.Clone(original, parent, false, position, rotation);
    }

    public static Object Instantiate(Object original)
    {
      return Cloner.Clone(original, null, false, null, null);
    }

    public static Object Instantiate(Object original, Transform parent)
    {
      return Cloner.Clone(original, parent, false, null, null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
      return Cloner.Clone(original, null, false, position, rotation);
    }

    public static void Destroy(Object obj)
    {
      Destroy(obj, 0f);
    }

    public static void Destroy(Object obj, float t)
    {
      if (!IsNull(obj))
        Engine.ScheduleDestroy(obj, t);
    }

    // Unity's older name for Destroy.
    public static void DestroyObject(Object obj, float t = 0f)
    {
      Destroy(obj, t);
    }

    public static void DestroyImmediate(Object obj)
    {
      if (!IsNull(obj))
        Engine.DestroyNow(obj);
    }

    public static void DontDestroyOnLoad(Object target)
    {
      if (!IsNull(target))
        Engine.KeepOnLoad(target);
    }

    public static T FindObjectOfType<T>() where T : Object
    {
      return (T)FindObjectOfType(typeof(T));
    }

    public static Object FindObjectOfType(Type type)
    {
      Object[] found = FindObjectsOfType(type);
      return found.Length > 0 ? found[0] : null;
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
      return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
    }

    // Active objects (and enabled behaviours) only, as in Unity.
    public static Object[] FindObjectsOfType(Type type)
    {
      List<Object> found = new List<Object>();
      foreach (GameObject go in Engine.AllObjects())
      {
        if (!go.activeInHierarchy)
          continue;
        if (type.IsInstanceOfType(go))
          found.Add(go);
        foreach (Component c in go.components)
        {
          Behaviour b = c as Behaviour;
          if (type.IsInstanceOfType(c) && (b == null || b.enabled))
            found.Add(c);
        }
      }
      return found.ToArray();
    }
  }
}
