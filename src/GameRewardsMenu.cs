/*
 * Runs the end-of-game rewards sequence as a chain of named states: InActive, Start,
 * QuestProgression, Gems, Tokens, Level, Quests, WaitEnd and Completed. ActivateRewardsMenu copies
 * the server's result values into fields and enters Start. From there, each state's start action
 * plays an animation and either sets WaitTimer or starts the star coroutine, and its update action
 * moves to the next state once the timer runs out or the coroutine finishes. A state with nothing
 * to show (no gems, no tokens, no level change, no star gain) moves straight on. The continue
 * button or a click sets SkipPresentation, which ends WaitEnd, and Completed then invokes the
 * caller's callback once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameRewardsMenu : StateController
{
    /// <summary>
    /// States are visited in declaration order from Start onward. InActive is left only through
    /// ActivateRewardsMenu.
    /// </summary>
    public enum GameState
    {
        InActive,
        Start,
        QuestProgression,
        Gems,
        Tokens,
        Level,
        Quests,
        WaitEnd,
        Completed,

    }

    /// <summary>
    /// Awake keeps the first instance and destroys the whole GameObject of any later duplicate.
    /// </summary>
    public static GameRewardsMenu Instance { get; private set; }

    public GameObject RewardsObject;
    public EndGameScoreController EndGameScore;
    public TextMeshProUGUI GemsText;
    public TextMeshProUGUI TokensText;
    public TextMeshProUGUI BonusText;
    public TextMeshProUGUI PlayerLevelText;
    public TextMeshProUGUI LevelUpText;
    public Animator RewardsAnimator;
    public HeroProgressionDisplay HeroProgression;
    public GameOverServerData ServerResultData;
    public GameObject ContinueButton;

    public AudioClip RewardSlideInSound;
    public AudioClip RewardGemsTokensSound;
    public AudioClip LevelUpSound;

    /// <summary>
    /// These reward values are copied from the server result by ActivateRewardsMenu, and they
    /// decide which states animate and which pass straight through.
    /// </summary>
    int GemRewards;
    int TokenRewards;
    int Multiplier;
    int OldLevel;
    int NewLevel;

    /// <summary>
    /// QuestProgression and PlatinumQuestProgression hold the counts from before this game, and the
    /// Updated pair hold the counts after it; the gap is how many stars ProgressionStarsCoroutine
    /// sparkles.
    /// </summary>
    int QuestProgression;
    int PlatinumQuestProgression;
    int UpdatedQuestProgression;
    int UpdatedPlatinumProgression;
    int GameScore;
    int BonusScore;
    int UpdatedPlayerLevel;

    System.Action EndRewardsAction;
    /// <summary>
    /// Seconds left in the current timed state. Each start action sets it, TimerUpdate lowers it by
    /// the frame time, and an update action advances once it falls below 0.01.
    /// </summary>
    float WaitTimer;

    /// <summary>
    /// Set by the continue button or a mouse click and cleared by ActivateRewardsMenu. Only
    /// WaitEndUpdateAction reads it, so a click during the earlier animations is kept and ends
    /// WaitEnd on its first update.
    /// </summary>
    bool SkipPresentation;
    /// <summary>
    /// Lets QuestProgressionUpdateAction wait for the star coroutine to finish instead of for
    /// WaitTimer.
    /// </summary>
    bool CurrentStateEnded;

    List<string> CompletedQuests = new List<string>(); 

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Each state is registered under its enum name, so every NextState call must pass the same
        // ToString value.
        AddState(GameState.InActive.ToString(), InActiveStartAction, InActiveUpdateAction);
        AddState(GameState.Start.ToString(), StartStartAction, StartUpdateAction);   
        AddState(GameState.QuestProgression.ToString(), QuestProgressionStartAction, QuestProgressionUpdateAction);
        AddState(GameState.Gems.ToString(), GemsStartAction, GemsUpdateAction);
        AddState(GameState.Tokens.ToString(), TokensStartAction, TokensUpdateAction);
        AddState(GameState.Level.ToString(), LevelStartAction, LevelUpdateAction);
        AddState(GameState.Quests.ToString(), QuestsStartAction, QuestsUpdateAction);
        AddState(GameState.WaitEnd.ToString(), WaitEndStartAction, WaitEndUpdateAction);
        AddState(GameState.Completed.ToString(), CompletedStartAction, CompletedUpdateAction);
        AddPreUpdateAction(TimerUpdate);
        // The countdown is registered before entering InActive, and InActive hides the rewards
        // panel until ActivateRewardsMenu is called.
        NextState(GameState.InActive.ToString());
        ContinueButton.SetActive(false);

        // The stars are first drawn from the progression saved before this game, so the panel
        // starts out showing the old state.
        QuestProgression = GameStatsManager.Instance.PreviousQuestProgression;
        PlatinumQuestProgression = GameStatsManager.Instance.PreviousPlatinumProgression;
        var starProgression = HeroData.CalculateHeroLevelStars(QuestProgression);
        var platinumStarProgression = HeroData.CalculateHeroLevelStars(PlatinumQuestProgression);
        HeroProgression.ShowStars(starProgression);
        HeroProgression.ShowPlatinumStars(platinumStarProgression);
    }

    void TimerUpdate()
    {
        WaitTimer -= Time.deltaTime;
    }

    public void ActivateRewardsMenu(System.Action endAction)
    {
        // ServerResultData must already hold this game's results, because every displayed value is
        // copied from it here before Start begins. BonusScore adds the level and hero bonuses, so
        // 200 and 50 give 250.
        EndRewardsAction = endAction;
        SkipPresentation = false;
        GameScore = ServerResultData.ServerGameData.BaseScore;
        BonusScore = ServerResultData.ServerGameData.LevelBonusScore + ServerResultData.ServerGameData.HeroBonusScore;
        UpdatedQuestProgression = ServerResultData.ServerGameData.QuestProgression;
        UpdatedPlatinumProgression = ServerResultData.ServerGameData.PlatinumProgression;
        UpdatedPlayerLevel = ServerResultData.ServerGameData.NewPlayerLevel;
        GemRewards = ServerResultData.ServerGameData.GemsRewarded;
        TokenRewards = ServerResultData.ServerGameData.KeysRewarded;
        Multiplier = ServerResultData.ServerGameData.BoostMultiplier;
        OldLevel = ServerResultData.ServerGameData.CurrentPlayerLevel;
        NewLevel = ServerResultData.ServerGameData.NewPlayerLevel;
        NextState(GameState.Start.ToString());
    }

    #region InAction

    public void InActiveStartAction()
    {
        RewardsObject.SetActive(false);     
    }

    public void InActiveUpdateAction()
    {
      
    }

    #endregion

    #region StartAction

    public void StartStartAction()
    {
        RewardsObject.SetActive(true);
        // The total shown is base plus bonus: a base of 1000 with a bonus of 250 shows 1250, with
        // 250 on the bonus line.
        EndGameScore.SetScore(GameScore + BonusScore);
        EndGameScore.SetBonus(BonusScore);

        GemsText.text = "x" + GemRewards.ToString();
        TokensText.text = "x" + TokenRewards.ToString();
        // A multiplier of 0 or 1 means no boost, so the bonus label is hidden. A multiplier of 3
        // shows the localized text for the [BONUS] key followed by x3.
        if (Multiplier < 2)
        {
            BonusText.gameObject.SetActive(false);
        }
        else
        {
            BonusText.text = TextHelpers.LocalizedText("[BONUS]") + " x" + Multiplier.ToString();
        }
        PlayerLevelText.text = OldLevel.ToString();
        
        // The reward labels start hidden and are revealed only by the states that animate them, so
        // a zero reward never shows its label.
        LevelUpText.gameObject.SetActive(false);
        GemsText.gameObject.SetActive(false);
        TokensText.gameObject.SetActive(false);
        RewardsAnimator.Play("rewardsStart");

        
        // This gives the opening animation 0.7 s before the sequence moves to QuestProgression.
        WaitTimer = 0.7f;
        // The progression is read again so the stars start from the pre-game values each time the
        // menu is activated.
        QuestProgression = GameStatsManager.Instance.PreviousQuestProgression;
        PlatinumQuestProgression = GameStatsManager.Instance.PreviousPlatinumProgression;
        var starProgression = HeroData.CalculateHeroLevelStars(QuestProgression);
        var platinumStarProgression = HeroData.CalculateHeroLevelStars(PlatinumQuestProgression);
        HeroProgression.ShowStars(starProgression);
        HeroProgression.ShowPlatinumStars(platinumStarProgression);
    }

    public void StartUpdateAction()
    {
        if (WaitTimer < 0.01f)
        {
            Debug.Log("Done Playing!!!!");
            NextState(GameState.QuestProgression.ToString());
        }
    }

    public void PlayRewardIconSlideInSound()
    {
        SoundManager.Instance.PlaySound(RewardSlideInSound);

    }
    #endregion

    #region SLIDEACTIONS

    public void QuestProgressionStartAction()
    {
        // The state starts by assuming there is nothing to show. The flag is cleared only when the
        // progression for this game type (platinum or normal) actually grew, and the coroutine
        // started then sets the flag again when it is done.
        CurrentStateEnded = true;
        if (HeroData.Instance.PlatinumGame)
        {
            if (PlatinumQuestProgression < UpdatedPlatinumProgression)
            {
                CurrentStateEnded = false;
                StartCoroutine(ProgressionStarsCoroutine());
            }
        }
        else
        {
            if (QuestProgression < UpdatedQuestProgression)
            {
                CurrentStateEnded = false;
                StartCoroutine(ProgressionStarsCoroutine());
            }
        }

    }

    public void QuestProgressionUpdateAction()
    {
        if (CurrentStateEnded)
        {
            NextState(GameState.Gems.ToString());
        }
    }

    IEnumerator ProgressionStarsCoroutine()
    {
        // The sparkles begin after the zoom-in time reported by the display plus another 0.5 s.
        float waitTime = HeroProgression.ZoomInStarsImage();
        yield return new WaitForSeconds(waitTime + 0.5f);

        int currentProgression = HeroData.Instance.PlatinumGame ? PlatinumQuestProgression : QuestProgression;
        int updatedProgression = HeroData.Instance.PlatinumGame ? UpdatedPlatinumProgression : UpdatedQuestProgression;

        // One star sparkles every 0.5 s: going from 3 to 5 sparkles star 4 and then star 5, taking
        // 1 s.
        while(currentProgression < updatedProgression)
        {
            currentProgression++;
            HeroProgression.ShowStarSparkle(currentProgression);
            yield return new WaitForSeconds(0.5f);
        }
        waitTime = HeroProgression.ZoomOutStarsImage();
        yield return new WaitForSeconds(waitTime + 0.3f);
        // The flag is set last, so the state advances only after the zoom-out wait has finished.
        CurrentStateEnded = true;
    }

    #endregion
    #region GemAction

    public void GemsStartAction()
    {
        // With no gems there is no animation, and the start action itself moves on to Tokens.
        if (GemRewards == 0)
        {
            NextState(GameState.Tokens.ToString());
            return;
        }
        RewardsAnimator.Play("gems");
        WaitTimer = 0.6f;
        GemsText.gameObject.SetActive(true);  
    }

    public void GemsUpdateAction()
    {
        if (WaitTimer < 0.01f)
        {
            Debug.Log("Done Playing!!!!");
            NextState(GameState.Tokens.ToString());
        }
    }

    public void PlayGemsTokensSound()
    {
        SoundManager.Instance.PlaySound(RewardGemsTokensSound);
    }

     #endregion

    #region TokenAction

    public void TokensStartAction()
    {
        if (TokenRewards == 0)
        {
            NextState(GameState.Level.ToString());
            return;
        }
        RewardsAnimator.Play("tokens");
        WaitTimer = 0.6f;
        TokensText.gameObject.SetActive(true);   
    }

    public void TokensUpdateAction()
    {
        if (WaitTimer < 0.01f)
        {
            NextState(GameState.Level.ToString());
        }
    }
    #endregion

    #region LevelAction

    public void LevelStartAction()
    {
        // A NewLevel of 0 is treated the same as no change, so the level-up plays only for a real
        // new level; going from 4 to 5 shows 5.
        if (NewLevel == 0 || NewLevel == OldLevel)
        {
            NextState(GameState.Quests.ToString());
            return;
        }
        PlayerLevelText.text = NewLevel.ToString();
        RewardsAnimator.Play("levelUp");
        WaitTimer = 1f;
        LevelUpText.gameObject.SetActive(true);
    }

    public void LevelUpdateAction()
    {
        if (WaitTimer < 0.01f)
        {
            Debug.Log("Done Playing!!!!");
            NextState(GameState.Quests.ToString());
        }
    }

    public void PlayLevelUpSound()
    {
        SoundManager.Instance.PlaySound(LevelUpSound);
    }

    #endregion

    #region QuestAction

    public void QuestsStartAction()
    {
        
        // Quests shows nothing and passes directly to WaitEnd.
        NextState(GameState.WaitEnd.ToString());
    }

    public void QuestsUpdateAction()
    {

    }

    #endregion

    #region WaitEndAction

    public void WaitEndStartAction()
    {
        // The continue button appears only once every reward state has run.
        ContinueButton.SetActive(true);
    }

    public void ContinuePressed()
    {
    
        SkipPresentation = true;
    }

    public void WaitEndUpdateAction()
    {

        if (SkipPresentation)
        {
            NextState(GameState.Completed.ToString());
        }
    }
    #endregion

    #region CompletedAction

    public void CompletedStartAction()
    {
        // The callback is cleared after one call, so entering Completed again does not run it a
        // second time.
        if (EndRewardsAction != null)
            EndRewardsAction();
        EndRewardsAction = null;
    }

    public void CompletedUpdateAction()
    {

    }




    /// <summary>
    /// A mouse click on this object's collider sets the same flag as the continue button.
    /// </summary>
    void OnMouseDown()
    {
        SkipPresentation = true;
    }

    #endregion
}
