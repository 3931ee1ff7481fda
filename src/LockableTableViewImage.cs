/*
 * Switches the sibling Image between a normal and a locked sprite as the status changes between
 * the two.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockableTableViewImage : MonoBehaviour 
{
    public enum Status
    {
        Normal,
        Locked
    }

    public Sprite NormalImage;
    public Sprite LockedImage;

    private Status status = Status.Normal;

    
    /// <summary>
    /// Skips the work when the status is unchanged; since the field starts as Normal, the normal
    /// sprite is only assigned when coming back from Locked.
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
        if(status == Status.Locked)
        {
            SetSprite(LockedImage);
        }
    }

    void SetSprite(Sprite sprite)
    {
        Image backImage = GetComponent<Image>();
        backImage.sprite = sprite;
    }
}
