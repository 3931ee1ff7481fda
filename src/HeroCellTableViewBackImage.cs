/*
 * Swaps the sprite of the Image on the same GameObject between normal, selected and locked
 * versions as a hero cell's status changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroCellTableViewBackImage : MonoBehaviour 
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
    /// Returns early when the status is unchanged. Because the field starts as Normal, a first call
    /// with Normal never sets NormalImage, and the Image keeps the sprite it already has.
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
    /// Needs an Image component on this GameObject; it is looked up again on every call.
    /// </summary>
    void SetSprite(Sprite sprite)
    {
        Image backImage = GetComponent<Image>();
        backImage.sprite = sprite;
    }
}
