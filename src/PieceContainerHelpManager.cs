/*
 * Keeps the help entry of the last piece passed to SetupHelpFor and serves that entry's texts. The
 * four getters read this stored entry, so SetupHelpFor must run before them.
 */
using UnityEngine;

public class PieceContainerHelpManager : MonoBehaviour 
{
    public static PieceContainerHelpManager Instance { get; private set; }
	
	private PieceTypeContainer HelpPieceContainer;
	private SinglePieceHelp SinglePiece;

    private void Awake()
    {
        // A second instance destroys its GameObject and leaves Instance as it is.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

	/// <summary>
	/// Looks up the container for the piece's type, then the piece's entry within it. Both are kept
	/// until the next call.
	/// </summary>
	public void SetupHelpFor(BoardPiece piece)
	{
		HelpPieceContainer = PieceTypeController.Instance.GetPieceTypeContainer(piece.Type);
		SinglePiece = HelpPieceContainer.GetPieceHelp(piece);
	}
	
	public string GetTitleFor(BoardPiece piece)
	{
		return SinglePiece.PieceTitle;
	}
	
	public string GetBodyFor(BoardPiece piece)
	{
		return SinglePiece.PieceBody;
	}
	
	public string GetTitle2For(BoardPiece piece)
	{
		return SinglePiece.PieceTitle2;
	}
	
	public string GetBody2For(BoardPiece piece)
	{
		return SinglePiece.PieceBody2;
	}

}
