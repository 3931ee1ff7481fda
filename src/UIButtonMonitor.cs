/*
 * Polls the button's Animator each frame and calls downChanged only when layer 0 enters or leaves
 * its Pressed state. Without an Animator nothing fires.
 */
using UnityEngine;
using System;

public class UIButtonMonitor : MonoBehaviour
{
    private Animator buttonAnimator;
    public Action<bool> downChanged;
    [HideInInspector]
    public bool CurrentDown = false;

    // Use this for initialization
    void Start()
    {
        buttonAnimator = GetComponent<Animator>();
    }

    void Update()
    {
        if (buttonAnimator != null)
        {
            var down = buttonAnimator.GetCurrentAnimatorStateInfo(0).IsName("Pressed");
            SetDown(down);
        }
    }

    void SetDown(bool down)
    {
        // Same as the last frame, so there is no callback; listeners see only changes.
        if (down == CurrentDown)
        {
            return;
        }

        CurrentDown = down;
        if (downChanged != null)
        {
            downChanged(CurrentDown);
        }
    }
}
