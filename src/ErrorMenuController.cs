/*
 * Hosts the error popups of one scene. Each Raise method instantiates the matching prefab,
 * attaches it under this object, and hands the texts and callbacks to its ErrorMenu, which is kept
 * as CurrentMenu until ClearError destroys it. While a popup is up, Update keeps this object last
 * among its siblings so it draws over them. On Start it re-shows the first critical error that
 * ErrorController still holds.
 */
using UnityEngine;

public class ErrorMenuController : MonoBehaviour
{
    public GameObject PromptPrefab;
    public GameObject SimpleErrorPrefab;
    public GameObject SimpleErrorChoicePrefab;
    public GameObject CriticalErrorPrefab;
    public GameObject NoConnectionPrefab;
    public GameObject EndGameConnectionErrorPrefab;
    public GameObject SupportErrorPrefab;

    ErrorMenu CurrentMenu;
    /// <summary>
    /// Last error passed to RaiseError(TQErrorData), stored whether or not it was critical.
    /// </summary>
    TQErrorData ActiveError;
    void Start()
    {
        // Requires ErrorController.Instance to be set before this Start runs.
        if(ErrorController.Instance.ActiveErrors.Count > 0)
        {
            RaiseError(ErrorController.Instance.ActiveErrors[0]);
        }
    }
    void Update()
    {
        if (CurrentMenu != null)
        {
            // Being the last sibling puts this object after the other children of its parent, and
            // a Canvas draws later children on top.
            gameObject.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Set only by RaiseConnectionError; AttachMenu and ClearError reset it, so it is true just
    /// while the no-connection popup is the latest one.
    /// </summary>
    public bool ErrorIsNoConnection { get; private set; }
    public void ClearConnectionError()
    {
        if (!ErrorIsNoConnection)
        {
            return;
        }

        ClearError();
    }

    public void ClearError()
    {
        if (CurrentMenu != null)
        {
            Destroy(CurrentMenu.gameObject);
        }
        CurrentMenu = null;
        ErrorIsNoConnection = false;
    }

    public void RaiseError(TQErrorData error)
    {

        // Non-critical queued errors show no popup here; they are only recorded in ActiveError.
        if (error.IsCritical)
        {
            GameObject menu = Instantiate(CriticalErrorPrefab);
            AttachMenu(menu);
            CurrentMenu = menu.GetComponent<ErrorMenu>();

            CurrentMenu.RaiseCriticalError(error.HeadingText, error.BodyText, error.BodyText02);
        }
        ActiveError = error;
    }

    /// <summary>
    /// Sets the flag so ClearConnectionError recognises this menu.
    /// </summary>
    public void RaiseConnectionError(System.Action buttonAction)
    {
        GameObject menu = Instantiate(NoConnectionPrefab);
        AttachMenu(menu);
        // Must come after AttachMenu, which resets the flag for every new menu.
        ErrorIsNoConnection = true;
        CurrentMenu = menu.GetComponent<ErrorMenu>();

        CurrentMenu.RaiseConnectionError(buttonAction);
    }

    public void RaiseEndGameUpdateError(System.Action buttonAction, System.Action button2Action)
    {
        GameObject menu = Instantiate(EndGameConnectionErrorPrefab);
        AttachMenu(menu);
        CurrentMenu = menu.GetComponent<ErrorMenu>();
        CurrentMenu.RaiseEndGameChoiceError(buttonAction, button2Action);
    }

    public void RaisePrompt(string headingText, string bodyText, string buttonText, System.Action buttonAction)
    {
        GameObject menu = Instantiate(PromptPrefab);
        AttachMenu(menu);
        CurrentMenu = menu.GetComponent<ErrorMenu>();
        CurrentMenu.RaisePrompt(headingText, bodyText, buttonText, buttonAction);
    }

    public void RaiseSupportError(string bodyText, System.Action backAction)
    {
        GameObject menu = Instantiate(SupportErrorPrefab);
        AttachMenu(menu);
        CurrentMenu = menu.GetComponent<ErrorMenu>();
        // Always labels the button with the support key.
        string buttonText = "[SUPPORT]";
        CurrentMenu.RaiseError(bodyText, buttonText, backAction);
    }
    
    public void RaiseError(string bodyText, string buttonText, System.Action buttonAction)
    {
        GameObject menu = Instantiate(SimpleErrorPrefab);
        AttachMenu(menu);
        CurrentMenu = menu.GetComponent<ErrorMenu>();
        CurrentMenu.RaiseError(bodyText, buttonText, buttonAction);
    }

    public void RaiseErrorChoice(string bodyText, string buttonText, System.Action buttonAction, string button02Text, System.Action button02Action)
    {
        GameObject menu = Instantiate(SimpleErrorChoicePrefab);
        AttachMenu(menu);
        CurrentMenu = menu.GetComponent<ErrorMenu>();
        CurrentMenu.RaiseErrorChoice(bodyText, buttonText, buttonAction, button02Text, button02Action);
    }

    public void RaiseCriticalError(string headingText, string bodyText, string body02Text)
    {
        GameObject menu = Instantiate(CriticalErrorPrefab);
        AttachMenu(menu);
        CurrentMenu = menu.GetComponent<ErrorMenu>();
        CurrentMenu.RaiseCriticalError(headingText, bodyText, body02Text);
    }

    void AttachMenu(GameObject menuObject)
    {
        RectTransform menuRectTransform = menuObject.GetComponent<RectTransform>();
        menuRectTransform.SetParent(gameObject.transform);
        // With zeroed offsets the popup's edges sit on its anchors inside this parent, and unit
        // scale undoes any scale picked up on reparenting.
        menuRectTransform.localPosition = new Vector3();
        menuRectTransform.localScale = new Vector3(1, 1, 1);

        menuRectTransform.offsetMax = new Vector2();
        menuRectTransform.offsetMin = new Vector2();
        ErrorIsNoConnection = false;
    }
}
