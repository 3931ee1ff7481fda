/*
 * Keeps one long-lived account object that sits between game code and PlayFabAccountManager, and
 * survives scene loads. Start subscribes to PlayFab inventory, currency and username events.
 * Update then polls until AccountLoginController reports a login. After that, a coroutine waits
 * for the PlayFab login and a cloud script URL, sets IsLoggedIn and raises
 * AccountActionsReadyEvent. Most wrappers send failures to ErrorController with
 * PlayFabAccountManager.LastPlayFabError before passing the bool to an optional callback.
 * RunCloudScript allows one call at a time per script name and spreads the returned key/value data
 * into rewards, stats, login streak and error handling. Unique names are found by trying
 * candidates with rising numeric suffixes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

// this would be considered too large a file to have all within one class,
// but since we're operating with so many systems this is the best way to keep track
public class AccountManager : MonoBehaviour {

	/// <summary>
	/// Raised each time a StartupAccountLogin completes, after IsLoggedIn has been set to true and
	/// before the caller's own callback runs.
	/// </summary>
	public static event Action AccountActionsReadyEvent;

	protected PlayFabAccountManager playFabAccountManager;

	/// <summary>
	/// Claimed by the first Awake; any later copy destroys its GameObject and never sets this.
	/// </summary>
	public static AccountManager Instance { get; private set; }

    //in-memory copies of player playfab settings
    [HideInInspector]
    public List<ItemInstance> CurrentAccountInventory;
    /// <summary>
    /// Replaced wholesale by the dictionary from each PlayFab currency update. Like the inventory
    /// list above, it stays null until the first update arrives.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, int> CurrentAccountCurrency;
    /// <summary>
    /// Set to true only by StartupAccountLogin's completion handler. While it is false, Update
    /// retries CheckLoginUpdate every frame.
    /// </summary>
    public static bool IsLoggedIn { get; private set; }
    /// <summary>
    /// Set to Connected in Start. ConnectionError only moves Connected to NoConnection, and
    /// UpdateConnectionStrategy only acts when the state is not Connected, so Retry or Continue can
    /// only follow an error.
    /// </summary>
    public InternetConnectionStrategy ConnectionStrategy { get; private set; }

    /// <summary>
    /// Names of cloud scripts that have a call in flight. RunCloudScript refuses a second call with
    /// the same name until the response handler removes the name.
    /// </summary>
    private List<string> CloudScriptsRunning;
    /// <summary>
    /// Each script name is added once, after its first response, whether that response succeeded or
    /// failed.
    /// </summary>
    private List<string> CloudScriptsHaveBeenRun;

    /// <summary>
    /// Read from PlayFabAccountManager.Instance on every access, so it needs that singleton to
    /// exist.
    /// </summary>
    public string ServerTitleId {
        get { return PlayFabAccountManager.Instance.TitleId; }
    }
    public static bool GameFinishedComplete { get; set; }
    public static bool RestoringPurchases { get; set; }

	/// <summary>
	/// With a title id of "ABC", this yields "ABCGLoadCount".
	/// </summary>
	public string UserLoadCountKey {
		get { return GetServerUniqueKey (LoadCountKey); }
	}

	private static string LoadCountKey = "GLoadCount";
 

	/// <summary>
	/// Ids whose flag was true in the most recent GameSystemActivations title data; queried by
	/// GameSystemActive.
	/// </summary>
	private List<String> GameSystemActivations = new List<String> ();
	/// <summary>
	/// Maps a platform to its text, from SocialPostInclude title data. The whole map is replaced on
	/// each update.
	/// </summary>
	private Dictionary<String, String> SocialPostIncludes = new Dictionary<String, String> ();

	void Awake ()
	{
		// The first instance claims Instance. A duplicate destroys itself and returns before the
		// lists below are created.
		if (Instance == null) {
			Instance = this;
		} else if (Instance != this) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);

		// These are created in Awake, so callback registration and RunCloudScript work from other
		// objects' Start methods, which run after every Awake.
		CloudScriptsRunning = new List<string> ();
		CloudScriptsHaveBeenRun = new List<string> ();
        CloudScriptCallBacks = new Dictionary<string, List<CloudScriptResponseDelegate>>();


    }

    /// <summary>
    /// Prefixes the title id, so the same key name differs per title. For example, "ABC" + "X"
    /// gives "ABCX".
    /// </summary>
    public string GetServerUniqueKey(string key) {
		return ServerTitleId + key;
	}

	/// <summary>
	/// True from StartupAccountLogin until its completion handler runs. This stops Update from
	/// starting another startup coroutine every frame.
	/// </summary>
	private bool IsUpdating;
	public void Start ()
	{
		// The currency id strings are copied into statics here, and gems become the standard
		// purchase currency before any purchase can be made through this class.
		playFabAccountManager = PlayFabAccountManager.Instance;
        GemsIdString = PlayFabAccountManager.GemsIdString;
        TokensIdString = PlayFabAccountManager.TokensIdString;
        playFabAccountManager.StandardPurchaseVirtualCurrency = GemsIdString;

        playFabAccountManager.updatedUserInventory += PlayFabManager_updatedUserInventory;
		playFabAccountManager.updatedUserCurrency += PlayFabManager_updatedUserCurrency;
		playFabAccountManager.updateUsernamePasswordEvent += playFabManager_updateUsernamePasswordEvent;

        ConnectionStrategy = InternetConnectionStrategy.Connected;

        AccountData.Instance.AccountId.PropertyChangedEvent += AccountId_PropertyChangedEvent;

        // This is the first login check; Update repeats it until IsLoggedIn becomes true.
        CheckLoginUpdate ();
	}

	void Update ()
	{
		// Skipped while a startup coroutine is already running or after login has finished.
		if (!IsLoggedIn && !IsUpdating) {
			CheckLoginUpdate ();
		}
	}

	public void ConnectionError ()
	{
		// Only Connected drops to NoConnection; Retry and Continue are left unchanged.
		if (ConnectionStrategy == InternetConnectionStrategy.Connected) {
			ConnectionStrategy = InternetConnectionStrategy.NoConnection;
		}
	}

	public void ConnectionConfirmed ()
	{
		// This is the only way back to Connected after an error.
		ConnectionStrategy = InternetConnectionStrategy.Connected;
	}

	public void UpdateConnectionStrategy (InternetConnectionStrategy strategy)
	{
		// Ignored while Connected, so a strategy chosen here only applies after ConnectionError.
		if (ConnectionStrategy != InternetConnectionStrategy.Connected) {
            ConnectionStrategy = strategy;
		}
	}

    /// <summary>
    /// Selects which parts of the account GetCombinedAccountInfo asks
    /// PlayFabAccountManager.UpdateCombinedInfo to fetch.
    /// </summary>
    public enum eAccountDataPayload
    {
        UserAccountInfo,

        UserData,

        UserReadOnlyData,

        UserInventory,

        UserVirtualCurrency,

        TitleData,

        PlayerStatistics
    }

    /// <summary>
    /// Unlike most wrappers here, this one does not send failures to ErrorController. The bool only
    /// goes to the optional callback.
    /// </summary>
    public void GetCombinedAccountInfo(List<eAccountDataPayload> data, Action<bool> resultAction = null)
    {
        Action<bool> LocalResultHandler = delegate(bool result)
        {
            if (resultAction != null)
            {
                resultAction(result);
            }
        };
        playFabAccountManager.UpdateCombinedInfo(data, LocalResultHandler);
    }

    /// <summary>
    /// A failure is sent to ErrorController with the last PlayFab error before the caller sees
    /// false. The inventory, news, friends, leaderboard and display-name wrappers below follow the
    /// same pattern.
    /// </summary>
    public void GetAccountInfo (Action<bool> resultAction = null)
	{
		Action<bool> LocalResultHandler = delegate (bool result) {
			if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }
            if (resultAction != null) {
				resultAction (result);
			}
		};
		playFabAccountManager.GetAccountInfo (LocalResultHandler);
	}

	public void CheckLoginUpdate ()
	{
		// Starts the startup sequence only once AccountLoginController exists and reports a login.
		if (AccountLoginController.Instance != null && AccountLoginController.Instance.IsLoggedIn) {
			StartupAccountLogin ();
		}
	}

	public void PostGameUpdate ()
	{
		PlayFabAccountManager.Instance.PostGameUpdate ();
	}
	 
    /// <summary>
    /// Passes each new account id on to analytics as the PlayFab user id.
    /// </summary>
    void AccountId_PropertyChangedEvent(object sender, StringPropertyChangedEventArgs e) {
        AnalyticsController.Instance.SetPlayfabUserId(e.Value);
    }
    
	public void AddFacebookToAccount (Action<bool> resultAction)
	{
	}

	public void AddGoogleToAccount (Action<bool> resultAction)
	{
		
	}

	public void LinkDeviceWithUsernamePassword (string username, string password, Action<bool> resultAction)
	{
		// The username argument is passed to the email-linking call.
		AccountLoginController.Instance.LinkWithEmail (username, password, resultAction);
	}

	public void LinkDeviceWithFacebook (Action<bool> resultAction)
	{
	}

	public void LinkDeviceWithGoogle (Action<bool> resultAction)
	{
	}

	/// <summary>
	/// The completion handler clears IsUpdating, sets IsLoggedIn, raises AccountActionsReadyEvent
	/// and then calls the caller's callback. This order means listeners already see IsLoggedIn as
	/// true.
	/// </summary>
	public void StartupAccountLogin (Action<bool> resultAction = null)
	{
		IsUpdating = true;
		Action<bool> localResultHandler = delegate (bool result) {
			IsUpdating = false;
			IsLoggedIn = true;
			if (AccountActionsReadyEvent != null) {
				AccountActionsReadyEvent ();
			}
			if (resultAction != null) {
				resultAction (result);
			}
		};
		StartCoroutine (StartupCoroutine (localResultHandler));
	}
	 
	/// <summary>
	/// Yields one frame at a time until the PlayFab login flag is set. It then requests the cloud
	/// script URL and yields until that flag is set too. It only ever reports true.
	/// </summary>
	IEnumerator StartupCoroutine (Action<bool> resultAction)
	{
		while (!PlayFabAccountManager.IsLoggedIn) {
			yield return null;
        }
        playFabAccountManager.GetCloudScriptURL();
        while (!PlayFabAccountManager.HasCloudScriptURL) {
            yield return null;
        }

        resultAction(true);
	}

	public void GetCurrentInventory (Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {
			if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }
            if (resultAction != null) {
				resultAction (result);
			}
		};
		playFabAccountManager.GetCurrentInventory (localResultHandler);
	}

	public void GetTitleNewsData(Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {
			if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }
            if (resultAction != null) {
				resultAction (result);
			}
		};
		playFabAccountManager.GetTitleNewsData (localResultHandler);
	}

	/// <summary>
	/// Caches the dictionary, then re-raises it to subscribers of updatedAccountCurrency.
	/// </summary>
	void PlayFabManager_updatedUserCurrency (Dictionary<string, int> accountCurrency)
	{
		CurrentAccountCurrency = accountCurrency;
		if (updatedAccountCurrency != null) {
			updatedAccountCurrency (accountCurrency);
		}
	}

	public delegate void UpdatedAccountCurrency(Dictionary<string, int> accountCurrency);
	public event UpdatedAccountCurrency updatedAccountCurrency;

	/// <summary>
	/// Caches the list, then re-raises it to subscribers of updatedUserInventory.
	/// </summary>
	void PlayFabManager_updatedUserInventory (List<ItemInstance> accountInventory)
	{
		Debug.Log ("Updating user inventory");
		CurrentAccountInventory = accountInventory;
		if (updatedUserInventory != null) {
			updatedUserInventory (accountInventory);
		}
	}

	public delegate void UpdatedUserInventory(List<ItemInstance> accountInventory);
	public event UpdatedUserInventory updatedUserInventory;

	/// <summary>
	/// Scans the cached inventory by ItemId. It returns false before the first inventory update
	/// arrives.
	/// </summary>
	public bool PlayerInventoryContains (string itemId)
	{
		if (CurrentAccountInventory == null) {
			return false;
		}
		foreach (ItemInstance item in CurrentAccountInventory) {
			if (item.ItemId == itemId) {
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Null until Start copies them from PlayFabAccountManager.
    /// </summary>
    public static string GemsIdString;
    public static string TokensIdString;
    public const string RealMoneyString = "RM";

    public enum ePurchaseResult {
        Pending,
        Success,
        Fail
    }
    /// <summary>
    /// Pending from a PurchaseItem call until its response, then Success or Fail. It is static, so
    /// any code can poll it.
    /// </summary>
    public static ePurchaseResult PurchaseResult { get; private set; }

	public delegate void PurchaseItemResponseDelegate(List<string> itemIds, bool result);
	/// <summary>
	/// InsufficientFunds raises the not-enough-gems error and any other failure goes to general
	/// error handling. The caller's response is called in every case, with the item ids the server
	/// returned.
	/// </summary>
	public void PurchaseItem(string itemId, int price, PurchaseItemResponseDelegate response) {
		PlayFabAccountManager.PurchaseItemResponseDelegate localResultHandler = delegate(List<string> itemIds, bool result) {
            PurchaseResult = result ? ePurchaseResult.Success : ePurchaseResult.Fail;
            if (!result) {
                if (PlayFabAccountManager.LastPlayFabError.Error == PlayFab.PlayFabErrorCode.InsufficientFunds) {
                    ErrorController.Instance.RaiseNotEnoughGemsError();
                } else {
                    ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
                }
            }
            response(itemIds, result);
		};

        PurchaseResult = ePurchaseResult.Pending;
		PlayFabAccountManager.Instance.PurchaseItem(itemId, price, localResultHandler);
	}

	public delegate void ConsumeItemResponseDelegate(string itemId, int remainingUses, bool result);
	/// <summary>
	/// The caller receives the item id and remaining uses from the response, not the arguments
	/// passed in.
	/// </summary>
	public void ConsumeItem(string itemId, int count, ConsumeItemResponseDelegate response) {
		PlayFabAccountManager.ConsumeItemResponseDelegate localResultHandler = delegate(string responseItemId, int remainingUses, bool result) {
			if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
			}
			response(responseItemId, remainingUses, result);
		};
		PlayFabAccountManager.Instance.ConsumeItem(itemId, count, localResultHandler);
	}

	/// <summary>
	/// The RestoringPurchases flag picks restore over validation. Failures are not sent to
	/// ErrorController here.
	/// </summary>
	public void ValidateStorePurchase(PurchaseVerifyData data, Action<bool> resultAction = null) {
		Action<bool> localResultHandler = delegate (bool result) {
			if (resultAction != null) {
				resultAction (result);
			}
		};
	    if (RestoringPurchases) {
            playFabAccountManager.RestoreStorePurchase(data, localResultHandler);
	    } else {
            playFabAccountManager.ValidateStorePurchase(data, localResultHandler);
        }
        
	}

    public void AddUsernamePassword(string email, string username, string password, Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {
			if (resultAction != null) {
				resultAction (result);
			}
		};
		playFabAccountManager.AddUserTitleUsernamePassword (email, username, password, localResultHandler);
	}

	void playFabManager_updateUsernamePasswordEvent (string username)
	{
	}

    public delegate void CloudScriptResponseDelegate(Dictionary<string, string> receivedData, bool result);
    private Dictionary<string, List<CloudScriptResponseDelegate>> CloudScriptCallBacks;
    /// <summary>
    /// Several listeners can be attached per script name. Adding the same delegate twice makes it
    /// run twice per response.
    /// </summary>
    public void AddCloudScriptResponseCallBack(string cloudScriptName, CloudScriptResponseDelegate response) {
        if(! CloudScriptCallBacks.ContainsKey(cloudScriptName)) {
            CloudScriptCallBacks.Add(cloudScriptName, new List<CloudScriptResponseDelegate>());
        }
        List<CloudScriptResponseDelegate> callbacks = CloudScriptCallBacks[cloudScriptName];
        callbacks.Add(response);
    }
    /// <summary>
    /// Removes one matching delegate; unknown script names are ignored.
    /// </summary>
    public void RemoveCloudScriptResponseCallBack(string cloudScriptName, CloudScriptResponseDelegate response) {
        if(! CloudScriptCallBacks.ContainsKey(cloudScriptName)) {
            return;
        }
        List<CloudScriptResponseDelegate> callbacks = CloudScriptCallBacks[cloudScriptName];
        callbacks.Remove(response);
    }
    /// <summary>
    /// Runs after the RunCloudScript caller's response, with the same data and result, on failure
    /// too.
    /// </summary>
    void CheckRunCloudscriptResponseCallBack(string name, Dictionary<string, string> data, bool result) {
        if (CloudScriptCallBacks.ContainsKey(name)) {
            List<CloudScriptResponseDelegate> callbacks = CloudScriptCallBacks[name];
            foreach(CloudScriptResponseDelegate response in callbacks) {
                response(data, result);
            }
        }
    }

    /// <summary>
    /// A convenience overload whose handler only logs success.
    /// </summary>
    public void RunCloudScript(string scriptName, object param)
    {
        CloudScriptResponseDelegate localResultHandler = delegate (Dictionary<string, string> data, bool result)
        {
            if (result)
            {
                Debug.Log("Cloudscript call successfull: " + scriptName);
            }
        };
        Instance.RunCloudScript(scriptName, param, localResultHandler);
    }

    public void RunCloudScript (string scriptName, object param, CloudScriptResponseDelegate response)
	{
		// Allows one call in flight per name. A duplicate call only logs an error, and its
		// response delegate is never invoked.
		if (CloudScriptsRunning.Contains (scriptName)) {
			Debug.LogError ("Cloud script is already running: " + scriptName);
			return;
		}
		CloudScriptsRunning.Add (scriptName);

		PlayFabAccountManager.RunCloudScriptResponseDelegate localResultAction = delegate (Dictionary<string, string> data, bool result) {	
			// The name is freed before any processing, so callbacks below can start the same
			// script again.
			int index = CloudScriptsRunning.FindIndex (delegate (string e) {
				return e.Equals (scriptName);
			});
			CloudScriptsRunning.RemoveAt (index);
			if (result) {
                // Rewards are cleared on every successful response, even one that carries no
                // reward keys.
                RewardsData.Instance.ClearRewards();
#region Reward Processing
                
                // When game rewards are present, gems and keys are read as part of the game
                // reward. Otherwise they are standalone grants, along with the daily and
                // subscription rewards.
                if (data.ContainsKey(GameConfigData.kDrariNorGameRewardsKey)) {
                    RewardsData.Instance.AddGameRewardsFromServer(data[GameConfigData.kDrariNorGameRewardsKey]);
                    if (data.ContainsKey(GameConfigData.kDrariNorGemsRewards)) {
                        RewardsData.Instance.AddGameGemRewardsFromServer(data[GameConfigData.kDrariNorGemsRewards]);
                    }
                    if (data.ContainsKey(GameConfigData.kDrariNorKeysRewards)) {
                        RewardsData.Instance.AddGameKeyRewardsFromServer(data[GameConfigData.kDrariNorKeysRewards]);
                    }
                } else {
				    if (data.ContainsKey (GameConfigData.kDrariNorGemsRewards)) {
					    RewardsData.Instance.AddGemRewardsFromServer (data [GameConfigData.kDrariNorGemsRewards]);
				    }
				    if (data.ContainsKey (GameConfigData.kDrariNorKeysRewards)) {
					    RewardsData.Instance.AddKeyRewardsFromServer (data [GameConfigData.kDrariNorKeysRewards]);
				    }
				    if (data.ContainsKey (GameConfigData.kDrariNorDailyReward)) {
					    RewardsData.Instance.AddDailyGemRewardsFromServer (data [GameConfigData.kDrariNorDailyReward]);
				    }
				    if (data.ContainsKey (GameConfigData.kDrariNorGemSubscrReward)) {
					    RewardsData.Instance.AddGemSubscriptionRewards (data [GameConfigData.kDrariNorGemSubscrReward]);
				    }
                    if (data.ContainsKey (GameConfigData.kDrariNorKeySubscrReward)) {
					    RewardsData.Instance.AddKeySubscriptionRewards (data [GameConfigData.kDrariNorKeySubscrReward]);
				    }
                    if (data.ContainsKey (GameConfigData.kDrariNorSubscriptionsKey)) {
                        SubscriptionsData.Instance.AddSubscriptionRewardInfo(data[GameConfigData.kDrariNorSubscriptionsKey]);
                    }
                }
#endregion

                // Server stats are cleared and refilled only when a GameStatsManager exists.
                if(GameStatsManager.Instance != null) {
                    GameStatsManager.Instance.ClearStatsFromServer();
                    if (data.ContainsKey(GameConfigData.kDrariNorGameStatsKey)) {
                        GameStatsManager.Instance.AddStatsFromServer(data[GameConfigData.kDrariNorGameStatsKey]);
                    }
                }
                
                

				if (data.ContainsKey(GameConfigData.kDrariNorLoginStreak)) {
                    // TryParse writes 0 on failure, so the starting value of 1 is overwritten. A
                    // streak of "abc" stores 0, and "5" stores 5.
                    UInt32 day = 1;
                    UInt32.TryParse(data[GameConfigData.kDrariNorLoginStreak], out day);
                    AccountUserData.Instance.dailyLoginStreak = (int) day;
				}

				if (data.ContainsKey (GameConfigData.kDrariNorNotificationKey)) {
				}

				// Server-raised errors are handled after the rewards, stats and streak have been
				// applied.
				if (data.ContainsKey (GameConfigData.kDrariNorCriticalErrorKey)) {
					 ErrorController.Instance.RaiseCriticalErrorFromServer (data [GameConfigData.kDrariNorCriticalErrorKey]);
				}

				if (data.ContainsKey(GameConfigData.kDrariNorErrorKey)) {
					ErrorController.Instance.RaiseErrorFromServer (data [GameConfigData.kDrariNorErrorKey]);
				}

                if(data.ContainsKey("DuplicateLogin")) {
                    ErrorController.Instance.RaiseDuplicateLoginError();
                }

                // Raised only when AccountData reports that this build is not the latest version.
                if(data.ContainsKey("LinkedVersionError") && !AccountData.Instance.HasLatestVersion) {
                    ErrorController.Instance.RaiseLinkedVersionError();
                }

                if (data.ContainsKey("SharedGroupData")) {
                    SharedGroupData.Instance.SessionTickUpdateGroupData(data["SharedGroupData"]);
                }

            }
			// On failure the data is passed through unprocessed. The caller's response runs before
			// the script is recorded and before registered listeners.
			response (data, result);
			if (!CloudScriptsHaveBeenRun.Contains (scriptName)) {
				CloudScriptsHaveBeenRun.Add (scriptName);
			}
            CheckRunCloudscriptResponseCallBack(scriptName, data, result);
	    };

        // The payload carries the JSON-serialized param (null when param is null), the session
        // ticket, the device id and the unique user name.
        CloudscriptObject csPay = new CloudscriptObject();
        csPay.AppArgs = param != null ? JsonWrapper.SerializeObject(param) : null;
        csPay.SessionKey = PlayFabAccountManager.Instance.SessionTicket;
		csPay.DeviceId = AccountLoginController.Instance.GetDeviceIdentifier();
        // An empty unique name is sent as "_none_".
        csPay.UniqueName = AccountData.Instance.UserInfo.UniqueUserName == string.Empty ? "_none_" : AccountData.Instance.UserInfo.UniqueUserName;

		playFabAccountManager.RunCloudScript (scriptName, csPay, localResultAction);
	}

	/// <summary>
	/// No ErrorController reporting; the bool is only forwarded.
	/// </summary>
	public void GetUserData (Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {
			if (resultAction != null) {
				resultAction (result);
			}
		};
		playFabAccountManager.GetUserData (localResultHandler);
	}

    /// <summary>
    /// No ErrorController reporting; the bool is only forwarded.
    /// </summary>
    public void GetUserReadOnlyData (Action<bool> resultAction = null)
    {
        Action<bool> localResultHandler = delegate (bool result) {
            if (resultAction != null) {
                resultAction (result);
            }
        };
        playFabAccountManager.GetUserReadOnlyData (localResultHandler);
    }

    public void GetOtherUserData (string userPlayfabId, Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {
			// AccountNotFound is treated as a plain false result and not reported to
			// ErrorController.
			if (!result && PlayFabAccountManager.LastPlayFabError.Error != PlayFabErrorCode.AccountNotFound) {
				ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
			}
			if (resultAction != null) {
				resultAction (result);
			}
		};
		playFabAccountManager.GetOtherUserData (userPlayfabId, localResultHandler);
	}

	public void GetFriendsList(Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {
			if (!result) {
				ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
			}
			if (resultAction != null) {
				resultAction(result);
			}
		};
		playFabAccountManager.GetFriendsList(localResultHandler);
    }

    /// <summary>
    /// Fetches entryCount entries of statName; the board data itself is handled by
    /// PlayFabAccountManager.
    /// </summary>
    public void GetLeaderBoard(string statName, int entryCount, Action<bool> resultAction = null) {
        Action<bool> LocalResult = delegate (bool result) {
            if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }
            if(resultAction != null) {
                resultAction(result);
            }
        };

        PlayFabAccountManager.Instance.GetLeaderBoard(statName, entryCount, LocalResult);
    }

    /// <summary>
    /// Like GetLeaderBoard, but the entries are taken around the current user.
    /// </summary>
    public void GetLeaderboardAroundUser(string statName, int entryCount, Action<bool> resultAction = null)
    {
        Action<bool> LocalResult = delegate (bool result) {
            if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }
            if (resultAction != null) {
                resultAction(result);
            }
        };

        PlayFabAccountManager.Instance.GetLeaderboardAroundUser(statName, entryCount, LocalResult);
    }

    /// <summary>
    /// Like GetLeaderBoard, but the entries are limited to friends.
    /// </summary>
    public void GetFriendsLeaderboard(string statName, int entryCount, Action<bool> resultAction = null)
    {
        Action<bool> LocalResult = delegate (bool result) {
            if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
            }
            if (resultAction != null) {
                resultAction(result);
            }
        };

        PlayFabAccountManager.Instance.GetFriendsLeaderboard(statName, entryCount, LocalResult);
    }

	/// <summary>
	/// Sets the name as given, with no suffixing. A taken name is reported through ErrorController.
	/// </summary>
	public void SetUserDisplayName (string name, Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {

			if (!result) {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
			}
			if (resultAction != null) {
				resultAction (result);
			}
		};
		playFabAccountManager.UpdateUserTitleDisplayName (name, localResultHandler);
	}

	/// <summary>
	/// Tries the name and numbered variants until one is accepted, then reports the outcome.
	/// </summary>
	public void GenerateUniqueDisplayName(string displayName, Action<bool> resultAction = null)
	{
		Action<bool> localResultHandler = delegate (bool result) {
			if (resultAction != null) {
				resultAction (result);
			}
		};
		StartCoroutine (UniqueDisplayNameCoroutine (displayName, localResultHandler));
	}

	private IEnumerator UniqueDisplayNameCoroutine(string displayName, Action<bool> resultAction = null)
	{
		string checkname = displayName; 
		int number = 0;
		bool finished = false;
		bool returnValue = false;
		bool callServer = true;

		// NameNotAvailable queues the next candidate: "Hero" fails, then "Hero1", then "Hero2" and
		// so on. Any other error is reported and ends the search with false.
		Action<bool> localActionResultHandler = delegate(bool result) {
			if (result) {
				finished = true;
				returnValue = true;
			} else {
				PlayFabErrorCode error = PlayFabAccountManager.LastPlayFabError.Error;
				switch(error) {
					case PlayFabErrorCode.NameNotAvailable:
					number++;
					checkname = displayName + number.ToString();
					callServer = true;
					return;
					default:
                        ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
						finished = true;
						returnValue = false;
					return;
				}	
			}
		};

		// Polls every 0.01 seconds. callServer makes sure only one request is outstanding, and a
		// new one is sent only after the previous result arrives.
		while (!finished) {
			if (callServer) {
				playFabAccountManager.UpdateUserTitleDisplayName(checkname, localActionResultHandler);
				callServer = false;
			}			
			yield return new WaitForSeconds (0.01f);
		}
		if (returnValue) {
			AccountData.Instance.GameChangedUserDisplayName(displayName);
		}
		if (resultAction != null) {
			resultAction (returnValue);
		}
	}

	public void GenerateUniqueUsername(string username, Action<bool> resultAction = null)
	{
		// If the account already has a unique username, the callback gets true at once and no
		// server calls are made.
		if (AccountData.Instance.HasUniqueUsername ()) {
			if (resultAction != null) {
				resultAction(true);
			}
			return;
		}

		// Strips every character that is not an ASCII letter or digit, so "ab_c-1!" becomes
		// "abc1".
		String pattern = @"[^a-zA-Z0-9]"; 
		Regex rgx = new Regex(pattern);
		username = rgx.Replace(username, string.Empty);

		Action<bool> localResultHandler = delegate (bool result) {
			if (resultAction != null) {
				resultAction(result);
			}
		};
		StartCoroutine (UniqueUsernameCoroutine (username, localResultHandler));
	}
		
    /// <summary>
    /// Probes username availability by logging in with a random password and reading the error
    /// code.
    /// </summary>
    private IEnumerator UniqueUsernameCoroutine(string username, Action<bool> resultAction = null)
	{
		// The random password is two characters shorter than AccountData.PasswordLength.
		string password = GenerateUniquePassword (AccountData.PasswordLength - 2);

        string checkUsername = username; 
		int number = 0;
		bool found = false;
		bool failed = false;
		bool callServer = true;
		
		Action<bool> localActionResultHandler = delegate(bool result) {
			if (result) {
				// A successful login throws instead of picking a name.
				throw new UnityException("We should never be able to log in here");
			}
			PlayFabErrorCode error = PlayFabAccountManager.LastPlayFabError.Error;
			switch(error) {
				// AccountNotFound means nobody holds this candidate, so the search stops here.
				case PlayFabErrorCode.AccountNotFound:
					//we found our unique username	
					found = true;
					return;
				// A wrong-password or banned result means the name is taken, so the next suffix is
				// tried: "abc", then "abc1", then "abc2".
				case PlayFabErrorCode.InvalidUsernameOrPassword:
					//this means the username is found but the password is incorrect
				case PlayFabErrorCode.AccountBanned:
					number++;
					checkUsername = username + number.ToString();
					callServer = true;
					return;
                
			}
			// Any other error code ends the loop and reports false to the caller.
			Debug.LogError("Unique username check failed: " + error.ToString());
			failed = true;
			found = true;
		};  
		
		// Polls every 0.01 seconds, with at most one login attempt outstanding at a time.
		while (!found) {
			if (callServer) {
				PlayFabAccountManager.Instance.LoginWithPlayFab(checkUsername, password, localActionResultHandler);
				callServer = false;
			}			
			yield return new WaitForSeconds (0.01f);
		}
		if (failed) {
			if (resultAction != null) {
				resultAction (false);
			}
			yield break;
		}
		// Only a free name found by the probe is stored on AccountData.
		AccountData.Instance.UserInfo.UniqueUserName = checkUsername;
		if (resultAction != null) {
			resultAction (true);
		}
        Debug.Log("Unique username is: " + checkUsername);
	}

	/// <summary>
	/// Reports true only for InvalidUsernameOrPassword. Any other error, including AccountNotFound,
	/// reports false.
	/// </summary>
	public void CheckUsernameExists (string username, Action<bool> resultAction = null)
	{
		string password = GenerateUniquePassword(AccountData.PasswordLength - 2);
		Action<bool> localActionResultHandler = delegate(bool result) {
			if (result) {
				throw new UnityException("We should never be able to log in here");
			}
			PlayFabErrorCode error = PlayFabAccountManager.LastPlayFabError.Error;
			switch(error) {
				case PlayFabErrorCode.InvalidUsernameOrPassword:
					//this means the username is found but the password is incorrect	
					if (resultAction != null) {
						resultAction(true);
					}
					return;
				default:
					if (resultAction != null) {
						resultAction(false);
					}
					return;
			}
		};
		PlayFabAccountManager.Instance.LoginWithPlayFab (username, password, localActionResultHandler);
	}

	/// <summary>
	/// Joins the five dash-separated groups of a new GUID into 32 hex characters and keeps the
	/// first length of them. length must be between 0 and 32, or Substring throws.
	/// </summary>
	public string GenerateUniquePassword(int length)
	{
		System.Guid guid = System.Guid.NewGuid();
		string guidStr = guid.ToString();
		string[] split = guidStr.Split(new char[] { '-' });
		string passwordString = string.Empty;
		for (int i = 0; i < split.Length; i++) {
			passwordString += split[i];
		}
		string s = passwordString.Substring(0,length);
		return s;
	}

	public string GenerateUniqueGameId()
	{
		// Returns the first 10 hex characters of a fresh GUID.
		return GenerateUniquePassword(10);
	}


	/// <summary>
	/// Each key is applied only when present. Activations keep only the true flags, so
	/// {"Chat":true,"Shop":false} leaves just "Chat".
	/// </summary>
	public void ServerUpdateTitleData(Dictionary<string,string> data) {
		if (data.ContainsKey ("GameSystemActivations")) {
			// Cleared only when new activation data is present, so a payload without this key
			// keeps the previous list.
			GameSystemActivations.Clear ();
			Dictionary<String, bool> activations = JsonWrapper.DeserializeObject<Dictionary<String, bool>> (data ["GameSystemActivations"]);
			foreach (String key in activations.Keys) {
				bool result = activations [key];
				if (result) {
					GameSystemActivations.Add (key);
				}
			}
		}

		if (data.ContainsKey ("SocialPostInclude")) {
			SocialPostIncludes = JsonWrapper.DeserializeObject<Dictionary<String, String>> (data ["SocialPostInclude"]);
		}
	}

	public bool GameSystemActive(String id) {
		return GameSystemActivations.Contains(id);
	}

	/// <summary>
	/// Returns an empty string for a platform with no entry.
	/// </summary>
	public string GetSocialPostInclude(String platform) {
		if (SocialPostIncludes.ContainsKey (platform)) {
			return SocialPostIncludes [platform];
		} else {
			return string.Empty;
		}
	}

    /// <summary>
    /// Only Connected and NoConnection are set inside this class; Retry and Continue arrive through
    /// UpdateConnectionStrategy.
    /// </summary>
    public enum InternetConnectionStrategy
    {
        Connected, NoConnection, Retry, Continue
    }
}
