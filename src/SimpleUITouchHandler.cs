/*
 * Raises touchDownEvent whenever a UI pointer click lands on this object; with no subscribers a
 * click does nothing.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class SimpleUITouchHandler : MonoBehaviour, IPointerClickHandler
{
    public event Action touchDownEvent;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (touchDownEvent != null)
            touchDownEvent();
    }

}
