/*
 * Keeps the local player's friend requests in four lists and sends request actions to server cloud
 * scripts. The lists are filled from a shared group whose id is the player's unique username plus
 * "_FriendRequests". When the account username event fires, that id is set and the group is
 * loaded. Each shared-group change event rebuilds every list from the "RequestList" JSON and
 * raises static events, while each session tick only merges in entries not yet held. Accept,
 * decline and acknowledge calls run a cloud script and drop the matching local entry, and
 * accepting also adds the friend on the client, reporting once both calls return. Received
 * requests can be deferred for five minutes through a name-to-time map that hides them from counts
 * and lookups.
 */
using PlayFab.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendsDataManager : IGameData
{
    /// <summary>
    /// Appended to a unique username to form a shared group id, both for the local player's own
    /// group and, in the friend group calls, for another player's group.
    /// </summary>
    public const string kSharedGroupDataIdAppend = "_FriendRequests";
    /// <summary>
    /// Key in the shared group data whose value is a JSON object of FriendRequestObject entries;
    /// the entries' own UniqueId, not the JSON key, identifies the other player.
    /// </summary>
    private const string kRequestListKey = "RequestList";

    /// <summary>
    /// Outgoing requests whose Result is neither Accepted nor Declined. Only the full rebuild fills
    /// this list, and CreateNewFriendRequest and the username overload of HasAnyPendingRequests
    /// read it.
    /// </summary>
    private List<FriendRequestObject> RequestsSent;
    private List<FriendRequestObject> RequestsAccepted;
    private List<FriendRequestObject> RequestsDeclined;
    private List<FriendRequestObject> RequestsReceived;

    private FriendRequestObject[] FriendRequestData;

    /// <summary>
    /// Maps a requesting username to the Time.time after which a deferred received request shows
    /// again. Every entry counts as one hidden received request in the count methods, and
    /// CheckReceiveNotify drops entries once their time has passed.
    /// </summary>
    private Dictionary<string, float> NextReceivedNotify;

    public static FriendsDataManager Instance { get; private set; }

    /// <summary>
    /// Stays empty until initialLoginComplete or UniqueUsernameCreated builds it from the unique
    /// username, so the shared group handlers look up the empty id before then.
    /// </summary>
    private string SharedGroupDataId { get; set; }

    /// <summary>
    /// Only the full rebuild raises these, except pendingRequestsChangedEvent, which the session
    /// tick also raises when it adds an entry.
    /// </summary>
    public static event Action requestsReceivedEvent;
    public static event Action requestsAcceptedEvent;
    public static event Action requestsDeclinedEvent;
    public static event Action requestsClearedEvent;
    public static event Action pendingRequestsChangedEvent;

    /// <summary>
    /// Only the first instance registers handlers and allocates the collections; a later instance
    /// returns before either, so the handlers always run against the first instance.
    /// </summary>
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            return;
        }

        // The username event sets the group id and loads the group, the data-changed event
        // rebuilds all lists, and the tick event only adds entries.
        AccountData.uniqueUsernamePasswordChangedEvent += initialLoginComplete;
        SharedGroupData.sharedGroupDataChangedEvent += SharedGroupData_sharedGroupDataChangedEvent;
        SharedGroupData.sharedGroupSessionTickChangeEvent += SharedGroupData_sharedGroupSessionTickChangeEvent;

        SharedGroupDataId = string.Empty;

        RequestsSent = new List<FriendRequestObject>();
        RequestsAccepted = new List<FriendRequestObject>();
        RequestsDeclined = new List<FriendRequestObject>();
        RequestsReceived = new List<FriendRequestObject>();
        NextReceivedNotify = new Dictionary<string, float>();
    }

    public void Start()
    {

    }

    /// <summary>
    /// Expires old deferrals first so they stop hiding requests, then adds up accepted, declined
    /// and received entries, leaving out sent ones, and subtracts the deferred count. Example: 1
    /// accepted, 0 declined, 2 received and 1 deferred give 1 + 0 + 2 - 1 = 2, so the result is
    /// true.
    /// </summary>
    public bool HasAnyPendingRequests()
    {
        CheckReceiveNotify();

        int pendingRequests = 0;

        pendingRequests += RequestsAccepted.Count;
        pendingRequests += RequestsDeclined.Count;
        pendingRequests += RequestsReceived.Count;

        pendingRequests -= NextReceivedNotify.Count;

        return pendingRequests > 0;
    }

    public bool HasAnyPendingRequests(string username)
    {
        // Looks only in the sent list, so this tells whether this player already has an outgoing
        // request to that username; entries with a null UniqueId are skipped.
        FriendRequestObject sentRequestWithName = RequestsSent.Find(e => e.UniqueId != null && e.UniqueId.Equals(username));
        if (sentRequestWithName != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the friend on the client and runs the acknowledge script at the same time, without
    /// waiting for either. The result is true only when both succeed. The accepted entry is removed
    /// when the add-friend callback returns, whatever its result.
    /// </summary>
    public void AcknowledgeAccepted(string friendName, Action<bool> resultAction = null)
    {
        bool addFriendResult = false;
        bool acceptResult = false;
        // One count for each of the two callbacks, so the refresh and report happen exactly once,
        // after the later callback.
        int count = 2;
        // Whichever of the add-friend and cloud script callbacks brings count to 0 refreshes the
        // friends list and reports the combined result.
        Action callbackDone = delegate ()
        {
            count--;
            if (count == 0)
            {
                AccountManager.Instance.GetFriendsList();

                if (resultAction != null)
                {
                    resultAction(addFriendResult && acceptResult);
                }
            }
        };
        Action<bool> addFriendAction = delegate (bool result)
        {
            // If no entry matches, request is null and Remove just returns false.
            FriendRequestObject request = GetFriendRequestObject(RequestsAccepted, friendName);
            RequestsAccepted.Remove(request);

            addFriendResult = result;
            callbackDone();
        };

        FriendsListData.Instance.ClientAddFriend(friendName, addFriendAction);

        FriendsServerQueryObject queryData = new FriendsServerQueryObject(AccountData.Instance.UserInfo.UniqueUserName, friendName);
        AccountManager.CloudScriptResponseDelegate resultDelegate = delegate (Dictionary<string, string> data, bool result)
        {
            acceptResult = result;
            callbackDone();
        };

        AccountManager.Instance.RunCloudScript("AcknowledgeAcceptFriendRequest", queryData, resultDelegate);
    }

    /// <summary>
    /// Gives the first accepted username in list order, or an empty string when there is none.
    /// </summary>
    public string GetAccepted()
    {
        if (RequestsAccepted.Count == 0)
        {
            return string.Empty;
        }
        return RequestsAccepted[0].UniqueId;
    }

    public int NumRequestsAccepted()
    {
        return RequestsAccepted.Count;
    }

    /// <summary>
    /// The declined entry is removed before the script runs, so it is gone locally even if the
    /// script fails; a later full rebuild from shared data can add it back.
    /// </summary>
    public void AcknowledgeDeclined(string friendCode, Action<bool> resultAction = null)
    {
        FriendRequestObject request = GetFriendRequestObject(RequestsDeclined, friendCode);
        RequestsDeclined.Remove(request);

        FriendsServerQueryObject queryData = new FriendsServerQueryObject(AccountData.Instance.UserInfo.UniqueUserName, friendCode);
        AccountManager.CloudScriptResponseDelegate resultDelegate = delegate (Dictionary<string, string> data, bool result)
        {
            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        AccountManager.Instance.RunCloudScript("AcknowledgeDeclineFriendRequest", queryData, resultDelegate);
    }

    public string GetDeclined()
    {
        if (RequestsDeclined.Count == 0)
        {
            return string.Empty;
        }
        return RequestsDeclined[0].UniqueId;
    }

    public int NumRequestsDeclined()
    {
        return RequestsDeclined.Count;
    }

    /// <summary>
    /// Only the first deferral for a name counts, and repeated calls do not push the time back.
    /// Example: deferring at Time.time 100 hides the request until Time.time passes 400.
    /// </summary>
    public void DeferReceivedRequest(string friendName)
    {
        float nextReceivedNotify = Time.time + 300f;   //look again at this request in 5 minutes
        if (NextReceivedNotify.ContainsKey(friendName))
        {
            return;
        }

        NextReceivedNotify.Add(friendName, nextReceivedNotify);
    }

    private void CheckReceiveNotify()
    {
        // Expired names are gathered first and removed in a second loop, because removing keys
        // while enumerating a Dictionary's Keys throws InvalidOperationException.
        List<string> defunctReceives = new List<string>();

        foreach (string friendName in NextReceivedNotify.Keys)
        {
            if (Time.time > NextReceivedNotify[friendName])
            {
                defunctReceives.Add(friendName);
            }
        }

        foreach (string defunctFriend in defunctReceives)
        {
            NextReceivedNotify.Remove(defunctFriend);
        }
    }

    /// <summary>
    /// Uses the same two-callback pattern as AcknowledgeAccepted, but with AcceptFriendRequest.
    /// Whichever callback runs second refreshes the friends list and reports the combined result.
    /// The received entry is removed in the add-friend callback, whether or not the add succeeded.
    /// </summary>
    public void ReceivedRequestAccepted(string friendName, Action<bool> resultAction = null)
    {
        bool addFriendResult = false;
        bool acceptResult = false;
        int count = 2;
        Action<bool> addFriendAction = delegate (bool result)
        {
            FriendRequestObject request = GetFriendRequestObject(RequestsReceived, friendName);
            RequestsReceived.Remove(request);

            addFriendResult = result;
            count--;
            if (count == 0)
            {
                AccountManager.Instance.GetFriendsList();

                if (resultAction != null)
                {
                    resultAction(addFriendResult && acceptResult);
                }
            }
        };

        Action<bool> acceptAction = delegate (bool result)
        {
            acceptResult = result;
            count--;
            if (count == 0)
            {
                AccountManager.Instance.GetFriendsList();

                if (resultAction != null)
                {
                    resultAction(addFriendResult && acceptResult);
                }
            }
        };

        FriendsListData.Instance.ClientAddFriend(friendName, addFriendAction);
        AcceptFriendRequest(friendName, acceptAction);
    }

    /// <summary>
    /// The received entry is removed after the decline script returns, whether it succeeded or not.
    /// </summary>
    public void ReceivedRequestDeclined(string friendName, Action<bool> resultAction = null)
    {
        Action<bool> action = delegate (bool result)
        {
            FriendRequestObject request = GetFriendRequestObject(RequestsReceived, friendName);
            RequestsReceived.Remove(request);

            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        DeclineFriendRequest(friendName, action);
    }

    /// <summary>
    /// Expires old deferrals, then returns the first received username that is not deferred. It
    /// returns an empty string when all received requests are deferred or none exist.
    /// </summary>
    public string GetReceived()
    {
        CheckReceiveNotify();

        foreach (FriendRequestObject request in RequestsReceived)
        {
            if (!NextReceivedNotify.ContainsKey(request.UniqueId))
            {
                return request.UniqueId;
            }
        }

        return string.Empty;
    }

    public int NumRequestsReceived()
    {
        // Does not expire deferrals itself, so an expired deferral keeps lowering this count until
        // another method calls CheckReceiveNotify. Example: 3 received and 1 deferred give 2.
        return RequestsReceived.Count - NextReceivedNotify.Count;
    }

    /// <summary>
    /// Merges new entries without clearing or removing any. It skips deferred usernames and adds
    /// nothing to the sent list. It raises pendingRequestsChangedEvent only when at least one entry
    /// was added. It returns at once while the group data is not available.
    /// </summary>
    private void SharedGroupData_sharedGroupSessionTickChangeEvent()
    {
        Dictionary<string, string> sharedData = SharedGroupData.Instance.GetSharedGroupData(SharedGroupDataId);
        if (sharedData == null)
        {
            return;
        }

        bool pendingRequestsChanged = false;

        // process our data
        if (sharedData.ContainsKey(kRequestListKey))
        {
            Dictionary<string, FriendRequestObject> requests = JsonWrapper.DeserializeObject<Dictionary<string, FriendRequestObject>>(sharedData[kRequestListKey]);
            Dictionary<string, FriendRequestObject>.KeyCollection keys = requests.Keys;
            foreach (string key in keys)
            {
                FriendRequestObject request = requests[key];

                // A deferred username is skipped whatever the entry's type, so it cannot come back
                // through a tick until its deferral is removed.
                if (NextReceivedNotify.ContainsKey(request.UniqueId))
                {
                    continue;
                }

                if (request.Type.Equals("Received"))
                {
                    if (!ContainsFriendCode(RequestsReceived, request.UniqueId))
                    {
                        RequestsReceived.Add(request);
                        pendingRequestsChanged = true;
                    }
                }
                else
                {
                    if (request.Result.Equals("Accepted"))
                    {
                        if (!ContainsFriendCode(RequestsAccepted, request.UniqueId))
                        {
                            RequestsAccepted.Add(request);
                            pendingRequestsChanged = true;
                        }
                    }
                    else if (request.Result.Equals("Declined"))
                    {
                        if (!ContainsFriendCode(RequestsDeclined, request.UniqueId))
                        {
                            RequestsDeclined.Add(request);
                            pendingRequestsChanged = true;
                        }
                    }
                }
            }
        }

        if (pendingRequestsChanged && pendingRequestsChangedEvent != null)
        {
            pendingRequestsChangedEvent();
        }
    }

    /// <summary>
    /// Rebuilds all four lists from scratch each time the shared group data changes. The per-type
    /// events fire whenever their list is non-empty afterwards, not only when it changed.
    /// pendingRequestsChangedEvent is always raised once the data is present.
    /// </summary>
    private void SharedGroupData_sharedGroupDataChangedEvent()
    {
        Dictionary<string, string> sharedData = SharedGroupData.Instance.GetSharedGroupData(SharedGroupDataId);
        if (sharedData == null)
        {
            return;
        }

        // Taken before the lists are cleared, so requestsClearedEvent fires only on a change from
        // some pending requests to none.
        bool hadPendingRequests = HasAnyPendingRequests();

        RequestsSent.Clear();
        RequestsAccepted.Clear();
        RequestsDeclined.Clear();
        RequestsReceived.Clear();

        // process our data
        if (sharedData.ContainsKey(kRequestListKey))
        {
            Dictionary<string, FriendRequestObject> requests = JsonWrapper.DeserializeObject<Dictionary<string, FriendRequestObject>>(sharedData[kRequestListKey]);
            Dictionary<string, FriendRequestObject>.KeyCollection keys = requests.Keys;
            foreach (string key in keys)
            {
                if (requests[key].Type.Equals("Received"))
                {
                    RequestsReceived.Add(requests[key]);
                }
                else
                {
                    if (requests[key].Result.Equals("Accepted"))
                    {
                        RequestsAccepted.Add(requests[key]);
                    }
                    else if (requests[key].Result.Equals("Declined"))
                    {
                        RequestsDeclined.Add(requests[key]);
                    }
                    else
                    {
                        // Any entry that is not Received and has a result other than Accepted or
                        // Declined counts as an outgoing request still waiting for an answer.
                        RequestsSent.Add(requests[key]);
                    }
                }
            }
        }

        if (RequestsReceived.Count > 0 && requestsReceivedEvent != null)
        {
            requestsReceivedEvent();
        }
        
        if (RequestsAccepted.Count > 0 && requestsAcceptedEvent != null)
        {
            requestsAcceptedEvent();
        }

        if (RequestsDeclined.Count > 0 && requestsDeclinedEvent != null)
        {
            requestsDeclinedEvent();
        }

        // Example: one received request before the change and none after, with nothing deferred,
        // gives hadPendingRequests true and no pending requests now, so the cleared event fires.
        if (!HasAnyPendingRequests() && hadPendingRequests && requestsClearedEvent != null)
        {
            requestsClearedEvent();
        }

        if (pendingRequestsChangedEvent != null)
        {
            pendingRequestsChangedEvent();
        }
    }

    /// <summary>
    /// Sets the group id from the new unique username and creates the group; resultAction receives
    /// the creation result unchanged.
    /// </summary>
    public void UniqueUsernameCreated(Action<bool> resultAction = null)
    {
        Action<bool> sharedGroupResultAction = delegate (bool result)
        {
            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        SharedGroupDataId = AccountData.Instance.UserInfo.UniqueUserName + kSharedGroupDataIdAppend;
        SharedGroupData.Instance.CreateSharedGroup(SharedGroupDataId, sharedGroupResultAction);
    }

    /// <summary>
    /// Matches with string.Equals, which is an ordinal, case-sensitive comparison, so a username
    /// differing only in case is treated as a different player.
    /// </summary>
    private bool ContainsFriendCode(List<FriendRequestObject> requestList, string friendCode)
    {
        foreach (FriendRequestObject requestObj in requestList)
        {
            if (requestObj.UniqueId.Equals(friendCode))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first entry with a matching UniqueId, or null when none matches; callers pass
    /// the result straight to List.Remove.
    /// </summary>
    private FriendRequestObject GetFriendRequestObject(List<FriendRequestObject> requestList, string friendCode)
    {
        foreach (FriendRequestObject requestObj in requestList)
        {
            if (requestObj.UniqueId.Equals(friendCode))
            {
                return requestObj;
            }
        }

        return null;
    }

    /// <summary>
    /// Runs three steps in a chain, and each failure ends it with HandledError. First it checks
    /// locally against RequestsSent, which is only as fresh as the last full rebuild. Next it
    /// checks on the server that the username exists. Last it runs the create script. The first two
    /// failures also raise an ErrorController error; a script failure only reports HandledError.
    /// </summary>
    public void CreateNewFriendRequest(string friendCode, Action<GameDefines.CallResponse> resultAction = null)
    {
        if (ContainsFriendCode(RequestsSent, friendCode))
        {
            ErrorController.Instance.RaiseError(ErrorController.ErrorCode.FriendRequestAlreadySent);

            if (resultAction != null)
            {
                resultAction(GameDefines.CallResponse.HandledError);
            }
            return;
        }

        Action<bool> checkUsernameActionResult = delegate (bool result)
        {
            if (!result)
            {
                ErrorController.Instance.RaiseError(ErrorController.ErrorCode.FriendnameDoesNotExist);

                if (resultAction != null)
                {
                    resultAction(GameDefines.CallResponse.HandledError);
                }
                return;
            }

            FriendsServerQueryObject queryData = new FriendsServerQueryObject(AccountData.Instance.UserInfo.UniqueUserName, friendCode);
            AccountManager.CloudScriptResponseDelegate resultDelegate = delegate (Dictionary<string, string> data, bool csresult)
            {
                GameDefines.CallResponse response = GameDefines.CallResponse.Success;
                if (!csresult)
                {
                    response = GameDefines.CallResponse.HandledError;
                }
                if (resultAction != null)
                {
                    resultAction(response);
                }
            };

            AccountManager.Instance.RunCloudScript("CreateFriendRequest", queryData, resultDelegate);
        };

        // First check if the friend code exists.
        AccountManager.Instance.CheckUsernameExists(friendCode, checkUsernameActionResult);
    }

    /// <summary>
    /// Sends the local unique username and the friend code to the accept script and passes the
    /// result through; no local list changes here.
    /// </summary>
    public void AcceptFriendRequest(string friendCode, Action<bool> resultAction = null)
    {
        FriendsServerQueryObject queryData = new FriendsServerQueryObject(AccountData.Instance.UserInfo.UniqueUserName, friendCode);
        AccountManager.CloudScriptResponseDelegate resultDelegate = delegate (Dictionary<string, string> data, bool result)
        {
            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        AccountManager.Instance.RunCloudScript("AcceptFriendRequest", queryData, resultDelegate);
    }

    /// <summary>
    /// Same as AcceptFriendRequest but with the decline script; ReceivedRequestDeclined does the
    /// local removal.
    /// </summary>
    public void DeclineFriendRequest(string friendCode, Action<bool> resultAction = null)
    {
        FriendsServerQueryObject queryData = new FriendsServerQueryObject(AccountData.Instance.UserInfo.UniqueUserName, friendCode);
        AccountManager.CloudScriptResponseDelegate resultDelegate = delegate (Dictionary<string, string> data, bool result)
        {
            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        AccountManager.Instance.RunCloudScript("DeclineFriendRequest", queryData, resultDelegate);
    }

    /// <summary>
    /// Skips loading while the unique username is null or empty. Otherwise it loads the player's
    /// own group with no callback, so the lists change only through the shared group handlers
    /// subscribed in Awake.
    /// </summary>
    void initialLoginComplete()
    {
        if (AccountData.Instance.UserInfo.UniqueUserName == string.Empty || AccountData.Instance.UserInfo.UniqueUserName == string.Empty || AccountData.Instance.UserInfo.UniqueUserName == null)
        {
            return;
        }

        SharedGroupDataId = AccountData.Instance.UserInfo.UniqueUserName + kSharedGroupDataIdAppend;
        SharedGroupData.Instance.LoadSharedGroupData(SharedGroupDataId, true, null);
    }

    public void CheckFriendGroupData(string friendCode, Action<bool> resultAction = null)
    {
        // The id is built from the friend's code, not the local player's, so this loads another
        // player's request group.
        string sharedGroupDataId = friendCode + kSharedGroupDataIdAppend;

        SharedGroupData.Instance.LoadSharedGroupData(sharedGroupDataId, false, resultAction);
    }

    public void LoadFriendGroupData(string friendCode, Action<bool> resultAction = null)
    {
        string sharedGroupDataId = friendCode + kSharedGroupDataIdAppend;

        // Differs from CheckFriendGroupData only in the boolean passed to LoadSharedGroupData.
        SharedGroupData.Instance.LoadSharedGroupData(sharedGroupDataId, true, resultAction);
    }

    // this is not an abuse protection clear! this is in case someone actually removed this shared group
    public void ClearFriendGroupData(string friendCode, Action<bool> resultAction = null)
    {
        // Sends the same query as NukeFriendGroupData; the two differ only in the cloud script
        // name.
        FriendsServerQueryObject friendsQuery = new FriendsServerQueryObject(AccountData.Instance.UserInfo.UniqueUserName, friendCode);

        AccountManager.CloudScriptResponseDelegate resultDelegate = delegate (Dictionary<string, string> data, bool result)
        {
            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        AccountManager.Instance.RunCloudScript("ClearSharedGroupData", friendsQuery, resultDelegate);
    }

    // this is an abuse protection clear! this is in case someone is bots spamming the group with requests
    public void NukeFriendGroupData(string friendCode, Action<bool> resultAction = null)
    {
        FriendsServerQueryObject friendsQuery = new FriendsServerQueryObject(AccountData.Instance.UserInfo.UniqueUserName, friendCode);

        AccountManager.CloudScriptResponseDelegate resultDelegate = delegate (Dictionary<string, string> data, bool result)
        {
            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        AccountManager.Instance.RunCloudScript("NukeSharedGroupData", friendsQuery, resultDelegate);
    }
}
