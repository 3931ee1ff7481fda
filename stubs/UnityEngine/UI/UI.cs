// Stand-in for UnityEngine.UI: the UI components keep the values the code sets and draw nothing.
// A Button's onClick, a Slider's value and a Toggle's isOn are set or invoked by the code (or a test)
// as a player's touch would.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
  public class Graphic : UIBehaviour
  {
    public Color color = Color.white;
  }

  public class MaskableGraphic : Graphic
  {
  }

  public class Image : MaskableGraphic
  {
    public Sprite sprite;
  }

  public class RawImage : MaskableGraphic
  {
    public Texture texture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
  }

  public class Text : MaskableGraphic
  {
    public string text = "";
  }

  public class Selectable : UIBehaviour
  {
    public bool interactable = true;

    public virtual bool IsInteractable()
    {
      return interactable;
    }
  }

  public class Button : Selectable
  {
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    public ButtonClickedEvent onClick = new ButtonClickedEvent();
  }

  public class Toggle : Selectable
  {
    public bool isOn;
  }

  public class Slider : Selectable
  {
    float current;

    public float value
    {
      get { return current; }
      set { current = Mathf.Clamp01(value); }
    }
  }

  public class InputField : Selectable
  {
    public string text = "";
  }
}
