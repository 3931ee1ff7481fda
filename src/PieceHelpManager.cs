/*
 * Shows a help popup for one board piece and closes it on a touch release. ShowHelp marks the game
 * busy under a fixed name and creates the popup from the prefab under this object. It then fills
 * the popup through PieceContainerHelpManager and places it at the piece's cell. After a short
 * delay, a touch release either turns to the second page, when one exists, or starts the hide
 * animation. Closing clears the busy mark and destroys the popup half a second later.
 */
using System.Collections;
using UnityEngine;

public class PieceHelpManager : MonoBehaviour 
{
    public static PieceHelpManager Instance { get; private set; }

    private const string _objectName = "PieceHelpManager";

    public GameObject PieceHelpPrefab;

    private PieceHelpScript HelpScript;
    private Animator HelpAnimator;

    private BoardPiece helpPiece;

    private const string showAnimatorParameterName = "Show";
    private int showParameterId;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        showParameterId = Animator.StringToHash(showAnimatorParameterName);
    }

    public void ShowHelp(BoardPiece piece)
    {
        helpPiece = piece;

        // The busy mark is cleared only when the popup is dismissed by its last touch release.
        GameStateController.Instance.AddToBusy(_objectName);

        GameObject tempObject = Instantiate(PieceHelpPrefab);
        tempObject.transform.SetParent(gameObject.transform);
        tempObject.transform.localPosition = new Vector3();

        HelpScript = tempObject.GetComponent<PieceHelpScript>();
        HelpAnimator = tempObject.GetComponent<Animator>();

        HelpAnimator.SetBool(showParameterId, true);

        PieceContainerHelpManager.Instance.SetupHelpFor(piece);
		
        string title = PieceContainerHelpManager.Instance.GetTitleFor(piece);
        string body = PieceContainerHelpManager.Instance.GetBodyFor(piece);

        HelpScript.SetHelpInfo(title, body);
        HelpScript.SetCelPos(piece.Cell.column, piece.Cell.row);
        StartCoroutine(SetupTouchCoroutine());
    }

    private IEnumerator SetupTouchCoroutine()
    {
        // Releases during the first 0.3 s are not handled, so they neither close the popup nor
        // turn its page.
        yield return new WaitForSeconds(0.3f);
        SimpleTouchHandler.Instance.touchReleaseEvent += TouchHandler_boxTouchUpEvent;
    }

    private void TouchHandler_boxTouchUpEvent()
    {
        // Unsubscribes first so that one release is handled only once; the second page subscribes
        // its own handler.
        SimpleTouchHandler.Instance.touchReleaseEvent -= TouchHandler_boxTouchUpEvent;

        if (ShowSecondTitleAndBody())
        {
            SimpleTouchHandler.Instance.touchReleaseEvent += TouchHandler_box2TouchUpEvent;
            return;
        }

        HelpAnimator.SetBool(showParameterId, false);
        StartCoroutine(WaitAnimation());
        GameStateController.Instance.RemoveFromBusy(_objectName);
    }

    private bool ShowSecondTitleAndBody()
    {
        string title2 = PieceContainerHelpManager.Instance.GetTitle2For(helpPiece);

        string body2 = PieceContainerHelpManager.Instance.GetBody2For(helpPiece);

        // A null or empty second title means there is no second page, and the second body is then
        // not checked.
        if (title2 == string.Empty || title2 == null)
        {
            return false;
        }

        HelpScript.SetHelpInfo(title2, body2);

        return true;
    }

    private void TouchHandler_box2TouchUpEvent()
    {
        SimpleTouchHandler.Instance.touchReleaseEvent -= TouchHandler_box2TouchUpEvent;

        HelpAnimator.SetBool(showParameterId, false);
        StartCoroutine(WaitAnimation());
        GameStateController.Instance.RemoveFromBusy(_objectName);
    }

    private IEnumerator WaitAnimation()
    {
        // The popup is captured before the wait, so the one shown now is the one destroyed even if
        // ShowHelp replaces HelpScript in the meantime.
        GameObject popup = HelpScript.gameObject;
        yield return new WaitForSeconds(0.5f);
        Destroy(popup);
    }
}
