/*
 * Per-kingdom board sprites and footstep sound, found in a loaded kingdom scene and served through
 * KingdomGameResourceManager.
 */
using UnityEngine;

public class KingdomSceneData : MonoBehaviour {

    public Sprite[] RockPieces;
    public Sprite[] TreePieces;

    public Sprite GameBoard;
    public Sprite GameBoardBottom;

    public AudioClip FootStepsSound;
}
