// Stand-in for Unity's coroutine types: Coroutine, the yield instructions and AsyncOperation. A coroutine
// is stepped by the engine loop once a frame (WaitForEndOfFrame at the end of the frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  /// <summary>
  /// A yielded value is kept in waitingOn and checked by Ready only on later frames, so null or an
  /// unknown value waits one frame. WaitForEndOfFrame resumes in the engine's end-of-frame pass of
  /// the same frame. An exception thrown by the routine is logged and ends the coroutine.
  /// </summary>
  public class YieldInstruction
  {
  }

  public sealed class WaitForEndOfFrame : YieldInstruction
  {
  }

  public sealed class WaitForSeconds : YieldInstruction
  {
    internal float seconds;

    public WaitForSeconds(float seconds)
    {
      this.seconds = seconds;
    }
  }

  public abstract class CustomYieldInstruction : IEnumerator
  {
    public abstract bool keepWaiting { get; }
    public object Current { get { return null; } }
    public bool MoveNext() { return keepWaiting; }
    public void Reset() { }
  }

  public class WaitForSecondsRealtime : CustomYieldInstruction
  {
    float until;

    public WaitForSecondsRealtime(float time)
    {
      until = Time.realtimeSinceStartup + time;
    }

    public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
  }

  public sealed class WaitUntil : CustomYieldInstruction
  {
    Func<bool> predicate;

    public WaitUntil(Func<bool> predicate)
    {
      this.predicate = predicate;
    }

    public override bool keepWaiting { get { return !predicate(); } }
  }

  public sealed class WaitWhile : CustomYieldInstruction
  {
    Func<bool> predicate;

    public WaitWhile(Func<bool> predicate)
    {
      this.predicate = predicate;
    }

    public override bool keepWaiting { get { return predicate(); } }
  }

  public class AsyncOperation : YieldInstruction
  {
    float progressValue;
    Action<AsyncOperation> onCompleted;

    public bool allowSceneActivation = true;
    public bool isDone { get; private set; }
    public float progress { get { return progressValue; } internal set { progressValue = value; } }

    public event Action<AsyncOperation> completed
    {
      add
      {
        if (isDone)
          value(this);
        else
          onCompleted += value;
      }
      remove { onCompleted -= value; }
    }

    internal void Complete()
    {
      progressValue = 1f;
      isDone = true;
      if (onCompleted != null)
        onCompleted(this);
    }
  }

  public sealed class Coroutine : YieldInstruction
  {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal string methodName;
    internal bool done;
    Stack<IEnumerator> stack = new Stack<IEnumerator>();
    object waitingOn;
    int yieldFrame;
    float until;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
      this.owner = owner;
      this.routine = routine;
      stack.Push(routine);
    }

    internal bool AtEndOfFrame
    {
      get { return waitingOn is WaitForEndOfFrame; }
    }

    bool Ready()
    {
      if (waitingOn is WaitForEndOfFrame)
        return true;
      if (Time.frameCount <= yieldFrame)
        return false;
      if (waitingOn is WaitForSeconds)
        return Time.time >= until;
      if (waitingOn is Coroutine)
        return ((Coroutine)waitingOn).done;
      if (waitingOn is AsyncOperation)
        return ((AsyncOperation)waitingOn).isDone;
      return true;
    }

    // Runs the routine up to its next yield that has to wait; a nested IEnumerator (also a custom
    // yield instruction) runs inside it.
    internal void Step(bool first)
    {
      if (done || !first && !Ready())
        return;
      while (true)
      {
        IEnumerator top = stack.Peek();
        bool more;
        try
        {
          more = top.MoveNext();
        }
        catch (Exception e)
        {
          Debug.LogException(e);
          done = true;
          return;
        }
        if (!more)
        {
          stack.Pop();
          if (stack.Count > 0)
            continue;
          done = true;
          return;
        }
        if (top is CustomYieldInstruction)
        {
          waitingOn = null;
          yieldFrame = Time.frameCount;
          return;
        }
        object yielded = top.Current;
        if (yielded is IEnumerator)
        {
          stack.Push((IEnumerator)yielded);
          continue;
        }
        waitingOn = yielded;
        yieldFrame = Time.frameCount;
        if (yielded is WaitForSeconds)
          until = Time.time + ((WaitForSeconds)yielded).seconds;
        return;
      }
    }
  }
}
