/*
 * Runs hero abilities as a singleton state machine built on StateController, with states keyed by
 * AbilityState names. The three Activate methods load an ability object, append it to
 * PendingHeroAbilities and move to Ready. StartAbility then takes the first entry and runs Intro,
 * ShowHeroAndAbility, ActivateAbility (or NoPieces when nothing is selected) and EndSequence,
 * which starts the next queued ability or returns to Inactive. StoreHeroAbility takes a separate
 * path that animates the hero's ability into the power potion instead of using it. State changes
 * are driven by callbacks from HeroAbility and by event handlers that unsubscribe themselves when
 * they fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroAbilityController : StateController
{
	public static HeroAbilityController Instance { get; private set; }

	public HeroAbilityActivateData CurrentActiveAbility { get; private set; }
	
	public enum AbilityState {
		Inactive,
		Ready,
		Intro,
		AbilityToPotion,
		ShowHeroAndAbility,
		ActivateAbility,
		NoPieces,
		EndSequence
	}
	
	/// <summary>
	/// True in every state but Inactive, including Ready while a queued ability waits for
	/// StartAbility.
	/// </summary>
	public bool IsActive {
		get {
			return CurrentStateName != AbilityState.Inactive.ToString();
		}
	}

	public bool IsFillingPotion {
		get {
			return CurrentStateName == AbilityState.AbilityToPotion.ToString();
		}
	}
	
	public bool IsWaitingToStart {
		get {
			return CurrentStateName == AbilityState.Ready.ToString();
		}
	}

	/// <summary>
	/// First-in, first-out queue: the Activate methods append, StartAbility takes index 0, and
	/// EndSequenceUpdateAction keeps starting entries until it is empty.
	/// </summary>
	private List<HeroAbilityActivateData> PendingHeroAbilities = new List<HeroAbilityActivateData>();
	
	public Vector3 StartScale;
	public Vector3 FullScale;
	public GameObject PowerPotionObject;
	public AudioClip ActivateSound;
	
	/// <summary>
	/// Local position of the potion placeholder, read in Awake before that object is destroyed; it
	/// is the target when storing an ability and the start point when activating from the potion.
	/// </summary>
	private Vector3 PowerPotionPos;
	private HeroAbility CurrentAbility;
	private GridCell HeroCel;
	
	private string WhichHero;
	private Color HeroColor;
	
	/// <summary>
	/// Overlay shown in the NoPieces state, kept so the touch handler can destroy it.
	/// </summary>
	private GameObject NoPiecesObject;

	void Awake ()
	{
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		
		Instance = this;

		CurrentAbility = null;

		// The potion object only marks a position: its local position is read, then the object is
		// destroyed.
		PowerPotionPos = PowerPotionObject.transform.localPosition;
		Destroy (PowerPotionObject);
	}

	void Start ()
	{
		AddState (AbilityState.Inactive.ToString(),
		          InactiveStartAction);
		
		AddState (AbilityState.Ready.ToString(),
		          ReadyStartAction);
		
		AddState (AbilityState.Intro.ToString(), 
				  IntroStartAction,
		          IntroUpdateAction);
	
		AddState(AbilityState.AbilityToPotion.ToString(),
		         AbilityToPotionStartAction,
		         AbilityToPotionUpdateAction);
		
		AddState(AbilityState.ShowHeroAndAbility.ToString(),
		         ShowHeroAndAbilityStartAction,
		         ShowHeroAndAbilityUpdateAction);
		
		AddState(AbilityState.ActivateAbility.ToString(),
		         ActivateAbilityStartAction,
		         ActivateAbilityUpdateAction);

		AddState(AbilityState.NoPieces.ToString(),
		         NoPiecesStartAction,
		         NoPiecesUpdateAction);

		AddState(AbilityState.EndSequence.ToString(),
		         EndSequenceStartAction,
		         EndSequenceUpdateAction);

		// The machine starts in Inactive once all eight states are registered.
		NextState (AbilityState.Inactive.ToString()); // initial state                
	}

	void InactiveStartAction ()
	{
	}

	void ReadyStartAction ()
	{
	}
	
	void IntroStartAction()
	{
		StartCoroutine(HeroAbilityActivateCoroutine());
	}
	
	void IntroUpdateAction ()
	{
	}
	
	/// <summary>
	/// Timing comes from the particle effect's own duration: with a 2 s effect the state moves to
	/// ShowHeroAndAbility after 1.4 s, then 0.8 s later (2.2 s in all) the effect is destroyed and
	/// the battle cry plays, so the effect overlaps the next state.
	/// </summary>
	IEnumerator HeroAbilityActivateCoroutine()
	{
		GameObject abilityEffect = EffectsController.Instance.StartHeroAbilityEffect(HeroCel);
		ParticleEffectsHelpers pfxHelper = abilityEffect.GetComponent<ParticleEffectsHelpers>();
		float duration = pfxHelper.GetParticleDuration();
		ColorHeroParticles colorParticles = abilityEffect.GetComponent<ColorHeroParticles>();
		colorParticles.SetParticleColor(HeroColor);
		
	   	yield return new WaitForSeconds(duration * 0.7f);
		NextState(AbilityState.ShowHeroAndAbility.ToString());
	   	yield return new WaitForSeconds(duration * 0.4f);
		Destroy (abilityEffect);
		CurrentAbility.PlayBattleCry();
	}
	
	/// <summary>
	/// Banks an ability in the potion rather than using it; the work waits for the hero strength
	/// display event.
	/// </summary>
	public void StoreHeroAbility()
	{
		NextState(AbilityState.AbilityToPotion.ToString());
	}
	
	void AbilityToPotionStartAction()
	{
		// The handler unsubscribes on its first call, so one store request handles only one
		// strength-display event.
		GameEventsManager.Instance.heroStrengthDisplayIncreasedEvent += Instance_heroStrengthDisplayIncreasedEvent;

	}

	void Instance_heroStrengthDisplayIncreasedEvent ()
	{
		GameEventsManager.Instance.heroStrengthDisplayIncreasedEvent -= Instance_heroStrengthDisplayIncreasedEvent;
		// This path loads the ability for the current HeroName without adding it to
		// PendingHeroAbilities, so Ready and Intro are never entered.
		HeroColor = HeroGameResourceManager.Instance.GetHeroColor(HeroGameResourceManager.Instance.HeroName);
		GameObject abilityObject = HeroGameResourceManager.Instance.GetHeroAbilityObject(HeroGameResourceManager.Instance.HeroName);
		abilityObject.transform.SetParent(gameObject.transform);
		abilityObject.transform.localPosition = new Vector3(0f, 0f, -100f);
		
		CurrentAbility = abilityObject.GetComponent<HeroAbility>();
		HeroCel = PuzzleGameBoard.Instance.GetHeroCell();

		SoundManager.Instance.PlaySound(ActivateSound);
		
		CurrentAbility.ActivatingFromPos(HeroCel.pos);
		CurrentAbility.ShowNewHeroAbilityIntro(ShowHeroAbilityPotionStoreIntroFinished);
	}
	
	private void ShowHeroAbilityPotionStoreIntroFinished()
	{
		CurrentAbility.MoveAbilityToPotion(AbilityToPotionStoreFinished, PowerPotionPos);
	}
	
	/// <summary>
	/// Last callback of the store path: passes the hero name to the power loot controller, destroys
	/// the ability object and returns to Inactive.
	/// </summary>
	private void AbilityToPotionStoreFinished()
	{
		PowerLootController.Instance.ActivatePowerPotion(HeroGameResourceManager.Instance.HeroName);
		Destroy (CurrentAbility.gameObject);
		CurrentAbility = null;
		
		NextState(AbilityState.Inactive.ToString());
	}
	
	void AbilityToPotionUpdateAction()
	{
	}
	
	void ShowHeroAndAbilityStartAction()
	{
		CurrentAbility.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		CurrentAbility.ShowNewHeroAbilityIntro(ShowHeroAndAbilityIntroFinished);
	}
	
	private void ShowHeroAndAbilityIntroFinished()
	{
		CurrentAbility.ActivateHeroAbility(ShowHeroAndAbilityFinished);
	}
	
	private void ShowHeroAndAbilityFinished()
	{
		NextState(AbilityState.ActivateAbility.ToString());
	}
	
	void ShowHeroAndAbilityUpdateAction()
	{
	}
	
	void ActivateAbilityStartAction()
	{
		// DoPieceSelection both fills the ability's selection and reports whether it found
		// anything; false routes to NoPieces, which waits for a tap before ending.
		if (CurrentAbility.DoPieceSelection() == false) {
			NextState(AbilityState.NoPieces.ToString());
		} else {
			CurrentAbility.StartAbility(AbilityCompleteAction);
		}
	}
	
	void ActivateAbilityUpdateAction()
	{
	}
	
	void AbilityCompleteAction()
	{
		NextState(AbilityState.EndSequence.ToString());
	}
	
	void NoPiecesStartAction()
	{
		NoPiecesObject = GameBoardOverlayController.Instance.ActivateNoAbilityPieces();
		// The handler removes itself on the first release, so a single tap dismisses the overlay.
		SimpleTouchHandler.Instance.touchReleaseEvent += NoPiecesTouchAction;
	}
	
	void NoPiecesUpdateAction()
	{
	}

	void NoPiecesTouchAction()
	{
		SimpleTouchHandler.Instance.touchReleaseEvent -= NoPiecesTouchAction;
		Destroy(NoPiecesObject);
		NoPiecesObject = null;
		NextState(AbilityState.EndSequence.ToString());
	}
	
	void EndSequenceStartAction()
	{
	}
	
	void EndSequenceUpdateAction()
	{
		// The finished ability object is destroyed here before any next entry starts, because
		// StartAbility overwrites CurrentAbility.
		Destroy(CurrentAbility.gameObject);
		CurrentAbility = null;
		
		if (PendingHeroAbilities.Count > 0) {
			StartAbility();
		} else {
			NextState(AbilityState.Inactive.ToString());
		}
	}

	/// <summary>
	/// Index 0 is read without a check, so the queue must hold at least one entry. An entry with a
	/// null Cell, as ActivateHeroAbility queues, falls back to the hero's cell at start time.
	/// </summary>
	public void StartAbility()
	{
		CurrentActiveAbility = PendingHeroAbilities[0];
		PendingHeroAbilities.Remove(CurrentActiveAbility);
		WhichHero = CurrentActiveAbility.HeroName;
		CurrentAbility = CurrentActiveAbility.Ability;
		HeroCel = CurrentActiveAbility.Cell;
		
		if (HeroCel == null) {
			HeroCel = PuzzleGameBoard.Instance.GetHeroCell();
		}

		NextState(AbilityState.Intro.ToString());
		SoundManager.Instance.PlaySound(ActivateSound);
	}

	/// <summary>
	/// Queues the player's own hero ability with a null Cell, so its cell is resolved when it
	/// starts; HeroActivated true is what lets ShadoeRobThemBlindAbility summon a friend.
	/// </summary>
	public void ActivateHeroAbility(string heroName)
	{
		WhichHero = heroName;
		HeroColor = HeroGameResourceManager.Instance.GetHeroColor(heroName);
		GameObject abilityObject = HeroGameResourceManager.Instance.GetHeroAbilityObject(heroName);
		abilityObject.transform.SetParent(gameObject.transform);
		
		CurrentAbility = abilityObject.GetComponent<HeroAbility>();
		HeroCel = PuzzleGameBoard.Instance.GetHeroCell();
		
		CurrentAbility.ActivatingFromPos(HeroCel.pos);
		PendingHeroAbilities.Add(new HeroAbilityActivateData {
							HeroName = heroName,
							Ability = CurrentAbility,
							Cell = null,
							HeroActivated = true
		});
		NextState (AbilityState.Ready.ToString());
	}

	public void ActivateFriendAbility(string heroName, GridCell heroCel)
	{
		WhichHero = heroName;
		HeroColor = HeroGameResourceManager.Instance.GetHeroColor(heroName);
		GameObject abilityObject = HeroGameResourceManager.Instance.GetHeroAbilityObject(heroName);
		abilityObject.transform.SetParent(gameObject.transform);

		CurrentAbility = abilityObject.GetComponent<HeroAbility>();
		CurrentAbility.ActivatingFromPos(heroCel.pos);
		HeroCel = heroCel;
		PendingHeroAbilities.Add(new HeroAbilityActivateData {
							HeroName = heroName,
							Ability = CurrentAbility,
							Cell = HeroCel,
							HeroActivated = false
		});
		NextState (AbilityState.Ready.ToString());
	}

	/// <summary>
	/// Like ActivateHeroAbility, but the ability animates from the potion position and the hero
	/// cell is stored now.
	/// </summary>
	public void ActivateHeroAbilityFromPotion(string heroName)
	{
		WhichHero = heroName;
		HeroColor = HeroGameResourceManager.Instance.GetHeroColor(heroName);
		GameObject abilityObject = HeroGameResourceManager.Instance.GetHeroAbilityObject(heroName);
		abilityObject.transform.SetParent(gameObject.transform);

		CurrentAbility = abilityObject.GetComponent<HeroAbility>();
		CurrentAbility.ActivatingFromPos(PowerPotionPos);
		HeroCel = PuzzleGameBoard.Instance.GetHeroCell();
		PendingHeroAbilities.Add(new HeroAbilityActivateData {
							HeroName = heroName,
							Ability = CurrentAbility,
							Cell = HeroCel,
							HeroActivated = true
		});
		NextState (AbilityState.Ready.ToString());
	}

	/// <summary>
	/// Maps the hero name to its ability's static CanClearPieces check; a name matching no case
	/// returns false.
	/// </summary>
	public bool AbilityWillRemovePieces(string heroName)
	{
		bool removesCanRemove = false;
		
		switch (HeroData.Instance.GetEntryFromHeroName(heroName))
		{
		case HeroData.GameHeroes.Blayde:
			removesCanRemove = BlaydeKnightForceAbility.CanClearPieces();
			break;
		
		case HeroData.GameHeroes.Ivee:
			removesCanRemove = IveeCrushingVinesAbility.CanClearPieces();
			break;
		
		case HeroData.GameHeroes.Burnie:
			removesCanRemove = BurnieForestFireAbility.CanClearPieces();
			break;
		
		case HeroData.GameHeroes.Quiva:
			removesCanRemove = QuivaMultishotAbility.CanClearPieces();
			break;
		
		case HeroData.GameHeroes.Shadoe:
			removesCanRemove = ShadoeRobThemBlindAbility.CanClearPieces();
			break;
		
		case HeroData.GameHeroes.Entaeyce:
			removesCanRemove = EntaeyceTantrumAbility.CanClearPieces();
			break;
	
		case HeroData.GameHeroes.BearSark:
			removesCanRemove = BearSarkDiggyHoleAbility.CanClearPieces();
			break;
		
		case HeroData.GameHeroes.Summer:
			removesCanRemove = SummerPeaceProsperityAbility.CanClearPieces();
		break;

		case HeroData.GameHeroes.Skrull:
			removesCanRemove = SkrullSummonHordeAbility.CanClearPieces();
		break;

		case HeroData.GameHeroes.Sparklez:
			removesCanRemove = SparklezDoubleRainbowAbility.CanClearPieces();
		break;
		}
		return removesCanRemove;
	}
}
