/*
 * Runs the end-of-game sequence as a named-state machine. InitiateEndGame stores a completion
 * callback, then the states show game over, send results to the server and, once a result arrives,
 * count the hero and level bonuses onto the displayed score. A shared WaitTimer, decremented while
 * the end game is active, gates each stage: start actions set it and update actions move on once
 * it drops below zero. Offline games skip the server and scoring and end after a fixed wait. The
 * callback gets true after the score sequence, or false when offline or when a server error is
 * cancelled, and is cleared after use.
 */
using GameStates;
using UnityEngine;
using UnityEngine.UI;

public class EndGamePresentation : StateController
{
	public enum GameState
	{
		InActive,
		Idle,
		EndStart,
		ServerContact,
		NoConnection,
		ServerError,
		EndPieceManipulation,
		EndSequenceIntro,
		BeginScoreSequence,
		DoGameScore,
		DoHeroBonus,
		DoLevelBonus,
		EndBonus,
		OfflineEnd,
		Completed
	};

	public Image HeroImage;
	public HeroProgressionDisplay HeroProgression;

	public EndGameScoreController FinalScoreController;
	public SingleEndGameNumber	HeroBonus;
	public SingleEndGameNumber	LevelBonus;
	public AudioClip EndGameMusic;

	public EndGameBoardPieceControl EndGamePieceControl;

	public GameOverServerData ServerResultData;
	public EndAnimationController AnimationController;
	public CellMenuName titleCurvedName;
	public AudioClip ScoreTickSound;

	public static EndGamePresentation Instance { get; private set; }
	public bool EndGameActive { get; set; }
	public bool IsInitialised { get; private set; }

	private System.Action<bool> endPresentationAction;
	private BoardPiece endPiece;
	private float tickSoundTimer;
	/// <summary>
	/// Set by a touch or by SkipPressed; once set, EndBonus ends its wait at once.
	/// </summary>
	private bool SkipPresentation;
	private float WaitTimer;
	private int DisplayedScore;
	private int DisplayedBonus;
	/// <summary>
	/// Points added per update while a bonus counts up, chosen by CalculateCurrentAmountStep.
	/// </summary>
	private int CurrentAmountStep;
	/// <summary>
	/// Upper limit on the updates a single bonus count may take; the step grows until the count
	/// fits.
	/// </summary>
	public int MaxCountSteps = 150;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		EndGameActive = false;
		SkipPresentation = false;
	}

	private void TouchHandler_boxTouchDownEvent()
	{
		SkipPresentation = true;
	}

	void Start()
	{
		// States are keyed by the enum names, so NextState must be given the same ToString values.
		AddState(GameState.InActive.ToString(), InActiveStartAction, InActiveUpdateAction);
		AddState(GameState.Idle.ToString(), IdleStartAction, IdleUpdateAction);
		AddState(GameState.EndStart.ToString(), EndStartStartAction, EndStartUpdateAction);
		AddState(GameState.ServerContact.ToString(), ServerContactStartAction, ServerContactUpdateAction);
		AddState(GameState.NoConnection.ToString(), NoConnectionStartAction, NoConnectionUpdateAction);
		AddState(GameState.ServerError.ToString(), ServerErrorStartAction, ServerErrorUpdateAction);

		AddState(GameState.EndPieceManipulation.ToString(), EndPieceManipulationStartAction, EndPieceManipulationUpdateAction);

		AddState(GameState.BeginScoreSequence.ToString(), BeginScoreSequenceStartAction, BeginScoreSequenceUpdateAction);
		AddState(GameState.DoGameScore.ToString(), DoGameScoreStartAction, DoGameScoreUpdateAction);
		AddState(GameState.DoHeroBonus.ToString(), DoHeroBonusStartAction, DoHeroBonusUpdateAction);
		AddState(GameState.DoLevelBonus.ToString(), DoLevelBonusStartAction, DoLevelBonusUpdateAction);
		AddState(GameState.EndBonus.ToString(), EndBonusStartAction, EndBonusUpdateAction);
		AddState(GameState.OfflineEnd.ToString(), OfflineEndStartAction, OfflineEndUpdateAction);
		AddState(GameState.Completed.ToString(), CompletedStartAction, CompletedUpdateAction);

		// Registered as the pre-update step, so WaitTimer counts down in every state without each
		// update action doing it.
		AddPreUpdateAction(TimerUpdate);

        IsInitialised = true;
	}

	void TimerUpdate()
	{
		if (EndGameActive == false)
		{
			return;
		}
		WaitTimer -= Time.deltaTime;
	}

    private void OnDisable()
    {
    }

	public void InitiateEndGame(System.Action<bool> endAction, BoardPiece piece = null)
	{
		// piece may be null; it is only passed on to the game over animation.
		endPiece = piece;
		SoundManager.Instance.PlayMusic(EndGameMusic);
		endPresentationAction = endAction;
		EndGameActive = true;
		SkipPresentation = false;
		// Offline games skip the hero portrait and the score calculation.
		if (GameController.Instance.IsOfflineGame == false)
		{
			HeroImage.sprite = HeroGameResourceManager.Instance.GetHeroPortrait(HeroData.Instance.CurrentHeroName);
			GameStatsManager.Instance.CalculateEndGameScore((int)(HeroData.Instance.HeroBonus), HeroData.Instance.LevelData.Bonus);
		}
		NextState(GameState.EndStart.ToString());
		titleCurvedName.SetDetailsName();
	}

	public void ResetEndGame()
	{
		Debug.LogError("This was never done.....");
	}

	void InActiveStartAction()
	{
	}

	void InActiveUpdateAction()
	{
	}
	void IdleStartAction()
	{
		AnimationController.Idle();
	}

	void IdleUpdateAction()
	{
	}

	void EndStartStartAction()
	{
		AnimationController.ShowGameOver(endPiece);
		// Achievements may not exist, so it is checked before reporting.
		if (Achievements.Instance != null)
		{
			Achievements.Instance.ReportValuesChanged();
		}
		ServerResultData.CreateGameFinishedData();
        if (GameController.Instance.IsOfflineGame)
        {
            // Offline games wait three seconds, then end with false.
            WaitTimer = 3.0f;
            NextState(GameState.OfflineEnd.ToString());
            return;
        }

		NextState(GameState.ServerContact.ToString());
		// Gives at least 1.5 seconds before ServerContactUpdateAction reads the server result.
		WaitTimer = 1.5f;
	}

	void EndStartUpdateAction()
	{
	}

	void ServerContactStartAction()
	{
        // With no connection the request is not sent; the state waits in NoConnection for up to
        // four seconds instead.
        if (ConnectionManager.Instance.IsConnected == ConnectionManager.eConnection.False)
        {
            NextState(GameState.NoConnection.ToString());
            WaitTimer = 4.0f;
        }
        else
		{
			ServerResultData.RunGameCompleteServerScript();
		}
	}

	void ServerContactUpdateAction()
	{
		// While the status is neither Success, Error nor Fail, the state keeps waiting, even after
		// the timer has run out.
		if (WaitTimer < 0.0f)
		{
			if (ServerResultData.Status == GameOverServerData.ServerResult.Success)
			{
				NextState(GameState.EndPieceManipulation.ToString());
			}
			else if (ServerResultData.Status == GameOverServerData.ServerResult.Error ||
					 ServerResultData.Status == GameOverServerData.ServerResult.Fail)
			{
				NextState(GameState.ServerError.ToString());
			}
		}
	}

	void NoConnectionStartAction()
	{
	}

	void NoConnectionUpdateAction()
	{
		// Reconnection is checked first, so a connection that returns on the same update as the
		// timeout still retries.
		if (ConnectionManager.Instance.IsConnected == ConnectionManager.eConnection.True)
		{
			// ServerContact runs the server script once the connection is back.
			NextState(GameState.ServerContact.ToString());
		}
		else if (WaitTimer < 0.0f)
		{
			NextState(GameState.ServerError.ToString());
		}
	}

	public void ServerErrorStartAction()
	{
		// Retry and cancel each fetch the error menu again and clear it; retry goes back to
		// ServerContact to send the results again.
		ErrorMenuController menu = ErrorController.ErrorMenu();
		System.Action retryAction = () =>
		{
			menu = ErrorController.ErrorMenu();
			if (menu != null)
			{
				menu.ClearError();
			}
			NextState(GameState.ServerContact.ToString());
		};

		System.Action cancelAction = () =>
		{
			menu = ErrorController.ErrorMenu();
			if (menu != null)
			{
				menu.ClearError();
			}
			// Cancel reports false and clears the callback so it cannot fire twice.
			WaitTimer = 0.0f;
			if (endPresentationAction != null)
			{
				endPresentationAction(false);
			}
			endPresentationAction = null;
		};
        menu.RaiseEndGameUpdateError(retryAction, cancelAction);
	}

	public void ServerErrorUpdateAction()
	{

	}

	private void EndPieceManipulationStartAction()
	{
		EndGamePieceControl.StartEndBoardPieceActions(EndPieceControlFinished);
	}
	
	void EndPieceControlFinished ()
	{
	}
		
	void EndPieceManipulationUpdateAction()
	{
		NextState(GameState.BeginScoreSequence.ToString());
	}

	void BeginScoreSequenceStartAction()
	{
		AnimationController.StartScoreSequence();
		WaitTimer = 1.5f;
	}

	void BeginScoreSequenceUpdateAction()
	{
		// The score sequence reads ServerGameData, so it holds while a response is pending and for
		// at least 1.5 seconds.
		if (ServerResultData.Status == GameOverServerData.ServerResult.WaitingResponse)
		{
			return;
		}
		
		if (WaitTimer < 0.0f)
		{
			NextState(GameState.DoGameScore.ToString ());
		}
	}

	void DoGameScoreStartAction()
	{
        // The bonus numbers shown come from hero data, while the amounts counted onto the score
        // come from the server's HeroBonusScore and LevelBonusScore.
        int heroBonus = (int)HeroData.Instance.HeroBonus;
        int levelBonus =  HeroData.Instance.LevelData.Bonus;
		FinalScoreController.SetBonus(0);
		FinalScoreController.SetScore(ServerResultData.ServerGameData.BaseScore);
        FinalScoreController.SetHeading(TextHelpers.LocalizedText("[GAME_SCORE]"));
        // Running totals start from the base score and a zero bonus; UpdateSingleBonus adds to
        // them on each update.
        DisplayedScore = ServerResultData.ServerGameData.BaseScore;
		DisplayedBonus = 0;
        int heroTotalBonus = heroBonus;
		HeroBonus.SetNumber(heroTotalBonus);
		HeroBonus.TotalBonus = ServerResultData.ServerGameData.HeroBonusScore;
		LevelBonus.SetNumber(levelBonus);
		LevelBonus.TotalBonus = ServerResultData.ServerGameData.LevelBonusScore;
		FinalScoreController.SetAllActive(true);
		FinalScoreController.DoScoreSparkle();
		FinalScoreController.SetScore(ServerResultData.ServerGameData.BaseScore);
		AnimationController.DoGameScore();
		WaitTimer = 1.5f;
	}

	void DoGameScoreUpdateAction()
	{
        if (WaitTimer < 0)
		{
			NextState(GameState.DoHeroBonus.ToString());
		}
	}

	void DoHeroBonusStartAction()
	{
		// A zero bonus skips straight to the level bonus.
		if (ServerResultData.ServerGameData.HeroBonusScore > 0)
		{
			HeroBonus.gameObject.SetActive(true);
			AnimationController.DoHeroBonus();
			CalculateCurrentAmountStep(ServerResultData.ServerGameData.HeroBonusScore);
            // 0.9 seconds pass before counting starts.
            WaitTimer = 0.9f;
		}
		else
		{
			NextState(GameState.DoLevelBonus.ToString());
		}
    }

	void DoHeroBonusUpdateAction()
	{
		// Counting advances one step per update until TotalBonus reaches zero.
		if (WaitTimer < 0 && UpdateSingleBonus(HeroBonus))
		{
			NextState(GameState.DoLevelBonus.ToString());
		}
	}

	void DoLevelBonusStartAction()
	{
		// Hides the hero number whether or not the hero bonus was shown.
		HeroBonus.gameObject.SetActive(false);
		if (ServerResultData.ServerGameData.LevelBonusScore > 0)
		{
			LevelBonus.gameObject.SetActive(true);
			AnimationController.DoLevelBonus();
			CalculateCurrentAmountStep(ServerResultData.ServerGameData.LevelBonusScore);
            WaitTimer = 0.9f;
        }
        else
		{
			NextState(GameState.EndBonus.ToString());
		}
    }

	void DoLevelBonusUpdateAction()
	{
		if (WaitTimer < 0 && UpdateSingleBonus(LevelBonus))
		{
			NextState(GameState.EndBonus.ToString());
		}
	}

	void EndBonusStartAction()
	{
        // The share button appears and, unless the presentation was skipped, the sequence
        // completes after 0.3 seconds.
        ImageShareController.Instance.ShowButtonEndGame();
        LevelBonus.gameObject.SetActive(false);
		WaitTimer = 0.3f;
	}

	void EndBonusUpdateAction()
	{
		if (SkipPresentation || WaitTimer < 0)
		{
			NextState(GameState.Completed.ToString());
		}
	}

	void OfflineEndStartAction()
	{

	}

	void OfflineEndUpdateAction()
	{
		if (WaitTimer < 0.0f)
		{
            // The callback is cleared after one call, so later updates in this state do nothing.
            if (endPresentationAction != null)
            {
                endPresentationAction(false);
            }
            endPresentationAction = null;
        }
    }

	void CompletedStartAction()
	{
		if (endPresentationAction != null)
		{
			endPresentationAction(true);
		}
		endPresentationAction = null;
		WaitTimer = 1.0f;
}

	void CompletedUpdateAction()
	{
}

	private void DoTickSound()
	{
		// tickSoundTimer starts at zero, so the first call plays at once; after that a tick plays
		// about every 0.2 seconds while counting.
		tickSoundTimer -= Time.deltaTime;

		if (tickSoundTimer < 0.0f)
		{
			SoundManager.Instance.PlaySound(ScoreTickSound);
			tickSoundTimer = 0.2f;
		}
	}
	
	/// <summary>
	/// Moves one step of a bonus onto the displayed score and bonus, and returns true once the
	/// bonus is used up. The step is capped by what remains: with TotalBonus 70 and a step of 40,
	/// one call adds 40 and leaves 30, then the next adds 30 and returns true.
	/// </summary>
	private bool UpdateSingleBonus(SingleEndGameNumber endNumber)	
	{
		DoTickSound();

		int amount = CurrentAmountStep;
		if (endNumber.TotalBonus < amount)
		{
			amount = endNumber.TotalBonus;
		}
		DisplayedScore += amount;
		DisplayedBonus += amount;
		FinalScoreController.SetScore(DisplayedScore);
		FinalScoreController.SetBonus(DisplayedBonus);
		endNumber.TotalBonus -= amount;
		return endNumber.TotalBonus == 0;
	}

	/// <summary>
	/// Starts at 20 per update and raises the step by 10 until the count fits within MaxCountSteps.
	/// For a bonus of 5000, a step of 20 gives 250 steps, 30 gives 166 and 40 gives 125, so the
	/// step is 40. Any bonus up to 3000 keeps the step at 20.
	/// </summary>
	private void CalculateCurrentAmountStep(int bonus)
	{
		CurrentAmountStep = 20;
		int amountSteps = bonus / CurrentAmountStep;
		while (amountSteps > MaxCountSteps)
		{
			CurrentAmountStep += 10;
			amountSteps = bonus / CurrentAmountStep;
		}
	}

	public void SkipPressed()
	{
		// Only the first press acts; a touch that already set SkipPresentation also makes this
		// return without changing state.
		if (SkipPresentation)
		{
			return;
		}
		SkipPresentation = true;
		HeroBonus.gameObject.SetActive(false);
		LevelBonus.gameObject.SetActive(false);
		// Jumps to EndBonus from whatever state is running; its update then completes at once
		// because SkipPresentation is set.
		NextState(GameState.EndBonus.ToString());
	}

}
