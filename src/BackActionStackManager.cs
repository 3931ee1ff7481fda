/*
 * Routes the Escape key to the most recently registered BackButtonAction. Components push
 * themselves with Add and leave through Remove or DestroyRemove. On a frame where the key is
 * released, only the last entry gets BackPressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackActionStackManager : MonoBehaviour 
{
    /// <summary>
    /// Used as a stack whose top is the end of the list. Add does not check for duplicates, so an
    /// entry can appear more than once.
    /// </summary>
    private List<BackButtonAction> BackActionStack  = new List<BackButtonAction>();

    #region Singleton
    public static BackActionStackManager Instance
    {
        get;
        private set;
    }	

    void Awake()
    {
        // Each Awake overwrites Instance, so the latest manager to wake is the one used.
        Instance = this;
    }
    #endregion Singleton
    
    void Update()
    {
        if(Input.GetKeyUp(KeyCode.Escape) && BackActionStack.Count > 0)
        {
            // Nothing is popped here; the entry stays on top until its own code calls Remove.
            BackButtonAction objectTop = BackActionStack[BackActionStack.Count - 1];
            objectTop.BackPressed();
        }
    }
    
    public void Add(BackButtonAction backObject)
    {
        BackActionStack.Add(backObject);
    }
    
    public void Remove(BackButtonAction backObject)
    {
        // An absent entry only logs an error. List.Remove takes out the first matching occurrence.
        if(!BackActionStack.Contains(backObject))
        {
            Debug.LogError("Stack doesn't contain object.");
            return;
        }
        
        BackActionStack.Remove(backObject);
    }
    
    public void DestroyRemove(BackButtonAction backObject)
    {
        // Silent variant for teardown: an absent entry is ignored without logging.
        if(BackActionStack.Contains(backObject) == true)
        {
            BackActionStack.Remove(backObject);
        }
    }
}
