using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The menu controller for the settings menu
/// </summary>
public class SettingeMenuManager : MenuScreen
{
	/// <summary>
	/// The instance of the title curved name
	/// </summary>
	public CellMenuName titleCurvedName;
	/// <summary>
	/// The instance of the flag used to indicate the currently selected language
	/// </summary>
	public Image flagSelector;

	/// <summary>
	/// The flag "indicator", used to switch it off and on in the editor
	/// </summary>
	public GameObject FlagContainer;
	
	/// <summary>
	/// The language label, used to switch it off and on in the editor
	/// </summary>
	public GameObject LanguageText;
	
	/// <summary>
	/// List of locations the language flags should be laid out
	/// </summary>
	public List<Transform> flagTransforms;

	/// <summary>
	/// Reference to the text used to show the player's account code
	/// </summary>
	public TextMeshProUGUI userAccountCode;

	/// <summary>
	/// Reference to the account code's GameObject, used to hide / show the entire block of text
	/// </summary>
	public GameObject AccountCodeObject;
	
	/// <summary>
	/// Reference to the top level game object containing the clear log button
	/// Switched off when the app starts, then only turned on when we start the debug settings menu
	/// </summary>
	public GameObject ClearLogObject;
	
	/// <summary>
	/// Reference to the main menu screen. Told when the language has changed
	/// </summary>
	[HideInInspector]
	public MainMenuScreen MainMenu;
	
	/// <summary>
	/// Whether to show the language selector
	/// </summary>
	public bool ShowLanguageSelector = true;
	
	/// <summary>
	/// Called by Unity when the Settings menu is first created
	/// </summary>
	void Start ()
	{
		// Moves the selector to the saved language before the flags are shown.
		SetSelector(LanguageTextController.Instance.CurrentGameLanguage);

		//show or hide the language selector
		FlagContainer.SetActive(ShowLanguageSelector);
		LanguageText.SetActive(ShowLanguageSelector);
		flagSelector.gameObject.SetActive(ShowLanguageSelector);

		//set up the user account code
		SetAccountName ();
		
		//hide the clear log button
		ClearLogObject.SetActive(false);

	}

	/// <summary>
	/// Good practice to reset the name of the menu we're exiting, 
	/// othwerwise it will be displayed again twice, overlapping each other.
	/// </summary>
	private void OnDisable()
	{
		titleCurvedName.RemoveMenuName();
	}
	
	/// <summary>
	/// Covers anything we need to do when first entering this menu.
	/// </summary>
	private void MenuOpening()
	{
		// update curvy name
		titleCurvedName.SetDetailsName();
		SetSelector (LanguageTextController.Instance.CurrentGameLanguage);
	}

	private void SetAccountName()
	{
		userAccountCode.text = AccountData.Instance.GetAccountSupportName();
		// With an empty support name the whole account-code block is hidden.
		AccountCodeObject.SetActive(userAccountCode.text != string.Empty);
	}
	
	/// <summary>
	/// Sets the selector to the appropriate language flag's location.
	/// </summary>
	/// <param name="index">Index.</param>
	private void SetSelector(int index)
	{
		// early out if we have a bad flag
		if (index >= flagTransforms.Count)
			return;

		// move the selector to the right location
		Transform langFlag = flagTransforms[index];
		Vector3 pos = flagSelector.transform.localPosition;
		pos.x = langFlag.localPosition.x;
		flagSelector.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Change the language to the specified language number.
	/// </summary>
	/// <param name="language">Language.</param>
	public void SetLanguage(int language)
	{
		// Only a language change that PlayerChangeLanguage accepts updates analytics, the
		// selector, the title and the main menu.
		if (LanguageTextController.Instance.PlayerChangeLanguage(language))
		{
			AnalyticsController.Instance.OptionsChanged("Language", language);

			SetSelector(language);
			titleCurvedName.SetDetailsName();
			SoundManager.Instance.PlayButtonActivate();
			// MainMenu is hidden from the inspector and never assigned in this class, so whoever
			// creates this menu must set it before a language is picked.
			MainMenu.LanguageChanged();
		}
	}

	public void SupportButtonPressed()
	{
		//make the clear log button visible - only on debug builds
		if (Debug.isDebugBuild)
		{
			// The clear-log button is shown only in debug builds, and only after support has been
			// pressed once.
			ClearLogObject.SetActive(true);
		}
		
		string url = AccountData.Instance.GetTechsupportURL ();
		Application.OpenURL (url);
	}
	
	/// <summary>
	/// Clears the log. Only available if we're in a debug build
	/// Used for debugging the PurchaseManager
	/// </summary>
	public void ClearLogPressed()
	{
		// The build check is repeated here because the button's visibility alone does not stop the
		// call.
		if (Debug.isDebugBuild)
		{
			PurchaseManager.Instance.ClearTransactionLog();
		}
		else
		{
			//switch off the button if we're not in debug, this shouldn't ever happen
			ClearLogObject.SetActive(false);
		}
	}
}
