/*
 * Runs the checks and popups shown when the main menu opens, as a state machine on
 * StateController. BeginCheck starts at Startup, which waits for a connection, and then account
 * data is refreshed. Popups are then offered one at a time: new version, daily login, each pending
 * subscription, and then at most one of news, special offer, menu help or rate request, tried in
 * that order. Each popup state's update action watches MenuManager's current popup and moves on
 * once it is gone or has changed type. Complete sets IsComplete for callers to poll.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DataModel;

public class MainMenuOverlayController : StateController
{
    /// <summary>
    /// States are named by this enum's ToString text, so AddState and every NextState call must use
    /// the same members.
    /// </summary>
    public enum OverlayState
    {
        Startup,
        DailyLogin,
        NewVersionPopup,
        DailyLoginPopup,
        SubscriptionPopup,
        GeneralNewsPopup,
        SpecialOfferPopup,
        MenuHelpPopup,
        RateAppPopup,
        NativeRateAppPopup,
        Complete,
    }

    public MainMenuScreen mainMenu;
    public GameObject DailyLoginPrefab;
    public GameObject SubscriptionPrefab;
    public GameObject NewsPrefab;
    public GameObject SpecialOfferPrefab;
    public GameObject MenuHelpPrefab;
    public GameObject NewVersionPrefab;
    public GameObject RateAppPrefab;

    /// <summary>
    /// BeginCheck sets this false, and the Complete state sets it true. It is hidden from the
    /// inspector but stays public so callers can poll it.
    /// </summary>
    [HideInInspector]
    public bool IsComplete;

    /// <summary>
    /// Guards Initialize so states are registered once, even if BeginCheck runs again.
    /// </summary>
    private bool initialized = false;

	private const string kVersionPopupTimeKey = "VersionPopupRequest";
	/// <summary>
	/// Example: a stamp made at 08:00 blocks the version popup until 08:00 the next day.
	/// </summary>
	private const int VersionRequestHours = 24;	// Game time hours between version popups

    private const string kRateTheAppTimeKey = "RateTheAppRequest";
    /// <summary>
    /// Minimum hours between rate requests, counted from the time laterAction stores.
    /// </summary>
    private const int RateTheAppHours = 96;

    /// <summary>
    /// When true, Complete refetches account data before setting IsComplete.
    /// </summary>
    private bool getServerData = false;

    private void Initialize()
    {
        if (initialized == true)
            return;

        initialized = true;

        // DailyLogin and Complete register only a start action, because their start code either
        // moves on by itself or ends the run.
        AddState(OverlayState.Startup.ToString(), new Action(StartupStartAction), new Action(StartupUpdateAction));
        AddState(OverlayState.DailyLogin.ToString(), new Action(DailyLoginStartAction));
        AddState(OverlayState.NewVersionPopup.ToString(), new Action(NewVersionPopupStartAction), new Action(NewVersionPopupUpdateAction));
        AddState(OverlayState.DailyLoginPopup.ToString(), new Action(DailyLoginPopupStartAction), new Action(DailyLoginPopupUpdateAction));
        AddState(OverlayState.SubscriptionPopup.ToString(), new Action(SubscriptionPopupStartAction), new Action(SubscriptionPopupUpdateAction));
        AddState(OverlayState.GeneralNewsPopup.ToString(), new Action(GeneralNewsPopupStartAction), new Action(GeneralNewsPopupUpdateAction));
        AddState(OverlayState.SpecialOfferPopup.ToString(), new Action(SpecialOfferPopupStartAction), new Action(SpecialOfferPopupUpdateAction));
        AddState(OverlayState.MenuHelpPopup.ToString(), new Action(MenuHelpPopupStartAction), new Action(MenuHelpPopupUpdateAction));
        AddState(OverlayState.RateAppPopup.ToString(), new Action(RateAppPopupStartAction), new Action(RateAppPopupUpdateAction));
        AddState(OverlayState.NativeRateAppPopup.ToString(), new Action(NativeRateAppPopupStartAction), new Action(NativeRateAppPopupUpdateAction));
        AddState(OverlayState.Complete.ToString(), new Action(CompleteStartAction));
    }

    /// <summary>
    /// Can be called again to rerun the whole sequence. IsComplete stays false until Complete is
    /// reached again.
    /// </summary>
    public void BeginCheck()
    {
        IsComplete = false;

        Initialize();
        NextState(OverlayState.Startup.ToString());
    }

    private void StartupStartAction()
    {
    }

    private void StartupUpdateAction()
    {
        // Need to be able to check internet connection to access login
        if (ConnectionManager.Instance != null && ConnectionManager.Instance.IsConnected == ConnectionManager.eConnection.True)
        {
            // Until a ConnectionManager exists and reports True, the machine stays in Startup and
            // tests again on the next update.
            NextState(OverlayState.DailyLogin.ToString());
        }
    }

    private void DailyLoginStartAction()
    {
        // All branches below end at NewVersionPopup. They differ only in what is fetched first.
        string nextState = OverlayState.NewVersionPopup.ToString();

        // Check login state is required before anything that needs login update state
        // Do once, or, ask the server if the data is stale
        if (ErrorController.Instance.HasAnError == false && DailyLoginData.Instance.CheckDailyTick() == true)
        {
            // A due daily tick runs the server check and then reloads account data.
            StartCoroutine(DailyTickCoroutine(nextState));
        }
        else
        {
            // Only load the user data if we're not checking the DailyTick
            if(RewardsData.Instance.DailyGemRewards != null)
            {
                // Otherwise, account data is reloaded only when DailyGemRewards already holds
                // data; with none, the flow moves on at once.
                StartCoroutine(LoginUpdateCoroutine(nextState));
            }
            else
            {
                NextState(nextState);
            }
        }
    }

    /// <summary>
    /// Two steps, each a callback-based call awaited by yielding one frame at a time until a flag
    /// set by the callback flips. A failed cloud script skips step 2. On any failure, the wait
    /// screen is still hidden and the flow still advances to nextState.
    /// </summary>
    private IEnumerator DailyTickCoroutine(string nextState)
    {
        // Don't allow any interaction while updating
        MenuManager.Instance.ShowPleaseWait();

        // Step 1
        bool cloudScriptSuccess = false;
        bool error = false;
        // The lambda captures the local flags, so it can set them whenever AccountManager invokes
        // it.
        AccountManager.CloudScriptResponseDelegate response = (Dictionary<string, string> data, bool result) =>
        {
            if (result == true)
            {
                cloudScriptSuccess = true;
            }
            else
            {
                error = true;
            }
        };
        AccountManager.Instance.RunCloudScript("CheckDailyUpdate", null, response);

        while (cloudScriptSuccess == false && error == false)
        {
            yield return null;
        }

        if (error == true)
        {
            MenuManager.Instance.HidePleaseWait();
            NextState(nextState);
            yield break;
        }

        // Step 2
        bool userDataSuccess = false;
        // Reuses the same error flag. It is still false here, because step 1 would otherwise have
        // exited.
        Action<bool> dataResponse = (bool result) =>
        {
            if (result == true)
            {
                userDataSuccess = true;
            }
            else
            {
                error = true;
            }
        };
        // Asks for virtual currency, read-only data and regular user data in one combined call.
        List<AccountManager.eAccountDataPayload> outData = new List<AccountManager.eAccountDataPayload>();
        outData.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
        outData.Add(AccountManager.eAccountDataPayload.UserReadOnlyData);
        outData.Add(AccountManager.eAccountDataPayload.UserData);
        AccountManager.Instance.GetCombinedAccountInfo(outData, dataResponse);

        while (userDataSuccess == false && error == false)
        {
            yield return null;
        }

        // Reached after success or error alike.
        MenuManager.Instance.HidePleaseWait();
        NextState(nextState);
    }

    /// <summary>
    /// Same as step 2 of DailyTickCoroutine: one combined account fetch behind the wait screen,
    /// then nextState whatever the result.
    /// </summary>
    private IEnumerator LoginUpdateCoroutine(string nextState)
    {
        // Don't allow any interaction while updating
        MenuManager.Instance.ShowPleaseWait();

        bool error = false;

        bool userDataSuccess = false;
        Action<bool> dataResponse = (bool result) =>
        {
            if (result == true)
            {
                userDataSuccess = true;
            }
            else
            {
                error = true;
            }
        };
        List<AccountManager.eAccountDataPayload> outData = new List<AccountManager.eAccountDataPayload>();
        outData.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
        outData.Add(AccountManager.eAccountDataPayload.UserReadOnlyData);
        outData.Add(AccountManager.eAccountDataPayload.UserData);
        AccountManager.Instance.GetCombinedAccountInfo(outData, dataResponse);

        while (userDataSuccess == false && error == false)
        {
            yield return null;
        }

        MenuManager.Instance.HidePleaseWait();
        NextState(nextState);
    }

	/// <summary>
	/// When the account is behind the latest version, the popup is shown at most once per
	/// VersionRequestHours. Otherwise the flow goes straight to DailyLoginPopup.
	/// </summary>
	private void NewVersionPopupStartAction()
	{
		if(AccountData.Instance.HasLatestVersion == true)
		{
			// Latest version! No need to update!
			NextState(OverlayState.DailyLoginPopup.ToString());
			return;
		}

		// No longest version but we're notifying version updates

		// Do they have the time?
		if(PlayerDataGameTimestamps.Instance.ContainsKey(kVersionPopupTimeKey))
		{
			DateTime t = PlayerDataGameTimestamps.Instance.GetTimestamp(kVersionPopupTimeKey);
			t = t.AddHours(VersionRequestHours);
			
			// Example: a stamp at 08:00 checked at 20:00 the same day gives t of 08:00 the next
			// day. That is later than now, so cmp is 1 and the popup is skipped. Checked at 09:00
			// the next day, t is earlier and the popup shows.
			int cmp = t.CompareTo(System.DateTime.Now);

			if(cmp == 1)
			{
				// We don't have time yet!
				NextState(OverlayState.DailyLoginPopup.ToString());
				return;
			}

		}

		// Set the new timestamp
		PlayerDataGameTimestamps.Instance.SetTimestamp(kVersionPopupTimeKey, System.DateTime.Now);

		// Show Version popup
		GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(NewVersionPrefab);
		// The new stamp is written before the popup opens, so the wait counts from when it was
		// shown.
		MenuManager.Instance.AttachNewMenu(newlevelMenuObj);
		
		// Open the Menu
		MenuManager.Instance.OpenPopup(newlevelMenuObj.GetComponent<Animator>());

	}

    /// <summary>
    /// Stays here while the current popup is a NewVersionPopup. No popup, or one of another type,
    /// moves on to DailyLoginPopup. Most later update actions use the same test with their own
    /// component type.
    /// </summary>
    private void NewVersionPopupUpdateAction()
    {
        GameObject popup = MenuManager.Instance.GetCurrentPopup();

        // Check to see if the object disappeared
        if(popup == null)
        {
            NextState(OverlayState.DailyLoginPopup.ToString());
            return;
        }

        // Check to see if it's been removed from the stack
        NewVersionPopup nvm = popup.GetComponent<NewVersionPopup>();
        if(nvm == null)
        {
            NextState(OverlayState.DailyLoginPopup.ToString());
            return;
        }
    }

    private void DailyLoginPopupStartAction()
    {
        // With no daily gem rewards loaded, there is nothing to show, so subscriptions are checked
        // next.
        if(RewardsData.Instance.DailyGemRewards == null)
        {
            NextState(OverlayState.SubscriptionPopup.ToString());
            return;
        }

        GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(DailyLoginPrefab);
        MenuManager.Instance.AttachNewMenu(newlevelMenuObj);
        
        // Open the Menu
        MenuManager.Instance.OpenPopup(newlevelMenuObj.GetComponent<Animator>());
    }

    private void DailyLoginPopupUpdateAction()
    {
        GameObject popup = MenuManager.Instance.GetCurrentPopup();

        // Check to see if the object disappeared
        if(popup == null)
        {
            NextState(OverlayState.SubscriptionPopup.ToString());
            return;
        }

        // Check to see if it's been removed from the stack
        DailyLoginPopup dlm = popup.GetComponent<DailyLoginPopup>();
        if(dlm == null)
        {
            NextState(OverlayState.SubscriptionPopup.ToString());
            return;
        }
    }

    private void SubscriptionPopupStartAction()
    {
        // When a subscription remains, a popup opens and the machine stays in this state. Once the
        // list is empty, the gem and key subscription rewards are cleared and the flow moves to
        // news.
        if (CheckNextSubscription() == false)
        {
            // Supplied, but we've based it on the previous data setup, so reset it
            RewardsData.Instance.GemSubscriptionRewards = null;
            RewardsData.Instance.KeySubscriptionRewards = null;
            NextState(OverlayState.GeneralNewsPopup.ToString());
            return;
        }
    }

    /// <summary>
    /// Returns true after opening a popup for one subscription, and false when SubscriptionRewards
    /// is empty. SetSubscription is given the data before the popup is attached and opened.
    /// </summary>
    private bool CheckNextSubscription()
    {
        // Don't take out rewards until all the subscriptions are taken care of

        if (SubscriptionsData.Instance.SubscriptionRewards.Count == 0)
        {
            return false;
        }

        SubscriptionRewardData data = SubscriptionsData.Instance.GetSubscription();

        // Create Object
        GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(SubscriptionPrefab);
        SubscriptionPopup script = newlevelMenuObj.GetComponent<SubscriptionPopup>();
        script.SetSubscription(data);
        MenuManager.Instance.AttachNewMenu(newlevelMenuObj);

        // Open the Menu
        MenuManager.Instance.OpenPopup(newlevelMenuObj.GetComponent<Animator>());

        return true;
    }

    /// <summary>
    /// Instead of leaving, this reruns the start action when the popup closes. Subscriptions
    /// therefore show one after another until the list is empty.
    /// </summary>
    private void SubscriptionPopupUpdateAction()
    {
        GameObject popup = MenuManager.Instance.GetCurrentPopup();

        // Check to see if the object disappeared
        if(popup == null)
        {
            // Reset check
            SubscriptionPopupStartAction();
            return;
        }

        // Check to see if it's been removed from the stack
        SubscriptionPopup script = popup.GetComponent<SubscriptionPopup>();
        if(script == null)
        {
            // Reset check
            SubscriptionPopupStartAction();
            return;
        }
    }

    private void GeneralNewsPopupStartAction()
    {
        // Check to see if there is an item in the Title News Data
        string gameNewsdId = TitleNewsData.Instance.GetGameNewsId();
        // An empty news id skips to the special offer.
        if (gameNewsdId == string.Empty)
        {
            NextState(OverlayState.SpecialOfferPopup.ToString());
            return;
        }

        // Create Object
        GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(NewsPrefab);
        MenuManager.Instance.AttachNewMenu(newlevelMenuObj);
        NewsPopupManager script = newlevelMenuObj.GetComponent<NewsPopupManager>();
        script.ViewNewsitem(gameNewsdId);

        // Open the Menu
        MenuManager.Instance.OpenPopup(newlevelMenuObj.GetComponent<Animator>());
    }

    /// <summary>
    /// Closing the news ends the run at Complete, so the offer, help and rate popups are reached
    /// only when there is no news.
    /// </summary>
    private void GeneralNewsPopupUpdateAction()
    {
        GameObject popup = MenuManager.Instance.GetCurrentPopup();

        // Check to see if the object disappeared
        if(popup == null)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }

        // Check to see if it's been removed from the stack
        NewsPopupManager script = popup.GetComponent<NewsPopupManager>();
        if(script == null)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }
    }

    /// <summary>
    /// Shown at most once. It is skipped when the starter offer is unavailable or the
    /// "GemsStarterOffer" entry is already set, and that entry is set right after opening.
    /// </summary>
    private void SpecialOfferPopupStartAction()
    {
        DebugLogger.Log("SpecialOfferPopupStartAction");

        // Available and not checked before
        if(StarterOfferData.Available == false || UserNotificationData.Instance.GetEntry("GemsStarterOffer") == true)
        {
            NextState(OverlayState.MenuHelpPopup.ToString());
            return;
        }
        
        // Need to know if there's an offer
        GemShopItemData data = GemData.Instance.GetGemShopOfferData();
        // Without offer data the entry stays unset, so a later run checks again.
        if(data == null)
        {
            NextState(OverlayState.MenuHelpPopup.ToString());
            return;
        }

        // We don't want it to use 'NewsPopupManager' as we're just using the News Item cards as a convenience for display
        // That's not how the data is handled so a 'Current' Special Offer Card wouldn't make ange sense.
        // This "new" popup will use a news 'Login' card
        GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(SpecialOfferPrefab);
        MenuManager.Instance.AttachNewMenu(newlevelMenuObj);
        SpecialOfferMenu script = newlevelMenuObj.GetComponent<SpecialOfferMenu>();
        script.UpdateFields(data);
        
        // Open the Menu
        MenuManager.Instance.OpenPopup(script.GetComponent<Animator>());

        UserNotificationData.Instance.SetEntry("GemsStarterOffer", true);
    }

    /// <summary>
    /// Closing the offer ends the run at Complete, skipping menu help and the rate request.
    /// </summary>
    private void SpecialOfferPopupUpdateAction()
    {
        GameObject popup = MenuManager.Instance.GetCurrentPopup();

        // Check to see if the object disappeared
        if(popup == null)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }

        // Check to see if it's been removed from the stack
        SpecialOfferMenu script = popup.GetComponent<SpecialOfferMenu>();
        if(script == null)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }
    }

    /// <summary>
    /// Menu help opens at most one tip. With none due, the rate request is tried next.
    /// </summary>
    private void MenuHelpPopupStartAction()
    {
        DebugLogger.Log("MenuHelpPopupStartAction");
        if (CheckMenuNotifications() == false)
        {
            NextState(OverlayState.RateAppPopup.ToString());
            return;
        }

    }

    /// <summary>
    /// Closing the help popup ends the run at Complete.
    /// </summary>
    private void MenuHelpPopupUpdateAction()
    {
        GameObject popup = MenuManager.Instance.GetCurrentPopup();

        // Check to see if the object disappeared
        if(popup == null)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }

        // Check to see if it's been removed from the stack
        PlayerHelpMenu phm = popup.GetComponent<PlayerHelpMenu>();
        if(phm == null)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }
    }

    /// <summary>
    /// Tries the tips in a fixed order: GemShop, Registration, Quests, Loot, ScrollsHelp. It takes
    /// the first whose notify flag is unset, whose action has never been done, and whose extra
    /// condition holds. The chosen tip's flag is set, so it will not show again.
    /// </summary>
    private bool CheckMenuNotifications()
    {
        string selectedTitle = string.Empty;

        // Gem Shop
        if(UserNotificationData.Instance.GetEntry("GemShopNotify") == false)
        {
            // Requires the gem shop never to have been opened and the player to hold 50 gems or
            // fewer.
            if(UserGameActionData.Instance.GetEntry(UserGameActionData.eActions.OpenedGemShop.ToString()) == 0
               && GemData.Instance.Gems < 51)
            {
                selectedTitle = "GemShop";
                UserNotificationData.Instance.SetEntry("GemShopNotify", true);
            }
        }
        // Registration Options
        if(selectedTitle == string.Empty && UserNotificationData.Instance.GetEntry("RegistrationNotify") == false)
        {
            // Level > 2 means level 3 or higher. Example: a level 2 player who has never opened
            // the empire gets no registration tip, and the check falls through to quests.
            if(UserGameActionData.Instance.GetEntry(UserGameActionData.eActions.OpenedEmpire.ToString()) == 0
               && HeroData.Instance.LevelData.Level > 2)
            {
                selectedTitle = "Registration";
                UserNotificationData.Instance.SetEntry("RegistrationNotify", true);
            }
        }
        // Daily Quests
        if(selectedTitle == string.Empty && UserNotificationData.Instance.GetEntry("QuestsNotify") == false)
        {
            if(UserGameActionData.Instance.GetEntry(UserGameActionData.eActions.OpenedQuests.ToString()) == 0
               && GameQuestData.Instance.CompletedUnclaimedQuestsCount > 0)
            {
                selectedTitle = "Quests";
                UserNotificationData.Instance.SetEntry("QuestsNotify", true);
            }
        }
        // Loot
        if(selectedTitle == string.Empty && UserNotificationData.Instance.GetEntry("LootNotify") == false && HeroData.Instance.LevelData.Level > 1)
        {
            if(UserGameActionData.Instance.GetEntry(UserGameActionData.eActions.OpenedLoot.ToString()) == 0
               && LootData.Instance.HasOpenedLootKeys() == false)
            {
                selectedTitle = "Loot";
                UserNotificationData.Instance.SetEntry("LootNotify", true);
            }
        }
        // Scrolls
        if(selectedTitle == string.Empty && UserNotificationData.Instance.GetEntry("ScrollsNotify") == false)
        {
            if(UserGameActionData.Instance.GetEntry(UserGameActionData.eActions.OpenedScrolls.ToString()) == 0
               && HeroData.Instance.LevelData.Level > 1)
            {
                selectedTitle = "ScrollsHelp";
                UserNotificationData.Instance.SetEntry("ScrollsNotify", true);
            }
        }

        // Flags were changed in memory while the tip was picked, but they are saved only when a
        // tip is actually shown.
        if(selectedTitle != string.Empty)
        {
            GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(MenuHelpPrefab);
            MenuManager.Instance.AttachNewMenu(newlevelMenuObj);
            PlayerHelpMenu script = newlevelMenuObj.GetComponent<PlayerHelpMenu>();
            script.ShowHelp(selectedTitle);
            
            // Open the Menu
            MenuManager.Instance.OpenPopup(script.GetComponent<Animator>());

            // Save latest settings
            UserNotificationData.Instance.SaveNotifications();
        }

        return selectedTitle != string.Empty;
    }

    /// <summary>
    /// Asks only from level 5, while the app is unrated and the "RateApp" system is active, and at
    /// most once per RateTheAppHours. Every failed check goes to Complete. Nothing here writes the
    /// timestamp; only laterAction stores it.
    /// </summary>
    private void RateAppPopupStartAction()
    {
        // Check
        bool show = AccountManager.Instance.GameSystemActive("RateApp");

        if (HeroData.Instance.LevelData.Level < 5 || AccountUserData.Instance.generalPlayerData.AppRated == true || show == false)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }


        // Do they have the time?
        if (PlayerDataGameTimestamps.Instance.ContainsKey(kRateTheAppTimeKey))
        {
            DateTime t = PlayerDataGameTimestamps.Instance.GetTimestamp(kRateTheAppTimeKey);
            t = t.AddHours(RateTheAppHours);

            // Same test as the version popup: a result of 1 means fewer than RateTheAppHours have
            // passed since the stored time.
            int cmp = t.CompareTo(System.DateTime.Now);

            if (cmp == 1)
            {
                // We don't have time yet!
                NextState(OverlayState.Complete.ToString());
                return;
            }

        }

            GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(RateAppPrefab);
            MenuManager.Instance.AttachNewMenu(newlevelMenuObj);

            // Open the Menu
            MenuManager.Instance.OpenPopup(newlevelMenuObj.GetComponent<Animator>());

            Debug.Log("Rate the App!!!!");
    }

    /// <summary>
    /// Closing the request, or the current popup changing type, ends the run.
    /// </summary>
    private void RateAppPopupUpdateAction()
    {
        GameObject popup = MenuManager.Instance.GetCurrentPopup();

        // Check to see if the object disappeared
        if (popup == null)
        {
            Debug.Log("Popup completed");
            NextState(OverlayState.Complete.ToString());
            return;
        }

        // Check to see if it's been removed from the stack
        RateThisAppRequest nvm = popup.GetComponent<RateThisAppRequest>();
        if (nvm == null)
        {
            Debug.Log("Popup completed");
            NextState(OverlayState.Complete.ToString());
            return;
        }
    }

    /// <summary>
    /// Applies the same level, rated and timestamp checks as RateAppPopupStartAction, without the
    /// GameSystemActive test, and then looks up localized texts for a rate prompt.
    /// </summary>
    private void NativeRateAppPopupStartAction()
    {
        DebugLogger.Log("NativeRateAppPopupStartAction");

        // Level?
        if (HeroData.Instance.LevelData.Level < 5 || AccountUserData.Instance.generalPlayerData.AppRated == true)
        {
            NextState(OverlayState.Complete.ToString());
            return;
        }

        DebugLogger.Log("NativeRateAppPopupStartAction 2");

        // Do they have the time?
        if (PlayerDataGameTimestamps.Instance.ContainsKey(kRateTheAppTimeKey))
        {
            DateTime t = PlayerDataGameTimestamps.Instance.GetTimestamp(kRateTheAppTimeKey);
            t = t.AddHours(RateTheAppHours);

            int cmp = t.CompareTo(System.DateTime.Now);

            if (cmp == 1)
            {
                // We don't have time yet!
                NextState(OverlayState.Complete.ToString());
                return;
            }

        }


            DebugLogger.Log("NativeRateAppPopupStartAction 3");

        string title = TextHelpers.LocalizedText("[RATE_APP_BODY]");
            string message = TextHelpers.LocalizedText("[RATE_APP_BODY_2]");
            string okStr = TextHelpers.LocalizedText("[YES]");
            string laterStr = TextHelpers.LocalizedText("[RATE_LATER]");
            string neverStr = TextHelpers.LocalizedText("[RATE_NEVER]");
    }

    /// <summary>
    /// Opens the rating URL, marks the app rated with a yes, flags the player data as changed, and
    /// ends at Complete.
    /// </summary>
    private void okAction()
    {
        Application.OpenURL(AccountData.Instance.AppInfo.rateURL);
        Debug.Log("Rate Option picked");
        AccountUserData.Instance.generalPlayerData.AppRated = true;
        AccountUserData.Instance.generalPlayerData.AppRateYes = true;
        AccountUserData.Instance.generalPlayerDataChanged = true;
        NextState(OverlayState.Complete.ToString());
    }

    /// <summary>
    /// Storing the current time makes both rate states wait another RateTheAppHours.
    /// </summary>
    private void laterAction()
    {
        PlayerDataGameTimestamps.Instance.SetTimestamp(kRateTheAppTimeKey, System.DateTime.Now);
        Debug.Log("Remind Option picked");
        NextState(OverlayState.Complete.ToString());
    }

    /// <summary>
    /// Marks the app rated without AppRateYes, which stops both rate states from asking again.
    /// </summary>
    private void neverAction()
    {
        Debug.Log("Declined Option picked");
        AccountUserData.Instance.generalPlayerData.AppRated = true;
        AccountUserData.Instance.generalPlayerDataChanged = true;
        NextState(OverlayState.Complete.ToString());
    }

    private void NativeRateAppPopupUpdateAction()
    {
        
    }

    /// <summary>
    /// Final state. IsComplete is set here directly, or after a data refresh.
    /// </summary>
    private void CompleteStartAction()
    {
        DebugLogger.Log("CompleteStartAction");
        Debug.Log("MainMenuOverlayController complete!");

        if(getServerData == false)
        {
            IsComplete = true;
        }
        else
        {
            StartCoroutine(CompleteGetDataCoroutine());
        }
    }

    /// <summary>
    /// Refetches the same account data as LoginUpdateCoroutine, without the wait screen. IsComplete
    /// is set whether the fetch succeeded or failed.
    /// </summary>
    private IEnumerator CompleteGetDataCoroutine()
    {
        // Step 2
        bool userDataSuccess = false;
        bool error = false;

        Action<bool> dataResponse = (bool result) =>
        {
            if (result == true)
            {
                userDataSuccess = true;
            }
            else
            {
                error = true;
            }
        };

        List<AccountManager.eAccountDataPayload> outData = new List<AccountManager.eAccountDataPayload>();
        outData.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
        outData.Add(AccountManager.eAccountDataPayload.UserReadOnlyData);
        outData.Add(AccountManager.eAccountDataPayload.UserData);
        AccountManager.Instance.GetCombinedAccountInfo(outData, dataResponse);

        while (userDataSuccess == false && error == false)
        {
            yield return null;
        }

        IsComplete = true;
    }
}
