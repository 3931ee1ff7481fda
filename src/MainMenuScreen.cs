/*
 * Runs the main menu screen: it plays menu music and passes open, close, show and hide events to
 * the hero selection controller. Each frame it refreshes the sync indicator, the introductory
 * offer and the quest and loot badges. Two countdown timers in Update save queued user actions
 * every 30 seconds and poll boost expiry to show or hide the boosts button. Most button handlers
 * first check that the menu has focus, that the account is not banned, that there is a connection
 * and that the data is loaded. Only then do they instantiate a prefab, attach it through
 * MenuManager and push it or open it as a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MainMenuScreen : MenuScreen
{
    public AudioClip MenuMusic;

    [SerializeField] public LandingScreen LandingScreen;
    [SerializeField] public MainHeroSelectionController HeroSelectionController;

    public GameObject IntroductoryOffer;
    public Image offerImage;
    public GameObject SpellsNotificationObject;
    public GameObject LootNotificationObject;
    public GameObject QuestsNotificationObject;
    public GameObject ShopNotificationObject;

    public GameObject GemDetailsPrefab;
    public GameObject HeroDetailsPrefab;
    public GameObject GemShopPrefab;
    public MainMenuOverlayController MainOverlay;

    public GameObject BoostsInfoButton;
    public GameObject BoostsInfoPrefab;

    /// <summary>
    /// Fetched from this GameObject in Start; FriendsButtonPressed uses it to show pending
    /// notifications instead of opening the friends menu.
    /// </summary>
    private FriendsNotificationController FriendsController;

    /// <summary>
    /// Seconds left before the next action save and the next boost check; both count down by
    /// Time.deltaTime.
    /// </summary>
    float sendActionsWait = 0;
    float boostsCheckWait = 0;

    // Use this for initialization
    void Start()
    {
        // Needs a FriendsNotificationController on the same GameObject, because
        // FriendsButtonPressed reads it without a null check.
        FriendsController = GetComponent<FriendsNotificationController>();

        // All four badges start hidden; this class only turns the quest and loot badges back on,
        // from data in Update.
        SpellsNotificationObject.SetActive(false);
        LootNotificationObject.SetActive(false);
        QuestsNotificationObject.SetActive(false);
        ShopNotificationObject.SetActive(false);

        StarterOfferData.Instance.UpdateOffer();
        MainOverlay.BeginCheck();
        // The first save waits 30 seconds, but the boost check is due at once, so the CheckBoosts
        // call below runs it immediately instead of waiting for Update.
        sendActionsWait = 30.0f;
        boostsCheckWait = 0;

        CheckBoosts();
    }

    // Update is called once per frame
    void Update()
    {
        // ShowSync or HideSync is called every frame, so the sync overlay stays up until the
        // initial inventory has arrived.
        if (!PlayFabAccountManager.HasInitialInventory)
        {
            MenuManager.Instance.ShowSync();
        }
        else
        {
            MenuManager.Instance.HideSync();
        }

        CheckOffer();

        // The quest badge shows when at least one completed quest is unclaimed; the loot badge
        // shows at 5 or more tokens.
        QuestsNotificationObject.SetActive((GameQuestData.Instance.CompletedUnclaimedQuestsCount > 0));
        LootNotificationObject.SetActive((TokenData.Instance.Tokens > 4));

        CheckSendActions();
        CheckBoosts();
    }

    /// <summary>
    /// Reads boost expiry only when its timer runs out. With no active boost (expiry 0) it hides
    /// the button and checks again in 10 seconds. Otherwise it shows the button and waits 70% of
    /// the expiry value before the next read.
    /// </summary>
    private void CheckBoosts()
    {
        boostsCheckWait -= Time.deltaTime;
        if (boostsCheckWait > 0)
            return;

        // Example: an expiry value of 100 gives diff 70, so the next read comes after 70 seconds
        // of updates.
        float diff = BoostsData.Instance.GetActiveBoostExpiry() * 0.7f;

        if (diff == 0)
        {
            BoostsInfoButton.SetActive(false);

            boostsCheckWait = 10;

            return;
        }

        BoostsInfoButton.SetActive(true);

        boostsCheckWait = diff;
    }

    /// <summary>
    /// Saves queued user game actions at most once per 30 seconds, counted only while this
    /// component's Update runs.
    /// </summary>
    private void CheckSendActions()
    {
        sendActionsWait -= Time.deltaTime;

        if (sendActionsWait > 0)
            return;

        UserGameActionData.Instance.SaveActions();

        sendActionsWait = 30.0f;
        
    }

    /// <summary>
    /// The offer button stays hidden until the overlay check started in Start reports complete.
    /// After that it shows only when a starter offer is available and the gem data has at least one
    /// offer item.
    /// </summary>
    void CheckOffer()
    {
        if (!MainOverlay.IsComplete)
        {
            IntroductoryOffer.SetActive(false);
            return;
        }

        IntroductoryOffer.SetActive(StarterOfferData.Available && GemData.Instance.NumOfferItems > 0);
    }


    #region Menu Functions
    public override void MenuIsOpening()
    {
        SoundManager.Instance.PlayMusic(MenuMusic);
        HeroSelectionController.MainMenuOpening();

        // Warns about a missing connection each time the menu opens; the null check lets the menu
        // open before ConnectionManager exists.
        if (ConnectionManager.Instance != null && ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            MenuManager.Instance.ShowNoConnection();
        }
    }

    public void LanguageChanged()
    {
        HeroSelectionController.LanguageChanged();
    }

    public override void MenuIsClosing()
    {
        HeroSelectionController.MainMenuClosing();
    }

    public override void MenuIsShowing()
    {
        HeroSelectionController.MainMenuIsShowing();
    }

    public override void MenuIsHiding()
    {
        HeroSelectionController.MainMenuIsHiding();
    }

    public void OnClickGame()
    {

    }

    /// <summary>
    /// Opens as a popup with only the focus check, so it works offline or for a banned account.
    /// </summary>
    public void BoostsInfoPressed()
    {
        if (!HasFocus)
            return;

        GameObject menuObject = Instantiate(BoostsInfoPrefab);
        MenuManager.Instance.AttachNewMenu(menuObject);

        Animator anim = menuObject.GetComponent<Animator>();

        MenuManager.Instance.OpenPopup(anim);
    }

    public void IntroductoryOfferPressed()
    {
        if (!HasFocus)
            return;

        // The offer data is fetched first, so it can be passed to the details menu along with the
        // sprite shown on the offer button.
        DataModel.GemShopItemData offerData = GemData.Instance.GetGemShopOfferData();

        GameObject menuObject = Instantiate(GemDetailsPrefab);
        MenuManager.Instance.AttachNewMenu(menuObject);


        GemDetailsMenuManager g = menuObject.GetComponent<GemDetailsMenuManager>();
        g.UpdateFields(offerData,offerImage.sprite);
        

        Animator anim = g.GetComponent<Animator>();

        // Pushed as a full menu rather than a popup; the opened-offer action is counted
        // afterwards.
        MenuManager.Instance.PushMenu(anim);

        UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedOffer.ToString());

    }

    /// <summary>
    /// The shop opens only with focus, an unbanned account, a live connection and a loaded catalog;
    /// any failed check returns without feedback.
    /// </summary>
    public void ShopButtonPressed()
    {
        if (!HasFocus)
            return;

        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        if (!CatalogData.hasCatalog)
            return;

        GameObject menuObject = Instantiate(GemShopPrefab);
        ShopMenuManager g = menuObject.GetComponent<ShopMenuManager>();
        MenuManager.Instance.AttachNewMenu(menuObject);

        Animator anim = menuObject.GetComponent<Animator>();

        MenuManager.Instance.PushMenu(anim);
        // ShowGemsMenu runs after the shop is attached and its Animator is pushed to MenuManager.
        g.ShowGemsMenu();
    }

    /// <summary>
    /// Checks only focus here, then passes to PushMenu, which repeats that check and adds the ban
    /// and connection checks.
    /// </summary>
    public void PushEmpireNameMenu(Animator anim)
    {
        if (!HasFocus)
            return;

        PushMenu(anim);
    }

    /// <summary>
    /// Gives the settings menu a reference back to this screen. It opens as a popup without ban or
    /// connection checks, so it opens even offline or for a banned account.
    /// </summary>
    public void SettingsMenuPressed(GameObject menuPrefab)
    {
        if (!HasFocus)
            return;

        GameObject menuObject = Instantiate(menuPrefab);

        SettingeMenuManager g = menuObject.GetComponent<SettingeMenuManager>();
        g.MainMenu = this;

        MenuManager.Instance.AttachNewMenu(menuObject);

        Animator anim = menuObject.GetComponent<Animator>();

        MenuManager.Instance.OpenPopup(anim);

    }

    /// <summary>
    /// Shared path for prefab menus: with focus, no ban and a live connection, it instantiates the
    /// prefab, attaches it and pushes its Animator. The Empire, Spells, Loot and Quests handlers
    /// call it after their own data checks.
    /// </summary>
    public void PushPrefabMenu(GameObject menuPrefab)
    {
        if (!HasFocus)
            return;

        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        GameObject menuObject = Instantiate(menuPrefab);
        MenuManager.Instance.AttachNewMenu(menuObject);

        Animator anim = menuObject.GetComponent<Animator>();

        MenuManager.Instance.PushMenu(anim);
    }

    /// <summary>
    /// Pushes an Animator the caller already has, behind the same focus, ban and connection checks.
    /// </summary>
    public void PushMenu(Animator anim)
    {
        if (!HasFocus)
            return;

        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        MenuManager.Instance.PushMenu(anim);
    }

    /// <summary>
    /// Hero details need no connection, only an unbanned account with the initial inventory loaded.
    /// </summary>
    public void HeroInfoPressed()
    {
        if (!HasFocus)
            return;


        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        if (!PlayFabAccountManager.HasInitialInventory)
        {
            return;
        }

        // A details menu still referenced by the hero selection controller blocks opening a second
        // one.
        if(HeroSelectionController.HeroDetailsMenu != null)
        {
            return;
        }

       SoundManager.Instance.PlayButtonActivate();

        GameObject menuObject = Instantiate(HeroDetailsPrefab);
        MenuManager.Instance.AttachNewMenu(menuObject);
        // Setting this reference is what makes the check above reject further presses while it
        // stays non-null.
        HeroSelectionController.HeroDetailsMenu = menuObject.GetComponent<HeroDetailsMenuManager>();

        HeroSelectionController.UpdateHeroDetailsData();

        Animator anim = menuObject.GetComponent<Animator>();
        MenuManager.Instance.OpenPopup(anim);
    }

    public void OpenPopup(Animator anim)
    {
        if (!HasFocus)
            return;

        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        MenuManager.Instance.OpenPopup(anim);
    }

    /// <summary>
    /// Settings popup variant with only the focus check, unlike OpenPopup.
    /// </summary>
    public void OpenSettingsPopup(Animator anim)
    {
        if (!HasFocus)
            return;

        MenuManager.Instance.OpenPopup(anim);
    }

    public void FacebookPressed()
    {
    }
    /// <summary>
    /// Checks connection and ban here and again inside PushPrefabMenu, and also needs both user
    /// data and read-only user data loaded.
    /// </summary>
    public void EmpireMenuPressed(GameObject empireObject)
    {
        if (!HasFocus)
            return;


        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True
            || AccountData.Instance.IsBanned())
        { return; }

        if (!AccountUserData.HasUserData || !AccountUserData.HasReadOnlyUserData)
        { return; }

        PushPrefabMenu(empireObject);
    }
    /// <summary>
    /// Opens only once both spell catalog and spell inventory data are loaded.
    /// </summary>
    public void SpellsButtonPressed(GameObject spellsObject)
    {
        if (!HasFocus)
            return;


        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True
            || AccountData.Instance.IsBanned())
        { return; }

        if (!SpellData.HasCatalogData || !SpellData.HasInventoryData)
            return;

        PushPrefabMenu(spellsObject);

    }
    /// <summary>
    /// Opens only once both loot catalog and loot inventory data are loaded.
    /// </summary>
    public void LootButtonPressed(GameObject lootObject)
    {
        if (!HasFocus)
            return;


        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True
            || AccountData.Instance.IsBanned())
        { return; }

        if (!LootData.HasCatalogData || !LootData.HasInventoryData)
            return;

        PushPrefabMenu(lootObject);

    }
    /// <summary>
    /// Opens only once quest title data and the user's quest data are loaded.
    /// </summary>
    public void QuestsButtonPressed(GameObject questsObject)
    {
        if (!HasFocus)
            return;

        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True
            || AccountData.Instance.IsBanned())
        { return; }

        if (!GameQuestData.HasTitleData || !GameQuestData.HasUserQuestData)
            return;

        PushPrefabMenu(questsObject);
    }

    /// <summary>
    /// Pending friend notifications come first: a press with notifications shows them and opens no
    /// menu, and only with none pending is the friends prefab pushed.
    /// </summary>
    public void FriendsButtonPressed(GameObject friendsObject)
    {
        if (!HasFocus)
            return;

        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        { return; }

        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        if (FriendsController.HasNotifications)
        {
            FriendsController.ShowNotification();
            return;
        }

        GameObject menuObject = Instantiate(friendsObject);

        MenuManager.Instance.AttachNewMenu(menuObject);

        Animator anim = menuObject.GetComponent<Animator>();

        MenuManager.Instance.PushMenu(anim);
    }

    /// <summary>
    /// Leaderboards and achievements open with no focus, ban or connection check.
    /// </summary>
    public void LadderButtonPressed()
    {

        SocialManager.Instance.ShowLeaderboards();

    }

    public void AchievementsButtonPressed()
    {
        SocialManager.Instance.ShowAchievements();
    }

    /// <summary>
    /// Overload that takes a shop prefab: unlike the parameterless version it skips the catalog
    /// check and does not call ShowGemsMenu.
    /// </summary>
    public void ShopButtonPressed(GameObject shopObject)
    {
        if (!HasFocus)
            return;

        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        { return; }

        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        GameObject menuObject = Instantiate(shopObject);
        MenuManager.Instance.AttachNewMenu(menuObject);

        Animator anim = menuObject.GetComponent<Animator>();

        MenuManager.Instance.PushMenu(anim);
    }

    #endregion
}
