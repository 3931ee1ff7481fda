/*
 * Shows either a normal or a locked child object depending on status, so that after any change
 * exactly one of the two is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockableTableViewGameObject : MonoBehaviour 
{
    public enum Status
    {
        Normal,
        Locked
    }

    public GameObject NormalObject;
    public GameObject LockedObject;

    private Status status = Status.Normal;

    
    /// <summary>
    /// An unchanged status returns early; because the field starts as Normal, the objects keep
    /// their scene-set active states until the first switch to Locked.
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
            NormalObject.SetActive(true);
            LockedObject.SetActive(false);
        }
        if(status == Status.Locked)
        {
            NormalObject.SetActive(false);
            LockedObject.SetActive(true);
        }
    }
}
