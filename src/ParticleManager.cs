/*
 * Routes board events to visual effects in ScrollEffectsController. Start subscribes to merge,
 * creation, slay and collection events on GameEventsManager. Dungeon creation and merges start the
 * tower remove effect, village ones the city effect, and rock and tree merges their own effects,
 * each on the new piece. The scroll, treasure and slay handlers do nothing.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour {

	public GameObject Effects;

	// Use this for initialization
	void Start () {

		// Subscribing in Start needs GameEventsManager.Instance to exist already; events raised
		// earlier reach no handler here.
		GameEventsManager.Instance.treeMergeEvent += Instance_treeMergeEvent;
		GameEventsManager.Instance.rockMergeEvent += Instance_rockMergeEvent;
		GameEventsManager.Instance.villageMergeEvent += Instance_villageMergeEvent;
		GameEventsManager.Instance.dungeonMergeEvent += Instance_dungeonMergeEvent;
		GameEventsManager.Instance.monsterSlayEvent += Instance_monsterSlayEvent;


		GameEventsManager.Instance.villageCreatedEvent += Instance_villageCreatedEvent;
		GameEventsManager.Instance.dungeonCreatedEvent += Instance_dungeonCreatedEvent;
		
		GameEventsManager.Instance.treasureCollectedEvent += Instance_treasureCollectedEvent;
		
		GameEventsManager.Instance.scrollCollectedEvent += Instance_scrollCollectedEvent;
		
	}

	void Instance_scrollCollectedEvent (GridCell cell)
	{
	}

	void Instance_treasureCollectedEvent (BoardPiece piece)
	{
	}

	void Instance_dungeonCreatedEvent (int sub1, int sub2, BoardPiece newPiece, GridCell cell)
	{
		// Creation and merge events for one building type share an effect, and the sub and cell
		// arguments are ignored.
		ScrollEffectsController.Instance.StartTowerRemoveEffect(newPiece);
	}

	void Instance_villageCreatedEvent (int sub1, int sub2, BoardPiece newPiece, GridCell cell)
	{
		ScrollEffectsController.Instance.StartCityRemoveEffect(newPiece);
	}

	void Instance_monsterSlayEvent (BoardPiece heroPiece, BoardPiece monsterpiece, int comboCount)
	{
	}
	
	void Instance_dungeonMergeEvent (int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell)
	{
		ScrollEffectsController.Instance.StartTowerRemoveEffect(newPiece);
	}
	
	void Instance_villageMergeEvent (int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell)
	{
		ScrollEffectsController.Instance.StartCityRemoveEffect(newPiece);
	}
	
	void Instance_rockMergeEvent (int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell)
	{
		ScrollEffectsController.Instance.StartRockRemoveEffect(newPiece);
	}
	
	void Instance_treeMergeEvent (int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell)
	{
		ScrollEffectsController.Instance.StartTreeRemoveEffect(newPiece);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	
	
}
