/*
 * Creates and removes the board's overlay pieces, each instantiated from its prefab as a child of
 * this object and held in a field until its end method or result callback destroys it and nulls
 * the field. Menus answer through a bool callback stored when they open. The in-game ad offer
 * chains the offer, a rewarded video and analytics before answering its caller. Isbusy reads five
 * of the held fields.
 */
using UnityEngine;

public class GameBoardOverlayController : MonoBehaviour {

	public static GameBoardOverlayController Instance { get; private set; }

	public GameObject AdRequestPrefab;
	private GameAdMenu AdMenu;
	private System.Action< bool > requestAdReturnAction;

	public GameObject SettingsPrefab;
	private GameSettingsMenuController SettingsMenu;
	private System.Action< bool > settingsReturnAction;

	public GameObject SpellTitlePrefab;
	private SpellTitleController SpellController;

	public GameObject SpellActivateHelperPrefab;
	private BoardSpellHelper SpellHelper;

	public GameObject SpellToTomePrefab;
	private BoardSpellToTome SpellToTome;

	public GameObject PowerAvailableIndicatorPrefab;
	private PowerIndicatorScript PowerAvailableIndicator;

	public GameObject PhilosophersStonePrefab;
	private GameAdMenu StoneMenu;
	private System.Action<bool> StoneRequestReturnAction;

	public GameObject NoAbilityPiecesPrefab;

	public GameObject PleaseWaitPrefab;
	private GameObject PleaseWaitObject;

	public bool Isbusy
	{
		// Counts the ad offer, settings, spell title, spell-to-tome and stone offer; the spell
		// helper, power indicator and wait screen do not make the overlay busy.
		get { return (AdMenu != null || SettingsMenu != null || SpellController != null || SpellToTome != null || StoneMenu != null); }
	}

	public bool SettingsOn
	{
		get { return (SettingsMenu != null ); }
	}

	private void Awake()
	{
		// The first instance wins; any later copy destroys its whole game object without touching
		// Instance.
		if ( Instance != null && Instance != this )
		{
			Destroy( this.gameObject );
			return;
		}
		Instance = this;
	}

	public void ShowPowerAvailableIndicator()
	{
		// Repeat calls while an indicator is shown do nothing.
		if ( PowerAvailableIndicator != null )
		{
			return;
		}
		GameObject tempObject = GameObject.Instantiate( PowerAvailableIndicatorPrefab );
		// SetParent keeps world position by default, so local position and scale are reset to put
		// the object at the overlay's origin at unit size; every Instantiate here repeats this.
		tempObject.transform.SetParent( this.gameObject.transform );
		tempObject.transform.localPosition = new Vector3();
		tempObject.transform.localScale = new Vector3( 1, 1, 1 );
		PowerAvailableIndicator = tempObject.GetComponent< PowerIndicatorScript >();
	}

	public void RemovePowerAvailableIndicator()
	{
		if ( PowerAvailableIndicator == null )
		{
			return;
		}
		// The indicator is notified while it is still alive, then destroyed and forgotten so the
		// next Show call builds a fresh one.
		PowerAvailableIndicator.IsRemoving();
		Destroy( PowerAvailableIndicator.gameObject );
		PowerAvailableIndicator = null;
	}

	public SpellTitleController ActivateSpellTitleController()
	{
		GameObject spellObject = GameObject.Instantiate( SpellTitlePrefab );
		spellObject.transform.SetParent( this.gameObject.transform );
		spellObject.transform.localPosition = new Vector3();
		spellObject.transform.localScale = new Vector3( 1, 1, 1 );
		SpellController = spellObject.GetComponent< SpellTitleController>();
		return SpellController;
	}

	public void SpellTitleEnded()
	{
		// Must follow ActivateSpellTitleController, as SpellController is used without a null
		// check.
		Destroy( SpellController.gameObject );
		SpellController = null;
	}

	public BoardSpellHelper ActivateSpellHelper()
	{
		GameObject spellObject = GameObject.Instantiate( SpellActivateHelperPrefab );
		spellObject.transform.SetParent( this.gameObject.transform );
		spellObject.transform.localPosition = new Vector3();
		spellObject.transform.localScale = new Vector3( 1, 1, 1 );
		SpellHelper = spellObject.GetComponent< BoardSpellHelper >();
		return SpellHelper;
	}

	public void SpellHelperEnded()
	{
		if ( SpellHelper == null )
		{
			return;
		}
		Destroy( SpellHelper.gameObject );
		SpellHelper = null;
	}

	public BoardSpellToTome ActivateSpellToTome()
	{
		GameObject spellObject = GameObject.Instantiate( SpellToTomePrefab );
		spellObject.transform.SetParent( this.gameObject.transform );
		spellObject.transform.localPosition = new Vector3();
		spellObject.transform.localScale = new Vector3( 1, 1, 1 );
		SpellToTome = spellObject.GetComponent< BoardSpellToTome >();
		return SpellToTome;
	}

	public void SpellToTomeEnded()
	{
		if ( SpellToTome == null )
		{
			return;
		}
		Destroy( SpellToTome.gameObject );
		SpellToTome = null;
	}

	public void ActivateSettingsMenu( System.Action< bool > settingsAction )
	{
		settingsReturnAction = settingsAction;
		GameObject settingsObject = GameObject.Instantiate( SettingsPrefab );
		settingsObject.transform.SetParent( this.gameObject.transform );
		settingsObject.transform.localPosition = new Vector3();
		settingsObject.transform.localScale = new Vector3( 1, 1, 1 );
		SettingsMenu = settingsObject.GetComponent< GameSettingsMenuController >();

		// The menu reports to SettingsResult rather than to the caller, so a closing result can
		// destroy the menu before the caller runs.
		SettingsMenu.StartMenu( SettingsResult );
	}

	private void SettingsResult( bool result )
	{
		// False closes and forgets the menu; true leaves it open and is only passed on.
		if ( result == false )
		{
			Destroy( SettingsMenu.gameObject );
			SettingsMenu = null;
		}
		settingsReturnAction( result );
		// The callback is cleared only once the menu closes, so every result from an open menu
		// reaches the caller.
		if ( result == false )
		{
			settingsReturnAction = null;
		}
	}

	public void ActivatePhilosophersStoneRequest( System.Action< bool > returnAction )
	{
		StoneRequestReturnAction = returnAction;
		GameObject stoneObject = Instantiate( PhilosophersStonePrefab );
		stoneObject.transform.SetParent( this.gameObject.transform );
		stoneObject.transform.localPosition = new Vector3();
		stoneObject.transform.localScale = new Vector3( 1, 1, 1 );
		StoneMenu = stoneObject.GetComponent< GameAdMenu >();

		StoneMenu.SetCost( PowerLootController.Instance.stoneCost );

		System.Action< bool > tempAdAction =
			delegate( bool result )
			{
				// Either answer destroys the offer and nulls StoneMenu before the caller is told,
				// so StoneMenu no longer counts toward Isbusy inside the callback.
				Destroy( StoneMenu.gameObject );
				StoneMenu = null;
				StoneRequestReturnAction( result );
				return;
			};

		StoneMenu.ActivateMenu( tempAdAction );
	}

	public void ShowWait()
	{
		if ( PleaseWaitObject != null )
		{
			return;
		}
		PleaseWaitObject = GameObject.Instantiate( PleaseWaitPrefab );
		PleaseWaitObject.transform.SetParent( this.gameObject.transform );
		RectTransform temp = PleaseWaitObject.GetComponent< RectTransform >();
		temp.localPosition = new Vector3();
		temp.localScale = new Vector3( 1, 1, 1 );
		// Zero offsets put the edges exactly on the anchors, so with stretched anchors the wait
		// screen fills the overlay.
		temp.offsetMax = new Vector2();
		temp.offsetMin = new Vector2();
	}
	
	public void RemoveWait()
	{
		if ( PleaseWaitObject == null ) 
		{
			return;
		}
		Destroy( PleaseWaitObject );
		PleaseWaitObject = null;
	}

	public void ActivateInGameAdRequest( System.Action< bool > returnAction )
	{
		// Kept for the whole flow: the decline path, ShowInGameVideo and HandleAdResult all answer
		// through it, and it is not cleared afterwards.
		requestAdReturnAction = returnAction;	
		GameObject adObject = Instantiate( AdRequestPrefab );
		adObject.transform.SetParent( this.gameObject.transform );
		adObject.transform.localPosition = new Vector3();
		adObject.transform.localScale = new Vector3( 1, 1, 1 );
		AdMenu = adObject.GetComponent< GameAdMenu >();

		System.Action< bool > tempAdAction =
			delegate( bool result )
			{
				// Declining logs Cancelled if analytics exists and answers false now; accepting
				// answers nothing yet and hands off to the rewarded video.
				Destroy( AdMenu.gameObject );
				AdMenu = null;
				if ( result == false )
				{
					if ( AnalyticsController.Instance != null )
					{
						AnalyticsController.Instance.InGameAdOffer( "Cancelled" );
					}
					requestAdReturnAction( result );
				}
				else
				{
					ShowInGameVideo();
				}
				return;
			};

		AdMenu.ActivateMenu( tempAdAction );
	}

	public void ShowInGameVideo()
	{
		// Needs the action stored by ActivateInGameAdRequest. A ready video answers later through
		// HandleAdResult; otherwise the caller gets false at once.
		if ( AdvertisingController.Instance.RewardedVideoIsReady == true )
		{
			AdvertisingController.Instance.ShowRewardedVideo( HandleAdResult );
		}
		else
		{
			AnalyticsController.Instance.InGameAdOffer( "NotReady" );
			requestAdReturnAction( false );
		}
	}

	private void HandleAdResult( AdvertisingController.AdResult result )
	{
		// Complete and Failed grant the reward, Skipped and NotReady do not; each outcome is
		// logged under its own name first.
		switch ( result )
		{
		case AdvertisingController.AdResult.Complete:
			AnalyticsController.Instance.InGameAdOffer( "Complete" );
			requestAdReturnAction( true );
			break;
		case AdvertisingController.AdResult.Skipped:
			AnalyticsController.Instance.InGameAdOffer( "Skipped" );
			requestAdReturnAction( false );
			break;
		case AdvertisingController.AdResult.Failed:
			AnalyticsController.Instance.InGameAdOffer( "Failed" );
			requestAdReturnAction( true );	// result would normally be false, but if we can't get an ad,
											// just give the player the reward
			break;
		case AdvertisingController.AdResult.NotReady:
			AnalyticsController.Instance.InGameAdOffer( "NotReady" );
			requestAdReturnAction( false );
			break;
		}
		return;
	}

	public GameObject ActivateNoAbilityPieces()
	{
		// No field holds this object, so the caller owns its removal and Isbusy ignores it.
		GameObject tempObject = GameObject.Instantiate( NoAbilityPiecesPrefab );
		tempObject.transform.SetParent( this.gameObject.transform );
		tempObject.transform.localPosition = new Vector3();
		tempObject.transform.localScale = new Vector3( 1, 1, 1 );
		return tempObject;
	}
}
