/*
 * Connects a menu to the back-key stack. Opening registers this component with
 * BackActionStackManager, and closing or destruction unregisters it. While it is on top, a back
 * press fires the inspector-assigned OnBackPressedEvent. Each call does nothing when no manager
 * instance exists.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackButtonAction : MonoBehaviour  
{
    /// <summary>
    /// A concrete serializable subclass, so the event can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class MyEventType : UnityEvent { }

    public MyEventType OnBackPressedEvent;

    void OnDestroy()
    {
        if(BackActionStackManager.Instance != null)
        {
            // Uses DestroyRemove so that destroying a component that was never added, or was
            // already closed, logs no error.
            BackActionStackManager.Instance.DestroyRemove(this);
        }
    }

    #region Menu Prefab Calls
    void MenuOpening()
    {
        if(BackActionStackManager.Instance != null)
        {
            BackActionStackManager.Instance.Add(this);
        }
    }
    
    void MenuClosing()
    {
        if(BackActionStackManager.Instance != null)
        {
            BackActionStackManager.Instance.Remove(this);
        }
    }
    #endregion Menu Prefab Calls

    #region External
    public void Opening()
    {
        if(BackActionStackManager.Instance != null)
        {
            BackActionStackManager.Instance.Add(this);
        }
    }

    public void Closing()
    {
        if(BackActionStackManager.Instance != null)
        {
            BackActionStackManager.Instance.Remove(this);
        }
    }
    
    public void BackPressed()
    {
        if(OnBackPressedEvent != null)
        {
            OnBackPressedEvent.Invoke();
        }
    }
    #endregion External
}
