/*
 * Chooses the kind of each randomly spawned board piece by a weighted draw among rock, tree and
 * monster, with weights read from GameConfigData in Start. Spawn redraws whenever a monster comes
 * up while monsters are not allowed. It then asks PieceTypeController for the piece, with the
 * monster kind supplied by TowerPairController. A static Instance exposes the single spawner.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PieceSpawnItem
{
	public string Name;
	public BoardPiece.BaseType Type;
	/// <summary>
	/// A relative weight, not a fraction; the weights need not sum to 1.
	/// </summary>
	public float Probability;
}

public class RandomPieceSpawner : MonoBehaviour
{
	public static RandomPieceSpawner Instance { get; private set; }
	
	private List<PieceSpawnItem> SpawnList;
	
	private float TotalProbability;
	
	private void Awake()
	{
		// if there's already an instance and it's not this, destroy this
		if( Instance != null && Instance != this )
		{
			Destroy( gameObject );
			return;
		}
			
		// set the instance to this
		Instance = this;
		
		// Created in Awake so the list exists before Start fills it.
		SpawnList = new List<PieceSpawnItem>();
	}

	// Use this for initialization
	void Start ()
	{
		SpawnList.Add( new PieceSpawnItem(){Name = "Rock", Type = BoardPiece.BaseType.Rock, Probability = GameConfigData.Instance.ObjectSpawnData.RockSpawnWeight} );
		SpawnList.Add( new PieceSpawnItem(){Name = "Tree", Type = BoardPiece.BaseType.Tree, Probability = GameConfigData.Instance.ObjectSpawnData.TreeSpawnWeight} );
		SpawnList.Add( new PieceSpawnItem(){Name = "Monster", Type = BoardPiece.BaseType.Monster, Probability = GameConfigData.Instance.ObjectSpawnData.MonsterSpawnWeight} );
		// Must follow the Add calls so the total covers every weight.
		CalculateProbability();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public GameObject Spawn()
	{
		// always spawn base level
		BoardPiece.BaseType type = BoardPiece.BaseType.Tree;
		bool canSpawn = false;
		// The loop exits only once a draw passes both checks. A non-monster draw always passes,
		// while a monster needs CanSpawnMonsters true and MonsterTurnSpawn not above zero.
		while( canSpawn == false )
		{
			canSpawn = true;
			type = GetOneSpawnType();
			if( type == BoardPiece.BaseType.Monster )
			{
				if( TowerPairController.Instance.CanSpawnMonsters() == false )
				{
					canSpawn = false;
					continue;
				}
				if( GameConfig.Instance.MonsterTurnSpawn > 0 )
				{
					canSpawn = false;
					continue;
				}
			}
		}
		GameObject spawnPiece = null;
		if( type == BoardPiece.BaseType.Monster )
		{
			MonsterPieceScript.BaseType spawnType = TowerPairController.Instance.GetMonsterSpawn();
			spawnPiece = PieceTypeController.Instance.GetMonsterPiece( spawnType );
		}
		else
		{
			spawnPiece = PieceTypeController.Instance.GetBasePiece(type);
		}
		return spawnPiece;
	}

	private BoardPiece.BaseType GetOneSpawnType()
	{
		// Example: weights Rock 5, Tree 3 and Monster 2 give a total of 10. A roll of 6.5 is not
		// below 5, so it drops to 1.5, which is below 3, and Tree is chosen.
		float spawnProbability = Random.Range( 0, TotalProbability );
		foreach( PieceSpawnItem spawnItem in SpawnList )
		{
			if( spawnProbability < spawnItem.Probability )
			{
				return spawnItem.Type;
			}
			else
			{
				spawnProbability -= spawnItem.Probability;
			}
		}
		// Reached when the roll is not below any remaining weight, such as a roll equal to the
		// total.
		return BoardPiece.BaseType.Tree;
	}
	
	private void CalculateProbability()
	{
		TotalProbability = 0;
		foreach( PieceSpawnItem spawnItem in SpawnList )
		{
			TotalProbability += spawnItem.Probability; 
		}
	}
}
