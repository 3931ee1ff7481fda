/*
 * Keeps a local cache of PlayFab shared groups, each with its key/value data, its members and
 * lists of pending member changes. Load and create requests go through PlayFabAccountManager and
 * report back a bool, with failures passed to ErrorController. The Server methods are how fetched
 * data enters the cache: they create a group entry on first use and raise the static change
 * events. Lookups are by exact group id over a list.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

public class SharedGroup
{
    public string Id;
    public Dictionary<string, string> Data;
    public List<string> Members;
    // internal data used to update PlayFab
    public List<string> AddMembers;
    public List<string> RemoveMembers;
    /// <summary>
    /// Reset to false each time server data replaces Data.
    /// </summary>
    public bool dataUpdated;

    public SharedGroup(string id)
    {
        this.Id = id;
        this.Data = new Dictionary<string, string>();
        this.Members = new List<string>();
        this.AddMembers = new List<string>();
        this.RemoveMembers = new List<string>();
        this.dataUpdated = false;
    }
}

public class SharedGroupData : MonoBehaviour
{
    // Singleton - place any other manager data inside this class
    public static SharedGroupData Instance { get; private set; }

    /// <summary>
    /// Created in Awake only on the surviving instance, so the methods below need Awake to have
    /// run.
    /// </summary>
    private List<SharedGroup> groupList;

    // Observer events
    public static event System.Action sharedGroupDataChangedEvent;
    public static event System.Action sharedGroupSessionTickChangeEvent;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        groupList = new List<SharedGroup>();
    }

    public void UpdateDataToServer()
    {
    }

    public Dictionary<string, string> GetSharedGroupData(string groupId)
    {
        SharedGroup group = GetSharedGroup(groupId);
        // The group's own dictionary is returned, so changes made by the caller alter the cached
        // data; null means the id is not cached.
        if (group != null) return group.Data;

        return null;
    }
    public enum ServerError
    {
        None,
        NoGroup,
        Unknown
    }
    public void LoadSharedGroupData(string groupId, bool createIfNone, System.Action<bool> resultAction = null)
    {
        // Maps the fetch result to a bool for the caller; Unknown also sends the last PlayFab
        // error to ErrorController.
        System.Action<ServerError> getAction = (ServerError result) =>
        {
            bool success = false;
            switch (result)
            {
                case ServerError.NoGroup:
                    // When createIfNone is set, resultAction is handed to the create call, so
                    // the caller gets only the create result, not false here.
                    if (createIfNone) CreateSharedGroup(groupId, resultAction);
                    else if (resultAction != null) resultAction(success);
                    break;
                case ServerError.Unknown:
                    ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
                    if (resultAction != null) resultAction(success);
                    break;
                case ServerError.None:
                    success = true;
                    if (resultAction != null) resultAction(success);
                    break;
            }
        };

        PlayFabAccountManager.Instance.GetSharedGroupData(groupId, getAction);
    }

    public void CreateSharedGroup(string groupId, System.Action<bool> resultAction = null)
    {
        System.Action<bool> createAction = (bool result) =>
        {
            // Only a failure is reported to ErrorController; success or failure is then passed on
            // unchanged.
            if (!result)
            {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }

            if (resultAction != null) resultAction(result);
        };

        PlayFabAccountManager.Instance.CreateSharedGroup(groupId, createAction);
    }

    /// <summary>
    /// Get-or-create: a repeated id returns the same instance, so the list never holds two groups
    /// with one id.
    /// </summary>
    public SharedGroup ServerCheckCreateGroup(string groupId)
    {
        SharedGroup group = GetSharedGroup(groupId);
        if (group != null) return group;

        group = new SharedGroup(groupId);
        groupList.Add(group);

        return group;
    }

    public void ServerUpdateGroupMembers(string groupId, List<string> members)
    {
        // A null list is ignored and the cached members are kept.
        if (members == null) return;

        SharedGroup group = ServerCheckCreateGroup(groupId);
        group.Members = members;
        // Server members replace the local view, so any queued additions and removals are dropped.
        group.AddMembers.Clear();
        group.RemoveMembers.Clear();
    }

    public void ServerUpdateGroupData(string groupId, Dictionary<string, string> data)
    {
        if (data == null) return;

        SharedGroup group = ServerCheckCreateGroup(groupId);
        group.Data = data;
        group.dataUpdated = false;

        // Raised after every server data update, even when the new data equals the old.
        if (sharedGroupDataChangedEvent != null) sharedGroupDataChangedEvent();
    }

    public void SessionTickUpdateGroupData(string jsonData)
    {
        Dictionary<string, string> dataDict = new Dictionary<string, string>();
        // The whole JSON string is stored under the single key RequestList, replacing all other
        // data in that group.
        dataDict.Add("RequestList", jsonData);
        // The id is the user's unique name followed by "_FriendRequests", for example
        // "player1_FriendRequests".
        string groupID = AccountData.Instance.UserInfo.UniqueUserName + "_FriendRequests";

        SharedGroup group = ServerCheckCreateGroup(groupID);
        group.Data = dataDict;
        group.dataUpdated = false;

        if (sharedGroupSessionTickChangeEvent != null) sharedGroupSessionTickChangeEvent();
    }
    private SharedGroup GetSharedGroup(string groupId)
    {
        foreach(SharedGroup group in groupList)
        {
            // string.Equals here is ordinal and case-sensitive.
            if (group.Id.Equals(groupId))
            {
                return group;
            }
        }
        return null;
    }
}
