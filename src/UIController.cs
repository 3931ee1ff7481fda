/*
 * Keeps the in-game HUD in step with game stats. In Start it subscribes to GameStatsManager
 * property change events and writes the score text, hero strength text and strength slay bar from
 * each new value. Awake sets a singleton Instance for other code to use. MenuCanvasStatus is true
 * while the settings menu opened from the menu button is up. ClearAll runs before the
 * subscriptions, so the score shows 0 until the first score change.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class UIController : MonoBehaviour
{

#region Variables
    public static UIController Instance { get; private set; }
    public bool MenuCanvasStatus { get; set; }
    public TextMeshProUGUI ScoreText;
    public GameObject ScoreObject;
    public GameObject StrengthObject;
    public TextMeshProUGUI StrengthText;
    public StatBar StrengthCounterBar;

    private int TreasureCount;
    private int ScoreCount;

    #endregion

    #region Operators
    private void Awake()
    {
        // A second copy destroys its own GameObject and returns, so the first instance keeps the
        // static reference.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        MenuCanvasStatus = false;
    }

    private void Start()
    {
        ClearAll();
        // The score is not filled from the current total; it shows 0 until ScoreDisplayTotal next
        // changes.
        GameStatsManager.Instance.ScoreDisplayTotal.PropertyChangedEvent +=
            ScoreTotal_PropertyChangedEvent;

        
        // The strength text and bar maximum are filled from current values, while the bar's
        // counter starts at 0 whatever StrengthSlayDisplayCounter currently holds.
        StrengthText.text = GameStatsManager.Instance.HeroDisplayStrength.Value.ToString();
        StrengthCounterBar.Max = GameStatsManager.Instance.StrengthSlayDisplayMax.Value;
        StrengthCounterBar.Current = 0;
        GameStatsManager.Instance.HeroDisplayStrength.PropertyChangedEvent += HeroStrength_PropertyChangedEvent;
        GameStatsManager.Instance.StrengthSlayDisplayCounter.PropertyChangedEvent +=
            StrengthSlayCounter_PropertyChangedEvent;
        GameStatsManager.Instance.StrengthSlayDisplayMax.PropertyChangedEvent +=
            StrengthSlayMax_PropertyChangedEvent;
    }

  

    private void StrengthSlayMax_PropertyChangedEvent(object sender, IntPropertyChangedEventArgs e)
    {
        StrengthCounterBar.Max = e.Value;

    }

    private void StrengthSlayCounter_PropertyChangedEvent(object sender, IntPropertyChangedEventArgs e)
    {
        StrengthCounterBar.Current = e.Value;
    }

    private void HeroStrength_PropertyChangedEvent(object sender, IntPropertyChangedEventArgs e)
    {
        StrengthText.text = e.Value.ToString();

    }

    #endregion

    public GameObject GetScoreObject()
    {
        return ScoreObject;
    }

    #region Callbacks
    private void ScoreTotal_PropertyChangedEvent(object sender, IntPropertyChangedEventArgs e)
    {
        ScoreCount = e.Value;

        // #,###0 groups thousands with the culture's separator and keeps at least one digit, so
        // 1234567 shows as 1,234,567 and 0 shows as 0.
        ScoreText.text = string.Format("{0:#,###0}", ScoreCount);
    }

    private void MonsterTotal_PropertyChangedEvent(object sender, IntPropertyChangedEventArgs e)
    {
        TreasureCount = e.Value;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Ignored while the board overlay is busy or the game state refuses the menu. Otherwise
    /// MenuCanvasStatus stays true until the settings menu's callback runs, and a true result ends
    /// the game.
    /// </summary>
    public void OnMenuButtonPressed()
    {
        if (GameBoardOverlayController.Instance.Isbusy)
            return;

        if (GameStateController.Instance.CanShowMenu() == false)
            return;

        MenuCanvasStatus = true;

        GameBoardOverlayController.Instance.ActivateSettingsMenu((result) =>
        {
            MenuCanvasStatus = false;

            if (result)
            {
                GameStateController.Instance.PlayerChoseToEndGame();
            }
        });
    }
    #endregion

    /// <summary>
    /// Waits frame by frame until the account manager reports the game finished, then sets the
    /// post-game menu to run and changes to the landing scene, passing 0.5 to ChangeScene.
    /// </summary>
    private IEnumerator WaitForServer()
    {
        while (AccountManager.GameFinishedComplete == false)
        {
            yield return null;
        }

        GameController.Instance.MenuNameToOpen = "PostGameMenu";
        GameController.Instance.SetMenuToRun();
        GameSceneManager.Instance.ChangeScene(SceneList.Scenes.Landing, 0.5f);
    }

    /// <summary>
    /// Resets the counters and shows a plain 0 score; the strength text and bar are left unchanged.
    /// </summary>
    public void ClearAll()
    {
        MenuCanvasStatus = false;
        TreasureCount = 0;
        ScoreCount = 0;
        ScoreText.text = ScoreCount.ToString();
    }
}
