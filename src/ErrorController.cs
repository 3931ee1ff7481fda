/*
 * Turns PlayFab failures and game-side error codes into error popups. A single instance survives
 * scene loads, while the popup itself comes from the current scene's ErrorMenuController, found
 * afresh by ErrorMenu on each raise. ProcessPlayfabError first runs any action registered with
 * AddErrorAction for the failing code, then falls back to a fixed mapping onto the Raise methods.
 * Several popups wire their button to ErrorMenuButtonPressed, which clears the popup and
 * HasAnError and then runs the action set by ActivateErrorMenu. Critical errors added through
 * AddError are also kept in ActiveErrors, so a newly loaded scene's menu can show them again.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;

public class DrariNorErrorData
{
    public string Heading;
    public string BodyText;
    public string ButtonText;
    public string Icon;
}

public class DrariNorCriticalErrorData
{
    public string Heading;
    public string BodyText;
    public string Icon;
}

public class TQError
{
    public int ErrorId;
    public bool Raised;
}

/// <summary>
/// Describes one queued error; ErrorMenuController.RaiseError shows a popup only for IsCritical
/// ones, using HeadingText, BodyText and BodyText02.
/// </summary>
public class TQErrorData
{
    public ErrorController.ErrorCode Code;

    /// <summary>
    /// Texts default to empty strings rather than null, so an unset BodyText02 reaches the critical
    /// popup as an empty string.
    /// </summary>
    public string HeadingText = string.Empty;
    public string BodyText = string.Empty;
    public string BodyText02 = string.Empty;

    public string ButtonText = string.Empty;
    public string ButtonText02 = string.Empty;

    public System.Action InitAction;
    public System.Action ExitAction;
    public System.Action AltExitAction;

    public bool IsCritical;
}
public class ErrorController : MonoBehaviour
{
    /// <summary>
    /// Codes that RaiseError(ErrorCode) maps to localized messages; DuplicateLogin and
    /// UpdateLinkedDevice instead go through AddError as critical errors.
    /// </summary>
    public enum ErrorCode
    {
        InvalidParams = 100,
        InvalidEmailAddress = 1005,
        EmailAddressNotAvailable = 1006,
        PurchaseReceiptError = 1021,
        ProfaneDisplayName = 1234,

        ServerScriptExecutionError = 9000,
        FriendnameDoesNotExist = 9001,
        FriendRequestAlreadySent = 9002,
        InvalidLinkDetails = 9003,
        DuplicateLogin = 9004,
        UpdateLinkedDevice = 9005,
        GeneralServerError = 9999,
    }
    PlayFabError currentPlayfabError;
    public static ErrorController Instance { get; private set; }
    private System.Action EndErrorAction;

    public List<TQErrorData> ActiveErrors = new List<TQErrorData>();
    int CurrentErrorId = 1;

    /// <summary>
    /// True from the moment a popup is raised until its button handler or a clear call resets it.
    /// </summary>
    public bool HasAnError { get; private set; }
    /// <summary>
    /// A later copy arriving with a new scene destroys itself and returns before DontDestroyOnLoad,
    /// so Instance keeps pointing at the first one.
    /// </summary>
    void Awake()
    {
        // Make sure this is the one error controller - as it goes between scenes.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        // Make sure our controller is not destroyed between scenes.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Per-code overrides checked before the default handling in ProcessPlayfabError; a null action
    /// still counts as a match, so registering null silences that code.
    /// </summary>
    Dictionary<PlayFabErrorCode, System.Action> ErrorListActions = new Dictionary<PlayFabErrorCode, System.Action>();
    public void AddErrorAction(PlayFabErrorCode error, System.Action action)
    {
        // A second registration logs an error but still replaces the earlier action.
        if (ErrorListActions.ContainsKey(error))
        {
            Debug.LogError("Action already in list: " + error.ToString());
            ErrorListActions[error] = action;
            return;
        }
        ErrorListActions.Add(error, action);
    }

    public void RemoveErrorAction(PlayFabErrorCode error)
    {
        if (ErrorListActions.ContainsKey(error))
        {
            ErrorListActions.Remove(error);
        }
        else
        {
            Debug.LogError("Action not in list: " + error.ToString());
        }
        
    }

    private bool CheckErrorListAction(PlayFabErrorCode error)
    {
        bool returnValue = false;

        // Runs the action for a matching key and reports true; an unregistered code returns false
        // so the caller applies its own mapping.
        foreach (PlayFabErrorCode anError in ErrorListActions.Keys)
        {
            if (anError == error)
            {
                if (ErrorListActions[anError] != null)
                {
                    ErrorListActions[anError].Invoke();
                }
                return true;
            }
        }
        return returnValue;
    }

    public bool ProcessPlayfabError(PlayFabError error)
    {
        if (CheckErrorListAction(error.Error))
        {
            return true;
        }


        bool returnValue = false;
        // Every branch returns true. Party lookups are ignored silently, a ban marks the account
        // and shows the critical ban screen, a few codes map to localized messages, and anything
        // else shows the raw PlayFab code name and message.
        switch (error.Error)
        {
            case PlayFabErrorCode.NoPartyInSession:
                returnValue = true;
                break;
            case PlayFabErrorCode.PartyNotFound:
                returnValue = true;
                break;
            case PlayFabErrorCode.AccountBanned:
                AccountData.Instance.UpdatedBannedState(true);
                RaiseAccountBannedError();
                returnValue = true;
                break;
            case PlayFabErrorCode.ProfaneDisplayName:
                RaiseError(ErrorCode.ProfaneDisplayName);
                returnValue = true;
                break;
            case PlayFabErrorCode.InvalidEmailAddress:
                RaiseError(ErrorCode.InvalidEmailAddress);
                returnValue = true;
                break;
            case PlayFabErrorCode.EmailAddressNotAvailable:
                RaiseError(ErrorCode.EmailAddressNotAvailable);
                returnValue = true;
                break;
            case PlayFabErrorCode.InvalidParams:
                RaiseError(ErrorCode.InvalidParams);
                returnValue = true;
                break;
            default:
                RaisePlayfabError(error);
                returnValue = true;
                break;
        }
        return returnValue;
    }

    public bool ProcessPlayfabLinkError(PlayFabError error)
    {
        bool returnValue = false;
        // Account not found, banned account, and wrong email or password all share one
        // invalid-link message.
        switch (error.Error)
        {
            case PlayFabErrorCode.InvalidParams:
                RaiseError(ErrorCode.InvalidParams);
                returnValue = true;
                break;
            case PlayFabErrorCode.AccountNotFound:
                RaiseError(ErrorCode.InvalidLinkDetails);
                returnValue = true;
                break;
            case PlayFabErrorCode.AccountBanned:
                RaiseError(ErrorCode.InvalidLinkDetails);
                returnValue = true;
                break;
            case PlayFabErrorCode.InvalidEmailOrPassword:
                RaiseError(ErrorCode.InvalidLinkDetails);
                returnValue = true;
                break;
            default:
                RaisePlayfabError(error);
                returnValue = true;
                break;
        }
        return returnValue;
    }

    public void ClearNoConnectionErrors()
    {
        // Only clears when the popup on screen is the no-connection one, leaving any other error
        // up.
        if (HasAnError)
        {
            ErrorMenuController controller = ErrorMenu();
            if (controller.ErrorIsNoConnection)
            {
                controller.ClearConnectionError();
                HasAnError = false;
            }
        }
    }

    public void RaiseNoConnectionError()
    {
        // AccountManager is told first; the continue callback later sets its strategy to Continue.
        AccountManager.Instance.ConnectionError();

        ErrorMenuController controller = ErrorMenu();

        System.Action continueAction = () =>
        {
            // Looks the menu up again because a scene may have loaded while the popup waited, and
            // does nothing if the error was already cleared.
            if (HasAnError)
            {
                controller = ErrorMenu();
                if (controller != null)
                {
                    controller.ClearError();
                }
                HasAnError = false;
                AccountManager.Instance.UpdateConnectionStrategy(AccountManager.InternetConnectionStrategy.Continue);
            }
        };
        HasAnError = true;
        controller.RaiseConnectionError(continueAction);
    }

    public void RaiseValidatePurchaseServiceUnavailable()
    {
        ErrorMenuController controller = ErrorMenu();

        System.Action continueAction = () =>
        {
            controller = ErrorMenu();
            if (controller != null)
            {
                controller.ClearError();
            }
            HasAnError = false;
        };
        HasAnError = true;
        controller.RaiseError("[STORE_RECEIPT_ERROR]", "[OK]", continueAction);
    }

    public void RaiseAccountBannedError()
    {
        ErrorMenuController controller = ErrorMenu();
        HasAnError = true;
        // The critical ban screen gets no button callback.
        controller.RaiseCriticalError("[ACCOUNT_BANNED]", "[ACCOUNT_BANNED_TEXT]", "[ACCOUNT_BANNED_TECH_SUPPORT]");
    }

    public void RaiseDuplicateLoginError()
    {
        // Critical errors go through AddError, which also records them in ActiveErrors for later
        // scenes.
        TQErrorData error = new TQErrorData();
        error.Code = ErrorCode.DuplicateLogin;
        error.IsCritical = true;

        error.HeadingText = "[ERROR]";
        error.BodyText = "[DUPLICATE_LOGIN_ERROR]";
        AddError(error);
    }

    public void RaiseLinkedVersionError()
    {
        TQErrorData error = new TQErrorData();
        error.Code = ErrorCode.UpdateLinkedDevice;
        error.IsCritical = true;

        error.HeadingText = "[ERROR]";
        error.BodyText = "[UPDATE_CRITICAL]";
        AddError(error);
    }

    public void RaisePlayfabError(PlayFabError error)
    {
        string errorString = "PlayfabError: " + error.Error.ToString() + ", " + error.ErrorMessage;
        RaiseError(errorString, "[OK]");
    }
    public void RaiseCriticalPlayfabError()
    {
        // Reads the last error PlayFabAccountManager stored instead of taking one as a parameter.
        // The numeric code is appended, e.g. code 1001 gives the localized server-error text
        // followed by 1001.
        PlayFabErrorCode playfabCode = PlayFabAccountManager.LastPlayFabError.Error;
        int errorCode = (int)playfabCode;
        string jsonErrorMessage = TextHelpers.LocalizedText("[SERVER_ERROR]\n") + errorCode;
        ErrorMenuController menu = ErrorMenu();
        // Activates the scene's menu object before building the prompt, so the popup can appear
        // even if that object was inactive.
        menu.gameObject.SetActive(true);
        menu.RaisePrompt("[ERROR]", jsonErrorMessage, "[OK]", ErrorMenuButtonPressed);
        HasAnError = true;
    }

    public void RaiseNotEnoughGemsError()
    {
        Debug.Log("Raising prompt: Not enough Gems");
        ErrorMenuController menu = ErrorMenu();
        menu.gameObject.SetActive(true);
        menu.RaisePrompt("[ERROR]", "[NOT_ENOUGH_GEMS]", "[OK]", ErrorMenuButtonPressed);
        HasAnError = true;
    }

    public void RaiseError(ErrorCode code)
    {
        // Codes with no case, such as DuplicateLogin or UpdateLinkedDevice, show nothing;
        // PurchaseReceiptError uses the support popup with its tech-support button.
        switch (code)
        {
            case ErrorCode.ProfaneDisplayName:
                RaiseError("[NAME_NOT_ALLOWED]", "[OK]");
                break;
            case ErrorCode.ServerScriptExecutionError:
                RaiseError("[NAME_NOT_ALLOWED]","[OK]");
                break;
            case ErrorCode.FriendnameDoesNotExist:
                RaiseError("[USERNAME_NOT_EXIST]", "[OK]");
                break;
            case ErrorCode.FriendRequestAlreadySent:
                RaiseError("[ALREADY_SENT_REQUEST]","[OK]");
                break;
            case ErrorCode.GeneralServerError:
                RaiseError("[SERVER_ERROR]", "[OK]");
                break;
            case ErrorCode.InvalidEmailAddress:
                RaiseError("[INVALID_EMAIL]", "[OK]");
                break;
            case ErrorCode.EmailAddressNotAvailable:
                RaiseError("[EMAIL_IN_USE]", "[OK]");
                break;
            case ErrorCode.InvalidLinkDetails:
                RaiseError("[INVALID_LINK_DETAILS]", "[OK]");
                break;
            case ErrorCode.InvalidParams:
                RaiseError("[INVALID_PARAMS]", "[OK]");
                break;
            case ErrorCode.PurchaseReceiptError:
                RaiseSupportError("[STORE_RECEIPT_ERROR]", "[OK]");
                break;
            default:
                break;
        }
    }

    public void RaiseSupportError(string bodyText, string buttonText)
    {
        Debug.Log("Raising error: " + bodyText);
        ErrorMenuController menu = ErrorMenu();
        menu.gameObject.SetActive(true);
        menu.RaiseSupportError(bodyText, ErrorMenuButtonPressed);
        HasAnError = true;
    }

    public void RaiseError(string bodyText, string buttonText)
    {
        Debug.Log("Raising error: " + bodyText);
        ErrorMenuController menu = ErrorMenu();
        menu.gameObject.SetActive(true);
        menu.RaiseError(bodyText, buttonText, ErrorMenuButtonPressed);
        HasAnError = true;
    }


    public void RaiseErrorFromServer(string jsonString)
    {
        ErrorMenuController menu = ErrorMenu();
    }

    public void RaiseCriticalErrorFromServer(string jsonString)
    {
        ErrorMenuController menu = ErrorMenu();
    }

    public void RaiseServerScriptExecutionError(string scriptName)
    {
        string bodyText = "Server script error: " + scriptName + " - If you see this problem please contact tech support. You should restart the app.";
        string buttonText = "[OK]";
        ErrorMenuController menu = ErrorMenu();
        menu.gameObject.SetActive(true);
        menu.RaiseError(bodyText, buttonText, ErrorMenuButtonPressed);
        HasAnError = true;
    }

    /// <summary>
    /// Stores the callback that ErrorMenuButtonPressed runs after dismissing a popup; it stays in
    /// place for later errors until replaced.
    /// </summary>
    public void ActivateErrorMenu(System.Action endAction)
    {
        EndErrorAction = endAction;
    }

    /// <summary>
    /// Button handler shared by the simple, prompt and support popups: it destroys the popup,
    /// clears HasAnError, then runs EndErrorAction.
    /// </summary>
    void ErrorMenuButtonPressed()
    {
        ErrorMenuController menu = ErrorMenu();
        if (menu != null)
        {
            menu.ClearError();
        }
        HasAnError = false;
        if (EndErrorAction != null)
        {
            EndErrorAction.Invoke();
        }
    }

    /// <summary>
    /// Keeps the error in ActiveErrors so an ErrorMenuController starting in a later scene
    /// re-raises the first one; if the scene connector has no controller, the error is only
    /// recorded.
    /// </summary>
    void AddError(TQErrorData error)
    {
        ActiveErrors.Add(error);
        HasAnError = true;
        ErrorMenuController menu = ErrorMenu();
        if (menu != null)
        {
            menu.RaiseError(error);
        }
    }

    void RemoveError(ErrorCode code)
    {
        int id = -1;
        // The loop keeps going after a match, so with duplicates the last matching entry is
        // removed.
        for (int i = 0; i < ActiveErrors.Count; i++)
        {
            if (ActiveErrors[i].Code == code)
            {
                id = i;
            }
        }

        if (id != -1)
        {
            ActiveErrors.RemoveAt(id);
        }
    }

    bool HasError(ErrorCode code)
    {
        for (int i = 0; i < ActiveErrors.Count; i++)
        {
            if (ActiveErrors[i].Code == code)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks up the SceneConnector object by name on each call, so every scene that raises errors
    /// needs an active object with that name carrying a GameObjectSceneConnector.
    /// </summary>
    public static ErrorMenuController ErrorMenu()
    {
        GameObjectSceneConnector sceneConnector = GameObject.Find("SceneConnector").GetComponent<GameObjectSceneConnector>();
        return sceneConnector.ErrorMenuController;
    }
}
