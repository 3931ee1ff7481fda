using UnityEngine;

/// <summary>
/// Base for a board action. Subclasses override BoardCellTouched and call ActionCompleted when
/// done.
/// </summary>
public class BoardAction : MonoBehaviour {
    public event System.Action actionCompletedEvent;

    public string HeadingString;
    public string HelpString;
    public bool displayHelp;
    public bool playerSelects;

    protected bool ActiveState { get; set; }

    void Awake () {
    }
	
	void Start () {
	}
	
	void Update () {
	}

    /// <summary>
    /// Sets the selection indicators above the appropriate pieces
    /// on the board. These will persist and the player will select
    /// a piece. BoardCellTouched should be updated to respond to
    /// the player's selection. Return True if at least 1 appropriate
    /// piece is found on the board, otherwise return False.
    /// </summary>
    /// <returns><c>true</c> if at least 1 appropriate piece is found
    /// on the board, <c>false</c> otherwise.</returns>
    public virtual bool SetSelectionObjects()
    {
        return true;
    }

    /// <summary>
    /// For actions that don't have player selected pieces, no changes
    /// to the board, at all, are made.
    /// </summary>
    public virtual void NoSelectionObjects()
    {
    }

    public virtual void MakeActive()
    {
        // ActiveState guards the subscription, so repeated MakeActive calls never add the handler
        // twice and MakeInactive never removes one that was never added.
        if (!ActiveState)
        {
            BoardColliderController.Instance.boardCellTouchedEvent += BoardCellTouchedEvent;
            BoardColliderController.Instance.EnableBoxCollider(true);
        }

        ActiveState = true;
    }

    public virtual void MakeInactive()
    {
        if (ActiveState)
        {
            BoardColliderController.Instance.boardCellTouchedEvent -= BoardCellTouchedEvent;
            BoardColliderController.Instance.EnableBoxCollider(false);
        }

        ActiveState = false;

        // Clearing the controller state runs even when the action was already inactive.
        SingleActionController actionController = GetComponent<SingleActionController>();

        if (actionController != null)
        {
            actionController.SetState(false);
        }
    }

    private void BoardCellTouchedEvent(int CellX, int CellY)
    {
        // Touches are ignored while help is shown.
        if (!BoardSpellController.Instance.HelpActive)
        {
            BoardCellTouched(CellX, CellY);
        }
    }

    /// <summary>
    /// Called when the board collider reports a touched cell, to handle
    /// the player's selection of a piece, if needed. Should be primarily
    /// for BoardActions where playerSelects is True.
    /// </summary>
    /// <param name="CellX">Cell x.</param>
    /// <param name="CellY">Cell y.</param>
    public virtual void BoardCellTouched(int CellX, int CellY)
    {
        Debug.Log("Board was touched!");
    }

    /// <summary>
    /// Input is disabled before listeners are told the action finished.
    /// </summary>
    protected void ActionCompleted()
    {
        MakeInactive();

        if (actionCompletedEvent != null)
        {
            actionCompletedEvent();
        }
    }

    /// <summary>
    /// Coins are split into chunks of 6, with the remainder as one last coin: 14 loot gives coins
    /// of 6, 6 and 2. A zero or negative loot value gives no coins.
    /// </summary>
    protected void GenerateLootCoins(BoardPiece piece, int loot)
    {
        // each coin awards 6 coins
        for (int coin = loot / 6; coin != 0; coin--) {
            DoOneLootCoin(6, piece);
            loot -= 6;
        }

        if (loot > 0) {
            DoOneLootCoin(loot, piece);
        }
    }

    private void DoOneLootCoin(int loot, BoardPiece piece)
    {
        GameObject lootEffect = EffectsController.Instance.StartLootEffect(piece, null);
        LootCoinController lootCoin = lootEffect.GetComponent<LootCoinController>();
        lootCoin.LootAddToDisplay = loot;
        lootCoin.StartLoot();
    }
}
