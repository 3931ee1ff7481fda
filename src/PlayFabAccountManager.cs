/*
 * Keeps one persistent PlayFab client object that logs the player in, pulls account, inventory,
 * currency, title, catalog, news, friend, shared-group and leaderboard data, and sends user data,
 * purchases and links back. Most requests follow one shape: build a request and call
 * PlayFabClientAPI. A success callback usually calls ConfirmConnection, hands the result to a
 * local data singleton and invokes the optional Action<bool>. An error callback usually records
 * LastPlayFabError, passes it to CheckConnectionError and reports false. Logins and combined-info
 * refreshes feed ProcessPlayerCombinedParams, which spreads the payload across the Update* helpers
 * and raises the inventory and currency events. Update polls UserTitleData every four seconds and
 * uploads changes only while BusyList is empty, and the two retrying coroutines and
 * UpdateServerUserData hold BusyList entries while they run.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

//use this class to create an single instance of the playfab account manager. This class will handle all communications with the playfab server.
public class PlayFabAccountManager : MonoBehaviour
{
    #region unique playfab event delegates
    /// <summary>
    /// Callback signature for purchases: the catalog ids of the granted items and whether the call
    /// succeeded.
    /// </summary>
    public delegate void PurchaseItemResponse(List<string> itemIds, bool result);
    /// <summary>
    /// Callback of ConsumeItem: the consumed item's catalog id, a uses-remain flag and whether the
    /// server accepted the call; on failure the id is null and the flag 0.
    /// </summary>
    public delegate void ConsumeItemResponseDelegate(string itemId, int remainingUses, bool result);
    public delegate void UpdatedAccountInfo(UserAccountInfo accountInfo);
    public delegate void UpdateUsernamePasswordDelegate(string username);
    public delegate void UpdatedUserInventory(List<ItemInstance> aInventory);
    public delegate void UpdatedUserCurrency(Dictionary<string, int> accountCurrency);
    /// <summary>
    /// Events for screens that mirror server state; the methods that raise one test it for null
    /// first, so having no listener is allowed.
    /// </summary>
    public event UpdatedAccountInfo updatedAccountInfo;
    /// <summary>
    /// Raised by UpdateCurrentInventory and by a successful PurchaseItem, each time with the whole
    /// cached inventory list, not only the items that changed.
    /// </summary>
    public event UpdatedUserInventory updatedUserInventory;
    /// <summary>
    /// Raised by UpdateUserCurrency with the server's currency code to balance map, which replaces
    /// the cached one.
    /// </summary>
    public event UpdatedUserCurrency updatedUserCurrency;
    public event PurchaseItemResponse purchaseItemResponse;
    public event UpdateUsernamePasswordDelegate updateUsernamePasswordEvent;
    /// <summary>
    /// Raised by GetLatestCatalog after CatalogData has already been refreshed with the same list.
    /// </summary>
    public event Action<List<CatalogItem>> updatedLatestCatalog;
    /// <summary>
    /// Raised by RunCloudScriptAPI with the result dictionary as an object, the same dictionary
    /// serialized to JSON, and a log line naming the script.
    /// </summary>
    public event Action<object, string, string> runCloudScriptResponse;
    /// <summary>
    /// Callback of RunCloudScript: the script's top-level keys with their values as strings, null
    /// when the call failed, and a success flag.
    /// </summary>
    public delegate void RunCloudScriptResponseDelegate(Dictionary<string, string> receivedData, bool result);
    public delegate void PurchaseItemResponseDelegate(List<string> itemIds, bool result);
    #endregion unique playfab event delegates

    #region private variables
    /// <summary>
    /// Currency code sent with every priced PurchaseItem; a purchase with price zero sends no
    /// currency code.
    /// </summary>
    private string standardPurchaseVirtualCurrency;
    #endregion private variables

    #region public variables
    /// <summary>
    /// Assigned in the Inspector; Awake reads the title id, cloud script revision and both currency
    /// ids from it, so it must be set before this object wakes.
    /// </summary>
    public PlayfabGameCredentials GameCredentials;
    /// <summary>
    /// Copied from GameCredentials in Awake, written into PlayFabSettings.TitleId, and sent again
    /// in the email, PlayFab, Google and Game Center login requests.
    /// </summary>
    [HideInInspector]
    public string TitleId;
    /// <summary>
    /// Cloud script revision to pin; RunCloudScript pins a revision only when this is above zero.
    /// </summary>
    [HideInInspector]
    public int CloudScriptVersion;
    public string StandardPurchaseVirtualCurrency
    {
        get { return standardPurchaseVirtualCurrency; }
        set { standardPurchaseVirtualCurrency = value; }
    }
    /// <summary>
    /// Last account info taken from a login payload or from GetAccountInfo; UpdateAccountInfo also
    /// copies parts of it into AccountData.
    /// </summary>
    [HideInInspector]
    public UserAccountInfo accountInfo;
    /// <summary>
    /// Cached inventory: replaced whole by UpdateCurrentInventory, appended to by PurchaseItem and
    /// pruned by ConsumeItem; it stays null until the first inventory arrives.
    /// </summary>
    [HideInInspector]
    public List<ItemInstance> accountInventory;
    /// <summary>
    /// Currency balances keyed by currency code, replaced whole on each refresh rather than
    /// adjusted locally.
    /// </summary>
    public Dictionary<string, int> accountCurrency;
    public Dictionary<string, string> titleData;
    /// <summary>
    /// Set in Awake from GameCredentials; static so other code can read the currency ids without a
    /// reference to the instance.
    /// </summary>
    public static string GemsIdString;
    public static string TokensIdString;
    #endregion public variables

    #region public variables static
    /// <summary>
    /// Singleton reference claimed by the first instance whose Awake runs.
    /// </summary>
    public static PlayFabAccountManager Instance { get; private set; }
    /// <summary>
    /// Set to true by both login success paths once identity has been stored.
    /// </summary>
    public static bool IsLoggedIn { get; private set; }
    /// <summary>
    /// Copied from the device, email, Google or Game Center login result, so it is true only after
    /// a login that created a new account.
    /// </summary>
    public static bool NewlyCreated { get; private set; }
    /// <summary>
    /// Set by GetCloudScriptURL without any server call.
    /// </summary>
    public static bool HasCloudScriptURL { get; private set; }
    /// <summary>
    /// Becomes true the first time UpdateCurrentInventory runs, whether the inventory came from a
    /// login payload or from GetCurrentInventory.
    /// </summary>
    public static bool HasInitialInventory { get; private set; }

    //use these to determine if a purchase has been validated, or is even in the process.
    public enum ePurchaseResult
    {
        Pending,
        Success,
        Fail
    };
    /// <summary>
    /// Being the enum's first value, Pending is also what this reads before any purchase;
    /// PurchaseItem sets it to Pending and its callbacks move it to Success or Fail.
    /// </summary>
    public static ePurchaseResult PurchaseResult { get; private set; }
    /// <summary>
    /// Most recent error recorded by an error callback; a later success does not clear it, and the
    /// two public leaderboard error paths do not write it.
    /// </summary>
    public static PlayFabError LastPlayFabError { get; private set; }
    #endregion public variables static

    #region private methods

    /// <summary>
    /// Replaced with the session ticket by LoginSuccessCallback and keeps its initial value until
    /// then.
    /// </summary>
    [HideInInspector]
    public string SessionTicket = "none";
    /// <summary>
    /// PlayFab id of the logged-in player, set by both login success paths and passed to
    /// AccountData.
    /// </summary>
    public string playFabId{ get; private set;}
    /// <summary>
    /// Callback of the login in flight; LoginSuccessCallback and LoginErrorCallback invoke it once
    /// and then clear it, so a second login started before the first answers replaces the first
    /// caller's callback.
    /// </summary>
    private Action<bool> loginResultAction;

    /// <summary>
    /// Holds one entry per running operation; duplicates are allowed, and each RemoveFromBusy call
    /// drops only the first matching entry.
    /// </summary>
    private List<string> BusyList = new List<string>(); //tells if we are currently busy doing something.  We'll prevent certain actions unless busy is clear.

    /// <summary>
    /// Seconds left before Update looks at UserTitleData again; it starts at zero, so the first
    /// frame that sees changed data checks at once.
    /// </summary>
    private float
        CheckWait = 0;

    /// <summary>
    /// Keeps the first instance, and any later copy destroys its own GameObject and returns before
    /// reading credentials, so only the survivor configures PlayFab and persists across scene
    /// loads.
    /// </summary>
    private void Awake()
    {
        if (PlayFabAccountManager.Instance == null)
        {
            PlayFabAccountManager.Instance = this;
        }
        else if (PlayFabAccountManager.Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        // PlayFabSettings.TitleId is set here because PlayFabClientAPI calls use it, so it has to
        // be in place before the first request is sent.
        TitleId = GameCredentials.UseTitleId;
        CloudScriptVersion = GameCredentials.UseCloudScriptVersion;
        GemsIdString = GameCredentials.UseGemsId;
        TokensIdString = GameCredentials.UseTokensId;
        PlayFabSettings.TitleId = TitleId;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Throttles uploads of changed user data: CheckWait counts down every frame, and once it is
    /// negative while UserTitleData reports changes, an upload is tried and the timer is reset.
    /// </summary>
    private void Update()
    {
        CheckWait -=Time.deltaTime;
        if ((UserTitleData.Instance.dataChanged)&& (CheckWait < 0))
            {
            // Skips the upload while anything is busy but still resets the timer. For example,
            // while BusyList holds RunCloudScript the change waits until that entry is removed and
            // the next four-second check comes round.
            if (BusyList.Count == 0)
            {
                Dictionary<string, string> UpdateData = UserTitleData.Instance.GetChangedDataForServer();
                List<string> RemoveKeys = UserTitleData.Instance.GetRemovedKeys();
                // Calls the server only when there is something to write or delete; either list
                // may be null or empty.
                if (((UpdateData != null)&&(UpdateData.Count>0)) || ((RemoveKeys != null) && (RemoveKeys.Count > 0)))
                {
                    // Always uploads with Public permission; UpdateServerUserData adds its own
                    // BusyList entry, so no second upload starts from here until the first one
                    // answers.
                    UpdateServerUserData(UpdateData,RemoveKeys,"Public");
                }
            }
            CheckWait = 4;//check again in 4 seconds
        }
    }


    /// <summary>
    /// Marks an operation as running; Update does not upload user data while the list holds any
    /// entry.
    /// </summary>
    public void AddToBusy(string entry)
    {
        BusyList.Add(entry);
    }

    /// <summary>
    /// Removes one matching entry; an entry not in the list is only logged, so a remove with no
    /// matching add does not throw.
    /// </summary>
    public void RemoveFromBusy(string entry)
    {
        if (!BusyList.Contains(entry))
        {
            UnityEngine.Debug.LogError("Entry was not found in BusyList: " + entry);
        }
        else
        {
            BusyList.Remove(entry);
        }
    }
    #endregion private methods

    #region utility methods

    /// <summary>
    /// Tells ConnectionManager and AccountManager that a server call succeeded; most success
    /// callbacks call this before using the result.
    /// </summary>
    private void ConfirmConnection()
    {
        ConnectionManager.Instance.ConnectionConfirmed();
        AccountManager.Instance.ConnectionConfirmed();
    }

    //This calls return true if there's an error, letting the caller know to abort.
    public bool CheckConnectionError(PlayFabError error, string callString = "None")
    {
        //Error 1074 - Not authenticated
        if (error.Error == PlayFabErrorCode.NotAuthenticated)
        {
            //The client can not make a server API call without a valid entity token
            AccountLoginController.Instance.RefreshAuthentication();
            // The callers in this class ignore the return value and report failure through their
            // own callbacks.
            return true;
        }

        //Error 1123 - No connection... surrey openssl : no such host is known
        if (error.Error == PlayFabErrorCode.ServiceUnavailable)
        {
            // Reports the outage to ConnectionManager and returns true; any other error code
            // returns false with no side effect.
            ConnectionManager.Instance.ConnectionError();
            UnityEngine.Debug.Log(".!.!.!.! No connection error: " + callString);
            return true;
        }
        return false;
    }

    //Get the login parameters desired
    private GetPlayerCombinedInfoRequestParams GetPlayerInfoLoginParams()
    {
        // Asks for every section ProcessPlayerCombinedParams can apply: title data, account info,
        // user data, read-only data, inventory, currency and statistics, so one login round trip
        // fills all local caches.
        GetPlayerCombinedInfoRequestParams p = new GetPlayerCombinedInfoRequestParams();
        p.GetUserReadOnlyData = true;
        p.GetUserInventory = true;
        p.GetUserVirtualCurrency = true;
        p.GetUserData = true;
        p.GetUserReadOnlyData = true;
        p.GetTitleData = true;
        p.GetPlayerStatistics = true;
        p.GetUserAccountInfo = true;
        return (p);
    }

    //This is one or both of the two ways to process playerinfo from playfab
    //These two simple processes operate separately, but use the same underlying API
    private void ProcessPlayerCombinedParams(GetPlayerCombinedInfoResultPayload infoResult)
    {
        //Real TitleData is always available
        if (infoResult.TitleData != null)
        {
            // Applied before the version gate below, so TitleData and AccountManager still get the
            // title data when the rest of the payload is skipped.
            UpdateTitleData(infoResult.TitleData);
        }

        //These results are for normal game data, if we didn't pass the critical data check, then skip it.
        //At this point, only title data has been read from the playfab server.
        if (!AccountData.Instance.HasLatestCriticalVersion)
        {
            // Everything below is dropped rather than deferred while AccountData lacks the latest
            // critical version; a later refresh has to fetch it again.
            return;
        }

        // Each section is applied only when present, so a payload from a partial request such as
        // UpdateCombinedInfo refreshes just the caches it asked for.
        if (infoResult.AccountInfo != null)
        {
            UpdateAccountInfo(infoResult.AccountInfo);

        }
            if (infoResult.UserData != null)
        {
        UpdateUserData(infoResult.UserData);
        }
        if (infoResult.UserReadOnlyData != null)
        {
        UpdateUserReadOnlyData(infoResult.UserReadOnlyData);
            }
        if (infoResult.UserInventory != null)
        {
        UpdateCurrentInventory(infoResult.UserInventory);
        }
        if (infoResult.UserVirtualCurrency != null)
        {
            UpdateUserCurrency(infoResult.UserVirtualCurrency);
        }
        if (infoResult.PlayerStatistics != null)
        {
            UpdatePlayerStatistics(infoResult.PlayerStatistics);
        }

    }

    #endregion utility methods

    #region login methods
    //asynchronous login callback
    private void LoginSuccessCallback(LoginResult result)
    {
        // Identity is stored before ProcessPlayerCombinedParams runs and before the caller hears
        // of success, so both see playFabId and IsLoggedIn already set.
        SessionTicket = result.SessionTicket;
        playFabId = result.PlayFabId;
        ConfirmConnection();
        AccountData.Instance.UpdateAccountId(playFabId);
        IsLoggedIn = true;
        NewlyCreated = result.NewlyCreated;
        // Fills the local caches from the sections requested by GetPlayerInfoLoginParams, subject
        // to the critical version gate.
        ProcessPlayerCombinedParams(result.InfoResultPayload);

        if (loginResultAction != null)
        {
            loginResultAction(true);
        }
        // Cleared after use so a later callback cannot run the same caller's callback twice.
        loginResultAction = null;
    }

    //asynchronous login callback
    private void LoginErrorCallback(PlayFabError error)
    {
        Debug.Log("LoginErrorCallback");
        // Records and classifies the error before the pending caller is told of the failure.
        LastPlayFabError = error;
        CheckConnectionError(error, "None");
        if (loginResultAction != null)
        {
            loginResultAction(false);
        }
        loginResultAction = null;
    }

    //This is the big login, the most ambitious
    public void LoginWithDevice(string deviceIDentifier, Action<bool> resultAction = null)
    {
        // Logs in through the Android device id call with CreateAccount set, so an id the title
        // has not seen creates a new account and NewlyCreated comes back true.
        UnityEngine.Debug.Log("Logging in with: " + deviceIDentifier + ", for title: " + TitleId);
        loginResultAction = resultAction;
        PlayFabClientAPI.LoginWithAndroidDeviceID(
        new LoginWithAndroidDeviceIDRequest
        {
            AndroidDeviceId = deviceIDentifier,

            OS = SystemInfo.operatingSystem,
            AndroidDevice = SystemInfo.deviceModel,
            InfoRequestParameters = GetPlayerInfoLoginParams(), 
            CreateAccount = true
        },
        LoginSuccessCallback, LoginErrorCallback, null);
    }

    //device login with this device's id, then the catalog
    public void Login()
    {
        // Chains the catalog fetch only after a successful login; a failed login fetches nothing
        // and Login itself reports nothing to its caller.
        LoginWithDevice(SystemInfo.deviceUniqueIdentifier, (result) => { if (result) GetLatestCatalog(); });
    }

    //for the temporary login
    public void LoginWithEmail(string email, string password, Action<bool> resultAction = null)
    {
        // Shares LoginSuccessCallback and LoginErrorCallback with the device login, so the same
        // caches and flags are filled.
        UnityEngine.Debug.Log("Starting LoginWithEmail Process for Title " + TitleId);
        loginResultAction = resultAction;

        PlayFabClientAPI.LoginWithEmailAddress(
        new LoginWithEmailAddressRequest
        {
            TitleId = TitleId,
            Email = email,
            Password = password,
            InfoRequestParameters = GetPlayerInfoLoginParams()
        },
    LoginSuccessCallback, LoginErrorCallback, null);
    }

    //A valid username and password login.
    public void LoginWithPlayFab(string username, string password, Action<bool> resultAction = null)
    {
        // Requests no combined info and handles its own callbacks, so SessionTicket, NewlyCreated
        // and the local caches stay as they were; a caller needing data afterwards has to refresh
        // it, for example with UpdateCombinedInfo.
        UnityEngine.Debug.Log("Starting LoginWithPlayFab Process for Title " + TitleId);
        loginResultAction = resultAction;

        PlayFabClientAPI.LoginWithPlayFab(
        new LoginWithPlayFabRequest
        {
            TitleId = TitleId,
            Username = username,
            Password = password
        },
        (result) => {
            ConfirmConnection();
            playFabId = result.PlayFabId;
            AccountData.Instance.UpdateAccountId(playFabId);
            IsLoggedIn = true;
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onLoginWithPlayFab : " + error.ErrorMessage);
            if (resultAction!=null)
            {
                resultAction(false);
            }
        }, null);
    }

    public void LoginWithGoogleAccount(string token, Action<bool> resultAction = null)
    {
        // Same flow as LoginWithEmail, with a Google access token as the credential.
        UnityEngine.Debug.Log("Starting LoginWithGoogleAccount Process for Title " + TitleId);
        loginResultAction = resultAction;

        PlayFabClientAPI.LoginWithGoogleAccount(
            new LoginWithGoogleAccountRequest
            {
                TitleId = TitleId,
                AccessToken = token,
                InfoRequestParameters = GetPlayerInfoLoginParams()
            },
            LoginSuccessCallback, LoginErrorCallback, null);
    }

    public void LoginWithGameCenter(string playerId, Action<bool> resultAction = null)
    {
        // Same flow as LoginWithEmail, with the Game Center player id as the credential.
        UnityEngine.Debug.Log("Starting LoginWithGameCenter Process for Title " + TitleId);
        loginResultAction = resultAction;
        PlayFabClientAPI.LoginWithGameCenter(
            new LoginWithGameCenterRequest
            {
                TitleId = TitleId,
                PlayerId = playerId,
                InfoRequestParameters = GetPlayerInfoLoginParams()
            },
            LoginSuccessCallback, LoginErrorCallback, null);
    }
    #endregion login methods

#region Playfab Post methods and related functions

//This is used to send login info
    public void AddUserTitleUsernamePassword(string email, string username, string password, Action<bool> resultAction = null)
    {
        // Adds a username, email and password to the logged-in account; on success
        // updateUsernamePasswordEvent receives the username from the server's result, before the
        // caller's callback runs.
        PlayFabClientAPI.AddUsernamePassword(
        new AddUsernamePasswordRequest
        {
            Email = email,
            Username = username,
            Password = password
        },
        (result) => {
            if (updateUsernamePasswordEvent != null)
            {
                updateUsernamePasswordEvent(result.Username);
            }

            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            // This error path also passes the error to ErrorController, while the two link methods
            // below only log it.
            ErrorController.Instance.ProcessPlayfabError(error);
            UnityEngine.Debug.Log("onAddUserTitleUsernamePasswordError: " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }

    public void AddGoogleAccount(string token, Action<bool> resultAction = null)
    {
        // Links a Google token to the logged-in account; no local state changes on success.
        PlayFabClientAPI.LinkGoogleAccount(
        new LinkGoogleAccountRequest
        {
            AccessToken = token
        },
        (result) => {
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) =>
        {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onAddUserTitleUsernamePasswordError: " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }

    public void AddGameCenterAccount(string gameCenterID, Action<bool> resultAction = null)
    {
        // Links a Game Center id to the logged-in account; as with the Google link, only the
        // caller's callback reports the result.
        PlayFabClientAPI.LinkGameCenterAccount(
            new LinkGameCenterAccountRequest
            {
                GameCenterId = gameCenterID
            },
            (result) => {
                if (resultAction != null)
                {
                    resultAction(true);
                }
            }, (error) =>
            {
                LastPlayFabError = error;
                CheckConnectionError(error, "None");
                UnityEngine.Debug.Log("onAddUserTitleUsernamePasswordError: " + error.ErrorMessage);
                if (resultAction != null)
                {
                    resultAction(false);
                }
            }, null);
    }

    //No real effect, this just returns positive points for all current PlayFab counters
    //This is just maintenance and verification.  Rarely sent to server.
    public void PostGameUpdate()
    {
        // Requests the same sections as a login except inventory and title data; the result goes
        // through ProcessPlayerCombinedParams, so it is still subject to the critical version
        // gate.
        GetPlayerCombinedInfoRequestParams InfoRequestParams = new GetPlayerCombinedInfoRequestParams();
        InfoRequestParams.GetUserData = true;
        InfoRequestParams.GetUserReadOnlyData = true;
        InfoRequestParams.GetUserVirtualCurrency = true;
        InfoRequestParams.GetPlayerStatistics = true;
        InfoRequestParams.GetUserAccountInfo = true;

        PlayFabClientAPI.GetPlayerCombinedInfo(
                new GetPlayerCombinedInfoRequest {
                    InfoRequestParameters = InfoRequestParams
                },
                (result) =>
                {
                    ConfirmConnection();
                    ProcessPlayerCombinedParams(result.InfoResultPayload);
                }
                , (error) => {
                    LastPlayFabError = error;
                    CheckConnectionError(error, "None");
                    ErrorController.Instance.ProcessPlayfabError(error);
                }, null);
    }

    //This tells us whether we have a working copy of the cloudscript URL.  CloudScript v2 doesn't need this function.
    public void GetCloudScriptURL(Action<bool> resultAction = null)
    {
        // Sets the flag and answers true immediately without contacting the server.
        HasCloudScriptURL = true;
        if (resultAction!=null)
        {
            resultAction(true);
        }
    }

    //This is a C# wrapper for the input and output from C# code
    public void RunCloudScript(string scriptName, object param, RunCloudScriptResponseDelegate response)
    {
        Debug.Log("RunCloudScript : " + scriptName);
        // Builds the request once; ExecuteCloudScriptCoroutine resends this same object on each
        // retry.
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
        request.FunctionName = scriptName;
        request.FunctionParameter = param;
        request.GeneratePlayStreamEvent = true;
        // A positive CloudScriptVersion pins that revision, so a value of 7 sends Specific with
        // revision 7, while zero or below leaves RevisionSelection unset.
        if (CloudScriptVersion>0)
        {
            request.RevisionSelection = CloudScriptRevisionOption.Specific;
            request.SpecificRevision = CloudScriptVersion;
        }

        // Runs through a coroutine so that database and internal server errors are resent before
        // the response is called.
        StartCoroutine(ExecuteCloudScriptCoroutine(request, response));
    }

    //RunCloudScript that answers through runCloudScriptResponse: the results, them as JSON, and a line for the log
    public void RunCloudScriptAPI(string scriptName, object param)
    {
        RunCloudScript(scriptName, param, (receivedData, result) =>
        {
            // With no subscriber to runCloudScriptResponse the result is dropped; the last
            // argument reads, for example, "AwardCoins failed" for a failed call to a script named
            // AwardCoins.
            if (runCloudScriptResponse != null)
                runCloudScriptResponse(receivedData, JsonWrapper.SerializeObject(receivedData), scriptName + (result ? " succeeded" : " failed"));
        });
    }

    /// <summary>
    /// Polls once per frame until a callback sets finished, resending the request whenever the
    /// error callback asks for a retry; the response runs only after the loop ends.
    /// </summary>
    private IEnumerator ExecuteCloudScriptCoroutine(ExecuteCloudScriptRequest request, RunCloudScriptResponseDelegate response)
    {
        bool finished = false;
        bool returnValue = false;
        Dictionary<string, string> returnData = null;
        // Starts true so that the first loop pass sends the request.
        bool callServer = true;

        // Held for the whole coroutine, retries included, so Update postpones user-data uploads
        // until the script has answered.
        AddToBusy("RunCloudScript");
        Action<ExecuteCloudScriptResult> successCallback = new Action<ExecuteCloudScriptResult>((result) =>
        {
            ConfirmConnection();
            // A script that reports an error still counts as finished: it is reported as a failure
            // and not retried.
            finished = true;

            if (result.Error != null)
            {
                Debug.Log("RunCloudScript error : " + request.FunctionName);
                Debug.Log(result.Error.Error);
                Debug.Log(result.Error.Message);
                Debug.Log(result.Error.StackTrace);
                Debug.LogError("Cloudscript Error");
                ErrorController.Instance.RaiseServerScriptExecutionError(request.FunctionName);
                returnValue = false;
            }
            else //We executed a successful cloud script, the keys and values it passes is unique for each server-side routine.
            {
                // The cast expects the script to return a JSON object; each top-level value is
                // stringified with ToString, so a result {"coins":5} yields returnData["coins"] =
                // "5".
                PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
                returnData = new Dictionary<string, string>();
                foreach (var pair in jsonResult)
                {
                    returnData.Add(pair.Key, pair.Value.ToString());
                }
                returnValue = true;
            }
        });
        Action<PlayFabError> errorCallback = new Action<PlayFabError>((error) =>
        {
            // These two error codes only request a resend, which the loop sends on the next frame
            // using the same request.
            if (error.Error == PlayFabErrorCode.UnableToConnectToDatabase || error.Error == PlayFabErrorCode.InternalServerError)
            {
                callServer = true;
            }
            else
            {
                // Any other error ends the coroutine with returnValue false and returnData still
                // null.
                LastPlayFabError = error;
                CheckConnectionError(error, "RuncloudScript: " + request.FunctionName);
                ErrorController.Instance.ProcessPlayfabError(error);
                Debug.Log("RunCloudScript error : " + request.FunctionName + " : " + error.ErrorMessage);
                finished = true;
                returnValue = false;
            }
        });

        while (!finished)
        {
            if (callServer)
            {
                // callServer is cleared right after sending, so each attempt sends one request and
                // the loop does not resend every frame while it waits.
                PlayFabClientAPI.ExecuteCloudScript(request, successCallback, errorCallback);
                callServer = false;
        }
            yield return null;
        }

        // The busy entry is removed before the response runs, so code in the response already sees
        // BusyList without it.
        RemoveFromBusy("RunCloudScript");
        if (response != null)
        {
            response(returnData, returnValue);
        }
    }

    //Pull current playfab data from the server
    //Use this for refreshing screens, especially if other players are about to interact with the player account to
    //refresh internal values in the account manager.
    private IEnumerator GetPlayerCombinedInfoCoroutine(GetPlayerCombinedInfoRequest infoRequest, Action<bool> resultAction)
    {
        // Same retry loop as ExecuteCloudScriptCoroutine, applied to a combined-info request built
        // by UpdateCombinedInfo.
        bool finished = false;
        bool returnValue = false;
        bool callServer = true;

        // Held until the refresh finishes, retries included, so Update does not upload user data
        // while caches are being replaced.
        AddToBusy("UpdateCombinedInfo");
        Action<GetPlayerCombinedInfoResult> successCallback = new Action<GetPlayerCombinedInfoResult>((result) =>
        {
            ConfirmConnection();
            // The payload is applied before finished is set, so resultAction runs after the caches
            // are updated.
            ProcessPlayerCombinedParams(result.InfoResultPayload);
            finished = true;
            returnValue = true;
        });
        Action<PlayFabError> errorCallback = new Action<PlayFabError>((error) =>
        {
            if (error.Error == PlayFabErrorCode.UnableToConnectToDatabase || error.Error == PlayFabErrorCode.InternalServerError)
            {
                callServer = true;
            }
            else
            {
                LastPlayFabError = error;
                CheckConnectionError(error, "None");
                ErrorController.Instance.ProcessPlayfabError(error);
                finished = true;
                returnValue = false;
            }
        });

        while (!finished)
        {
            if (callServer)
            {
                PlayFabClientAPI.GetPlayerCombinedInfo(infoRequest, successCallback, errorCallback);
                callServer = false;
            }
            yield return null;
        }
        RemoveFromBusy("UpdateCombinedInfo");

        if (resultAction != null)
            resultAction(returnValue);

    }

    public void UpdateCombinedInfo(List<AccountManager.eAccountDataPayload> data,Action<bool> resultAction = null)
    {
        // Turns each requested payload kind into a request flag; a repeated kind sets the same
        // flag again, and kinds not in the list leave their sections unrequested.
        GetPlayerCombinedInfoRequestParams infoRequestParams = new GetPlayerCombinedInfoRequestParams();
        foreach(AccountManager.eAccountDataPayload item in data)
        {
            if (item == AccountManager.eAccountDataPayload.PlayerStatistics)
                { infoRequestParams.GetPlayerStatistics = true; }

            if (item == AccountManager.eAccountDataPayload.UserAccountInfo) //get all of the playfab account data
            {
                infoRequestParams.GetUserAccountInfo = true; }
            if (item == AccountManager.eAccountDataPayload.UserData) //get only the drone and skin configurations we've selected
                { infoRequestParams.GetUserData = true; }
            if (item == AccountManager.eAccountDataPayload.UserReadOnlyData)
                { infoRequestParams.GetUserReadOnlyData = true; }

            if (item == AccountManager.eAccountDataPayload.UserInventory)
                { infoRequestParams.GetUserInventory= true; }

            if (item == AccountManager.eAccountDataPayload.UserVirtualCurrency) //The currency we use for purchases (Skins and drones) ... maybe celeb bot
                { infoRequestParams.GetUserVirtualCurrency = true; }
            if (item == AccountManager.eAccountDataPayload.TitleData) //get all title data, for drones, skins, leaderboards, misc. not much of this used.
                { infoRequestParams.GetTitleData = true; }
            if (item == AccountManager.eAccountDataPayload.PlayerStatistics)
                { infoRequestParams.GetPlayerStatistics = true; }

        }
        GetPlayerCombinedInfoRequest infoRequest = new GetPlayerCombinedInfoRequest();
        infoRequest.InfoRequestParameters = infoRequestParams;

        // Goes through the retrying coroutine, so this refresh also marks BusyList while it runs.
        StartCoroutine(GetPlayerCombinedInfoCoroutine(infoRequest, resultAction));
    }

    /// <summary>
    /// Copies selected account fields into AccountData; TitleInfo and PrivateInfo are dereferenced
    /// without checks, so both must be present in the result.
    /// </summary>
    private void UpdateAccountInfo(UserAccountInfo resultAccountInfo)
    {
        accountInfo = resultAccountInfo;
        // isBanned is nullable, so comparing with true turns a missing value into not banned.
        AccountData.Instance.UpdatedBannedState(accountInfo.TitleInfo.isBanned == true);
        AccountData.Instance.UpdateLoginUsername(accountInfo.Username);
        AccountData.Instance.UpdateLoginEmail(accountInfo.PrivateInfo.Email);
        AccountData.Instance.UpdateServerDisplayName(accountInfo.TitleInfo.DisplayName);
        AccountData.Instance.Created = accountInfo.Created;
    }

    public void GetAccountInfo(Action<bool> resultAction = null)
    {
        // Refreshes account info on its own; unlike the combined-info path it is not held back by
        // the critical version gate.
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(),
            (result) =>
            {
                ConfirmConnection();
                UpdateAccountInfo(result.AccountInfo);
                if (resultAction != null)
                {
                    resultAction(true);
                }
            }, (error) => {
                LastPlayFabError = error;
                CheckConnectionError(error, "None");
                ErrorController.Instance.ProcessPlayfabError(LastPlayFabError);
                UnityEngine.Debug.Log("onGetAccountInfoError : " + error.ErrorMessage);
                if (resultAction != null)
                {
                    resultAction(false);
                }
            }, null);
    }

    #endregion

    #region User Account Title Data


    /// <summary>
    /// Keeps only each record's string value and passes the whole set to UserTitleData; other
    /// record fields are dropped.
    /// </summary>
    private void UpdateUserData(Dictionary<string, UserDataRecord> data)
    {
        Dictionary<string, string> extractedData = new Dictionary<string, string>();
        foreach (string dataKey in data.Keys)
        {
            extractedData.Add(dataKey, data[dataKey].Value);
        }
        UserTitleData.Instance.ServerUpdateUserData(extractedData);
    }

    /// <summary>
    /// Same handling for read-only data, delivered to UserReadOnlyTitleData instead.
    /// </summary>
    private void UpdateUserReadOnlyData(Dictionary<string, UserDataRecord> data)
    {
        Dictionary<string, string> extractedData = new Dictionary<string, string>();
        foreach (string dataKey in data.Keys)
        {
            extractedData.Add(dataKey, data[dataKey].Value);
        }
        UserReadOnlyTitleData.Instance.ServerUpdateUserReadOnlyData(extractedData);
    }

    public void GetUserData( Action<bool> resultAction = null)
    {
        UnityEngine.Debug.Log("GetUserData");
        // A default request fetches the logged-in player's own user data, which goes through
        // UpdateUserData.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(),
        (result) =>
        {
            ConfirmConnection();
            UpdateUserData(result.Data);
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            ErrorController.Instance.ProcessPlayfabError(error);
            UnityEngine.Debug.Log("onGetUserDataError: " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }

        }, null);
    }

    /// <summary>
    /// Reads another player's user data through a combined-info request with PlayFabId set, and
    /// stores it in ClientUserData under that id instead of the player's own caches.
    /// </summary>
    public void GetOtherUserData(string userPlayfabId, Action<bool> resultAction = null)
    {
        GetPlayerCombinedInfoRequestParams infoRequestParams = new GetPlayerCombinedInfoRequestParams();
        infoRequestParams.GetUserData = true;

        GetPlayerCombinedInfoRequest infoRequest = new GetPlayerCombinedInfoRequest();
        infoRequest.PlayFabId = userPlayfabId;
        infoRequest.InfoRequestParameters = infoRequestParams;

        PlayFabClientAPI.GetPlayerCombinedInfo(infoRequest,
        (result) =>
        {
            ConfirmConnection();
            Dictionary<string, string> extractedData = new Dictionary<string, string>();
            Dictionary<string, UserDataRecord> inResult = result.InfoResultPayload.UserData;
            // A player with no user data still gives an empty dictionary, so ClientUserData is
            // updated for that id either way.
            if (inResult != null)
            {
                foreach (var dataKey in inResult.Keys)
                {
                    UserDataRecord userRecord = inResult[dataKey];
                    extractedData.Add(dataKey, userRecord.Value);
                }
            }
            ClientUserData.Instance.UpdateClientUserData(userPlayfabId, extractedData);
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onGetOtherUserDataError: " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }

        }, null);
    }
    //ReadOnly data is truly read only, the player cannot change it, but cloudscript can override, and it has broader
    //general availability.
    public void GetUserReadOnlyData(Action<bool> resultAction = null)
    {
        // The read-only call takes the same GetUserDataRequest type as GetUserData.
        PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest(),
        (result) =>
        {
            ConfirmConnection();
            UpdateUserReadOnlyData(result.Data);
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            ErrorController.Instance.ProcessPlayfabError(LastPlayFabError);
            UnityEngine.Debug.Log("onGetUserReadonlyDataError: " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }

    public void UpdateServerUserData(Dictionary<string, string> updatedUserData, List<string> removeKeys, string permission, Action<bool> resultAction = null)
    {
        // Marked busy until either callback runs, which stops Update from starting another upload
        // in the meantime.
        AddToBusy("UpdateServerUserData");
        // Any permission string other than exactly "Public", including "public" in lower case,
        // writes the keys as Private.
        PlayFabClientAPI.UpdateUserData(
        new UpdateUserDataRequest
        {
            Data = updatedUserData,
            Permission = (permission.Equals("Public")) ? UserDataPermission.Public : UserDataPermission.Private,
            KeysToRemove = removeKeys
        },
        (result) =>
        {
            RemoveFromBusy("UpdateServerUserData");
            ConfirmConnection();
            Debug.Log("onUpdateUserDataSuccess");
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            RemoveFromBusy("UpdateServerUserData");
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            ErrorController.Instance.ProcessPlayfabError(error);
            Debug.Log("onUpdateUserDataError : " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }
#endregion

#region IAP and Validation
    public void ValidateStorePurchase(PurchaseVerifyData data, Action<bool> resultAction = null)
    {
        // Every validation goes to Google Play validation, whatever the platform.
        ValidateGoogleStorePurchase(data, resultAction);
    }

    public void RestoreStorePurchase(PurchaseVerifyData data, Action<bool> resultAction = null)
    {
        
            // Does not use data; it reports success after a short wait, so the caller's callback
            // runs on a later frame rather than during this call.
            StartCoroutine(RestoreCoroutine(resultAction));
    }

    private IEnumerator RestoreCoroutine(Action<bool> resultAction)
    {
        yield return new WaitForSeconds(0.05f);
        if (resultAction != null)
        {
            resultAction(true);
        }
    }

    public void RestoreIOSStorePurchase(PurchaseVerifyData data, Action<bool> resultAction = null)
    {
        DebugLogger.Log("RestoreIOSStorePurchase: ");
        // Sends data.originalJson as the receipt to the iOS restore call; its error path records
        // the error but does not call CheckConnectionError.
        PlayFabClientAPI.RestoreIOSPurchases(
            new RestoreIOSPurchasesRequest
            {
                ReceiptData = data.originalJson
            },
        (result) =>
        {
            ConfirmConnection();
            if (resultAction != null)
            {
                resultAction(true);
            }
            UnityEngine.Debug.Log("onRestoreIOSStorePurchase Success");
            DebugLogger.Log("onRestoreIOSStorePurchase Success");
        }, (error) => {
            LastPlayFabError = error;
            UnityEngine.Debug.Log("RestoreIOSStorePurchase : " + error.ErrorMessage);
            UnityEngine.Debug.Log("* " + error);
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }

    //This is just for documentation
    public void ValidateIOSStorePurchase(PurchaseVerifyData data, Action<bool> resultAction = null)
    {
        // Answers failure at once without contacting the server.
        UnityEngine.Debug.Log("Need to do IOS purchase validation");
        if (resultAction != null)
        {
            resultAction(false);
        }
    }

    //This makes sure that the platform managed the purchase correctly and share's the criteria with the playfab
    //back end (while cloud script 1.0 remains active, after that the backend is able to self confirm.
    public void ValidateGoogleStorePurchase(PurchaseVerifyData data, Action<bool> resultAction = null)
    {
        //Ok, right now we are Sending the whole receipt json to playfab to validate the
        //purchase for us.
        
        
        PlayFabClientAPI.ValidateGooglePlayPurchase(
            new ValidateGooglePlayPurchaseRequest
            {
                ReceiptJson = data.originalJson,
                Signature = data.signature
            },
        (result) =>
        {
            ConfirmConnection();
            if (resultAction != null)
            {
                resultAction(true);
            }
            UnityEngine.Debug.Log("onValidateGooglePlayPurchase Success");
        }, (error) => {
            LastPlayFabError = error;
            UnityEngine.Debug.Log("onValidateGooglePlayPurchaseError : " + error.ErrorMessage);
            UnityEngine.Debug.Log("* " + error);
            // A service outage is passed to ErrorController here and then still reaches the
            // failure branch below.
            if (error.Error == PlayFabErrorCode.ServiceUnavailable)
            {
                ErrorController.Instance.RaiseValidatePurchaseServiceUnavailable();
            }
            // A receipt the service has already accepted counts as success, so validating a
            // purchase that was already granted does not report failure to the caller.
            if (error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
            {
                if (resultAction != null)
                {
                    resultAction(true);
                }
            }
            else 
            {
                if (resultAction != null)
                {
                    resultAction(false);
                }
            }
        }, null);
    }
#endregion

#region store catalog
    public void GetLatestCatalog(Action<bool> resultAction = null)
    {
        // CatalogData is updated before updatedLatestCatalog is raised, so listeners can read
        // either the event argument or CatalogData.
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(),
        (result) =>
        {
            ConfirmConnection();
            CatalogData.Instance.ServerUpdateCatalogData(result.Catalog);
            if (updatedLatestCatalog != null)
            {
                updatedLatestCatalog(result.Catalog);
            }
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            ErrorController.Instance.ProcessPlayfabError(LastPlayFabError);
            UnityEngine.Debug.Log("onGetCatalogItemsError : " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }
#endregion

#region title news
    //pulling the latest title news event
    public void GetTitleNewsData(Action<bool> resultAction)
    {
        PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest(),
        (result) => {
            ConfirmConnection();
            // Each item is passed to TitleNewsData without clearing it first, so calling this
            // again passes the same items to AddNewsItem again.
            foreach (TitleNewsItem item in result.News)
            {
                TitleNewsData.Instance.AddNewsItem(item);
            }
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            ErrorController.Instance.ProcessPlayfabError(LastPlayFabError);
            UnityEngine.Debug.Log("onGetTitleNewsData : " + error.ErrorMessage);
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }
#endregion

#region playfab coin inventory
    private void UpdateCurrentInventory(List<ItemInstance> Inventory)
    {
        // Replaces the cached list with the server's list instead of merging, so earlier local
        // additions are discarded.
        accountInventory = Inventory;
        HasInitialInventory = true;
        if (updatedUserInventory != null)
        {
            updatedUserInventory(accountInventory);
        }
    }

    private void UpdateUserCurrency(Dictionary<string, int> VirtualCurrency)
    {
        accountCurrency = VirtualCurrency;
        if (updatedUserCurrency != null)
        {
            updatedUserCurrency(accountCurrency);
        }
    }

    public void GetCurrentCurrency(Action<bool> resultAction = null)
    {
        // Uses the inventory call but applies only the currency part; accountInventory is left as
        // it is.
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
        (result) =>
        {
            ConfirmConnection();
            UpdateUserCurrency(result.VirtualCurrency);
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onGetCurrentCurrencyError");
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }

    public void AddPlayerCurrency(string currency, int amount)
    {
        // On success re-reads balances with GetCurrentCurrency instead of adding the amount
        // locally; the caller gets no callback either way.
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = currency, Amount = amount },
        (result) => { ConfirmConnection(); GetCurrentCurrency(); },
        (error) => { LastPlayFabError = error; CheckConnectionError(error, "None"); });
    }

    public void GetCurrentInventory(Action<bool> resultAction = null)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
        (result) =>
        {
            ConfirmConnection();
            // Inventory and currency are both updated from the same response.
            UpdateCurrentInventory(result.Inventory);
            UpdateUserCurrency(result.VirtualCurrency);
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onGetUserInventoryError");
            if (resultAction != null)
            {
                resultAction(false);
            }
            // The throw comes after resultAction(false), so the caller is told of the failure
            // before the exception is raised.
            throw new UnityException("onGetUserInventoryError");
        }, null);
    }
#endregion

#region shared group
    public void GetSharedGroupData(string groupId, Action<SharedGroupData.ServerError> resultAction = null)
    {
        // Members are requested because an empty member list is how a missing group is recognised
        // below.
        PlayFabClientAPI.GetSharedGroupData(new GetSharedGroupDataRequest
        {
            SharedGroupId = groupId,
            GetMembers = true
        },
        (result) =>
        {
            ConfirmConnection();
            //if the group is empty, it couldn't find a group with that name
            if (result.Members.Count==0)
            {
                if (resultAction != null)
                {
                    resultAction(SharedGroupData.ServerError.NoGroup);
                }
            }
            else
            {
                // Makes sure the local group exists before its members and data are stored into
                // it.
                SharedGroupData.Instance.ServerCheckCreateGroup(groupId);
                SharedGroupData.Instance.ServerUpdateGroupMembers(groupId, result.Members);
                Dictionary<string, string> extractedData = new Dictionary<string, string>();
                Dictionary<string, SharedGroupDataRecord> inResult = result.Data;
                foreach (var dataKey in inResult.Keys)
                {
                    SharedGroupDataRecord userRecord = inResult[dataKey];
                    // Keeps only each record's value, as the user-data paths do.
                    extractedData.Add(dataKey, userRecord.Value);
                }
                SharedGroupData.Instance.ServerUpdateGroupData(groupId, extractedData);
                if (resultAction != null)
                {
                    resultAction(SharedGroupData.ServerError.None);
                }
            }
        }, (error) =>
        {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onGetSharedGroupDataError");
            if (resultAction != null)
            {
                // Every server error maps to Unknown; NoGroup comes only from an empty member
                // list.
                resultAction(SharedGroupData.ServerError.Unknown);
            }

        }, null);
    }

    public void CreateSharedGroup(string groupId, Action<bool> resultAction = null)
    {
        PlayFabClientAPI.CreateSharedGroup(new CreateSharedGroupRequest
        {
            SharedGroupId = groupId
        },
        (result) =>
        {
            ConfirmConnection();
            UnityEngine.Debug.Log("onCreateSharedGroupSuccess");
            // Registers the group locally only after the server has accepted the id.
            SharedGroupData.Instance.ServerCheckCreateGroup(groupId);
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onGetSharedGroupDataError");
            if (resultAction != null)
            {
                resultAction(false);
            }

        }, null);
    }



#endregion

#region friends
    public void GetFriendsList(Action<bool> resultAction = null)
    {
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest
        {
            IncludeFacebookFriends = true
        },
        (result) => {
            ConfirmConnection();
            // The rebuild is wrapped in ServerNewFriendData and ServerCompletedNewFriendData, so
            // an empty friend list still runs both calls.
            FriendsListData.Instance.ServerNewFriendData();
            foreach (FriendInfo item in result.Friends)
            {
                FriendsListData.Instance.ServerAddFriend(item.FriendPlayFabId, item.Username, item.TitleDisplayName);
            }
            FriendsListData.Instance.ServerCompletedNewFriendData();
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onGetFriendsListError");
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }

    public void AddFriend(string uniqueUsername, Action<bool> resultAction = null)
    {
        PlayFabClientAPI.AddFriend(new AddFriendRequest
        {
            FriendUsername = uniqueUsername
        },
        (result) => {
            ConfirmConnection();
            UnityEngine.Debug.Log("onAddFriendSuccess");
            if (resultAction != null)
            {
                // Passes on the server's Created flag instead of true, so a success response with
                // Created false reaches the caller as false.
                resultAction(result.Created);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onAddFriendError");
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }

    public void RemoveFriend(string playfabId, Action<bool> resultAction = null)
    {
        // Removes by PlayFab id, while AddFriend works by username; the local friend list is not
        // touched, so GetFriendsList is needed to refresh it.
        PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest
        {
            FriendPlayFabId = playfabId
        },
        (result) => {
            ConfirmConnection();
            UnityEngine.Debug.Log("onAddFriendSuccess");
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onAddFriendError");
            if (resultAction != null)
            {
                resultAction(false);
            }
        }, null);
    }
#endregion

#region purchase item

    public void PurchaseItem(string itemId, int price, PurchaseItemResponseDelegate response)
    {
        // Set before the request so code that polls PurchaseResult sees Pending until a callback
        // sets Success or Fail.
        PurchaseResult = ePurchaseResult.Pending;
        DebugLogger.Log("Playfab.PurchaseItem: "+itemId);
        // A price of zero sends no currency code; any other price is sent in
        // StandardPurchaseVirtualCurrency, so that property must be set before paid purchases.
        PlayFabClientAPI.PurchaseItem(
            new PurchaseItemRequest
            {
                ItemId = itemId,
                Price = price,
                VirtualCurrency = (price == 0) ? null : standardPurchaseVirtualCurrency
            },
        (result) =>
            {
                ConfirmConnection();
                DebugLogger.Log("PurchaseItem success, item count: "+result.Items.Count);
                // Adds the granted instances to the cache without refetching, then announces the
                // whole list.
                accountInventory.AddRange(result.Items);
                foreach (var item in result.Items)
                {
                    DebugLogger.Log("Purchase itemId: "+item.ItemId+", instance: "+item.ItemInstanceId);
                }

                if (updatedUserInventory != null)
                {
                    updatedUserInventory(accountInventory);
                }
                // Balances are re-read from the server rather than reduced locally by price.
                GetCurrentCurrency();
                PurchaseResult = ePurchaseResult.Success;
                // One purchase can grant several items, so ids has one entry per granted instance,
                // with repeats when the same item is granted twice.
                List<string> ids = new List<string>();
                foreach (var item in result.Items)
                {
                    ids.Add(item.ItemId);
                }
                // response is called without a null check, so callers must pass one; the
                // two-argument overload passes an empty lambda.
                response(ids, true);
            }, (error) => {
                LastPlayFabError = error;
                CheckConnectionError(error, "None");
                PurchaseResult = ePurchaseResult.Fail;
                UnityEngine.Debug.Log("onPurchaseItemError : " + error.ErrorMessage + " code : " + error.Error);
                response(null, false);
            }, null);
    }

    public void PurchaseItem(string itemId, int price)
    {
        // Discards the callback; the outcome can still be seen through PurchaseResult and
        // updatedUserInventory.
        PurchaseItem(itemId, price, (itemIds, result) => { });
    }

    /// <summary>
    /// Removes the first cached instance with this catalog id; nothing happens when none is found.
    /// </summary>
    private void RemoveConsumedItem(string itemId)
    {
        ItemInstance itemInstance = accountInventory.Find(e => e.ItemId.Equals(itemId));
        accountInventory.Remove(itemInstance);
    }

    public void ConsumeItem(string itemId, int count, ConsumeItemResponseDelegate response)
    {
        DebugLogger.Log("Consume itemId: "+itemId);
        // Takes the first cached instance with a matching catalog id, so when several instances of
        // one item are cached, the earliest in the list is consumed.
        ItemInstance itemInstance = accountInventory.Find(e => e.ItemId.Equals(itemId));
        // An item not in the cache fails at once without a server call.
        if (itemInstance==null)
        {
            DebugLogger.Log("Couldn't find item.");
            if (response != null)
            {
                response(null, 0, false);
            }
            return;
        }
        PlayFabClientAPI.ConsumeItem(
            new ConsumeItemRequest
            {
                ItemInstanceId = itemInstance.ItemInstanceId,
                ConsumeCount = count
            },
        (result) =>
        {
            // Writes the server's remaining count back into the cached instance.
            itemInstance.RemainingUses = result.RemainingUses;
            // At zero uses the first cached instance with this catalog id is removed; a null count
            // is not equal to zero, so nothing is removed then.
            if (itemInstance.RemainingUses == 0)
            {
                ItemInstance removeInstance = accountInventory.Find(e => e.ItemId.Equals(itemId));
                accountInventory.Remove(removeInstance);
            }
            // The second argument is a flag, not a count: RemainingUses 3 reports 1, and 0 or no
            // count reports 0.
            response(itemInstance.ItemId, (itemInstance.RemainingUses > 0) ? 1 : 0, true);
        }, (error) => {
            LastPlayFabError = error;
            CheckConnectionError(error, "None");
            UnityEngine.Debug.Log("onConsumeItemError : " + error.ErrorMessage + " code : " + error.Error);
            response(null, 0, false);
        }, null);
    }
#endregion

#region user title display name
public void UpdateUserTitleDisplayName(string name, Action<bool> resultAction = null)
{
    PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest
    {
        DisplayName = name

    },
    (result) =>
    {
        ConfirmConnection();
        // Stores the name from the server's result rather than the argument that was sent.
        AccountData.Instance.UpdateServerDisplayName(result.DisplayName);
        if (resultAction != null)
        {
            resultAction(true);
        }

    }, (error) => {
        LastPlayFabError = error;
        CheckConnectionError(error, "None");
        UnityEngine.Debug.Log("onUpdateUserTitleDisplayNameError : " + error.ErrorMessage);
        if (resultAction != null)
        {
            resultAction(false);
        }
    }, null);
}
#endregion
#region titleData

    private void UpdateTitleData(Dictionary<string, string> data)
    {
        // Passes the same dictionary to both TitleData and AccountManager.
        TitleData.Instance.ServerUpdateTitleData(data);
        AccountManager.Instance.ServerUpdateTitleData(data);
    }

    private void UpdatePlayerStatistics(List<StatisticValue> statistics)
    {
        PlayerStatisticsData.Instance.ServerUpdatePlayerStatistics(statistics);
    }
#endregion

#region leaderboards

public void GetLeaderBoard(string statName, int count, Action<bool> resultAction = null)
{
        GetLeaderboardRequest leaderBoardRequest = new GetLeaderboardRequest();
        leaderBoardRequest.StatisticName = statName;
        // count caps how many entries the server returns for the statistic.
        leaderBoardRequest.MaxResultsCount = count;

        PlayFabClientAPI.GetLeaderboard(leaderBoardRequest,
        (result) => {
            ConfirmConnection();
            Debug.Log("Got the leaderboard!!!");
            // Reads the statistic name back from the request attached to the result; the other two
            // leaderboard methods use the captured statName instead.
            var request = (GetLeaderboardRequest)result.Request;
            // Each board type is cleared before it is refilled, so entries from an earlier fetch
            // of the same statistic and type are not kept.
            LeaderboardData.Instance.ClearList(request.StatisticName, LeaderboardData.BoardType.Top);
            foreach (PlayerLeaderboardEntry item in result.Leaderboard)
            {
                LeaderboardData.Instance.AddEntry(request.StatisticName, LeaderboardData.BoardType.Top, item.Position, item.DisplayName, item.PlayFabId, item.StatValue);
            }
            if (resultAction != null)
            {
                resultAction(true);
            }
        }, (error) => {
        // This error path and the around-player one do not write LastPlayFabError.
        CheckConnectionError(error, "None");
        UnityEngine.Debug.Log("onGetLeaderboardError : " + error.ErrorMessage);
        if (resultAction != null)
        {
            resultAction(false);
        }
        }, null);
}

/// <summary>
/// Same flow as GetLeaderBoard for the board around the logged-in player, stored under
/// BoardType.AroundUser.
/// </summary>
public void GetLeaderboardAroundUser(string statName, int count, Action<bool> resultAction = null)
    {
        GetLeaderboardAroundPlayerRequest lbRequest = new GetLeaderboardAroundPlayerRequest();
        lbRequest.StatisticName = statName;
        lbRequest.MaxResultsCount = count;

        PlayFabClientAPI.GetLeaderboardAroundPlayer(lbRequest,
            (result) => {
                ConfirmConnection();
                Debug.Log("Got the leaderboard around the user!!!");
                LeaderboardData.Instance.ClearList(statName, LeaderboardData.BoardType.AroundUser);
                foreach (PlayerLeaderboardEntry item in result.Leaderboard)
                {
                    LeaderboardData.Instance.AddEntry(statName, LeaderboardData.BoardType.AroundUser, item.Position, item.DisplayName, item.PlayFabId, item.StatValue);
                }
                if (resultAction != null)
                {
                    resultAction(true);
                }
            }, (error) => {
                CheckConnectionError(error, "None");
                UnityEngine.Debug.Log("onGetLeaderboardAroundUserError : " + error.ErrorMessage);
                if (resultAction != null)
                {
                    resultAction(false);
                }
            }, null);
    }

public void GetFriendsLeaderboard(string statName, int count, Action<bool> resultAction = null)
{

        // Same flow for the friends board, stored under BoardType.Friends; this one also records
        // the error in LastPlayFabError.
        GetFriendLeaderboardRequest lbRequest = new GetFriendLeaderboardRequest();
        lbRequest.StatisticName = statName;
        lbRequest.MaxResultsCount = count;

        PlayFabClientAPI.GetFriendLeaderboard(lbRequest,
            (result) => {
                ConfirmConnection();
                UnityEngine.Debug.Log("Got the friends leaderboard!!!");
                LeaderboardData.Instance.ClearList(statName, LeaderboardData.BoardType.Friends);
                foreach (PlayerLeaderboardEntry item in result.Leaderboard)
                {
                    LeaderboardData.Instance.AddEntry(statName, LeaderboardData.BoardType.Friends, item.Position, item.DisplayName, item.PlayFabId, item.StatValue);
                }
                if (resultAction != null)
                {
                    resultAction(true);
                }
            }, (error) => {
                LastPlayFabError = error;
                CheckConnectionError(error, "None");
                UnityEngine.Debug.Log("onGetFriendsLeaderboardError : " + error.ErrorMessage);
                if (resultAction != null)
                {
                    resultAction(false);
                }
            }, null);
}
#endregion

}
