/*
 * Runs a one-way end-of-game sequence on a state machine with named states: each update step hands
 * over to the next state, from RemovingPieces to MoveImportantPieces to Completed. Completed's
 * start step runs the caller's callback, then its update step returns to InActive.
 */
using System;

public class EndGameBoardPieceControl : StateController
{
  public enum GameState
  {
    InActive,
    RemovingPieces,
    MoveImportantPieces,
    Completed,
  }

  private Action endAction;

  private void Start()
  {
    // State names are the enum members' ToString text, so every NextState call must use the same
    // conversion.
    AddState(GameState.InActive.ToString());
    AddState(GameState.RemovingPieces.ToString(), RemovingPiecesStartAction, RemovingPiecesUpdateAction);
    AddState(GameState.MoveImportantPieces.ToString(), MoveImportantPiecesStartAction, MoveImportantPiecesUpdateAction);
    AddState(GameState.Completed.ToString(), CompletedStartAction, CompletedUpdateAction);
  }

  public void StartEndBoardPieceActions(Action endAction)
  {
    NextState(GameState.RemovingPieces.ToString());
    this.endAction = endAction;
  }

  private void RemovingPiecesStartAction()
  {
    
  }

  private void RemovingPiecesUpdateAction()
  {
    NextState(GameState.MoveImportantPieces.ToString());
  }

  private void MoveImportantPiecesStartAction()
  {

  }

  private void MoveImportantPiecesUpdateAction()
  {
    NextState(GameState.Completed.ToString());
  }

  private void CompletedStartAction()
  {
    if(endAction != null)
    {
      endAction();
    }
    // Cleared so the callback runs once for each StartEndBoardPieceActions call.
    endAction = null;
  }

  private void CompletedUpdateAction()
  {
    NextState(GameState.InActive.ToString());
  }
}
