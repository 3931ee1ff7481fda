/*
 * Changes the sprite of the sibling Image between normal, selected and locked versions whenever
 * the table cell's status changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockableSelectableTableViewImage : MonoBehaviour 
{
    public enum Status
    {
        Normal,
        Selected,
        Locked
    }

    public Sprite NormalImage;
    public Sprite SelectedImage;
    public Sprite LockedImage;

    private Status status = Status.Normal;


    /// <summary>
    /// An unchanged status returns early. Because the field starts as Normal, the first Normal
    /// request leaves the Image's existing sprite in place, and only a real change assigns a
    /// sprite.
    /// </summary>
    public void SetStatus(Status newStatus)
    {
        if(newStatus == status)
        {
            return;
        }

        status = newStatus;
        if(status == Status.Normal)
        {
            SetSprite(NormalImage);
        }
        if(status == Status.Selected)
        {
            SetSprite(SelectedImage);
        }
        if(status == Status.Locked)
        {
            SetSprite(LockedImage);
        }
    }

    /// <summary>
    /// Requires an Image on this GameObject, which is fetched on each sprite change.
    /// </summary>
    void SetSprite(Sprite sprite)
    {
        Image backImage = GetComponent<Image>();
        backImage.sprite = sprite;
    }
}
