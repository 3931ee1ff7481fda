/*
 * Shows the top or bottom half of the game board, chosen by isTop, and swaps it when the kingdom
 * changes. Awake subscribes to the resource manager's static events and OnDestroy removes both
 * handlers, so the static events keep no reference to a destroyed object. The first kingdom set
 * replaces the sprite at once. Later changes move the old sprite onto boardBackSprite and fade the
 * new one in over it, with iTween feeding alpha values to OnCurrentUpdateValue.
 */
using UnityEngine;
using System.Collections;

public class BoardImageController : MonoBehaviour
{
    public SpriteRenderer boardSprite;
    public SpriteRenderer boardBackSprite;
    public bool isTop;
    public GameObject placeholderObject;

    private Sprite previousBoardSprite;
    private Sprite currentBoardSprite;

    private void Awake()
    {
        KingdomGameResourceManager.KingdomChangedEvent += KingdomGameResourceManager_KingdomChangedEvent;
        KingdomGameResourceManager.InitialKingdomSetEvent += KingdomGameResourceManager_InitialKingdomSetEvent;
    }

    private void Start()
    {
        if( placeholderObject != null )
        {
            placeholderObject.SetActive( false );
        }

        boardBackSprite.gameObject.SetActive( false );
        previousBoardSprite = null;
    }

    private void OnDestroy()
    {
        KingdomGameResourceManager.KingdomChangedEvent -= KingdomGameResourceManager_KingdomChangedEvent;
        KingdomGameResourceManager.InitialKingdomSetEvent -= KingdomGameResourceManager_InitialKingdomSetEvent;
    }

    private void KingdomGameResourceManager_InitialKingdomSetEvent()
    {
        currentBoardSprite = isTop ? KingdomGameResourceManager.Instance.GameBoard : KingdomGameResourceManager.Instance.GameBoardBottom;
        boardSprite.sprite = currentBoardSprite;
    }

    private void KingdomGameResourceManager_KingdomChangedEvent()
    {
        // The outgoing sprite is saved before currentBoardSprite is replaced so the fade has
        // something to fade from.
        previousBoardSprite = currentBoardSprite;
        currentBoardSprite = isTop ? KingdomGameResourceManager.Instance.GameBoard : KingdomGameResourceManager.Instance.GameBoardBottom;
        StartCoroutine( BoardFadeCoroutine() );
    }

    private IEnumerator BoardFadeCoroutine()
    {
        // cross fade from the previous board to the current one ...
        boardBackSprite.gameObject.SetActive( true );
        boardBackSprite.sprite = previousBoardSprite;
        boardSprite.sprite = currentBoardSprite;

        boardSprite.color = new Color( 1, 1, 1, 0 );
        boardBackSprite.color = new Color( 1, 1, 1, 1 );

        // iTween runs 0 to 1 over one second and calls OnCurrentUpdateValue by name on this
        // object, so renaming that method silently stops the fade.
        iTween.ValueTo( gameObject, iTween.Hash( "from", 0f, "to", 1f, "onupdatetarget", gameObject, "onupdate", "OnCurrentUpdateValue", "time", 1f ) );

        // Waits as long as the tween, then hides the back sprite and sets full alpha so the board
        // ends opaque whatever the last tweened value was.
        yield return new WaitForSeconds( 1 );

        boardBackSprite.gameObject.SetActive( false );
        boardSprite.color = new Color( 1, 1, 1, 1 );
    }

    /// <summary>
    /// Receives each tweened value from iTween as the front sprite's alpha.
    /// </summary>
    public void OnCurrentUpdateValue( float alpha )
    {
        boardSprite.color = new Color( 1, 1, 1, alpha );
    }
}
