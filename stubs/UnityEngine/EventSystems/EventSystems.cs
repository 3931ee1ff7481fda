// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem (the enabled one is current and
// keeps the selected object), pointer event data, the click handler interface, and EventTrigger,
// which calls the entries registered for an event it receives. No pointer input is raycast here:
// the code's handlers are called directly.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
  public class UIBehaviour : MonoBehaviour
  {
    public virtual bool IsActive()
    {
      return isActiveAndEnabled;
    }
  }

  public class EventSystem : UIBehaviour
  {
    public static EventSystem current { get; set; }
    public GameObject currentSelectedGameObject { get; private set; }

    protected virtual void OnEnable()
    {
      current = this;
    }

    protected virtual void OnDisable()
    {
      if (current == this)
        current = null;
    }

    public void SetSelectedGameObject(GameObject selected)
    {
      currentSelectedGameObject = selected;
    }
  }

  public class BaseEventData
  {
  }

  public class PointerEventData : BaseEventData
  {
    public Vector2 delta;
  }

  public interface IPointerClickHandler
  {
    void OnPointerClick(PointerEventData eventData);
  }

  public enum EventTriggerType { PointerUp = 3, Drag = 5 }

  public class EventTrigger : MonoBehaviour
  {
    [Serializable]
    public class TriggerEvent : UnityEvent<BaseEventData>
    {
    }

    [Serializable]
    public class Entry
    {
      public EventTriggerType eventID = EventTriggerType.PointerUp;
      public TriggerEvent callback = new TriggerEvent();
    }

    public List<Entry> triggers = new List<Entry>();

    void Execute(EventTriggerType id, BaseEventData eventData)
    {
      foreach (Entry entry in triggers.ToArray())
        if (entry.eventID == id && entry.callback != null)
          entry.callback.Invoke(eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
      Execute(EventTriggerType.PointerUp, eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
      Execute(EventTriggerType.Drag, eventData);
    }
  }
}
