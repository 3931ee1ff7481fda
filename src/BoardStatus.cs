/*
 * Recomputes board-wide statistics by scanning every grid cell after each swipe, and picks towers
 * at random from the dungeon pieces gathered in that scan. UpdateStatsAfterSwipe rebuilds
 * BoardTowers and the per-type counts, and gives every tower below the maximum size a fresh
 * monster pair type, so the lookups here see current data only after it has run. BiggestVillage
 * and BiggestTower only rise during updates until ClearAll resets them; the other counts are
 * rebuilt on each update. Later copies of the component destroy themselves, so Instance keeps the
 * first one.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class BoardStatus : MonoBehaviour
{
	public static BoardStatus Instance
	{
		get;
		private set;
	}

	// Stats
	[HideInInspector]
	public int BiggestVillage = 0;
	[HideInInspector]
	public int BiggestTower = 0;

	/// <summary>
	/// Rebuilt by UpdateStatsAfterSwipe; every random tower lookup below reads it, so it reflects
	/// the board only as of the last update.
	/// </summary>
	[NonSerialized]
	public List<BoardPiece> BoardTowers = new List<BoardPiece>();
	[HideInInspector]
	public int NumMaxTowers = 0;
	[HideInInspector]
	public int BiggestSubTower = 0;
	[HideInInspector]
	public int NumRocks = 0;
	[HideInInspector]
	public int NumTrees = 0;
	[HideInInspector]
	public int NumMonsters = 0;
	[HideInInspector]
	public int NumFreeSpaces = 0;
	[HideInInspector]
	public int VillageScore = 0;

	[HideInInspector]
	public int TowerMonsterIceCount = 0;


	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}


	public void ClearAll()
	{
		BiggestVillage = 0;
		BiggestTower = 0;
		NumMaxTowers = 0;
		BiggestSubTower = 0;
		NumRocks = 0;
		NumTrees = 0;
		NumMonsters = 0;
		NumFreeSpaces = 0;
		BoardTowers.Clear();
	}

	public void UpdateStatsAfterSwipe()
	{
		int newBiggestVillage = 0;
		int newBiggestTowerLevel = 0;
		NumMaxTowers = 0;
		BiggestSubTower = 0;
		BoardTowers.Clear();
		VillageScore = 0;
		NumRocks = 0;
		NumTrees = 0;
		NumMonsters = 0;
		NumFreeSpaces = 0;
		// Row by row over the whole grid; a cell with no piece counts as free space, and pieces of
		// other types are ignored.
		for (int row = 0; row < BoardConfig.Instance.CellsHigh; row++)
		{
			for (int col = 0; col < BoardConfig.Instance.CellsWide; col++)
			{
				GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(col, row);
				BoardPiece piece = cell.Piece;
				if (piece != null)
				{
					switch (piece.Type)
					{
					case BoardPiece.BaseType.Village:
						if (piece.Level > newBiggestVillage)
							newBiggestVillage = piece.Level;
						VillageScore += piece.Level;
						break;

					case BoardPiece.BaseType.Dungeon:
						BoardTowers.Add(piece);
						// A tower at exactly BiggestTowerSize counts as a max tower, and only
						// smaller towers can raise BiggestSubTower.
						if (piece.Level == GameConfig.Instance.BiggestTowerSize)
							NumMaxTowers++;
						else
						{
							if (piece.Level > BiggestSubTower)
								BiggestSubTower = piece.Level;
						}
						break;

					case BoardPiece.BaseType.Tree:
						NumTrees++;
						break;

					case BoardPiece.BaseType.Rock:
						NumRocks++;
						break;

					case BoardPiece.BaseType.Monster:
						NumMonsters++;
						break;
					}
				}
				else
				{
					NumFreeSpaces++;
				}
			}
		}

		// High-water mark: a smaller village this swipe never lowers the stored value.
		if (newBiggestVillage > BiggestVillage)
			BiggestVillage = newBiggestVillage;

		int towerCount = BoardTowers.Count;
		for (int it = 0; it < BoardTowers.Count; it++)
		{
			BoardPiece os = BoardTowers[it];
			// Only sub-max towers get a new pair type from TowerPairController; max towers keep
			// the one they already have.
			if (os.Level < GameConfig.Instance.BiggestTowerSize)
			{
				TowerPieceScript temp = os.GetComponent<TowerPieceScript>();
				temp.MonsterPairType = TowerPairController.Instance.GetSubMaxTowerMonsterPair();
			}
		}

		// Example: with BiggestTowerSize 5, two max towers and a largest sub tower of level 3,
		// this gives 2 * 5 + 3 = 13.
		newBiggestTowerLevel = NumMaxTowers * GameConfig.Instance.BiggestTowerSize + BiggestSubTower;
		if (newBiggestTowerLevel > BiggestTower)
			BiggestTower = newBiggestTowerLevel;
	}

	/// <summary>
	/// A No_Level pair prefers a max tower and falls back to a sub tower; any other pair picks a
	/// tower with that pair type, or else any tower at all. The last fallback expects BoardTowers
	/// to hold at least one piece.
	/// </summary>
	public BoardPiece FindMonsterPairTypeTower(MonsterPieceScript.BaseType monsterType)
	{
		TowerPairController.PairType pairType = TowerPairController.Instance.GetPairType(monsterType);

		if (pairType == TowerPairController.PairType.No_Level)
		{
			if (GetMaxTowerCount() == 0)
			{
				return GetRandomSubTower();
			}
			return GetRandomMaxTower();
		}

		if (GetTowerTypeCount(pairType) > 0)
		{
			return GetRandomTowerType(pairType);
		}

		int rand = UnityEngine.Random.Range(0, BoardTowers.Count);
		return BoardTowers[rand];
	}

	BoardPiece GetRandomTowerType(TowerPairController.PairType type)
	{
		int count = GetTowerTypeCount(type);

		if (count == 0)
			return null;

		// Picks the n-th matching tower in list order: with 3 matches and monsterPairIndex 1, the
		// first match is skipped and the second is returned.
		int monsterPairIndex = UnityEngine.Random.Range(0, count);
		for (int i = 0; i < BoardTowers.Count; i++)
		{
			BoardPiece piece = BoardTowers[i];
			TowerPieceScript towerScript = piece.GetComponent<TowerPieceScript>();
			if (towerScript.MonsterPairType == type)
			{
				if (monsterPairIndex == 0)
					return piece;

				monsterPairIndex--;
			}
		}

		return null;
	}

	/// <summary>
	/// Prefers a max-size tower and falls back to a smaller one; returns null when there are no
	/// towers.
	/// </summary>
	public BoardPiece GetRandomTower()
	{
		if (GetMaxTowerCount() == 0)
			return GetRandomSubTower();

		return GetRandomMaxTower();
	}

	BoardPiece GetRandomSubTower()
	{
		// Every tower that is not max size counts as a sub tower, so this is the number of sub
		// towers.
		int count = BoardTowers.Count - GetMaxTowerCount();

		if (count == 0)
			return null;

		int towerIndex = UnityEngine.Random.Range(0, count);
		for (int i = 0; i < BoardTowers.Count; i++)
		{
			BoardPiece piece = BoardTowers[i];
			if (piece.Level < GameConfig.Instance.BiggestTowerSize)
			{
				if (towerIndex == 0)
					return piece;

				towerIndex--;
			}
		}

		return null;
	}

	BoardPiece GetRandomMaxTower()
	{
		int count = GetMaxTowerCount();
		if (count == 0)
			return null;

		int towerIndex = UnityEngine.Random.Range(0, count);
		for (int i = 0; i < BoardTowers.Count; i++)
		{
			BoardPiece piece = BoardTowers[i];
			if (piece.Level == GameConfig.Instance.BiggestTowerSize)
			{
				if (towerIndex == 0)
					return piece;

				towerIndex--;
			}
		}

		return null;
	}

	int GetTowerTypeCount(TowerPairController.PairType type)
	{
		int count = 0;
		for (int i = 0; i < BoardTowers.Count; i++)
		{
			BoardPiece piece = BoardTowers [i];
			TowerPieceScript towerScript = piece.GetComponent<TowerPieceScript>();

			if (towerScript.MonsterPairType == type)
				count++;
		}

		return count;
	}

	int GetMaxTowerCount()
	{
		int count = 0;
		for (int i = 0; i < BoardTowers.Count; i++)
		{
			BoardPiece piece = BoardTowers [i];
			if (piece.Level == GameConfig.Instance.BiggestTowerSize)
				count++;
		}

		return count;
	}
}
