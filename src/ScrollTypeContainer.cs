/*
 * Supplies scroll pieces from the "Scroll" pool, prewarmed with three copies of PiecePrefab
 * regardless of count. Every scroll is level 1 and takes its sprite from HeroGameResourceManager.
 * Its help depends on the spell BoardSpellController will cast next, not on anything stored in the
 * piece.
 */
using UnityEngine;

public class ScrollTypeContainer : PieceTypeContainer
{
	private ObjectPool ObjectPool;

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
		for( int i = 0; i < 3; i++ )
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(PiecePrefab), "Scroll");
		}
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		ObjectPool.ReturnObject(Piece.gameObject, "Scroll");
	}

	private GameObject CreateNewPiece()
	{
		GameObject gameObject = ObjectPool.GetObject("Scroll");
		if( gameObject == null )
		{
			gameObject = GameObject.Instantiate(PiecePrefab);
		}
		return gameObject;
	}

	public override GameObject GetBasePiece()
	{
		GameObject gameObject = CreateNewPiece();
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		BoardPiece piece = gameObject.GetComponent<BoardPiece>();
		piece.Type = BoardPiece.BaseType.Scroll;
		piece.Level = 1;
		UpdateScrollImage(gameObject);
		return gameObject;
	}

	public override GameObject GetPiece(int level)
	{
		// Level is ignored; every scroll is created at level 1.
		return GetBasePiece();
	}

    public override SinglePieceHelp GetPieceHelp(BoardPiece Piece)
    {
        SinglePieceHelp pieceHelp = PieceHelpList[0];
        // The help shown for any scroll follows the current NextSpell, so all scrolls on the board
        // show the same help. Genoblast reuses entry 0 like Zapulate, and an unmatched name logs
        // and keeps entry 0.
        switch (BoardSpellController.Instance.NextSpell)
        {
            case "Zapulate":
                pieceHelp = PieceHelpList[0];
                break;
            case "Telepop":
                pieceHelp = PieceHelpList[1];
                break;
            case "Rowzy":
                pieceHelp = PieceHelpList[2];
                break;
            case "Bolto":
                pieceHelp = PieceHelpList[3];
                break;
            case "Friend Zone":
                pieceHelp = PieceHelpList[4];
                break;
            case "Goldfinger":
                pieceHelp = PieceHelpList[5];
                break;
            case "Swapify":
                pieceHelp = PieceHelpList[6];
                break;
            case "Ka-Boom":
                pieceHelp = PieceHelpList[7];
                break;
            case "Unrock":
                pieceHelp = PieceHelpList[8];
                break;
            case "Genoblast":
                pieceHelp = PieceHelpList[0];
                break;
            default:
                Debug.LogError("There was no help for " + BoardSpellController.Instance.NextSpell);
                break;
        }
        return pieceHelp;
    }
	
	private void UpdateScrollImage(GameObject pieceObject)
	{
		BoardPiece boardPiece = pieceObject.GetComponent<BoardPiece>();
		Sprite icon = HeroGameResourceManager.Instance.GetScrollPiece();
		// Uses the BoardPiece's PieceRenderer field rather than looking up a SpriteRenderer
		// component as the other containers do.
		SpriteRenderer spriteRenderer = boardPiece.PieceRenderer;
		spriteRenderer.sprite = icon;
	}
}
