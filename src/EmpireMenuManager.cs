/*
 * Runs the empire screen, which shows the player's display name, hero level and XP, whether the
 * account has a username, and a support code, and lets the player pick a new display name. Start
 * subscribes to display-name and hero-level events, and OnDisable unsubscribes from them. Update
 * refreshes the registration panels every frame from cached state. A name request passes from
 * OnNameButtonPressed through DoNameCoroutine into UniqueDisplaynameGeneration, which calls the
 * account manager. Shared flags carry the asynchronous reply back to the polling coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using DataModel;
using TMPro;

public class EmpireMenuManager : MenuScreen
{
	public CellMenuName curvedEmpireName;

    public TmProTextInputHelper inputName;

    public TMP_Text LevelText;
    public TMP_Text ExperienceText;
    public StatBar ExperienceBar;
    public List<GameObject> SocialButtons;
    public GameObject MiscButton;
    public TextMeshProUGUI userAccountCode;
    public GameObject AccountCodeObject;

    public GameObject NoAccountNameInstructions;
    public GameObject HasAccountNameInstructions;

    /// <summary>
    /// Set by the display-name callback once the server has answered; DoNameCoroutine polls it
    /// every frame.
    /// </summary>
    bool hasCompletedDisplayname = false;
    bool hasCompletedUsername = false;
    bool hasCompletedPassword = false;
    /// <summary>
    /// Set together with hasCompletedDisplayname when the server rejects the name, so the coroutine
    /// can report failure rather than success.
    /// </summary>
    bool generationError = false;
    /// <summary>
    /// Guards against a second name request starting while one is in flight; cleared only by the
    /// completion delegate built in OnNameButtonPressed.
    /// </summary>
    bool isGeneratingName = false;
    /// <summary>
    /// Cached support code. UpdateRegistered copies it into the label every frame, so updating this
    /// field is enough to refresh the display.
    /// </summary>
    string supportName;

    //----------------------------------------------------
    void Start()
    {
        curvedEmpireName.ChangeName(AccountData.Instance.UserInfo.DisplayName);
        // Each subscription made here is removed in OnDisable.
        AccountData.userDisplayNameChanged += Instance_displayNameChangedEvent;
        HeroData.Instance.heroLevelDataChangedEvent += Instance_heroLevelDataChangedEvent;

        SetAccountName();
        UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedEmpire.ToString());
    }

    //----------------------------------------------------
    void Update()
    {
        UpdateRegistered();
    }

    //----------------------------------------------------
    void SetAccountName()
    {
        // An empty support name hides the whole code object instead of showing a blank label.
        supportName = AccountData.Instance.GetAccountSupportName();
        userAccountCode.text =  supportName;
        AccountCodeObject.SetActive((userAccountCode.text!=string.Empty) );
    }

    //----------------------------------------------------
    void Instance_displayNameChangedEvent()
    {
        curvedEmpireName.ChangeName(AccountData.Instance.UserInfo.DisplayName);
        // Only the cached value changes here; the label picks it up on the next Update through
        // UpdateRegistered.
        supportName = AccountData.Instance.GetAccountSupportName();
    }

    //----------------------------------------------------
    void Instance_heroLevelDataChangedEvent()
    {
        UpdateDetails();
    }

    //----------------------------------------------------
    void OnDisable()
    {
        // The name is removed immediately on disable, whereas MenuIsHiding delays its removal by
        // half a second.
        curvedEmpireName.RemoveMenuName();
        AccountData.userDisplayNameChanged -= Instance_displayNameChangedEvent;
        HeroData.Instance.heroLevelDataChangedEvent -= Instance_heroLevelDataChangedEvent;
    }

    //----------------------------------------------------
	void MenuOpening()
	{
		curvedEmpireName.SetDetailsName();
        UpdateDetails();
	}

    //----------------------------------------------------
	public override void MenuIsShowing()
	{
		curvedEmpireName.SetDetailsName();
        UpdateRegistered();
	}

    //----------------------------------------------------
	public override void MenuIsHiding()
	{
        StartCoroutine(RemoveNameCoroutine());
	}

    //----------------------------------------------------
    IEnumerator RemoveNameCoroutine()
    {
        // Name removal lags the hide call by 0.5 seconds of scaled game time.
        yield return new WaitForSeconds(0.5f);
		curvedEmpireName.RemoveMenuName();
    }

    //----------------------------------------------------
    void UpdateRegistered()
    {
        // A non-empty server username selects the has-account instructions, and an empty one
        // selects the no-account instructions. Exactly one of the two objects is active after this
        // block.
        if (AccountData.Instance.ServerAccount.UserName != string.Empty)
        {
            NoAccountNameInstructions.SetActive(false);
            HasAccountNameInstructions.SetActive(true);
        }
        else
        {
            NoAccountNameInstructions.SetActive(true);
            HasAccountNameInstructions.SetActive(false);
        }

        userAccountCode.text = supportName;
        AccountCodeObject.SetActive( (userAccountCode.text!=string.Empty) );
    }

    //----------------------------------------------------
    void UpdateDetails()
    {
        LevelText.text = HeroData.Instance.LevelData.Level.ToString();
        // XP is shown relative to the start of the current level. For example, PreviousXP 100,
        // NextXP 250 and CurrentXP 175 give xpMax 150 and xpCur 75, displayed as "XP: 75/150".
        int xpMax = HeroData.Instance.LevelData.NextXP - HeroData.Instance.LevelData.PreviousXP;
        int xpCur = HeroData.Instance.LevelData.CurrentXP - HeroData.Instance.LevelData.PreviousXP;
        ExperienceText.text = "XP: " + xpCur + "/" + xpMax;
        // The text has already been updated at this point, so a screen without a bar still shows
        // the numbers.
        if (ExperienceBar == null)
        {
            return;
        }
        ExperienceBar.Max = xpMax;
        ExperienceBar.Current = xpCur;
    }

    //----------------------------------------------------
    void inputName_inputEnteredEvent(string value)
    {

    }

    //----------------------------------------------------
    public void OnMiscButtonPressed()
    {
    }

    //----------------------------------------------------
    public void OnNameButtonPressed()
    {
		// A tap while a name request is pending is ignored silently; no error is raised.
		if (isGeneratingName)
		{
			return;
		}

        // Anything other than exactly eConnection.True blocks the request.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        string inputValue = inputName.entry;
        if (!IsValidName(inputValue))
        {
            return;
        }

        // The flag is set before the coroutine starts, so the request counts as in flight even if
        // the server replies on the same frame.
        isGeneratingName = true;
		// Hides the please-wait overlay and clears the in-flight flag for both outcomes. Only
		// success grants the reward and refreshes the support code, which can change with the
		// name.
		System.Action<bool> completedAction = delegate (bool result) 
		{
			MenuManager.Instance.HidePleaseWait();
			isGeneratingName = false;
			if (result == true)
			{
				// success
				RewardsController.Instance.AddSuccessReward();
                SetAccountName();
			}
		};

		MenuManager.Instance.ShowPleaseWait();
        StartCoroutine(DoNameCoroutine(inputValue,completedAction));
    }

    //----------------------------------------------------
    bool IsValidName(string name)
    {
        // Rejects null, empty and the literal "Default" before the localized placeholder lookup,
        // so that lookup is skipped for these cases.
        if (name==null || name==string.Empty || name=="Default")
        {
            return false;
        }

        // Catches an input that still holds the localized prompt text for [ENTER_NAME].
        string defaultString = LanguageTextController.Instance.Text("[ENTER_NAME]");
        if (name==defaultString)
        {
            return false;
        }

        // Any name containing a pipe, for example "Bob|1", is refused.
        if (name.Contains("|"))
        {
            return false;
        }

        return true;
    }

    //----------------------------------------------------
    IEnumerator DoNameCoroutine(string inputName , System.Action<bool> completedAction)
    {
        // Flags are reset before the request, so a reply left over from a previous attempt cannot
        // end this wait early.
        hasCompletedDisplayname = false;
        hasCompletedUsername = false;
        hasCompletedPassword = false;
		generationError = false;
        
        UniqueDisplaynameGeneration(inputName);
        // Polls once per frame until the display-name callback sets the flag; there is no timeout
        // here.
        while(!hasCompletedDisplayname)
        {
            yield return null;
        }
		// The error flag is set in the same callback as the completion flag, so it is final by the
		// time the loop exits.
		if (generationError)
		{
			completedAction(false);
			yield break;
		}

        // The curved name is set again from the account data after the callback has already done
        // so, and then success is reported.
        curvedEmpireName.ChangeName(AccountData.Instance.UserInfo.DisplayName);
		completedAction(true);
    }

    //----------------------------------------------------
    void UniqueDisplaynameGeneration(string inputName)
    {
        // Then we need to check if that is a unique name on the server
        hasCompletedDisplayname = false;
		// These resets repeat those in DoNameCoroutine, so this method also starts from a clean
		// state when called on its own.
		generationError = false;
        // Marks the request complete before checking the result, so the polling coroutine resumes
        // on both success and failure.
        System.Action<bool> confirmAction = delegate(bool result)
        {
            hasCompletedDisplayname = true;
			if (!result)
			{
				generationError = true;	
				return;
			}
			curvedEmpireName.ChangeName(AccountData.Instance.UserInfo.DisplayName);
        };
        // Passes the raw input; the final display name is read back from AccountData.UserInfo and
        // may differ from the input.
        AccountManager.Instance.GenerateUniqueDisplayName(inputName,confirmAction);
    }
}
