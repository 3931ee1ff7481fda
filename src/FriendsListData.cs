/*
 * Builds a confirmed friends list from server batches. ServerNewFriendData clears the pending list
 * and ServerAddFriend queues accounts not yet known. ServerCompletedNewFriendData starts a
 * coroutine that sends one GetOtherUserData check every 0.1 seconds, and successful checks move
 * the friend into FriendList. When the pending list empties, friendsListDataChangedEvent fires if
 * the list is non-empty. Adding and removing friends go through PlayFabAccountManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FriendData
{
    public string AccountId;
    public string Username;
    public string DisplayName;
    /// <summary>
    /// Marks a pending entry whose check has been sent, so the coroutine does not send it again.
    /// </summary>
    public bool Checking;
}

public class FriendsListData : MonoBehaviour
{
    // Singleton handling
    public static FriendsListData Instance { get; private set; }

    // Events
    public static event System.Action friendsListDataChangedEvent;

    #region Variables
    /// <summary>
    /// Pending friends from the current server batch that are not yet confirmed.
    /// </summary>
    private List<FriendData>                InternalFriendList;
    public List<FriendData>                 FriendList;

    #endregion Variables

    void Awake()
    {
        // First we check if there are any other instances conflicting
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Comment to turn singleton off
        DontDestroyOnLoad(gameObject);

        FriendList = new List<FriendData>();
        InternalFriendList = new List<FriendData>();
    }

    /// <summary>
    /// Searches only confirmed friends, matching on Username.
    /// </summary>
    public bool IsAFriend(string username)
    {
        FriendData friend = FriendList.Find(e => e.Username.Equals(username));
        return friend != null;
    }

    /// <summary>
    /// UsersAlreadyFriends counts as success. On success the friends list is requested again with
    /// no callback, and resultAction receives the adjusted result.
    /// </summary>
    public void ClientAddFriend(string friendUniqueUsername, Action<bool> resultAction = null)
    {
        Action<bool> addResult = (result) =>
        {
            if (false == result)
            {
                if (PlayFabAccountManager.LastPlayFabError.Error == PlayFab.PlayFabErrorCode.UsersAlreadyFriends)
                    result = true;
                else
                    ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }

            if (true == result)
                PlayFabAccountManager.Instance.GetFriendsList(null);

            if (resultAction != null)
                resultAction(result);
        };

        PlayFabAccountManager.Instance.AddFriend(friendUniqueUsername, addResult);
    }

    public void ServerNewFriendData()
    {
        InternalFriendList.Clear();
    }

    /// <summary>
    /// Skipped when the account is already confirmed or displayName is null. An account already in
    /// the pending list can be queued a second time.
    /// </summary>
    public void ServerAddFriend(string accountId, string username, string displayName)
    {
        int index = FriendList.FindIndex(e => e.AccountId == accountId);
        if (index < 0 && displayName != null)
        {
            FriendData newFriend = new FriendData();
            newFriend.AccountId = accountId;
            newFriend.Username = username;
            newFriend.DisplayName = displayName;
            InternalFriendList.Add(newFriend);
        }
    }

    public void ServerCompletedNewFriendData()
    {
        StartCoroutine(CheckInternalFriendsCoroutine());
    }

    /// <summary>
    /// Never fires for an empty list, so a list that empties through this path sends no
    /// notification.
    /// </summary>
    public void CheckReportFriendslistChanged()
    {
        if (FriendList.Count > 0 && friendsListDataChangedEvent != null)
            friendsListDataChangedEvent();
    }

    /// <summary>
    /// Rescans after each wait, so entries added meanwhile are picked up; the coroutine ends once
    /// every entry is marked.
    /// </summary>
    IEnumerator CheckInternalFriendsCoroutine()
    {
        int index = GetFirstNotChecked();
        while (index > -1)
        {
            string accountId = InternalFriendList[index].AccountId;
            InternalFriendList[index].Checking = true;
            CheckOneFriend(accountId);
            yield return new WaitForSeconds(0.1f);

            index = GetFirstNotChecked();
        }
    }

    void CheckOneFriend(string accountId)
    {
        Action<bool> checkResult = (result) =>
        {
            // A newer server batch may have cleared this entry; it is then not added.
            FriendData friend = InternalFriendList.Find(e => e.AccountId == accountId);
            if (true == result && friend != null)
            {
                int index2 = FriendList.FindIndex(e => e.AccountId == accountId);
                if (-1 == index2)
                    FriendList.Add(friend);
            }
            // Runs whether or not the check succeeded, so a failed account leaves the pending list
            // and is not retried.
            InternalFriendList.Remove(friend);

            if (InternalFriendList.Count == 0)
                CheckReportFriendslistChanged();

        };

        AccountManager.Instance.GetOtherUserData(accountId, checkResult);
    }

    /// <summary>
    /// Returns the first unmarked index, or -1 when there is none.
    /// </summary>
    int  GetFirstNotChecked()
    {
        for (int i = 0; i < InternalFriendList.Count; i++)
        {
            if (false == InternalFriendList[i].Checking)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Sends one RemoveFriend per friend, and resultAction is called once per request. The list is
    /// cleared and the event fires at once, without waiting for replies. With no friends,
    /// resultAction is never called but the event still fires.
    /// </summary>
    public void ClientRemoveFriends(Action<bool> resultAction = null)
    {
        Action<bool> removeResult = (result) =>
        {
            if (false == result)
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);

            if (resultAction != null)
                resultAction(result);
        };

        foreach (FriendData friend in FriendList)
        {
            PlayFabAccountManager.Instance.RemoveFriend(friend.AccountId, removeResult);
        }

        FriendList.Clear();
        if  (friendsListDataChangedEvent != null)
            friendsListDataChangedEvent();
    }

}
