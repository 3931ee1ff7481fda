/*
 * Sends a friend request by unique username. AddButtonPressed checks the typed name against the
 * player's own name, the current friend list and pending requests. It then shows a wait overlay
 * while FriendsDataManager sends the request, and a callback hides the overlay and reports the
 * outcome. The shared curved header name is claimed in MenuOpening and released on disable.
 */
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class AddFriendMenuManager : MenuScreen
{
    public Button LoadButton;
    public Button CheckButton;
    public Button ClearButton;
    public Button NukeButton;
    public Button NukeFriendButton;

    public CellMenuName curvedName;
    public TmProTextInputHelper inputName;
    public GameObject DebugButtons;

    // Use this for initialization
    void Start()
    {
        // Debug buttons are hidden from the start, and nothing in this class turns them back on.
        DebugButtons.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void MenuOpening()
    {
        curvedName.SetDetailsName();
    }

    private void OnDisable()
    {
        curvedName.RemoveMenuName();
    }

    public void AddButtonPressed()
    {
        // Null or empty input, or the player's own unique username, is ignored without any
        // message.
        if (inputName.entry == null || inputName.entry == string.Empty 
            || inputName.entry == AccountData.Instance.UserInfo.UniqueUserName)
        {
            return;
        }
        Debug.Log("Requesting to friend: " + inputName.entry);

        // A name already on the friends list raises an error popup and stops here.
        if (GameFriendsData.Instance.IsAFriendByUniqueUsername(inputName.entry))
        {
            ErrorController.Instance.RaiseError("Already a friend", "[OK]");
            return;

        }

        // A name that already has a pending request is dropped without a message, so the same
        // request is not sent twice.
        if (FriendsDataManager.Instance.HasAnyPendingRequests(inputName.entry))
        {
            return;
        }

        // Runs when the request completes. It always hides the wait overlay first, records
        // analytics only on Success, logs a handled error, and shows a popup for any other result.
        // It reads inputName.entry when the callback fires, not when the request was sent.
        System.Action<GameDefines.CallResponse> createNewFriendRequestResponse = (GameDefines.CallResponse result) =>
        {
            MenuManager.Instance.HidePleaseWait();

            if (result == GameDefines.CallResponse.Success)
            {
                AnalyticsController.Instance.FriendRequest(inputName.entry, "Request");
            }
            else if (result == GameDefines.CallResponse.HandledError)
            {
                Debug.Log("There was a handled error");
            }
            else
            {
                ErrorController.Instance.RaiseError("There was an unhandled error", "[OK]");
            }

            Debug.Log("Made it here!");

            return;
        };
        // The overlay goes up before the request starts, so the callback's HidePleaseWait always
        // has one to close.
        MenuManager.Instance.ShowPleaseWait();
        FriendsDataManager.Instance.CreateNewFriendRequest(inputName.entry, createNewFriendRequestResponse);
    }

    public void LoadButtonPressed()
    {
    }

    public void CheckButtonPressed()
    {
    }

    public void ClearButtonPressed()
    {
    }

    public void NukeButtonPressed()
    {
    }

    public void NukeFriend()
    {
    }
}
