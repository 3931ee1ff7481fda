/*
 * Lives as one object that survives scene loads and, once account actions are ready, runs the
 * startup sequence. The sequence first runs a login-update cloud script with the client time,
 * version and platform, then asks for the catalog, friends list and title news. Login-update data
 * goes to AccountData only when the script succeeds. Refreshing player user data is a separate
 * public call.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Query object sent to the LoginUpdate cloud script.
/// </summary>
public class LoginUpdateServerQueryObject
{
    [SerializeField]
    public string ClientDateTime;
    public int AppVersion;
    public string AppPlatform;
}

public class GameAccountController : MonoBehaviour
{
    public static GameAccountController Instance { get; private set; }

    public int GameVersion;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // A duplicate destroys its whole GameObject, so only the first controller persists.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Because subscribing happens in Start, a ready event raised before this Start runs is not
        // seen here.
        AccountManager.AccountActionsReadyEvent += AccountManager_AccountCommsReadyEvent;
    }

    private void AccountManager_AccountCommsReadyEvent()
    {
        DoStartupSequence();
    }

    public void DoStartupSequence()
    {
        // These four requests are all started at once, and none waits for another's result.
        RunLoginUpdate();

        PlayFabAccountManager.Instance.GetLatestCatalog();
        AccountManager.Instance.GetFriendsList();
        AccountManager.Instance.GetTitleNewsData();
    }

    public void UpdatePlayerUserData()
    {
        PlayFabAccountManager.Instance.GetUserData();
        PlayFabAccountManager.Instance.GetUserReadOnlyData();
    }

    private void RunLoginUpdate()
    {
        AccountManager.CloudScriptResponseDelegate updateSavedDataResult = delegate (Dictionary<string, string> data, bool result)
        {
            if (result)
            {
                AccountData.Instance.UpdateLoginData(data);
            }
        };

        AccountManager.Instance.RunCloudScript("LoginUpdate", GetLoginQueryObject(), updateSavedDataResult);
    }

    private LoginUpdateServerQueryObject GetLoginQueryObject()
    {
        LoginUpdateServerQueryObject queryObject = new LoginUpdateServerQueryObject();
        // DateTime.Now.ToString() gives local time in the current culture's format.
        queryObject.ClientDateTime = DateTime.Now.ToString();
        queryObject.AppVersion = AccountData.Instance.VersionToValue(Application.version);
        // The platform is always the literal "Android", whatever the device.
        queryObject.AppPlatform = "Android";

        return queryObject;
    }
}
