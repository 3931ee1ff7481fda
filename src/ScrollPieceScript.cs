/*
 * Spawns a scroll piece with a flight that follows the spell title's state. It places the scroll,
 * starts the spawn coroutine and plays a sound. The coroutine marks the piece and the game state
 * busy, then tweens the scroll to a fixed enlarged point while the title is in Intro. In Exit it
 * tweens the scroll down to its cell and grows its shadow. When the title leaves Exit or turns
 * inactive, the busy flags are cleared and the scroll is snapped to its cell at normal depth and
 * scale.
 */
using UnityEngine;
using System.Collections;

public class ScrollPieceScript : MonoBehaviour
{
    public SpriteRenderer ShadowRenderer;

    private BoardPiece boardPiece;

    public void GenerateMeFromPos(Vector3 pos)
    {
        // pos becomes the local start point that the coroutine reads.
        boardPiece = gameObject.GetComponent<BoardPiece>();
        boardPiece.transform.localPosition = pos;

        StartCoroutine(SpellSpawnCoroutine());

        GameSoundController.PlaySound("SummonScroll");
    }

    IEnumerator SpellSpawnCoroutine()
    {
        boardPiece.IsBusy++;
        GameStateController.Instance.AddToBusy("ScrollSpawn");

        Vector3 startPos = transform.localPosition;
        Vector3 targetPos = boardPiece.GetPieceCellPos(boardPiece.Cell);
        // Both points are shifted 500 lower in z for the flight; the target is shifted back on
        // landing.
        startPos.z -= 500;
        targetPos.z -= 500;
        transform.localPosition = startPos;

        // Both the intro move and the enlarge take 0.8 s; they are cut short when Intro ends.
        Vector3 midPos = new Vector3(0, 96, -500);
        Vector3 scale = new Vector3(2.8f, 2.8f, 1.0f);

        ShadowRenderer.enabled = false;

        BoardSpellController.Instance.ScrollGenerated(boardPiece);

        iTween.MoveTo(gameObject, iTween.Hash("position", midPos, "islocal", true, "time", 0.8f, "easeType", "easeInOutCubic"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "islocal", true, "time", 0.8f, "easeType", "easeOutBack"));
        
        while(BoardSpellController.Instance.TitleState == BoardSpellController.eSpellTitleState.Intro)
            yield return null;

        // Stops the intro tweens wherever they have reached.
        iTween.Stop(gameObject);

        // The scroll flies back to its cell only in Exit; any other state leaves it where the
        // intro tweens stopped.
        if(BoardSpellController.Instance.TitleState == BoardSpellController.eSpellTitleState.Exit)
        {
            scale = new Vector3(1.0f,1.0f,1.0f);
            iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "islocal", true, "time", 0.8f, "easeType", "easeInOutCubic"));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "islocal", true, "time", 0.8f, "easeType", "easeInOutCubic"));
        }

        // Polls in 0.1 s steps, about four of them, and ends early once the title leaves Exit or
        // goes inactive.
        float wait = 0.4f; // 3 frame into exit state start animating the shadow
        while(wait > 0.0f)
        {
            yield return new WaitForSeconds(0.1f);
            wait -= 0.1f;

            if(BoardSpellController.Instance.TitleState != BoardSpellController.eSpellTitleState.Exit ||
                !BoardSpellController.Instance.TitleActive )
            {
                wait = 0.0f;
            }
        }
        
        // The shadow is enabled in every case, but it grows from zero only if the title is still
        // in Exit and active.
        ShadowRenderer.enabled = true;
        if(BoardSpellController.Instance.TitleState == BoardSpellController.eSpellTitleState.Exit &&
            BoardSpellController.Instance.TitleActive )
        {
            ShadowRenderer.gameObject.transform.localScale = new Vector3(0,0,1);
            iTween.ScaleTo(ShadowRenderer.gameObject, iTween.Hash("scale", new Vector3(2.5f,2.5f,1.0f), "islocal", true, "time", 0.4f));
        }

        while(BoardSpellController.Instance.TitleState == BoardSpellController.eSpellTitleState.Exit &&
            BoardSpellController.Instance.TitleActive )
            yield return null;

        // The game-level busy entry is removed before the final snap, matching the add at the
        // start.
        GameStateController.Instance.RemoveFromBusy("ScrollSpawn");

        iTween.Stop(gameObject);
        iTween.Stop(ShadowRenderer.gameObject);

        // The final position and scale are forced whatever the tweens reached, so the piece always
        // ends exactly on its cell.
        targetPos.z += 500;
        gameObject.transform.localPosition = targetPos;
        gameObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
        ShadowRenderer.gameObject.transform.localScale = new Vector3(2.5f,2.5f,1.0f);

        // Pairs with the increment at the start of the coroutine.
        boardPiece.IsBusy--;


    }
}
