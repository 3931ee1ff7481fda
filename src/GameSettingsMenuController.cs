using System;
using UnityEngine;
/// <summary>
/// A settings menu controller that opens and closes the settings menu.
/// </summary>
public class GameSettingsMenuController : MonoBehaviour
{
    public CellMenuName titleCurvedName;
    public SimpleMenuAnimator MenuAnimator;

    Action<bool> SettingsCompleteAction;

    /// <summary>
    /// Start opens the window and this is where it should go. Start is given a call back in order to let the 
    /// object know whether we are going back out to the main menu or quitting the game by returning true or false.
    /// Start is called by the main menu this way it can handle its open and closing more smoothly.
    /// </summary>
    /// <param name="completeAction"></param>
    public void StartMenu(Action<bool> completeAction)
    {
        SettingsCompleteAction = completeAction;
        titleCurvedName.SetDetailsName();
        MenuAnimator.OpenMenu(null);

        BackButtonAction backButton = GetComponent<BackButtonAction>();
        if (backButton != null)
        {
            backButton.Opening();
        }
    }

    public void BackPressed()
    {
        BackButtonAction backButton = GetComponent<BackButtonAction>();
        if (backButton != null)
        {
            backButton.Closing();
        }
        // The name is removed and false reported only after the close animation finishes.
        Action CloseCallBack = () => { titleCurvedName.RemoveMenuName(); SettingsCompleteAction(false); };
        MenuAnimator.CloseMenu(CloseCallBack);
    }

    public void QuitPressed()
    {
        SettingsCompleteAction(true);
    }

    public void MenuOpening() { }
    public void MenuClosed() { }
}
