/*
 * Popup that shows one friend notification and, when a button is pressed, passes the player's
 * choice to FriendsDataManager and closes. Received requests can be accepted, declined or
 * deferred, while accepted and declined notices are acknowledged. InitNotification must run first,
 * because it stores the friend name every button uses and the action run when the popup finishes.
 * Calls that go to the server show the please-wait overlay and finish the popup in their callback,
 * whatever result the callback reports.
 */
using UnityEngine;
using TMPro;

public class FriendNotificationPopup : MenuScreen 
{
    public enum NotificationType
    {
        Received,
        Accepted,
        Declined,
    }

    
    public TextMeshProUGUI friendCode;

    public CellMenuName titleCurvedName;
    /// <summary>
    /// Set per prefab; it chooses what ButtonOkPressed does.
    /// </summary>
    public NotificationType Type = NotificationType.Received;
    

    private string friendName;
    private System.Action endAction;


	public void InitNotification(string friend, System.Action completeAction)
    {
        titleCurvedName.SetDetailsName();

        friendName = friend;
        friendCode.text = friend;
        endAction = completeAction;
    }

    /// <summary>
    /// Clears endAction after invoking it, so the completion action runs at most once per
    /// InitNotification; then it closes the popup.
    /// </summary>
    private void CallEndAction()
    {
        titleCurvedName.RemoveMenuName();

        if(endAction != null)
        {
            endAction();
        }
        endAction = null;
        MenuBaseCloseCurrentPopup();
    }


    public void ButtonOkPressed()
    {
        System.Action<bool> doneCallback = (bool result) => 
        {
            MenuManager.Instance.HidePleaseWait();
            CallEndAction();
        };

        switch (Type)
        {
            case NotificationType.Accepted:
                //show please wait
                MenuManager.Instance.ShowPleaseWait();
                FriendsDataManager.Instance.AcknowledgeAccepted(friendName, doneCallback);
                break;

            case NotificationType.Declined:
                //show please wait
                MenuManager.Instance.ShowPleaseWait();
                FriendsDataManager.Instance.AcknowledgeDeclined(friendName, doneCallback);
                break;

            // An OK on a received request defers it without waiting for a callback and closes at
            // once.
            case NotificationType.Received:
                FriendsDataManager.Instance.DeferReceivedRequest(friendName);
                CallEndAction();
                break;


            default:
                break;
        }
    }

    /// <summary>
    /// Defers the received request and closes immediately, with no please-wait overlay.
    /// </summary>
    public void ButtonLaterPressed()
    {
        FriendsDataManager.Instance.DeferReceivedRequest(friendName);
        CallEndAction();
    }

    /// <summary>
    /// Accept and decline report the choice to analytics and keep the popup under the please-wait
    /// overlay until the manager's callback closes it.
    /// </summary>
    public void ButtonAcceptPressed()
    {
        System.Action<bool> doneCallback = (bool result) => 
        {
            MenuManager.Instance.HidePleaseWait();
            CallEndAction();
        };

        FriendsDataManager.Instance.ReceivedRequestAccepted(friendName, doneCallback);

        AnalyticsController.Instance.FriendRequest(friendName, "Accept");

        //show please wait
        MenuManager.Instance.ShowPleaseWait();
    }

    public void ButtonDeclinePressed()
    {
        System.Action<bool> doneCallback = (bool result) => 
        {
            MenuManager.Instance.HidePleaseWait();
            CallEndAction();
        };

        FriendsDataManager.Instance.ReceivedRequestDeclined(friendName, doneCallback);

        AnalyticsController.Instance.FriendRequest(friendName, "Decline");

        //show please wait
        MenuManager.Instance.ShowPleaseWait();
    }
}
