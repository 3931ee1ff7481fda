/*
 * Persistent entry point for social features. One instance picks the platform SocialController,
 * initialises it and the Facebook SDK, and relays the controller's login changes through the
 * static LoginChangedEvent. Other code calls StartLogin to begin authentication, and calls the
 * report and show methods, which look up title data by id and pass it to the chosen controller.
 * LoginState, SocialType and the forwarding methods read socialController, which is set only in
 * Initialise, so Start or StartLogin must have run first.
 */
using System;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.SocialPlatforms;

//----------------------------------

public class SocialManager : MonoBehaviour
{
    public GameCenterController AppleSocialController;
    public GooglePlusController GoogleSocialController;
        
    //--------------------------------------------------------
    public static event Action LoginChangedEvent;
    public static SocialManager Instance { get; private set; }

    public SocialController.eLoginState LoginState { get { return socialController.IsLoggedIn; } }

    public SocialController.eSocialType SocialType { get { return socialController.SocialType; } }

    private SocialController socialController;

    private bool initialised;
    
    //--------------------------------------------------------
    
	void Awake ()
    {
        // Initialise static instance
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Makes sure this transfers across to other scenes
        DontDestroyOnLoad(gameObject);
    }

	// Use this for initialization
	void Start ()
	{
        Initialise();
	}

    /// <summary>
    /// Sets up the social login systems and the facebook controller, does not start login process
    /// for social systems
    /// </summary>
    void Initialise()
    {
        // Check we've not already initialised this
        if (initialised)
            return;

        // Temp work around
        socialController = GoogleSocialController;
        // Both branches choose GoogleSocialController, so the Google controller is used on every
        // platform; AppleSocialController is read only by GetGameCenterPlayerID.
        if (Application.platform == RuntimePlatform.Android)
            socialController = GoogleSocialController;

        DebugLogger.Log("Social Platform Initialise");

        socialController.Initialise();
        // Subscribed once, behind the initialised guard, so the relay fires only once per change.
        socialController.LoginChangedEvent += SocialController_LoginChangedEvent;
        
        // Skipped when the SDK already reports that it is initialised.
        if (!FB.IsInitialized)
            FB.Init(FBInitCallback);

        initialised = true;
    }

    void FBInitCallback()
    {
        if (FB.IsInitialized)
        {
            DebugLogger.Log("Facebook Initialise Success");
            Debug.Log("Facebook Initialise Success");
        }
        else
        {
            DebugLogger.Log("Facebook Initialise Fail");
            Debug.Log("Facebook Initialise Fail");
        }
    }

    //--------------------------------------------------------

    /// <summary>
    /// This should be called by a title/login once this higher layer has been initialised (after load to title...)
    /// it will attempt to login to the platform
    /// </summary>
    public void StartLogin()
    {
        // This lets StartLogin run even before Start; the initialised flag makes a repeat call do
        // nothing.
        Initialise();

        // Only the Pending state starts a login, so after one success or failure further calls do
        // nothing.
        if (LoginState == SocialController.eLoginState.Pending)
        {
            DebugLogger.Log("StartLogin: Pending, LoginToPlatform");
            socialController.LoginToPlatform();
        }
    }

    /// <summary>
    /// Forwards the instance event to the static one, so UI can subscribe without a reference to
    /// the controller.
    /// </summary>
    private void SocialController_LoginChangedEvent()
    {
        if (LoginChangedEvent != null)
            LoginChangedEvent();
    }

    public string GetGameCenterPlayerID()
    {
        // Reads the Apple controller directly rather than socialController, so it returns empty
        // unless that controller itself is logged in.
        if (AppleSocialController.IsLoggedIn == SocialController.eLoginState.LoggedIn)
            return AppleSocialController.GameCenterPlayerID;

        return string.Empty;
    }

    public string GetGooglePlayToken()
    {
        if (GoogleSocialController.IsLoggedIn == SocialController.eLoginState.LoggedIn)
            return GoogleSocialController.GooglePlusToken;

        return string.Empty;
    }

    //--------------------------------------------------------

    public void ReportAchievement(PlayerAchievement achievement, Action<bool> resultAction)
    {
        DebugLogger.Log("SM Achievement: " + achievement.Id);
        // Maps the player's achievement id to title data; the controller then uses its AppleId or
        // GoogleId.
        TitleAchievementData achievementData = AchievementData.Instance.GetTitleAchievementDataById(achievement.Id);

        // Wraps the caller's callback so the result is logged before it is passed on.
        Action<bool> achResult = (result) =>
        {
            DebugLogger.Log("Result: " + result);
            
            if (resultAction != null)
                resultAction(result);
        };

        socialController.ReportAchievementComplete(achievementData, achResult);
    }

    public void ReportLeaderboardStat(SingleStatistic stat, Action<bool> resultAction)
    {
        TitleLeaderboardData leaderboardData = LeaderboardData.Instance.GetTitleLeaderBoardById(stat.Id);

        // The statistic's Amount is sent as the leaderboard score.
        socialController.ReportLeaderboardValue(leaderboardData, stat.Amount);
    }

    //--------------------------------------------------------

    public void ShowAchievements()
    {
        socialController.ViewAchievements();
    }

    public void ShowLeaderboards()
    {
        socialController.ViewLeaderboards();
    }
}
