/*
 * A board action that, once the spell controller is in its piece-selection state, plays an effect
 * at the touched cell and culls monster, dungeon and tree pieces in the 3x3 block centred on it.
 * BoardCellTouched runs the whole sequence: it checks the state, starts the optional effect, calls
 * BombCell for each of the nine positions, plays the sound, then calls the inherited
 * ActionCompleted.
 */
using UnityEngine;

public class BoardActionBomb : BoardAction {
    public GameObject EffectPrefab;

    public AudioClip EffectSound;

    public override void BoardCellTouched(int CellX, int CellY)
    {
        // Touches that arrive in any other spell state return here, before any effect, culling or
        // completion happens.
        if (BoardSpellController.Instance.CurrentStateName != BoardSpellController.SpellStates.SelectPiece.ToString())
        {
            return;
        }

        GridCell cel = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY);

        StartEffect(cel);

        // Offsets run from -1 to 1 on both axes, so a touch at (4,2) visits columns 3 to 5 and
        // rows 1 to 3, the centre included.
        for (int rowIndex = -1; rowIndex < 2; rowIndex++){
            for (int columnIndex = -1; columnIndex < 2; columnIndex++){
                BombCell(columnIndex + CellX, rowIndex + CellY);
            }
        }

		SoundManager.Instance.PlaySound(EffectSound);
        ActionCompleted();
        Debug.Log("Bomb was completed!");
    }

    public override bool SetSelectionObjects()
    {
        return true;
    }

    private void StartEffect(GridCell cell)
    {    
        if (EffectPrefab == null)
        {
            return;
        }

        GameObject EffectObject = Instantiate(EffectPrefab) as GameObject;
		ScrollEffectsController.Instance.StartOneEffect(EffectObject, cell);
    }

    /// <summary>
    /// Returns false for a null cell, an empty cell or any other piece type, leaving them
    /// untouched.
    /// </summary>
    private bool BombCell(int X, int Y)
    {
        GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(X, Y);
        if (cell == null || cell.Piece == null)
        {
            return false;
        }

        BoardPiece piece = cell.Piece;
        if ((piece.Type == BoardPiece.BaseType.Monster) ||
                (piece.Type == BoardPiece.BaseType.Dungeon) ||
                (piece.Type == BoardPiece.BaseType.Tree))
        {
            cell.Piece.gameObject.SendMessage ("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
            return true;
        }

        return false;
    }
}
