/*
 * Presents one loot card in one of three ways. Already unlocked shows a full bar held up to 2 s;
 * tokens gained without unlocking animates the bar from the old count to the new one; a fresh
 * unlock does the same, then adds the unlocked label and two burst effects. Each Show method fills
 * the card at once and starts a coroutine that sets IsBusy while it runs. The coroutine also
 * listens for a touch release, which sets skipPresentation to shorten the timed waits. The
 * coroutines share skipPresentation and DataModel with the Show methods that start them.
 */
using System.Collections;
using System.Collections.Generic;
using DataModel;
using UnityEngine;
using UnityEngine.UI;

public class LootCardRewardController : MonoBehaviour
{
    public MultiTextContainer CardNameText;
    public MultiTextContainer CardCountText;
    public Image LootImage;
    public TMPro.TMP_Text CountText;
    public StatBar CountBar;
    public GameObject LootCard;
    public GameObject UnlockedText;

    public GameObject LootCountPrefab;
    public GameObject UnlockedPrefab;


    public AudioClip NextCardSound;
    public AudioClip CountPopSound;
    /// <summary>
    /// True from the start to the end of each presentation coroutine.
    /// </summary>
    public bool IsBusy { get; set; }

    /// <summary>
    /// Card being shown; the coroutines read its final token counts after the first pause.
    /// </summary>
    private LootDataModel DataModel;

    // Use this for initialization
    void Awake()
    {
        LootCard.SetActive(false);
        UnlockedText.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ChestIsOpening()
    {
        LootCard.SetActive(false);
        UnlockedText.SetActive(false);
    }



    void SetNameText(LootDataModel lootData, int count)
    {
        CardNameText.SetText(lootData.itemName);
        CardCountText.SetText("x" + count.ToString());
    }

    public void ShowPreviouslyUnlocked(LootDataModel lootData, int count)
    {
        DataModel = lootData;

        LootCard.SetActive(true);
        CardCountText.gameObject.SetActive(false);
        // Full bar: costTokens over costTokens, e.g. 10/10, with the gained-count text kept
        // hidden.
        UpdateLootCount((int)lootData.costTokens, (int)lootData.costTokens);
        SetLootType(lootData);
        SetNameText(lootData, count);
        UnlockedText.gameObject.SetActive(false);

        StartCoroutine(PreviouslyUnlockedCoroutine());
    }

    /// <summary>
    /// Set by a touch release during a presentation. Once true, it cuts short every remaining wait
    /// loop in that coroutine, though the fixed 0.15 s and 0.5 s pauses still run. Each coroutine
    /// resets it at its start.
    /// </summary>
    bool skipPresentation = false;
    IEnumerator PreviouslyUnlockedCoroutine()
    {
        skipPresentation = false;
        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;

        IsBusy = true;
        float wait = 2f;
        // Counts down 2 s in 0.05 s steps, so up to 40 ticks unless a touch ends it early.
        while (wait > 0f && skipPresentation == false)
        {
            wait -= 0.05f;
            yield return new WaitForSeconds(0.05f);
        }

        // Unsubscribes so later touches no longer reach this card once the presentation ends.
        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;

        IsBusy = false;
    }

    private void Instance_touchReleaseEvent()
    {
        skipPresentation = true;
    }

    public void ShowWillNotUnlock(LootDataModel lootData, int count)
    {

        SoundManager.Instance.PlaySound(NextCardSound);

        DataModel = lootData;

        LootCard.SetActive(true);
        CardCountText.gameObject.SetActive(false);
        // Starts the bar at the count before this reward. With 7 collected, 3 gained and a cost of
        // 10, it shows 4/10, then the coroutine raises it to 7/10.
        UpdateLootCount((int)lootData.collectedTokens - count, (int)lootData.costTokens);
        SetLootType(lootData);
        SetNameText(lootData, count);
        UnlockedText.gameObject.SetActive(false);

        StartCoroutine(WillNotUnlockCoroutine());
    }
    IEnumerator WillNotUnlockCoroutine()
    {
        IsBusy = true;
        skipPresentation = false;
        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;

        float wait = 1f;
        while (wait > 0f && skipPresentation == false)
        {
            wait -= 0.05f;
            yield return new WaitForSeconds(0.05f);
        }




        SoundManager.Instance.PlaySound(CountPopSound);

        // Reveals the gained count and spawns the count effect under the main camera. It then pops
        // the count text to 1.4x and back over two 0.15 s tweens, updating the bar at the peak.
        CardCountText.gameObject.SetActive(true);
        GameObject effect = GameObject.Instantiate(LootCountPrefab) as GameObject;
        effect.transform.SetParent(MenuManager.Instance.MainCameraObject.transform);
        effect.transform.localScale = new Vector3(1f, 1f, 1f);
        effect.transform.localPosition = new Vector3(0f, 250f, 8f);

        iTween.ScaleTo(CardCountText.gameObject, iTween.Hash("scale", new Vector3(1.4f, 1.4f, 1f), "islocal", true, "time", 0.15f));

        yield return new WaitForSeconds(0.15f);

        UpdateLootCount((int)DataModel.collectedTokens, (int)DataModel.costTokens);
        UnlockedText.gameObject.SetActive(false);

        // Stops the growing tween so it does not run against the shrink tween on the same object.
        iTween.Stop(CardCountText.gameObject);
        iTween.ScaleTo(CardCountText.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "islocal", true, "time", 0.15f));

        yield return new WaitForSeconds(0.15f);

        wait = 1f;
        while (wait > 0f && skipPresentation == false)
        {
            wait -= 0.05f;
            yield return new WaitForSeconds(0.05f);
        }

        // A fixed half-second tail that a touch cannot skip.
        yield return new WaitForSeconds(0.5f);


        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;

        IsBusy = false;
    }
    public void ShowNewUnlock(LootDataModel lootData, int count)
    {
        SoundManager.Instance.PlaySound(NextCardSound);

        DataModel = lootData;

        LootCard.SetActive(true);
        CardCountText.gameObject.SetActive(false);
        // Same starting count as the not-unlocked path; the difference is the unlocked label and
        // effects after the pop.
        UpdateLootCount((int)lootData.collectedTokens - count, (int)lootData.costTokens);
        SetLootType(lootData);
        SetNameText(lootData, count);
        UnlockedText.gameObject.SetActive(false);

        StartCoroutine(NewUnlockCoroutine());
    }

    IEnumerator NewUnlockCoroutine()
    {
        IsBusy = true;
        skipPresentation = false;
        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;

        float wait = 1f;
        while (wait > 0f && skipPresentation == false)
        {
            wait -= 0.05f;
            yield return new WaitForSeconds(0.05f);
        }


        CardCountText.gameObject.SetActive(true);
        GameObject countEffect = GameObject.Instantiate(LootCountPrefab) as GameObject;
        countEffect.transform.SetParent(MenuManager.Instance.MainCameraObject.transform);
        countEffect.transform.localScale = new Vector3(1f, 1f, 1f);
        countEffect.transform.localPosition = new Vector3(0f, 250f, 8f);

        MainMenuController.Instance.PlayRewardSound();
        iTween.ScaleTo(CardCountText.gameObject, iTween.Hash("scale", new Vector3(1.4f, 1.4f, 1f), "islocal", true, "time", 0.15f));

        yield return new WaitForSeconds(0.15f);

        UpdateLootCount((int)DataModel.collectedTokens, (int)DataModel.costTokens);
        // Unlike the not-unlocked path, the unlocked label is shown here.
        UnlockedText.gameObject.SetActive(true);

        iTween.Stop(CardCountText.gameObject);
        iTween.ScaleTo(CardCountText.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "islocal", true, "time", 0.15f));

        yield return new WaitForSeconds(0.15f);

        // Spawns two unlock effects under the main camera at local x 60 and -68, both at y 60.
        GameObject effect = GameObject.Instantiate(UnlockedPrefab) as GameObject;
        effect.transform.SetParent(MenuManager.Instance.MainCameraObject.transform);
        effect.transform.localScale = new Vector3(1f, 1f, 1f);
        effect.transform.localPosition = new Vector3(60f, 60f, 0f);
        effect = GameObject.Instantiate(UnlockedPrefab) as GameObject;
        effect.transform.SetParent(MenuManager.Instance.MainCameraObject.transform);
        effect.transform.localScale = new Vector3(1f, 1f, 1f);
        effect.transform.localPosition = new Vector3(-68f, 60f, 0f);

        yield return new WaitForSeconds(0.5f);

        wait = 1f;
        while (wait > 0f && skipPresentation == false)
        {
            wait -= 0.05f;
            yield return new WaitForSeconds(0.05f);
        }


        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;

        IsBusy = false;
    }

    void SetLootType(LootDataModel lootData)
    {
        // Looks up the icon by the item's name in the LootIcons image set.
        Sprite sprite = ImageContainerManager.Instance.GetImageAsset("LootIcons", lootData.itemName);
        LootImage.sprite = sprite;
    }

    /// <summary>
    /// Clamps the count to the maximum, so 12 collected of 10 shows 10/10 and a full bar.
    /// </summary>
    void UpdateLootCount(int current, int max)
    {
        if (current > max)
        {
            current = max;
        }

        CountBar.Max = max;
        CountBar.Current = current;
        CountText.text = current.ToString() + "/" + max.ToString();
    }
}
