/*
 * Runs the end-of-game flow as a named-state machine: Start registers each state with its start
 * and update actions and parks in an idle InGame state until BeginEndSequence is called. From
 * there it builds the end-game presentation, waits for it to initialise, runs the count-up, then
 * either shows rewards or goes straight to completion, where the caller's end action fires. The
 * stored callback, end piece and presentation reference are shared across states, so
 * BeginEndSequence must run before the later states are entered.
 */
using System;
using UnityEngine;

public class EndSequenceController : StateController {

   #region Constructor

   public static EndSequenceController Instance { get; private set; }

   private const string _objectName = "EndSequenceController";

   private void Awake() {
      // A second instance destroys its own object and leaves Instance as it is.
      if (Instance != null && Instance != this) {
         Destroy(gameObject);
         return;
      }
      Instance = this;
   }

   #endregion

   void Start() {
      // States are keyed by the enum names as strings, so every NextState call must use the same
      // ToString form.
      AddState(EndGameStates.InGame.ToString(),             InGameStartAction, InGameUpdateAction, null);
      AddState(EndGameStates.Initialise.ToString(),         InitialiseStartAction, InitialiseUpdateAction, null);
      AddState(EndGameStates.CountupPresentation.ToString(), CountupPresentationStartAction, CountupPresentationUpdateAction, null);
      AddState(EndGameStates.ShowError.ToString(),          ShowErrorStartAction, ShowErrorUpdateAction, null);
      AddState(EndGameStates.ShowRewards.ToString(),        ShowRewardsStartAction, ShowRewardsUpdateAction, null);
      AddState(EndGameStates.Completed.ToString(),          CompletedStartAction, CompletedUpdateAction, null);

      NextState(EndGameStates.InGame.ToString());
   }


   #region Controller methods

    public GameObject EndGamePrefab;
    private EndGamePresentation EndGame;
    private Action EndAction;
    private float serverWaitTime;
    public enum EndGameStates {
      InGame,
      Initialise,
      CountupPresentation,
      ShowError,
      ShowRewards,
      Completed,
   };
   private  BoardPiece endPiece;

   /// <summary>
   /// Stores the completion callback and optional end piece for the later states and registers this
   /// object as busy with the game state controller before Initialise starts.
   /// </summary>
   public void BeginEndSequence(Action endAction, BoardPiece piece = null) {
      EndAction = endAction;
      endPiece = piece;
      GameStateController.Instance.AddToBusy(_objectName);
      NextState(EndGameStates.Initialise.ToString());
   }

   #endregion

   #region Game state methods


   #region State: Ingame

   void InGameStartAction() {
   }
   void InGameUpdateAction() {
   }

   #endregion State: Ingame

   #region State: Initialise

   void InitialiseStartAction() {
      GameObject endGame = Instantiate(EndGamePrefab);
      RectTransform rectTransform = endGame.GetComponent<RectTransform>();
      // Parents the new presentation under this object at unit scale and zeroes both offsets so
      // its edges sit exactly on its anchors.
      rectTransform.SetParent(gameObject.transform);
      rectTransform.localPosition = Vector3.zero;
      rectTransform.localScale = new Vector3(1, 1, 1);
      rectTransform.offsetMax = Vector2.zero;
      rectTransform.offsetMin = Vector2.zero;
      EndGame = endGame.GetComponent<EndGamePresentation>();
   }

   void InitialiseUpdateAction() {
      // Polled every update; the count-up cannot start until the presentation reports it is ready.
      if (EndGame.IsInitialised) {
         NextState(EndGameStates.CountupPresentation.ToString());
      }
   }

   #endregion State: Initialise

   #region State: CountupPresentation

   void CountupPresentationStartAction() {
        EndGame.InitiateEndGame(CountupFinished, endPiece);
   }

   void CountupPresentationUpdateAction() {
   }

   /// <summary>
   /// Offline games and count-ups that report not completed skip the rewards menu and go straight
   /// to Completed.
   /// </summary>
   void CountupFinished(bool completed) {
      if (GameController.Instance.IsOfflineGame || !completed) {
         NextState(EndGameStates.Completed.ToString());
      } else {
         NextState(EndGameStates.ShowRewards.ToString());
      }
   }

   #endregion State: CountupPresentation

   #region State: ShowError

   void ShowErrorStartAction() {
      ErrorController.Instance.ActivateErrorMenu(ErrorFinished);
      ErrorMenuController errorMenu = ErrorController.ErrorMenu();
      errorMenu.gameObject.SetActive(true);
      // Moving the error menu to the last sibling draws it above its siblings.
      errorMenu.transform.SetAsLastSibling();
   }

   void ShowErrorUpdateAction() {
   }

   /// <summary>
   /// After the error menu closes the flow continues to rewards rather than ending.
   /// </summary>
   void ErrorFinished() {
      ErrorMenuController errorMenu = ErrorController.ErrorMenu();
      errorMenu.gameObject.SetActive(false);
      NextState(EndGameStates.ShowRewards.ToString());
   }

   #endregion State: ShowError

   #region State: ShowRewards

   void ShowRewardsStartAction() {
      GameRewardsMenu.Instance.ActivateRewardsMenu(RewardsFinished);
   }

   void ShowRewardsUpdateAction() {
   }

   void RewardsFinished() {
       RewardsMenu rewardsMenu = RewardsController.RewardsMenu();
       rewardsMenu.gameObject.SetActive(false);
       NextState(EndGameStates.Completed.ToString());
   }

   #endregion State: ShowRewards

   #region State: Completed

   void CompletedStartAction() {
      // The end action is optional; a null callback ends the sequence with no further call.
      if (EndAction != null) EndAction();
   }

   void CompletedUpdateAction() {
   }

   #endregion State: Completed


   #endregion state methods
}
