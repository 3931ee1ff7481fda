/*
 * Drives a menu's Animator through one boolean "Open" parameter and runs an optional callback once
 * the base layer reaches the Open or Closed state. OpenMenu and CloseMenu store the callback, and
 * Update polls each frame until the matching state is current, then calls it once and clears it.
 */
using UnityEngine;
using System;

/// <summary>
/// Handles menu animations.
/// </summary>
public class SimpleMenuAnimator : MonoBehaviour
{
    private Animator MenuAnimator;
    private const string kOpenTransitionName = "Open";
    private int openParameterId;

    Action endOpenAction;
    Action endCloseAction;

    #region <Public Functions>

    /// <summary>
    /// Plays the opening animation for the menu
    /// </summary>
    public void OpenMenu(Action endAction = null)
    {
        if (MenuAnimator != null)
        {
            MenuAnimator.SetBool(openParameterId, true);
            // Calling OpenMenu again before the Open state is reached replaces the pending
            // callback, so the earlier one never runs.
            endOpenAction = endAction;
        }
    }

    /// <summary>
    /// Plays the closing animation for the menu
    /// </summary>
    public void CloseMenu(Action endAction = null)
    {
        if (MenuAnimator != null)
        {
            MenuAnimator.SetBool(openParameterId, false);
            endCloseAction = endAction;
        }
    }
    #endregion

    #region <Private Functions>

    private void Awake()
    {
        MenuAnimator = GetComponent<Animator>();
        // Hashing once here lets every SetBool call use the int id instead of the string.
        openParameterId = Animator.StringToHash(kOpenTransitionName);
        endOpenAction = null;
        endCloseAction = null;
    }

    private void Update()
    {
        if (endOpenAction != null)
        {
            // The state checked here has the same name as the parameter, so layer 0 needs a state
            // named Open for the callback to fire.
            if (MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName(kOpenTransitionName))
            {
                endOpenAction();
                endOpenAction = null;
            }
        }
        if (endCloseAction != null)
        {
            if (MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"))
            {
                endCloseAction();
                endCloseAction = null;
            }
        }
    }
    #endregion

}
