/*
 * Drives account registration. Once the player has a display name and enters an email, a chain of
 * server calls creates a unique username, a generated link password, the email login, a
 * cloud-script record and a friends entry, and then refreshes the account info. UpdateDisplay runs
 * every frame and picks one of three panels from the account state. OnConfirmPressed validates the
 * input and starts DoRegistrationCoroutine. That coroutine runs each step only after the previous
 * one has answered, and stops at the first failure. PlayFab error handlers are registered only
 * around the email step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using DataModel;
using TMPro;
using PlayFab;
using PlayFab.Json;

public class RegistrationMenuManager : MenuScreen
{
	public GameObject IsRegisteredObject;
	public TextMeshProUGUI registeredEmail;
	public TextMeshProUGUI registeredUsername;
	public GameObject UnregisteredObject;

	public GameObject NoUsernameObject;

	public CellMenuName curvedName;

	public TmProTextInputHelper inputEmail;

    //----------------------------------------------------
    void Start()
    {
    }

    //----------------------------------------------------
    void Update()
    {
		// The display is recomputed every frame, so the panels switch as soon as AccountData
		// changes, for example when GetAccountInfo finishes.
		UpdateDisplay();
		
    }

    //----------------------------------------------------
    void OnDisable()
    {
		curvedName.RemoveMenuName();
    }

    //----------------------------------------------------
	void MenuOpening()
	{
		curvedName.SetDetailsName();
	}

    //----------------------------------------------------
    void UpdateDisplay()
    {
		// An empty display name takes priority: neither the registered nor the unregistered panel
		// is shown until a name exists, whatever the email state is.
		if (AccountData.Instance.ServerAccount.DisplayName == string.Empty)
		{
			NoUsernameObject.SetActive(true);
			UnregisteredObject.SetActive(false);
			IsRegisteredObject.SetActive(false);
		}
		else
		{
                if (AccountData.Instance.HasValidEmail())
                {
                    UnregisteredObject.SetActive(false);
                    IsRegisteredObject.SetActive(true);
                    NoUsernameObject.SetActive(false);
       
                    registeredEmail.text = AccountData.Instance.ServerAccount.Email;
                    // The registered panel shows the unique username from the user info, not the
                    // display name checked above.
                    registeredUsername.text = AccountData.Instance.UserInfo.UniqueUserName;
                }
                else 
                {
                    UnregisteredObject.SetActive(true);
                    IsRegisteredObject.SetActive(false);
                    NoUsernameObject.SetActive(false);
                }
		}

    }

    //----------------------------------------------------
    void AllCreated(bool result)
    {
        if (result)
        {
            MenuManager.Instance.HidePleaseWait();
        }
    }

    //----------------------------------------------------
    public void OnConfirmPressed()
    {
        // Registration needs a live connection and an account that has no valid email yet;
        // otherwise the press is ignored.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

		if (AccountData.Instance.HasValidEmail())
		{
			return;
		}

		string inputValue = inputEmail.entry;
		string defaultTxt = LanguageTextController.Instance.Text("[ENTER_EMAIL]");
		// Rejects input that still equals the localized [ENTER_EMAIL] prompt. The null and empty
		// checks follow; comparing a null string with == does not throw in C#.
		if (inputValue == defaultTxt)
		{
			return;
		}
        if (inputValue==null || inputValue==string.Empty)
        {

            return;
        }
        // Every failure path inside the coroutine calls this exactly once with false, which hides
        // the please-wait overlay. Success also closes the popup and grants the reward.
        System.Action<bool> completedAction = delegate(bool result)
		{
            MenuManager.Instance.HidePleaseWait();
            if (result)
            {
                MenuManager.Instance.ClosePopup();
                RewardsController.Instance.AddSuccessReward();
            }
		};

        MenuManager.Instance.ShowPleaseWait();
        StartCoroutine(DoRegistrationCoroutine(inputValue,completedAction));
    }

    //----------------------------------------------------
    IEnumerator DoRegistrationCoroutine(string email, System.Action<bool> completedAction)
    {
        // These locals are captured by the callbacks below. Each wait loop polls its own flag, and
        // hasError stops the chain after whichever step failed.
        bool hasError = false;
        bool hasCompletedUsername = false;
        bool hasValidEmail = false;
        bool hasCompletedRegistration = false;
        // On failure the callback reports false to the caller before setting hasError, so the
        // caller's overlay closes even though the coroutine only stops on its next check.
        System.Action<bool> usernameAction = delegate (bool result)
        {
            hasCompletedUsername = true;
            if (!result)
            {
                completedAction(false);
                hasError = true;
            }
        };

        
        // The unique username is derived from the current server display name, which UpdateDisplay
        // requires to be non-empty before the confirm panel is reachable.
        AccountManager.Instance.GenerateUniqueUsername(AccountData.Instance.ServerAccount.DisplayName, usernameAction);
        while (!hasCompletedUsername)
        {
            yield return null;
        }
        if (hasError)
        {
            yield break;
        }

        // The link password is generated locally at AccountData.LinkPasswordLength characters and
        // stored in the user info before it is sent, so the later steps read the same value.
        AccountData.Instance.UserInfo.LinkPassword = AccountManager.Instance.GenerateUniquePassword(AccountData.LinkPasswordLength);

        System.Action<bool> emailAction = delegate (bool result)
        {
            // Removes the registration error handlers as soon as the email step answers, on
            // success or failure, so they affect only this one call.
            RemoveRegistrationErrorActions();
            hasValidEmail = true;
            if (!result)
            {
                completedAction(false);
                hasError = true;
            }
        };

        // Handlers are registered immediately before the call they cover. The seven codes here
        // must match those removed in RemoveRegistrationErrorActions.
        AddRegistrationErrorActions();

        // Sends the entered email together with the unique username and link password stored in
        // the previous steps.
        AccountManager.Instance.AddUsernamePassword(email,AccountData.Instance.UserInfo.UniqueUserName,AccountData.Instance.UserInfo.LinkPassword,emailAction);

        while (!hasValidEmail)
        {
            yield return null;
        }
        if (hasError)
        {
            yield break;
        }

        // The cloud-script response also carries a data dictionary, which is ignored here; only
        // the success flag matters. On success the registration is reported to analytics with the
        // username and email.
        AccountManager.CloudScriptResponseDelegate response = delegate(Dictionary<string, string> data, bool result)
        {
            hasCompletedRegistration = true;
            if (result)
            {
                AnalyticsController.Instance.PlayerRegistered(AccountData.Instance.UserInfo.UniqueUserName,email);
                // Success!
            }
            else
            {
                completedAction(false);
                hasError = true;
            }
        };

        UniqueUsernameObject sendObject = new UniqueUsernameObject();
        // gameVersion is sent as the fixed string "1".
        sendObject.gameVersion = "1";
        sendObject.UniqueUsername = AccountData.Instance.UserInfo.UniqueUserName;
        sendObject.UniquePassword = AccountData.Instance.UserInfo.LinkPassword;
        AccountManager.Instance.RunCloudScript("SaveUniqueUsername",sendObject,response);

        while (!hasCompletedRegistration)
        {
            yield return null;
        }
        if (hasError)
        {
            yield break;
        }

        bool hasConfirmedCreation = false;
        System.Action<bool> uniqueUsernameAction = delegate (bool result)
        {
            hasConfirmedCreation = true;
            if (!result)
            {
                completedAction(false);
                hasError = true;
            }
        };
        // A friends-data step that must also succeed before the account info is refreshed.
        FriendsDataManager.Instance.UniqueUsernameCreated(uniqueUsernameAction);
        while(!hasConfirmedCreation)
        {
            yield return null;
        }
        if (hasError)
        {
            yield break;
        }

        // The last step has no error flag of its own: its result is passed straight through as the
        // overall outcome.
        System.Action<bool> accountInfoAction = delegate (bool result)
        {
            completedAction(result);
        };

        AccountManager.Instance.GetAccountInfo(accountInfoAction);
    }
 


    //----------------------------------------------------
    void InvalidError()
    {
        ErrorController.Instance.RaiseError(ErrorController.ErrorCode.InvalidEmailAddress);
    }

    //----------------------------------------------------
    void EmailUnavailableError()
    {
        ErrorController.Instance.RaiseError(ErrorController.ErrorCode.EmailAddressNotAvailable);
    }

    //----------------------------------------------------
    void CriticalError()
    {
        ErrorController.Instance.RaiseCriticalPlayfabError();
    }

    //----------------------------------------------------
    void AddRegistrationErrorActions()
    {
        // The seven codes fall into three groups. InvalidParams and InvalidEmailAddress raise the
        // invalid-email error, EmailAddressNotAvailable raises the email-unavailable error, and
        // the remaining four codes raise the critical PlayFab error.
        ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidParams,InvalidError);
        ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidEmailAddress,InvalidError);
        ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidTitleId,CriticalError);
        ErrorController.Instance.AddErrorAction(PlayFabErrorCode.UsernameNotAvailable,CriticalError);
        ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidUsername,CriticalError);
        ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidPassword,CriticalError);
        ErrorController.Instance.AddErrorAction(PlayFabErrorCode.EmailAddressNotAvailable,EmailUnavailableError);
    }

    //----------------------------------------------------
    void RemoveRegistrationErrorActions()
    {
        // Removes the same seven codes that were added, so no handler stays registered beyond the
        // email step.
        ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidParams);
        ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidEmailAddress);
        ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidTitleId);
        ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.UsernameNotAvailable);
        ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidUsername);
        ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidPassword);
        ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.EmailAddressNotAvailable);
    }
}
