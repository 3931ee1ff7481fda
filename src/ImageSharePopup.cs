/*
 * A share popup view that passes its back and share presses on through the BackPressedEvent and
 * SharePressedEvent delegates set by ImageShareController. It also shows its curved title while
 * enabled and clears the SharePopup busy entry when disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImageSharePopup : MonoBehaviour
{

    public Image CaptureImage = null;
    public Action BackPressedEvent = null;    public Action SharePressedEvent = null;    public TmProTextInputHelper InputTag = null;    public CellMenuName titleCurvedName = null;

    private void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
        // Destroying the popup disables it too, so this also clears the entry added in
        // ImageShareController.SharePressed.
        GameStateController.Instance.RemoveFromBusy("SharePopup");
    }
    private void OnEnable()
    {
        titleCurvedName.SetDetailsName();
    }

    public void BackPressed()
    {
        if (BackPressedEvent != null)
            BackPressedEvent();
    }

    public void SharePressed()
    {
        Debug.Log("ImageSharePopup SharePressed");
        if (SharePressedEvent != null)
            SharePressedEvent();
        
    }
}
