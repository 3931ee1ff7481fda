/*
 * Parents every board piece it is handed under this object, tracks it in ActiveList, and reacts to
 * KingdomGameResourceManager's static KingdomChangedEvent once the main game has started. On a
 * kingdom change, pieces flagged DestroyOnKingdomChange die and the rest are told of the change.
 * In a platinum game, up to four randomly picked flagged pieces survive instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceContainerManager : MonoBehaviour 
{
	public static PieceContainerManager Instance { get; private set; }
	
	[HideInInspector]
	public List<BoardPiece> ActiveList = new List<BoardPiece>();

	void Awake () 
	{
		if(Instance != null && Instance != this)
		{
			Destroy (this.gameObject);
			return;
		}
		Instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// The event is static, so OnDestroy removes the handler to stop it reaching a destroyed
		// instance.
		KingdomGameResourceManager.KingdomChangedEvent += KingdomGameResourceManager_KingdomChangedEvent;
	}
	
	void OnDestroy()
	{		 
		KingdomGameResourceManager.KingdomChangedEvent -= KingdomGameResourceManager_KingdomChangedEvent;
	}
	
	void KingdomGameResourceManager_KingdomChangedEvent ()
	{
		// Only do for main game.
		if(!GameStateController.Instance.HasGameStarted())
		{
			return;
		}
		
		if(HeroData.Instance.PlatinumGame)
			RemovePiecesPlatinum();
		else
		{
			// Finds the pieces because AddPiece parents them under this object; by default
			// GetComponentsInChildren skips inactive children.
			BoardPiece[] pieces = GetComponentsInChildren<BoardPiece>();
			foreach(BoardPiece piece in pieces)
			{	
				if(piece.DestroyOnKingdomChange)
				{
					piece.JustDie();
				}
				else
				{
					piece.KingdomChanged();
				}
			}
		}
	}
	
	public void RemovePiecesPlatinum()
	{
		List<BoardPiece> Shuffle = new List<BoardPiece>();
        BoardPiece[] pieces = GetComponentsInChildren<BoardPiece>();
		foreach(BoardPiece piece in pieces)
		{	
			if(piece.DestroyOnKingdomChange)
			{
            	Shuffle.Add(piece);
			}
			else
			{
				piece.KingdomChanged();
			}
		}
		
		// For example, with six flagged pieces, four random ones get KingdomChanged and two die.
		// Removing each pick keeps it from being chosen twice.
		int NumToKeep = Shuffle.Count > 4 ? 4 : Shuffle.Count;
		
		for(int n = NumToKeep; n > 0; n--)
		{
		  	int index = UnityEngine.Random.Range(0,Shuffle.Count);
			BoardPiece piece = Shuffle[index];
			piece.KingdomChanged();
			Shuffle.RemoveAt(index);    
		}
		
		foreach (BoardPiece remainingPiece in Shuffle)
		{
			remainingPiece.JustDie();	
		}
	}
	
	public void RemovePiece(BoardPiece piece)
	{
		this.ActiveList.Remove(piece);
	}
	
	public void AddPiece(BoardPiece newPiece)
	{
		newPiece.gameObject.transform.SetParent(gameObject.transform);
		this.ActiveList.Add(newPiece);
	}
}
