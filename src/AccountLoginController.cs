/*
 * Logs the player into PlayFab through a small state machine, and after a device login it tries in
 * the background to link the current social account. Awake registers each LoginState name with its
 * entry and per-frame actions on the StateController base. Init loads the stored credentials.
 * StartLogin then picks email login when both email and password are non-empty, and device login
 * otherwise. Each login attempt passes a callback to PlayFabAccountManager. On success the
 * callback sets _LoginType and moves toward LoggedIn, which raises loggedInEvent. On failure it
 * reports to ErrorController and enters LoginError, which raises loginErrorEvent and retries after
 * 1.5 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PlayFab;
using PlayFab.ClientModels;

public class AccountLoginController : StateController
{
		// Singleton handling
		public static	AccountLoginController	Instance	{ get; private set; }

		// Events
		public static	event	Action	loggedInEvent;
		/// <summary>
		/// Raised each time the LoginError state is entered, before the retry countdown starts.
		/// </summary>
		public static	event	Action	loginErrorEvent;

        // Variables
        [HideInInspector]
        public			LoginType			_LoginType					= LoginType.NotLoggedIn;
        /// <summary>
        /// Set by RefreshAuthentication and cleared by the email, social and device login
        /// callbacks, so a second refresh is ignored until the current attempt answers.
        /// </summary>
        [HideInInspector]
        public          bool                RefreshingLogin             = false;

		const	string	kLoginPrefs				= "kALCPrefs";
		const	string	kDefaultLoginString		= "none";
		const	string	kEmailKey				= "kALCE";
		const	string	kPasswordKey			= "kALCP";
		const	string	kSocialKey				= "kALCS";
		const	string	kNoSocialValue			= "noSocial";

		string	email		{ get; set; }
		string	password	{ get; set; }
		string	social		{ get; set; }
		string deviceIdentifier { get; set; }
        
        /// <summary>
        /// Reset to zero when a login or wait state is entered and increased by frame time while it
        /// runs. LoginError instead sets it to 1.5 and counts it down to trigger the retry.
        /// </summary>
        float                               LoginDelay                  = 0.0f;

        /// <summary>
        /// Ensures Init is entered only once, whether Start or StartLogin runs first.
        /// </summary>
        bool IsInitialised                                              = false;

		/// <summary>
		/// Becomes true as soon as any login type is recorded, including through LinkWithEmail,
		/// which never enters the LoggedIn state.
		/// </summary>
		public bool IsLoggedIn	{ get { return _LoginType != LoginType.NotLoggedIn; } }

		/// <summary>
		/// Members are turned into strings with ToString and used as state keys, so AddState and
		/// NextState must both use these names.
		/// </summary>
		public enum LoginState
		{
				Init,
				StartLogin,
				LoginWithEmail,
				LoginWithSocial,
				LoginWithDevice,
				CheckLinkSocial,
				WaitLogin,
				LoggedIn,
				LoginError
		}

		public enum LoginType
		{
				NotLoggedIn,
				EmailLogin,
				SocialLogin,
				DeviceLogin
		}

		/// <summary>
		/// Singleton setup: only the first instance survives scene loads and registers the states.
		/// </summary>
		void Awake()
		{
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
        {
            // The return keeps a duplicate from registering states on an object that is being
            // destroyed.
            Destroy(gameObject);
            return;
        }

        // Comment to turn singleton off
        DontDestroyOnLoad(gameObject);

		_LoginType		= LoginType.NotLoggedIn;

        // States registered with a null update action do their work only on entry.
        AddState(LoginState.Init.ToString(), InitStartAction, null);
        AddState(LoginState.StartLogin.ToString(), StartLoginStartAction, null);
        AddState(LoginState.LoginWithEmail.ToString(), LoginWithEmailStartAction, LoginWithEmailUpdateAction);
        AddState(LoginState.LoginWithSocial.ToString(), LoginWithSocialStartAction, LoginWithSocialUpdateAction);
        AddState(LoginState.LoginWithDevice.ToString(), LoginWithDeviceStartAction, LoginWithDeviceUpdateAction);
        AddState(LoginState.CheckLinkSocial.ToString(), CheckLinkSocialStartAction, null);
        AddState(LoginState.WaitLogin.ToString(), WaitLoginStartAction, WaitLoginUpdateAction);
        AddState(LoginState.LoggedIn.ToString(), LoggedInStartAction, LoggedInUpdateAction);
        AddState(LoginState.LoginError.ToString(), LoginErrorStartAction, LoginErrorUpdateAction);

		}

		void Start()
		{
        CheckInitialise();
		}

        void CheckInitialise()
        {
            // The early return prevents a later call from re-entering Init and reloading
            // credentials over values changed since.
            if (true == IsInitialised)
                return;

            IsInitialised = true;
            NextState(LoginState.Init.ToString());
        }

		// Public function that kicks everything off. Call from an AWAKE or START function.
		public void StartLogin()
		{
        // Makes sure Init has been entered so the stored credentials exist before the StartLogin
        // state reads them.
        CheckInitialise();

        if (true == IsLoggedIn)
            return;

        // Social sign-in is started here so SocialManager can be Pending, or already resolved, by
        // the time the social coroutines check it.
        SocialManager.Instance.StartLogin();

        // This runs only from Init; if a login attempt is in progress, the call changes no state.
        if (CurrentStateName == LoginState.Init.ToString())
            NextState(LoginState.StartLogin.ToString());

        // From LoginError this restarts at once instead of waiting for the 1.5 second countdown.
        if (CurrentStateName == LoginState.LoginError.ToString())
        {
            // A Retry connection strategy is switched to NoConnection before the new attempt.
            if (AccountManager.Instance.ConnectionStrategy == AccountManager.InternetConnectionStrategy.Retry)
                AccountManager.Instance.UpdateConnectionStrategy(AccountManager.InternetConnectionStrategy.NoConnection);

            NextState(LoginState.StartLogin.ToString());
        }
		}

        /// <summary>
        /// Holds null until Init has loaded the identifier from LocalUserData.
        /// </summary>
        public string GetDeviceIdentifier()
        {
            return deviceIdentifier;
        }

		/// <summary>
		/// Restarts the login sequence even when already logged in; RefreshingLogin stays set until
		/// one of the login callbacks runs.
		/// </summary>
		public void RefreshAuthentication()
		{
        if (true ==  RefreshingLogin)
            return;

        RefreshingLogin = true;
        NextState(LoginState.StartLogin.ToString());
		}

		/// <summary>
		/// Logs in with the given credentials, outside the state machine. Only on success are they
		/// saved and the login type set to EmailLogin. On failure the new email and password stay
		/// in memory but are not persisted.
		/// </summary>
		public void LinkWithEmail(string user, string pword, Action<bool> resultAction)
		{
				email	= user;
				password	= pword;
				Debug.Log("LinkWithEmail");

                Action<bool> loginResult = (result) => {
                if (true == result)
                {
                    Debug.Log("LinkWithEmail success:");
                    SaveLoginPreferences();
                    _LoginType = LoginType.EmailLogin;

                    if (resultAction != null)
                        resultAction(true);
                }
                else
                {
                    // Failures go to the link-specific error handler rather than
                    // ProcessPlayfabError.
                    PlayFabError lastPlayfabError = PlayFabAccountManager.LastPlayFabError;
                    ErrorController.Instance.ProcessPlayfabLinkError(lastPlayfabError);

                    Debug.Log("LinkWithEmail fail:");
                    if (resultAction != null)
                        resultAction(false);
                }
                };

				PlayFabAccountManager.Instance.LoginWithEmail(email, password, loginResult);
		}

    public void NoConnection()
    {

    }

    public void ConfirmedConnection()
    {

    }

    #region InitState

    /// <summary>
    /// Fields are cleared first and then replaced by whatever LocalUserData returns.
    /// </summary>
    void InitStartAction()
    {
        email = string.Empty;
        password = string.Empty;
        social = string.Empty;

        LoadLoginPreferences();
    }

    #endregion InitState

    #region StartLoginState

    /// <summary>
    /// Both values must be non-empty for email login. For example, a saved email with an empty
    /// password goes to device login. LoginErrorUpdateAction also calls this directly.
    /// </summary>
    void StartLoginStartAction()
    {
        if (email != string.Empty && password != string.Empty)
            NextState(LoginState.LoginWithEmail.ToString());
        else
            NextState(LoginState.LoginWithDevice.ToString());
    }

    #endregion StartLoginState

    #region LoginWithEmailState

    void LoginWithEmailStartAction()
    {
        // The callback may run frames later; by then LoginDelay has been counting since the
        // request was made.
        Action<bool> loginResult = (result) => 
        {
            RefreshingLogin = false;
            if (true == result)
            {
                DebugLogger.Log("Logged in with email");

                _LoginType = LoginType.EmailLogin;
                NextState(LoginState.LoggedIn.ToString());
            }
            else
            {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
                NextState(LoginState.LoginError.ToString());
            }
        };

        PlayFabAccountManager.Instance.LoginWithEmail(email, password, loginResult);

        LoginDelay = 0.0f;
    }

    void LoginWithEmailUpdateAction()
    { 
        LoginDelay += Time.deltaTime;
    }

    #endregion LoginWithEmailState

    #region LoginWithSocialState

    /// <summary>
    /// If the social login fails with no PlayFab error recorded, the state falls back to device
    /// login. If PlayFab returned an error, it goes to LoginError instead.
    /// </summary>
    void LoginWithSocialStartAction()
    {
        Action<bool> loginResult = (result) =>
        {
            RefreshingLogin = false;
            if (true == result)
            {
                DebugLogger.Log("Logged in with social");

                _LoginType = LoginType.SocialLogin;
                NextState(LoginState.LoggedIn.ToString());
            }
            else
            {
                if (PlayFabAccountManager.LastPlayFabError == null)
                {
                    DebugLogger.Log("LoginWithSocial failed: Falling back to device");
                    NextState(LoginState.LoginWithDevice.ToString());
                }
                else
                {
                    ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
                    NextState(LoginState.LoginError.ToString());
                }
            }
        };

        StartCoroutine(LoginWithSocialCoroutine(loginResult));

        LoginDelay = 0.0f;
    }

    IEnumerator LoginWithSocialCoroutine(Action<bool> resultAction)
    {
        // Waits with no timeout until the social SDK leaves Pending. The state does not change
        // meanwhile.
        while (SocialManager.Instance.LoginState == SocialController.eLoginState.Pending)
        {
            yield return null;
        }

        // A social sign-in that ended NotLoggedIn is reported as a failure without calling
        // PlayFab.
        if (SocialManager.Instance.LoginState == SocialController.eLoginState.NotLoggedIn)
        {
            resultAction(false);
            yield break;
        }

        // Google logs in with a Play token and Apple with the Game Center player ID; any other
        // type fails immediately.
        switch (SocialManager.Instance.SocialType)
        {
            case SocialController.eSocialType.Google:
                {
                    string accessString = SocialManager.Instance.GetGooglePlayToken();
                    PlayFabAccountManager.Instance.LoginWithGoogleAccount(accessString, resultAction);
                }
                yield break;
            case SocialController.eSocialType.Apple:
                {
                    string appleID = SocialManager.Instance.GetGameCenterPlayerID();
                    PlayFabAccountManager.Instance.LoginWithGameCenter(appleID, resultAction);
                }
                yield break;
            default:
                DebugLogger.Log("LoginWithSocialCoroutine: invalid social type");
                resultAction(false);
                yield break;
        }

    }

    void LoginWithSocialUpdateAction()
    {
        LoginDelay += Time.deltaTime;
    }

    #endregion LoginWithSocialState

    #region LoginWithDeviceState

    void LoginWithDeviceStartAction()
    {
        Action<bool> loginResult = (result) =>
        {
            RefreshingLogin = false;
            if (true == result)
            {
                DebugLogger.Log("Logged in with device");

                _LoginType = LoginType.DeviceLogin;
                NextState(LoginState.CheckLinkSocial.ToString());
            }
            else
            {
                ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
                NextState(LoginState.LoginError.ToString());
            }
        };

        PlayFabAccountManager.Instance.LoginWithDevice(deviceIdentifier, loginResult);

        LoginDelay = 0.0f;
    }

    void LoginWithDeviceUpdateAction()
    { 
        LoginDelay += Time.deltaTime;
    }

    #endregion LoginWithDeviceState

    #region LinkSocialState

    /// <summary>
    /// The link coroutine is started and the state moves straight on to LoggedIn, so the login
    /// completes without waiting for the link result.
    /// </summary>
    void CheckLinkSocialStartAction()
    {
        StartCoroutine(SocialLinkCoroutine());
        NextState(LoginState.LoggedIn.ToString());
    }

    IEnumerator SocialLinkCoroutine()
    {
        while (SocialManager.Instance.LoginState == SocialController.eLoginState.Pending)
        {
            yield return null;
        }

        // If social sign-in did not succeed, the link is dropped silently.
        if (SocialManager.Instance.LoginState == SocialController.eLoginState.NotLoggedIn)
            yield break;

        DebugLogger.Log("Waiting for access string");

        // Checks once per frame. The loop ends only when the access string read in that frame is
        // non-empty, and the string is read only for the Google type.
        bool socialReady = false;
        while (!socialReady)
        {
            socialReady = true;
            string accessString = string.Empty;
            if (SocialManager.Instance.SocialType == SocialController.eSocialType.Google)
                accessString = SocialManager.Instance.GetGooglePlayToken();

            if (accessString == string.Empty)
            {
                socialReady = false;
                yield return null;
            }
        }

        DoSocialLoginLink();
    }

    /// <summary>
    /// Adds the social account to the PlayFab account that is already logged in. Success and
    /// AccountAlreadyLinked store the social type name and save preferences; two other codes are
    /// only logged, and any other error goes to ErrorController. A social type other than Google or
    /// Apple sends no request.
    /// </summary>
    void DoSocialLoginLink()
    {
        DebugLogger.Log("DoSocialLoginLink start");

        Action<bool> loginResult = (result) => 
        {
            if (true == result)
            {
                DebugLogger.Log("Social was added to login preferences!!");
                social  = SocialManager.Instance.SocialType.ToString();
                // SaveLoginPreferences writes the current email and password along with the social
                // value.
                SaveLoginPreferences();
            }
            else
            {
                switch (PlayFabAccountManager.LastPlayFabError.Error)
                {
                    case PlayFabErrorCode.AccountAlreadyLinked: // Just means we have already linked and saved social
                        DebugLogger.Log("Social was already linked, so we're resaving preferences");
                        social  = SocialManager.Instance.SocialType.ToString();
                        SaveLoginPreferences();
                        break;
                    case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
                        DebugLogger.Log("Social was already claimed.");
                        break;
                    case PlayFabErrorCode.InvalidParams: 
                        DebugLogger.Log("PlayFabErrorCode.InvalidParams.");
                        break;
                    default:
                        ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
                        break;
                }
            }
        };

        switch (SocialManager.Instance.SocialType)
        {
            case SocialController.eSocialType.Google:
                string accessString = SocialManager.Instance.GetGooglePlayToken();
                DebugLogger.Log("Token received");
                PlayFabAccountManager.Instance.AddGoogleAccount(accessString, loginResult);
                break;
            case SocialController.eSocialType.Apple:
				string appleID = SocialManager.Instance.GetGameCenterPlayerID();
				PlayFabAccountManager.Instance.AddGameCenterAccount(appleID, loginResult);
                break;
        }
    }

    #endregion LoginSocialState

    #region WaitLoginState

    void WaitLoginStartAction()
    {
        LoginDelay = 0.0f;
    }

    void WaitLoginUpdateAction()
    { 
        LoginDelay += Time.deltaTime;
    }
    #endregion WaitLoginState

    #region LoggedInState

    /// <summary>
    /// Listeners subscribe to the static event, so they are notified whichever instance is active.
    /// </summary>
    void LoggedInStartAction()
    {
        if (loggedInEvent != null)
            loggedInEvent();
    }

    void LoggedInUpdateAction()
    {
        
    }

    #endregion LoggedInState

    #region LoginErrorState

    void LoginErrorStartAction()
    {
        if (loginErrorEvent != null)
            loginErrorEvent();

        // This gives the retry delay; for example, at 60 frames per second it is about 90 frames.
        LoginDelay = 1.5f;
    }

    /// <summary>
    /// Once the countdown passes zero, the start logic is called directly instead of entering
    /// StartLogin. It moves to an email or device state, so the countdown stops until another
    /// failure re-enters LoginError.
    /// </summary>
    void LoginErrorUpdateAction()
    {
				LoginDelay -= Time.deltaTime;
				if (LoginDelay < 0.0f) 
						StartLoginStartAction ();
    }

    #endregion LoginErrorState

    #region Helper

		/// <summary>
		/// The device identifier is loaded here but is never saved by SaveLoginPreferences.
		/// </summary>
		void LoadLoginPreferences()
		{
				email	= LocalUserData.Instance.GetEmail();
        password = LocalUserData.Instance.GetPassword();
        social = LocalUserData.Instance.GetSocial();
        deviceIdentifier = LocalUserData.Instance.GetDeviceIdentifier();
		}

		void SaveLoginPreferences()
		{
				LocalUserData.Instance.SetEmail(email);
        LocalUserData.Instance.SetPassword(password);
        LocalUserData.Instance.SetSocial(social);
		}

    #endregion Helper

}
