// Stand-in for UnityEngine.GameObject: a named, tagged node with components, a transform and an
// active state. Every object's transform is a RectTransform here (UI and world objects alike).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

  public sealed class GameObject : Object
  {
    internal List<Component> components = new List<Component>();
    internal SceneManagement.SceneData sceneData;
    internal bool active = true;
    internal bool isPrefab;

    /// <summary>
    /// Any string can be set as the tag here, while Unity throws when a tag is set that is not
    /// defined in the tag manager.
    /// </summary>
    public string tag = "Untagged";
    /// <summary>
    /// Any int is kept here, while Unity logs an error for a layer outside 0 to 31.
    /// </summary>
    public int layer;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name, params Type[] components)
    {
      this.name = name;
      Transform t = new RectTransform();
      t.gameObject = this;
      this.components.Add(t);
      Engine.Register(this);
      foreach (Type type in components)
        AddComponent(type);
    }

    public Transform transform
    {
      get { return (Transform)components[0]; }
    }

    public GameObject gameObject
    {
      get { return this; }
    }

    public SceneManagement.Scene scene
    {
      get { return new SceneManagement.Scene(transform.root.gameObject.sceneData); }
    }

    public bool activeSelf
    {
      get { return active; }
    }

    public bool activeInHierarchy
    {
      get
      {
        Transform parent = transform.parent;
        return active && !destroyed && !isPrefab && (parent == null || parent.gameObject.activeInHierarchy);
      }
    }

    public void SetActive(bool value)
    {
      if (active == value)
        return;
      bool was = activeInHierarchy;
      active = value;
      Engine.ActiveChanged(this, was);
    }

    public bool CompareTag(string tag)
    {
      return this.tag == tag;
    }

    public T AddComponent<T>() where T : Component
    {
      return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type type)
    {
      if (type == typeof(Transform) || type == typeof(RectTransform))
        return transform;
      // Only the first type named by each RequireComponent is added here, while Unity also adds
      // the second and third types.
      foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
        if (GetComponent(req.m_Type0) == null)
          AddComponent(req.m_Type0);
      Component c = (Component)Activator.CreateInstance(type, true);
      Cloner.FillSerialized(c, 0);
      c.gameObject = this;
      components.Add(c);
      if (activeInHierarchy)
        Engine.Wake(c);
      return c;
    }

    public T GetComponent<T>()
    {
      return (T)(object)GetComponent(typeof(T));
    }

    public Component GetComponent(Type type)
    {
      foreach (Component c in components)
        if (type.IsInstanceOfType(c) && !c.destroyed)
          return c;
      return null;
    }

    public T GetComponentInChildren<T>()
    {
      return GetComponentInChildren<T>(false);
    }

    public T GetComponentInChildren<T>(bool includeInactive)
    {
      T[] found = GetComponentsInChildren<T>(includeInactive);
      return found.Length > 0 ? found[0] : default(T);
    }

    public Component GetComponentInChildren(Type type)
    {
      List<Component> found = new List<Component>();
      CollectType(found, type, true, false);
      return found.Count > 0 ? found[0] : null;
    }

    public T[] GetComponentsInChildren<T>()
    {
      return GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      List<T> found = new List<T>();
      Collect(found, true, includeInactive);
      return found.ToArray();
    }

    public T[] GetComponents<T>()
    {
      List<T> found = new List<T>();
      Collect(found, false, true);
      return found.ToArray();
    }

    void Collect<T>(List<T> found, bool children, bool includeInactive)
    {
      if (!includeInactive && !activeInHierarchy)
        return;
      foreach (Component c in components)
        if (c is T && !c.destroyed)
          found.Add((T)(object)c);
      if (children)
        foreach (Transform child in transform)
          child.gameObject.Collect(found, true, includeInactive);
    }

    void CollectType(List<Component> found, Type type, bool children, bool includeInactive)
    {
      if (!includeInactive && !activeInHierarchy)
        return;
      foreach (Component c in components)
        if (type.IsInstanceOfType(c) && !c.destroyed)
          found.Add(c);
      if (children)
        foreach (Transform child in transform)
          child.gameObject.CollectType(found, type, true, includeInactive);
    }

    // Finds an active object by name, or by path ("a/b" or "/root/b").
    public static GameObject Find(string name)
    {
      string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
      foreach (GameObject go in Engine.AllObjects())
      {
        if (go.name != parts[0] || name.StartsWith("/") && go.transform.parent != null)
          continue;
        Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
        if (t != null && t.gameObject.activeInHierarchy)
          return t.gameObject;
      }
      return null;
    }

    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
      // A tag that was never defined gives an empty array here, unlike Unity, which throws a
      // UnityException.
      return Array.FindAll(Engine.AllObjects(), go => go.tag == tag && go.activeInHierarchy);
    }

    public void SendMessage(string methodName)
    {
      SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, object value)
    {
      SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, SendMessageOptions options)
    {
      SendMessage(methodName, null, options);
    }

    // Calls the method on every MonoBehaviour of this object (private methods too).
    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      bool received = false;
      foreach (Component c in components.ToArray())
        if (c is MonoBehaviour && !c.destroyed)
          received |= Messages.Call(c, methodName, value);
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public void BroadcastMessage(string methodName)
    {
      BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
    }

    public void BroadcastMessage(string methodName, object parameter)
    {
      BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
    }

    public void BroadcastMessage(string methodName, SendMessageOptions options)
    {
      BroadcastMessage(methodName, null, options);
    }

    public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
    {
      bool received = false;
      foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
        received |= Messages.Call(mb, methodName, parameter);
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
    }
  }
}
