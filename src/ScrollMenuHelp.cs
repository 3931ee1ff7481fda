/*
 * Runs a four-page scrolls tutorial: Intro, Zapulate, Backpack, Remove, then close. Each page sets
 * the body text, and a coroutine stores the next page and attaches a touch-release handler after
 * one second. A non-drag tap removes the handler and shows the stored page. BackPressed stops
 * pending coroutines first, so no handler is attached after the popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollMenuHelp : MenuScreen
{
    public Animator TutorialAnimator;
    public TMPro.TextMeshProUGUI HeadingBack;
    public TMPro.TextMeshProUGUI Heading;
    public TMPro.TextMeshProUGUI Body;

    const string kBackpackParameterName = "Backpack";

    int backpackParameterId;

    TutorialState NextTutorialState;

    bool hasTouch = false;

    void Awake()
    {
        // Hashed once so the Backpack page can pass an int to SetBool.
        backpackParameterId = Animator.StringToHash(kBackpackParameterName);
    }

    // Use this for initialization
    void Start()
    {
        DoNextTutorial(TutorialState.Intro);

        HeadingBack.text = TextHelpers.LocalizedText("[SCROLLS]");
        Heading.text = TextHelpers.LocalizedText("[SCROLLS]");
    }

    IEnumerator TouchReadyCoroutine(TutorialState nextState)
    {
        // The next page is stored before the wait, so the handler advances to the page chosen
        // here.
        NextTutorialState = nextState;
        yield return new WaitForSeconds(1f);
        AddTouchEvent();

    }
    private void TouchReleaseEvent()
    {
        // Drags return without advancing and leave the handler attached for the next tap.
        if (SimpleTouchHandler.Instance.WasDragged)
        {
            return;
        }

        RemoveTouchEvent();
        DoNextTutorial(NextTutorialState);
    }

    void DoNextTutorial(TutorialState nextTutorial)
    {
        switch (nextTutorial)
        {
            case TutorialState.Intro:
                Body.text = TextHelpers.LocalizedText("[SCROLL_TUT_01]");
                StartCoroutine(TouchReadyCoroutine(TutorialState.Zapulate));
                break;
            case TutorialState.Zapulate:
                Body.text = TextHelpers.LocalizedText("[SCROLL_TUT_02]");
                StartCoroutine(TouchReadyCoroutine(TutorialState.Backpack));
                break;
            case TutorialState.Backpack:
                Body.text = TextHelpers.LocalizedText("[SCROLL_TUT_03]");
                // The flag is set here and stays on through the Remove page.
                TutorialAnimator.SetBool(backpackParameterId, true);
                StartCoroutine(TouchReadyCoroutine(TutorialState.Remove));
                break;
            case TutorialState.Remove:
                Body.text = TextHelpers.LocalizedText("[SCROLL_TUT_04]");
                StartCoroutine(TouchReadyCoroutine(TutorialState.Close));
                break;
            case TutorialState.Close:
                MenuManager.Instance.ClosePopup();
                break;
        }
    }

    void AddTouchEvent()
    {
        // Guards against a double subscription, which would advance two pages per tap.
        if (hasTouch)
        {
            return;
        }

        SimpleTouchHandler.Instance.touchReleaseEvent += TouchReleaseEvent;
        hasTouch = true;
    }

    void RemoveTouchEvent()
    {
        if (!hasTouch)
        {
            return;
        }
        SimpleTouchHandler.Instance.touchReleaseEvent -= TouchReleaseEvent;
        hasTouch = false;
    }

    public void BackPressed()
    {
        // Stopping coroutines first keeps a pending TouchReadyCoroutine from attaching the handler
        // after it is removed.
        StopAllCoroutines();
        RemoveTouchEvent();
        MenuManager.Instance.ClosePopup();
    }

    enum TutorialState
    {
        Intro,
        Zapulate,
        Backpack,
        Remove,
        Close
    }
}
