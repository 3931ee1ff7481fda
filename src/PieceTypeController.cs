/*
 * Routes piece requests to the PieceTypeContainer registered for each BoardPiece type. Each getter
 * follows the same order: the container produces the GameObject, PieceContainerManager adopts it
 * by reparenting it and adding it to ActiveList, and only then is IsBeingActivated sent.
 * DestroyPiece runs the reverse: it removes the piece from the active list, sends
 * IsBeingDeactivated, then hands the piece to its container. Initialise should run before any
 * request, since containers such as the dungeon one set up their pools in InitPool.
 */
using UnityEngine;

public class PieceTypeController : MonoBehaviour 
{
	public static PieceTypeController Instance { get; private set; }
	
	/// <summary>
	/// Searched in order, so if two containers share a Type the earlier one is used.
	/// </summary>
	public PieceTypeContainer[] PieceContainer;
	
	/// <summary>
	/// Passed to every container's InitPool.
	/// </summary>
	public int PoolStartCount = 0;
	                                                                      
	void Awake () 
	{
		if(Instance != null && Instance != this)
		{
			Destroy (this.gameObject);
			return;
		}
		Instance = this;
	}
	
	public void Initialise()
	{
		foreach(PieceTypeContainer pieceType in PieceContainer)
		{
			pieceType.InitPool(PoolStartCount);
		}
	}
	
	/// <summary>
	/// These three queries just return a field from the matching container.
	/// </summary>
	public int GetSubMax(BoardPiece.BaseType Type)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(Type);      		
		return pieceContainer.MaxSubAmount;
	}
	
	public bool IsMatchableType(BoardPiece.BaseType Type)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(Type);      		
		return pieceContainer.IsMatchable;
	}
	
	public bool IsIncrementalType(BoardPiece.BaseType Type)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(Type);      		
		return pieceContainer.IncrementOnMatch;
	}
	
	public void DestroyPiece(BoardPiece Piece)
	{
		PieceContainerManager.Instance.RemovePiece(Piece);
		
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(Piece.Type);      		
		// DontRequireReceiver lets the message pass silently when no component on the piece
		// handles IsBeingDeactivated. It is sent before the container pools the piece.
		Piece.gameObject.SendMessage("IsBeingDeactivated", SendMessageOptions.DontRequireReceiver);  
		
        pieceContainer.DestroyPiece(Piece);							
	}

	public GameObject GetBasePiece(BoardPiece.BaseType Type)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(Type);      		
		GameObject newPiece = pieceContainer.GetBasePiece();
	    PieceContainerManager.Instance.AddPiece(newPiece.GetComponent<BoardPiece>());             
	    newPiece.SendMessage("IsBeingActivated", SendMessageOptions.DontRequireReceiver);
	    
		return newPiece;
	}	

	public GameObject GetPiece(BoardPiece.BaseType Type, int subType)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(Type);      		
		GameObject newPiece = pieceContainer.GetPiece(subType);
	    PieceContainerManager.Instance.AddPiece(newPiece.GetComponent<BoardPiece>());             
	    newPiece.SendMessage("IsBeingActivated", SendMessageOptions.DontRequireReceiver);

		return newPiece;
	}
	
	public GameObject GetFriendPiece(string heroName)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(BoardPiece.BaseType.Hero);      		

		// The as cast gives null if the container registered for Hero is not a HeroTypeContainer;
		// the Monster, Treasure and Misc getters below cast the same way.
		HeroTypeContainer heroContainer = pieceContainer as HeroTypeContainer;
		GameObject newPiece = heroContainer.GetFriendPiece(heroName);
	    PieceContainerManager.Instance.AddPiece(newPiece.GetComponent<BoardPiece>());             
	    newPiece.SendMessage("IsBeingActivated", SendMessageOptions.DontRequireReceiver);
		
		return newPiece;
	}
	
	public GameObject GetMonsterPiece(MonsterPieceScript.BaseType monsterType)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(BoardPiece.BaseType.Monster);      		

		MonsterTypeContainer monsterContainer = pieceContainer as MonsterTypeContainer;
		GameObject newPiece = monsterContainer.GetMonster(monsterType);
	    PieceContainerManager.Instance.AddPiece(newPiece.GetComponent<BoardPiece>());             
	    newPiece.SendMessage("IsBeingActivated", SendMessageOptions.DontRequireReceiver);
		
		return newPiece;
	}
	
	public GameObject GetTreasurePiece(TreasurePieceScript.BaseType treasureType)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(BoardPiece.BaseType.Treasure);      		

		TreasureTypeContainer treasureContainer = pieceContainer as TreasureTypeContainer;
		GameObject newPiece = treasureContainer.GetTreasure(treasureType);
	    PieceContainerManager.Instance.AddPiece(newPiece.GetComponent<BoardPiece>());             
	    newPiece.SendMessage("IsBeingActivated", SendMessageOptions.DontRequireReceiver);
		
		return newPiece;		
	}

	public GameObject GetMiscPiece(MiscPieceScript.BaseType miscType)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(BoardPiece.BaseType.Misc);      		
		MiscPieceTypeContainer miscContainer = pieceContainer as MiscPieceTypeContainer;
		GameObject newPiece = miscContainer.GetMisc(miscType);
	    PieceContainerManager.Instance.AddPiece(newPiece.GetComponent<BoardPiece>());             
	    newPiece.SendMessage("IsBeingActivated", SendMessageOptions.DontRequireReceiver);
		
		return newPiece;
	}

	
	/// <summary>
	/// Returns the first container whose Type matches, or null when none does.
	/// </summary>
	public PieceTypeContainer GetPieceTypeContainer(BoardPiece.BaseType type)
	{
		int max =  PieceContainer.Length;
		for(int n = 0; n < max; n++)
		{
			PieceTypeContainer container = PieceContainer[n];
			if(container.Type == type)
			{
				return container;
			}
		}
		return null;
	}

	public void UpdatePieceImage(BoardPiece Piece)
	{
		PieceTypeContainer pieceContainer = GetPieceTypeContainer(Piece.Type);      
		pieceContainer.UpdatePieceImage(Piece); 
	}
}
