/*
 * Fades the alpha of a list of TextMeshPro labels from fully opaque to transparent, or the
 * reverse, over about a third of a second, then runs a completion callback once. FadeDown or
 * FadeUp sets the starting fade value, stores the list and the callback, and sets the flag that
 * makes Update step the fade each frame. The fade stops when it clamps at 0 or 1.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CreditsAnimHelper : MonoBehaviour {


    private bool doFade = false;
    private bool fadingDown = false;
    private List<TextMeshProUGUI> FadeList;
    private Action endFadeAction;

    private float currentFade;
    private void Awake()
    {
        FadeList = new List<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (doFade)
        {
            if (fadingDown)
                UpdateFadeDown();
            else
                UpdateFadeUp();
        }
    }

    public void FadeDown(List<TextMeshProUGUI> fadeList,Action endAction)
    {
        currentFade = 1.0f;

        doFade = true;
        fadingDown = true;
        // The caller's list is held by reference, so labels added to or removed from it during a
        // fade are picked up on the next frame.
        FadeList = fadeList;
        endFadeAction = endAction;
    }

    public void FadeUp(List<TextMeshProUGUI> fadeList, Action endAction)
    {
        currentFade = 0.0f;

        doFade = true;
        fadingDown = false;
        FadeList = fadeList;
        endFadeAction = endAction;
    }

    void UpdateFadeDown()
    {
        // At 3 units per second a full fade takes about 0.33 s; at 60 fps each frame moves the
        // fade about 0.05, so it takes roughly 20 frames.
        currentFade -= Time.deltaTime * 3.0f;

        if(currentFade < 0.0f)
        {
            currentFade = 0.0f;
            doFade = false;

            if (endFadeAction != null)
                endFadeAction();

            // The callback is cleared after it runs, so it fires only once per fade.
            endFadeAction = null;
        }
       

        // Runs after the clamp, so the last frame writes exactly 0 and the labels end fully
        // transparent.
        SetAlpha(currentFade);
    }

    void UpdateFadeUp()
    {
        currentFade += Time.deltaTime * 3.0f;

        if (currentFade > 1.0f)
        {
            currentFade = 1.0f;
            doFade = false;

            if (endFadeAction != null)
                endFadeAction();

            endFadeAction = null;
        }

        SetAlpha(currentFade);
    }

    void SetAlpha(float alpha)
    {
        foreach (TextMeshProUGUI t in FadeList)
        {
            // Color is a struct, so it is copied, changed and assigned back; only alpha changes
            // and RGB keep their values.
            Color col = t.color;

            col.a = alpha;

            t.color = col;
        }
    }
}
