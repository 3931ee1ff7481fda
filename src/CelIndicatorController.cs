/*
 * Places tutorial, notification and loot-activation visuals over a five-by-five grid of cells and
 * reports back when a tutorial step is dismissed. Start reads two corner marker objects to build
 * the grid's x and y coordinates, records two loot marker positions, and then destroys all four
 * markers, so the grid methods depend on Start having run. Each Show method instantiates a prefab
 * under this object or the strength panel. The completion paths (a non-drag touch release, or the
 * scroll's finished action) unsubscribe their handler, destroy what they created and raise
 * indicatorCompletedEvent. CelIndicator is shared by the strength, plain and arrow indicators, and
 * HideCelIndicator destroys whichever one it currently holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CelIndicatorController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Other classes reach this controller through it.
    /// </summary>
    public static CelIndicatorController Instance { get; private set; }

    #region InspectorVariables
    public GameObject CelTopLeftGameObject;
    public GameObject CelBottomRightGameObject;
    public GameObject StrengthPanelGameObject;

    public GameObject CelCirclePlainPrefab;
    public GameObject CelCircleArrowLPrefab;
    public GameObject CelCircleArrowRPrefab;
    public GameObject StrengthCircleArrowPrefab;
    public GameObject StrengthNotificationPrefab;
    public GameObject SwipeNotificationPrefab;
    public GameObject TutorialPrefab;
    public GameObject LootActivatePrefab;

    public GameObject LootTomeGameObject;
    public GameObject LootPotionGameObject;
    #endregion

    public event System.Action indicatorCompletedEvent;

    /// <summary>
    /// Despite the names, CelRowXValues holds five x positions indexed by column, and
    /// CelColumnYValues holds five y positions indexed by row. Valid indexes are 0 to 4; anything
    /// else throws ArgumentOutOfRangeException.
    /// </summary>
    List<float> CelRowXValues;
    List<float> CelColumnYValues;

    TutorialScrollController Tutorial;
    GameNotification ItemNotification;
    /// <summary>
    /// Holds only the most recently shown cell or strength indicator.
    /// </summary>
    GameObject CelIndicator;

    /// <summary>
    /// Copied from the loot marker objects in Start, because the markers themselves are destroyed
    /// there.
    /// </summary>
    Vector3 LootTomePos;
    Vector3 LootPotionPos;

	// Use this for initialization
	void Awake()
    {
        // Set the singleton reference
        if (Instance != null && Instance != this)
        {
            // Destroys the whole duplicate GameObject, not just this component.
            Destroy(this.gameObject);
            return;
        }

        // Assigned only when no other instance exists, so the first instance wins.
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // The position must be read before Destroy, because the marker exists only to give the
        // layout a reference point.
        LootTomePos = LootTomeGameObject.transform.localPosition;
        Destroy(LootTomeGameObject);

        LootPotionPos = LootPotionGameObject.transform.localPosition;
        Destroy(LootPotionGameObject);

        Vector3 pos = CelTopLeftGameObject.transform.localPosition;
        Vector3 eos = CelBottomRightGameObject.transform.localPosition;

        // With top-left x of -200 and bottom-right x of 200, this yields -200, -100, 0, 100 and
        // 200.
        CelRowXValues = GetListValues(pos.x, eos.x, 5);
        CelColumnYValues = GetListValues(pos.y, eos.y, 5);

        Destroy(CelTopLeftGameObject);
        Destroy(CelBottomRightGameObject);
    }

    public void ShowSwipeTutorial(string heading, string body)
    {
        GameObject itemNotificationInstance = (GameObject)Instantiate(SwipeNotificationPrefab);
        itemNotificationInstance.transform.SetParent(this.gameObject.transform);
        itemNotificationInstance.transform.localPosition = new Vector3();
        itemNotificationInstance.transform.localScale = new Vector3(1f, 1f, 1f);
        ItemNotification = itemNotificationInstance.GetComponent<GameNotification>();
        ItemNotification.StartNotification(heading, body);

        // The subscription stays active until a release that isn't a drag. The handler then
        // removes itself, so it completes only once.
        SimpleTouchHandler.Instance.touchReleaseEvent += Swipe_touchReleaseEvent;
    }

    private void Swipe_touchReleaseEvent()
    {
        // A drag release is ignored, so swiping doesn't dismiss the notification.
        if (SimpleTouchHandler.Instance.WasDragged)
            return;

        SimpleTouchHandler.Instance.touchReleaseEvent -= Swipe_touchReleaseEvent;
        if(ItemNotification != null)
            Destroy(ItemNotification.gameObject);
        ItemNotification = null;

        if (indicatorCompletedEvent != null)
            indicatorCompletedEvent();
    }

    public void ShowStrengthTutorial(string heading, string body)
    {
        // Stored in CelIndicator so that the HideCelIndicator call on completion removes it.
        CelIndicator = (GameObject)Instantiate(StrengthCircleArrowPrefab);
        CelIndicator.transform.SetParent(StrengthPanelGameObject.transform);
        CelIndicator.transform.localPosition = new Vector3();
        CelIndicator.transform.localScale = new Vector3(1f, 1f, 1f);

        GameObject itemNotificationInstance = (GameObject)Instantiate(StrengthNotificationPrefab);
        itemNotificationInstance.transform.SetParent(this.gameObject.transform);
        itemNotificationInstance.transform.localPosition = new Vector3();
        itemNotificationInstance.transform.localScale = new Vector3(1f, 1f, 1f);
        ItemNotification = itemNotificationInstance.GetComponent<GameNotification>();
        ItemNotification.StartNotification(heading, body);

        // Like the swipe path, this only completes on a non-drag release and unsubscribes itself.
        SimpleTouchHandler.Instance.touchReleaseEvent += StrengthTutorial_touchReleaseEvent;
    }

    // Steps between tutorials only take effect when user releases
    private void StrengthTutorial_touchReleaseEvent()
    {
        if (SimpleTouchHandler.Instance.WasDragged)
            return;

        SimpleTouchHandler.Instance.touchReleaseEvent -= StrengthTutorial_touchReleaseEvent;
        Destroy(ItemNotification.gameObject);
        ItemNotification = null;

        HideCelIndicator();
        // Invoked with a null check, like the other completion paths.
        if (indicatorCompletedEvent != null)
            indicatorCompletedEvent();
    }

    public void ShowLootActivation(string lootId)
    {
        GameObject newLootObject = (GameObject)Instantiate(LootActivatePrefab);
        newLootObject.transform.SetParent(this.gameObject.transform);
        // Any other loot id stays at this default of 60 units above centre.
        newLootObject.transform.localPosition = new Vector3(0f, 60f, 0f);
        newLootObject.transform.localScale = new Vector3(1f, 1f, 1f);
        Vector3 pos = newLootObject.transform.localPosition;
        if (lootId == "loot_14")
        {
            pos.x = LootTomePos.x;
            pos.y = LootTomePos.y + 60f;
        }
        if (lootId == "loot_15")
        {
            pos.x = LootPotionPos.x;
            pos.y = LootPotionPos.y + 60f;
        }
        // loot_16 is centred horizontally but uses the potion marker's height.
        if (lootId == "loot_16")
        {
            pos.x = 0;
            pos.y = LootPotionPos.y + 60f;
        }
        newLootObject.transform.localPosition = pos;
        LootActivateController lootActivate = newLootObject.GetComponent<LootActivateController>();
        lootActivate.ActivateLoot(lootId);
    }

    public void ShowLootActivation(string lootId, int column, int row)
    {
        GameObject newLootObject = (GameObject)Instantiate(LootActivatePrefab);
        newLootObject.transform.SetParent(this.gameObject.transform);
        newLootObject.transform.localPosition = new Vector3();
        newLootObject.transform.localScale = new Vector3(1f, 1f, 1f);
        // A column of -1 leaves the object at the centre, and row is then not used. Otherwise both
        // indexes must be 0 to 4.
        if (column != -1)
        {
            Vector3 pos = newLootObject.transform.localPosition;
            pos.x = CelRowXValues[column];
            // The object is raised 60 units above the cell centre, matching the offset used in the
            // single-argument overload.
            pos.y = CelColumnYValues[row] + 60f;
            newLootObject.transform.localPosition = pos;
        }
        LootActivateController lootActivate = newLootObject.GetComponent<LootActivateController>();
        lootActivate.ActivateLoot(lootId);
    }

    public void ShowTutorialScroll(int row, int column, string heading, string body)
    {
        GameObject TutorialInstance = (GameObject)Instantiate(TutorialPrefab);
        TutorialInstance.transform.SetParent(this.gameObject.transform);
        TutorialInstance.transform.localPosition = new Vector3();
        TutorialInstance.transform.localScale = new Vector3(1f, 1f, 1f);
        Tutorial = TutorialInstance.GetComponent<TutorialScrollController>();
        // The handler removes itself when it fires, so each scroll completes once.
        Tutorial.tutorialFinishedAction += Tutorial_tutorialFinishedAction;
        Tutorial.StartTutorial(row, column, heading, body);
    }

    private void Tutorial_tutorialFinishedAction()
    {
        Tutorial.tutorialFinishedAction -= Tutorial_tutorialFinishedAction;
        Destroy(Tutorial.gameObject);
        Tutorial = null;

        // Also removes any cell indicator shown alongside the scroll, before listeners are told
        // the step is done.
        HideCelIndicator();
        if (indicatorCompletedEvent != null)
            indicatorCompletedEvent();
    }

    // Global hide for special cases
    public void HideCelIndicator()
    {
        Destroy(CelIndicator);
        CelIndicator = null;
    }

    public void ShowCelIndicatorPlain(int row, int column)
    {
        CelIndicator = (GameObject)Instantiate(CelCirclePlainPrefab);
        ShowCel(row, column);
    }

    public void ShowCelIndicatorArrow(int row, int column)
    {
        // Columns 0 and 1 get the left arrow; columns 2 to 4 get the right arrow.
        if(column < 2)
            CelIndicator = (GameObject)Instantiate(CelCircleArrowLPrefab);
        else
            CelIndicator = (GameObject)Instantiate(CelCircleArrowRPrefab);
        ShowCel(row, column);
    }

    void ShowCel(int row, int column)
    {
        CelIndicator.transform.SetParent(this.gameObject.transform);
        // Only z is kept from this object's own localPosition; x and y are replaced. For example,
        // row 0 and column 4 give x = CelRowXValues[4] and y = CelColumnYValues[0].
        Vector3 pos = this.gameObject.transform.localPosition;
        pos.x = CelRowXValues[column];
        pos.y = CelColumnYValues[row];
        CelIndicator.transform.localPosition = pos;
        CelIndicator.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    // Get a list of five equidistant values between start and end values
    List<float> GetListValues(float start, float end, int count)
    {
        List<float> values = new List<float>();
        values.Add(start);
        // For start 0, end 100 and count 5, delta is 25, which gives 0, 25, 50, 75 and 100.
        float delta = (end - start) / (count - 1);

        for (int ii = 0; ii < count - 1; ii++)
        {
            // Values are built by repeated addition, so the last one can differ from end by float
            // rounding.
            start += delta;
            values.Add(start);
        }
        return values;
    }
}
