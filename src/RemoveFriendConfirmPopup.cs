/*
 * Confirmation popup for removing one friend. SetFriendData must run first to supply the friend
 * and fill the name label. Confirming asks GameFriendsData to remove that friend behind the
 * please-wait overlay and closes in the callback whatever the result; back simply closes.
 */
using UnityEngine;
using TMPro;

public class RemoveFriendConfirmPopup : MenuScreen {
	public CellMenuName titleCurvedName;
    public TextMeshProUGUI DisplayName;
    

    private GameFriendInfo FriendData;
	// Use this for initialization
	void Start () 
    {
	
	}

    /// <summary>
    /// Removes the curved title name whenever the popup is disabled, pairing with the name set in
    /// MenuOpening.
    /// </summary>
    void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    public void SetFriendData(GameFriendInfo friendData)
    {
        FriendData = friendData;
        DisplayName.text = FriendData.DisplayName;
    }


    public void BackPressed()
    {
        MenuBaseCloseCurrentPopup();
    }

    public void ConfirmPressed()
    {
        MenuManager.Instance.ShowPleaseWait();

        System.Action<bool> callback = (bool result) => 
        {
            MenuManager.Instance.HidePleaseWait();
            MenuBaseCloseCurrentPopup();
        };

        GameFriendsData.Instance.RemoveFriend(FriendData, callback);
    }
}
