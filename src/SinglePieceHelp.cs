/*
 * Holds one piece's help texts: a title and body, plus an optional second pair.
 */
using UnityEngine;

public class SinglePieceHelp : MonoBehaviour 
{
	public string PieceTitle;
	public string PieceBody;
	public string PieceTitle2;
	public string PieceBody2;
}
