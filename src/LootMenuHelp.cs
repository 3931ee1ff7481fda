/*
 * Steps through a three-page loot tutorial: Intro, Chest, Keys, then close. Each page sets the
 * body text and animator flags. A coroutine then remembers the next page and, after one second,
 * subscribes to touch release; a tap that is not a drag unsubscribes and shows that next page.
 * BackPressed stops any pending coroutine before removing the handler, so no delayed subscription
 * can happen after the popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LootMenuHelp : MenuScreen
{
    public Animator TutorialAnimator;
    public TMPro.TextMeshProUGUI HeadingBack;
    public TMPro.TextMeshProUGUI Heading;
    public TMPro.TextMeshProUGUI Body;

    TutorialState NextTutorialState;

    const string kChestParameterName = "Chest";
    const string kShopParameterName = "Shop";

    int chestParameterId;
    int shopParameterId;

    bool hasTouch = false;

    void Awake()
    {
        // Hashes the animator parameter names once so later SetBool calls can pass ints.
        chestParameterId = Animator.StringToHash(kChestParameterName);
        shopParameterId = Animator.StringToHash(kShopParameterName);
    }

    // Use this for initialization
    void Start()
    {
        DoNextTutorial(TutorialState.Intro);

        HeadingBack.text = TextHelpers.LocalizedText("[LOOT]");
        Heading.text = TextHelpers.LocalizedText("[LOOT]");
    }

    /// <summary>
    /// Taps in the first second of each page are not seen, because the handler is attached only
    /// after the wait.
    /// </summary>
    IEnumerator TouchReadyCoroutine(TutorialState nextState)
    {
        NextTutorialState = nextState;
        yield return new WaitForSeconds(1f);
        AddTouchEvent();

    }
    private void TouchReleaseEvent()
    {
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
                Body.text = TextHelpers.LocalizedText("[LOOT_TUT_01]");
                StartCoroutine(TouchReadyCoroutine(TutorialState.Chest));
                break;
            case TutorialState.Chest:
                Body.text = TextHelpers.LocalizedText("[LOOT_TUT_02]");
                TutorialAnimator.SetBool(chestParameterId, true);
                StartCoroutine(TouchReadyCoroutine(TutorialState.Keys));
                break;
            case TutorialState.Keys:
                Body.text = TextHelpers.LocalizedText("[LOOT_TUT_03]");
                // Turns Shop on and Chest off, so only one of the two animator flags is set on
                // this page.
                TutorialAnimator.SetBool(shopParameterId, true);
                TutorialAnimator.SetBool(chestParameterId, false);
                StartCoroutine(TouchReadyCoroutine(TutorialState.Close));
                break;
            case TutorialState.Close:
                MenuManager.Instance.ClosePopup();
                break;
        }
    }

    void AddTouchEvent()
    {
        // The hasTouch flag keeps the handler from being added twice or removed when it was never
        // added.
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
        StopAllCoroutines();
        RemoveTouchEvent();
        MenuManager.Instance.ClosePopup();
    }

    enum TutorialState
    {
        Intro,
        Chest,
        Keys,
        Close
    }


}
