// Stand-in for UnityEngine.Animator, AnimatorStateInfo and RuntimeAnimatorController. No controller
// asset (state graph, clips) exists here, so the current state follows what the code asks for:
// Play(name) enters that state; a bool set true enters the state of its name; clearing it returns to
// the latest bool still set, or to the rest state "Closed" (the name the game's menu controllers give
// it) when none is. Changes are instant (never in transition) and a state
// lasts one second of engine time times speed, so normalizedTime reaches 1 after that.
using System.Collections.Generic;

namespace UnityEngine
{
  public class RuntimeAnimatorController : Object
  {
  }

  public struct AnimatorStateInfo
  {
    internal int hash;
    internal float entered, stateSpeed;

    public float length
    {
      get { return 1f; }
    }

    public float normalizedTime
    {
      get { return (Time.time - entered) * stateSpeed / length; }
    }

    public bool IsName(string name)
    {
      return Animator.StringToHash(name) == hash;
    }
  }

  public class Animator : Behaviour
  {
    const string RestState = "Closed";

    public float speed = 1f;
    public RuntimeAnimatorController runtimeAnimatorController;
    Dictionary<int, object> parameters = new Dictionary<int, object>();
    List<int> raised = new List<int>();
    AnimatorStateInfo state = new AnimatorStateInfo { hash = StringToHash(RestState), stateSpeed = 1f };

    public static int StringToHash(string name)
    {
      int hash = 17;
      foreach (char c in name)
        hash = hash * 31 + c;
      return hash;
    }

    void Enter(int hash)
    {
      state = new AnimatorStateInfo { hash = hash, entered = Time.time, stateSpeed = speed };
    }

    public void Play(string stateName)
    {
      Enter(StringToHash(stateName));
    }

    public void StopPlayback()
    {
    }

    public void SetBool(string name, bool value)
    {
      SetBool(StringToHash(name), value);
    }

    public void SetBool(int id, bool value)
    {
      parameters[id] = value;
      raised.Remove(id);
      if (value)
      {
        raised.Add(id);
        Enter(id);
      }
      else if (state.hash == id)
        Enter(raised.Count > 0 ? raised[raised.Count - 1] : StringToHash(RestState));
    }

    public bool GetBool(int id)
    {
      object value;
      return parameters.TryGetValue(id, out value) && value is bool && (bool)value;
    }

    public void SetInteger(string name, int value)
    {
      parameters[StringToHash(name)] = value;
    }

    public bool IsInTransition(int layerIndex)
    {
      return false;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
      return state;
    }
  }
}
