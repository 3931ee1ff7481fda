/*
 * A single carousel entry that shows a hero portrait and turns pointer input into controller
 * calls. Drag events ask the controller for the drag lock once, then stream x deltas to it.
 * Pointer-up either releases a drag or counts as a tap. While a tween from ShiftToPosition runs,
 * IsMoving blocks both kinds of input until the Update countdown ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class MainHeroSelectionItem : MonoBehaviour
{
    public MainHeroSelectionController SelectionController;

    public Image HeroImage;
    public Image PlatformImage;

    private EventTrigger Trigger;
    [HideInInspector] public string HeroName;

    /// <summary>
    /// View id relative to the middle slot, -2..2, set by the controller after each rotation.
    /// </summary>
    public int EntryId { get; private set; }
    public bool IsBusy { get; private set; }
    public bool IsMoving { get; private set; }
    public bool IsDragging { get; private set; }

    /// <summary>
    /// Seconds left before IsMoving clears; it is kept 0.1 s longer than the tween.
    /// </summary>
    private float MovingTime;

    void Start()
    {
        // The listeners go on the portrait image, so only hits on it drive the carousel.
        this.Trigger = this.HeroImage.GetComponent<EventTrigger>();

        if (this.Trigger == null)
        {
            this.Trigger = this.HeroImage.gameObject.AddComponent<EventTrigger>();
        }

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener((data) => { this.OnPointerUp((PointerEventData)data); });
        this.Trigger.triggers.Add(entry);

        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.Drag;
        entry.callback.AddListener((data) => { this.OnDrag((PointerEventData)data); });
        this.Trigger.triggers.Add(entry);
    }

    void Update()
    {
        if (MovingTime > 0)
        {
            MovingTime -= Time.deltaTime;

            if (MovingTime <= 0)
            {
                this.MovingTime = 0;
                this.IsMoving = false;
            }
        }
    }

    public void SetHero(string heroName)
    {
        this.HeroName = heroName;

        // "none" blanks the entry, so it shows neither the portrait nor its platform.
        if (heroName.Equals("none"))
        {
            this.HeroImage.enabled = false;
            this.PlatformImage.enabled = false;
            return;
        }

        this.PlatformImage.enabled = true;
        this.HeroImage.enabled = true;

        this.HeroImage.sprite = ImageContainerManager.Instance.GetImageAsset("HeroPortraits",HeroName);
    }

    public void SnapToPosition(Vector3 pos,Vector3 scale)
    {
        this.gameObject.transform.localPosition = pos;
        this.gameObject.transform.localScale = scale;
    }

    public void ShiftToPosition(Vector3 pos, Vector3 scale, float time)
    {
        // Stops any running tween first, so a new move does not fight an older one.
        iTween.Stop(this.gameObject);
        this.IsMoving = true;

        Hashtable hash = iTween.Hash("position", pos, "islocal", true, "time", time, "easeType", "easeOutQuart");
        iTween.MoveTo(this.gameObject, hash);

        hash = iTween.Hash("scale", scale, "islocal", true, "time", time, "easeType", "easeOutQuart");
        iTween.ScaleTo(this.gameObject, hash);

        this.MovingTime = time + 0.1f;
    }

    public void SetDraggedPosition(Vector3 source, Vector3 target, float percent)
    {
        Vector3 moveThis = source;
        // Mathf.Lerp clamps percent to 0..1, so a drag past one gap cannot overshoot the target
        // slot.
        moveThis.x = Mathf.Lerp(source.x, target.x, percent);
        moveThis.y = Mathf.Lerp(source.y, target.y, percent);
        moveThis.z = Mathf.Lerp(source.z, target.z, percent);

        this.gameObject.transform.localPosition = moveThis;
    }

    public void SetDraggedScale(Vector3 source, Vector3 target, float percent)
    {
        Vector3 moveThis = source;
        moveThis.x = Mathf.Lerp(source.x, target.x, percent);
        moveThis.y = Mathf.Lerp(source.y, target.y, percent);
        moveThis.z = Mathf.Lerp(source.z, target.z, percent);

        this.gameObject.transform.localScale = moveThis;
    }

    public void SetEntryId(int id)
    {
        this.EntryId = id;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.IsMoving)
        {
            return;
        }

        // Once the lock is granted, later drag events go straight to the controller.
        if (this.IsDragging)
        {
            this.SelectionController.SelectionDragged(this, eventData.delta.x);
            return;
        }

        // The first drag event asks for the lock; if refused, this entry ignores the drag until it
        // asks again.
        this.IsDragging = this.SelectionController.CanSelectionBeDragged(this, eventData.delta.x);

        if (this.IsDragging)
        {
            this.SelectionController.SelectionDragged(this, eventData.delta.x);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (this.IsMoving)
        {
            return;
        }

        // A pointer-up with no drag counts as a tap on this entry.
        if (this.IsDragging)
        {
            this.SelectionController.DragWasReleased(this);
            this.IsDragging = false;
        }
        else
        {
            this.SelectionController.SelectionWasPressed(this);
        }
    }
}
