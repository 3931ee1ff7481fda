/*
 * Keeps a notification indicator in step with FriendsDataManager's pending friend requests and, on
 * ShowNotification, opens one popup for the next pending item. It subscribes to the manager's
 * static events in Start and removes the same handlers in OnDestroy. The received, accepted and
 * declined events each mark notifications as present, the cleared event marks none, and the
 * pending-change event re-queries the manager. Each popup is built from the prefab for its kind,
 * attached and opened through MenuManager, and handed NotificationFinished as its end action,
 * which re-checks pending state once the popup closes.
 */
using UnityEngine;


public class FriendsNotificationController : MonoBehaviour 
{
    public GameObject ReceivedPrefab;
    public GameObject AcceptedPrefab;
    public GameObject DeclinedPrefab;

    public GameObject NotificationObject;

    /// <summary>
    /// The event handlers and ShowNotification set only this flag; NotificationObject is switched
    /// on or off only in CheckNotifications.
    /// </summary>
    public bool HasNotifications { get; private set; }

    private FriendNotificationPopup CurrentNotification;

	// Use this for initialization
	void Start () 
    {
        FriendsDataManager.requestsReceivedEvent += FriendsDataManager_requestsAcceptedEvent;
        FriendsDataManager.requestsAcceptedEvent += FriendsDataManager_requestsAcceptedEvent;
        FriendsDataManager.requestsDeclinedEvent += FriendsDataManager_requestsAcceptedEvent;
        FriendsDataManager.requestsClearedEvent += FriendsDataManager_requestsClearedEvent;
        FriendsDataManager.pendingRequestsChangedEvent += FriendsDataManager_pendingRequestsChangedEvent;

        CheckNotifications();
	}

    /// <summary>
    /// The events are static and outlive this component, so the handlers must be removed here, or
    /// the manager would keep calling into a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        FriendsDataManager.requestsReceivedEvent -= FriendsDataManager_requestsAcceptedEvent;
        FriendsDataManager.requestsAcceptedEvent -= FriendsDataManager_requestsAcceptedEvent;
        FriendsDataManager.requestsDeclinedEvent -= FriendsDataManager_requestsAcceptedEvent;
        FriendsDataManager.requestsClearedEvent -= FriendsDataManager_requestsClearedEvent;
        FriendsDataManager.pendingRequestsChangedEvent -= FriendsDataManager_pendingRequestsChangedEvent;
    }

    void FriendsDataManager_pendingRequestsChangedEvent()
    {
        CheckNotifications();
    }

    void CheckNotifications()
    {
        HasNotifications = FriendsDataManager.Instance.HasAnyPendingRequests();
        NotificationObject.SetActive(HasNotifications);
    }

    void FriendsDataManager_requestsClearedEvent()
    {
        HasNotifications = false;
    }

    void FriendsDataManager_requestsAcceptedEvent()
    {
        HasNotifications = true;
    }

    /// <summary>
    /// Opens at most one popup per call, checking declined first, then accepted, then received;
    /// when none are pending it clears the flag.
    /// </summary>
    public void ShowNotification()
    {
        if(ShowDeclined())
        {
            return;
        }
        if(ShowAccepted())
        {
            return;
        }
        if(ShowRequest())
        {
            return;
        }
        HasNotifications = false;
    }
    

    /// <summary>
    /// End action given to every popup: it drops the current popup and re-queries the manager so
    /// the indicator reflects what is still pending.
    /// </summary>
    void NotificationFinished()
    {
        CurrentNotification = null;
        CheckNotifications();
    }

    /// <summary>
    /// Each Show method returns false with no side effects when its count is zero; otherwise it
    /// takes the next code from the manager and opens the matching popup with it.
    /// </summary>
    bool ShowDeclined()
    {
       
        if(FriendsDataManager.Instance.NumRequestsDeclined() == 0)
        {
            return false;
        }

        string code = FriendsDataManager.Instance.GetDeclined();

        GameObject menuObject = Object.Instantiate(DeclinedPrefab);
        MenuManager.Instance.AttachNewMenu(menuObject);
        MenuManager.Instance.OpenPopup(menuObject.GetComponent<Animator>());

        CurrentNotification = menuObject.GetComponent<FriendNotificationPopup>();
        CurrentNotification.InitNotification(code, NotificationFinished);
        return true;
    }

    bool ShowAccepted()
    {
        if(FriendsDataManager.Instance.NumRequestsAccepted() == 0)
        {
            return false;
        }

        string code = FriendsDataManager.Instance.GetAccepted();

        GameObject menuObject = Object.Instantiate(AcceptedPrefab);
        MenuManager.Instance.AttachNewMenu(menuObject);
        MenuManager.Instance.OpenPopup(menuObject.GetComponent<Animator>());

        CurrentNotification = menuObject.GetComponent<FriendNotificationPopup>();
        CurrentNotification.InitNotification(code, NotificationFinished);
        return true;
    }

    bool ShowRequest()
    {
        if(FriendsDataManager.Instance.NumRequestsReceived() == 0)
        {
            return false;
        }

        string code = FriendsDataManager.Instance.GetReceived();

        GameObject menuObject = Object.Instantiate(ReceivedPrefab);
        MenuManager.Instance.AttachNewMenu(menuObject);
        MenuManager.Instance.OpenPopup(menuObject.GetComponent<Animator>());

        CurrentNotification = menuObject.GetComponent<FriendNotificationPopup>();
        CurrentNotification.InitNotification(code, NotificationFinished);
        return true;
    }

    /// <summary>
    /// Parents a menu's RectTransform under this object and makes it fill this object exactly, with
    /// zero offsets, zero local position and unit scale.
    /// </summary>
    private void AttachMenu(GameObject menuObject)
    {
        RectTransform menuRect = menuObject.GetComponent<RectTransform>();
        menuRect.SetParent(gameObject.transform);
        menuRect.localPosition = new Vector3();
        menuRect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        menuRect.offsetMax = new Vector2();
        menuRect.offsetMin = new Vector2();
    }
}
