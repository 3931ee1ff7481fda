// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent, which calls its listeners in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);
  public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

  [Serializable]
  public abstract class UnityEventBase
  {
    /// <summary>
    /// Only listeners added at run time are kept here; unlike Unity, calls set up in the Inspector
    /// (persistent listeners) are never stored or invoked.
    /// </summary>
    [NonSerialized] List<Delegate> listeners = new List<Delegate>();

    protected void Add(Delegate call)
    {
      listeners.Add(call);
    }

    protected void Remove(Delegate call)
    {
      listeners.Remove(call);
    }

    public void RemoveAllListeners()
    {
      listeners.Clear();
    }

    protected Delegate[] Listeners()
    {
      return listeners.ToArray();
    }
  }

  [Serializable]
  public class UnityEvent : UnityEventBase
  {
    public void AddListener(UnityAction call) { Add(call); }
    public void RemoveListener(UnityAction call) { Remove(call); }
    public void Invoke() { foreach (UnityAction call in Listeners()) call(); }
  }

  [Serializable]
  public class UnityEvent<T0> : UnityEventBase
  {
    public void AddListener(UnityAction<T0> call) { Add(call); }
    public void RemoveListener(UnityAction<T0> call) { Remove(call); }
    public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Listeners()) call(arg0); }
  }
}
