/*
 * Queues grid cells where treasure should appear and later turns each queued cell into a chest
 * piece. CreateTreasures first activates loot item loot_11 at the hero's cell if the player holds
 * it, then drains the queue in insertion order. For each entry it adds a new chest to the board
 * through AddRandomPiece and starts that chest's goblin creation effect from the queued cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardTreasureCreator : MonoBehaviour
{
	public static BoardTreasureCreator Instance
	{
		get;
		private set;
	}

	private List<GridCell> CreateTreasureList = new List<GridCell>();

	public bool HasTreasures
	{
		get
		{
			return CreateTreasureList.Count > 0;
		}
	}

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	public void AddTreasureCreate(GridCell cell)
	{
		CreateTreasureList.Add(cell);
	}

	public void CreateTreasures()
	{
		if (CreateTreasureList.Count == 0)
			return;

		if (LootData.Instance.HasLootItem("loot_11"))
		{
			GridCell heroCell = PuzzleGameBoard.Instance.GetHeroCell();
			LootData.Instance.LootItemActivated("loot_11", heroCell.column, heroCell.row);
		}

		while (CreateTreasureList.Count > 0)
		{
			GridCell cell = CreateTreasureList[0];
			// Removed before use, so the loop ends once every queued cell has been handled.
			CreateTreasureList.RemoveAt(0);

			GameObject treasureObject = PieceTypeController.Instance.GetTreasurePiece(TreasurePieceScript.BaseType.Chest);

			bool ret = PuzzleGameBoard.Instance.AddRandomPiece(treasureObject);

			// A failed placement is only logged; the chest still runs its creation effect from the
			// cell.
			if (!ret)
				Debug.Log("Need to do treasure with no remaining cels");

			TreasurePieceScript treasure = treasureObject.GetComponent<TreasurePieceScript>();
			treasure.DoGoblinTreasureCreation(cell);
		}
	}
}
