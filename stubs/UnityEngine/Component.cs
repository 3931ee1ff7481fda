// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components live on a GameObject;
// MonoBehaviour messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) are called
// by the engine loop; coroutines and Invoke are stepped once a frame.
using System;
using System.Collections;

namespace UnityEngine
{
  /// <summary>
  /// Each component query and message forwards to the owning GameObject. Coroutines and Invoke
  /// calls are handed to Engine, which steps them each frame. Enabling or disabling a Behaviour
  /// fires OnEnable or OnDisable only once it has awoken, is not destroyed and its object is active
  /// in the hierarchy.
  /// </summary>
  public class Component : Object
  {
    [NonSerialized] GameObject owner;
    [NonSerialized] internal bool awoken;

    public GameObject gameObject
    {
      get { return owner; }
      internal set { owner = value; }
    }

    public Transform transform
    {
      get { return owner.transform; }
    }

    public override string name
    {
      get { return owner.name; }
      set { owner.name = value; }
    }

    public string tag
    {
      get { return owner.tag; }
      set { owner.tag = value; }
    }

    public bool CompareTag(string tag)
    {
      // Tags are compared by plain string equality, so an undefined tag just gives false here,
      // while Unity logs an error for a tag it does not know.
      return owner.tag == tag;
    }

    public T GetComponent<T>()
    {
      return owner.GetComponent<T>();
    }

    public Component GetComponent(Type type)
    {
      return owner.GetComponent(type);
    }

    public T GetComponentInChildren<T>()
    {
      return owner.GetComponentInChildren<T>(false);
    }

    public T GetComponentInChildren<T>(bool includeInactive)
    {
      return owner.GetComponentInChildren<T>(includeInactive);
    }

    public Component GetComponentInChildren(Type type)
    {
      return owner.GetComponentInChildren(type);
    }

    public T[] GetComponentsInChildren<T>()
    {
      return owner.GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      return owner.GetComponentsInChildren<T>(includeInactive);
    }

    public void SendMessage(string methodName)
    {
      owner.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, object value)
    {
      owner.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, SendMessageOptions options)
    {
      owner.SendMessage(methodName, null, options);
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      owner.SendMessage(methodName, value, options);
    }

    public void BroadcastMessage(string methodName)
    {
      owner.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
    }

    public void BroadcastMessage(string methodName, object parameter)
    {
      owner.BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
    }

    public void BroadcastMessage(string methodName, SendMessageOptions options)
    {
      owner.BroadcastMessage(methodName, null, options);
    }

    public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
    {
      owner.BroadcastMessage(methodName, parameter, options);
    }
  }

  public class Behaviour : Component
  {
    [SerializeField] bool isEnabled = true;

    public bool enabled
    {
      get { return isEnabled; }
      set
      {
        if (isEnabled == value)
          return;
        isEnabled = value;
        if (awoken && gameObject.activeInHierarchy && !destroyed)
          Messages.Call(this, value ? "OnEnable" : "OnDisable", null);
      }
    }

    public bool isActiveAndEnabled
    {
      get { return isEnabled && awoken && !destroyed && gameObject.activeInHierarchy; }
    }
  }

  public class MonoBehaviour : Behaviour
  {
    [NonSerialized] internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
      return Engine.StartCoroutine(this, routine);
    }

    public Coroutine StartCoroutine(string methodName)
    {
      return StartCoroutine(methodName, null);
    }

    public Coroutine StartCoroutine(string methodName, object value)
    {
      Coroutine c = StartCoroutine((IEnumerator)Messages.Invoke(this, methodName, value));
      if (c != null)
        c.methodName = methodName;
      return c;
    }

    public void StopCoroutine(Coroutine routine)
    {
      Engine.StopCoroutines(this, c => c == routine);
    }

    public void StopCoroutine(IEnumerator routine)
    {
      Engine.StopCoroutines(this, c => c.routine == routine);
    }

    public void StopCoroutine(string methodName)
    {
      Engine.StopCoroutines(this, c => c.methodName == methodName);
    }

    public void StopAllCoroutines()
    {
      Engine.StopCoroutines(this, c => true);
    }

    public void Invoke(string methodName, float time)
    {
      Engine.AddInvoke(this, methodName, time, -1f);
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate)
    {
      Engine.AddInvoke(this, methodName, time, repeatRate);
    }

    public void CancelInvoke()
    {
      Engine.CancelInvokes(this, null);
    }

    public void CancelInvoke(string methodName)
    {
      Engine.CancelInvokes(this, methodName);
    }

    public bool IsInvoking()
    {
      return Engine.IsInvoking(this, null);
    }

    public bool IsInvoking(string methodName)
    {
      return Engine.IsInvoking(this, methodName);
    }
  }
}
