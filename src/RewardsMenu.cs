/*
 * Displays one reward popup at a time under its own transform. Each SetNext method makes sure the
 * shared starburst is showing, stores the caller's button action, creates and fills the matching
 * prefab, and subscribes once to touch release. A tap, or back from the popup, unsubscribes and
 * calls ButtonPressed, which runs the stored action at most once. RewardsController uses that
 * action to call RewardsFinished, which removes the starburst and the popup before the next one is
 * built. On the loot path, OpeningLootKeys creates the loot script, which receives rewards through
 * SetNextLootReward and reports completion through its own end action.
 */
using System;
using UnityEngine;

public class RewardsMenu : MonoBehaviour
{
    public GameObject SpellRewardPrefab;
    public GameObject GemsRewardPrefab;
    public GameObject HeroRewardPrefab;
    public GameObject LootRewardPrefab;
    public GameObject KeysRewardPrefab;
    public GameObject SubsRewardPrefab;
    public GameObject BoostsRewardPrefab;
    public GameObject StarburstPrefab;
    public AudioClip CloseUnlockSound;
    public GameObject SuccessPrefab;

    private bool ShowingLootRewards
    {
        get;
        set;
    }

    /// <summary>
    /// References to the most recently created popup scripts; RewardsFinished clears the spell,
    /// gems, hero, loot and keys references.
    /// </summary>
    SpellRewardScript SpellRewardScript;
    GemsRewardScript GemsRewardScript;
    HeroRewardScript HeroRewardScript;
    LootRewardScript LootRewardScript;
    KeysRewardScript KeysRewardScript;
    SubscriptionRewardScript SubscriptionRewardScript;
    BoostRewardScript BoostRewardScript;


    StarburstRewardScript StarburstScript;
    private RewardScript SuccessScript;

    Action buttonPressAction;
    /// <summary>
    /// The single popup currently shown; RewardsFinished destroys it.
    /// </summary>
    GameObject lastReward;
    /// <summary>
    /// Tracks whether TouchPointerUpEvent is subscribed, so repeated AddTouchEvent or
    /// RemoveTouchEvent calls never subscribe twice or remove a handler that is not there.
    /// </summary>
    private bool hasTouchEvent = false;

    #region Private Functions

    /// <summary>
    /// Parents a new popup here and moves it to the last sibling so it draws above earlier
    /// children. Its local position is reset to zero and its scale to one.
    /// </summary>
    void AttachSubRewardObject(GameObject rewardObject)
    {
        rewardObject.transform.SetParent(transform);
        rewardObject.transform.SetAsLastSibling();
        rewardObject.transform.localPosition = new Vector3();
        rewardObject.transform.localScale = new Vector3(1, 1, 1);
    }

    private void ActivateStarburst()
    {
        // Consecutive rewards share one starburst: it is created only when none exists, and
        // removed, with the close sound, only in RemoveStarburst.
        if (StarburstScript != null)
        {
            return;
        }
        GameObject starObject = Instantiate(StarburstPrefab);
        AttachSubRewardObject(starObject);
        StarburstScript = starObject.GetComponent<StarburstRewardScript>();
        var starAnimator = starObject.gameObject.GetComponent<Animator>();
        starAnimator.Play("start");
    }

    private void RemoveStarburst()
    {
        if (StarburstScript == null)
        {
            return;
        }
        SoundManager.Instance.PlaySound(CloseUnlockSound);
        Destroy(StarburstScript.gameObject);
        StarburstScript = null;
    }

    private void AddTouchEvent()
    {
        if (hasTouchEvent)
        {
            return;
        }
        hasTouchEvent = true;
        SimpleTouchHandler.Instance.touchReleaseEvent += TouchPointerUpEvent;
    }

    private void RemoveTouchEvent()
    {
        if (!hasTouchEvent)
        {
            return;
        }
        hasTouchEvent = false;
        SimpleTouchHandler.Instance.touchReleaseEvent -= TouchPointerUpEvent;
    }
    #endregion

    #region Show Rewards

    public void SetNextSpellReward(DataModel.SpellDataModel spell, Action buttonAction)
    {
        ActivateStarburst();

        buttonPressAction = buttonAction;

        lastReward = Instantiate(SpellRewardPrefab);
        AttachSubRewardObject(lastReward);

        SpellRewardScript = lastReward.GetComponent<SpellRewardScript>();
        SpellRewardScript.ShowReward(spell, this);
        AddTouchEvent();
    }

    public void BackPressed()
    {
        Debug.Log("Back Pressed!!!");
        // The handler is removed before ButtonPressed because the action it runs may show the next
        // reward and subscribe again. Removing it afterwards would leave that reward with no touch
        // handler.
        RemoveTouchEvent();
        ButtonPressed();
    }

    private void TouchPointerUpEvent()
    {
        RemoveTouchEvent();
        ButtonPressed();
    }

    public void SetNextSuccessReward(Action buttonAction)
    {
        ActivateStarburst();

        buttonPressAction = buttonAction;

        lastReward = Instantiate(SuccessPrefab);
        AttachSubRewardObject(lastReward);

        SuccessScript = lastReward.GetComponent<RewardScript>();
        SuccessScript.ShowRewardBase(this);
        AddTouchEvent();
    }

    public void SetNextHeroReward(DataModel.HeroDataModel hero, Action buttonAction)
    {
        ActivateStarburst();

        buttonPressAction = buttonAction;

        lastReward = Instantiate(HeroRewardPrefab);
        AttachSubRewardObject(lastReward);

        HeroRewardScript = lastReward.GetComponent<HeroRewardScript>();
        HeroRewardScript.ShowReward(hero, this);
        AddTouchEvent();
    }

    public void SetNextGemsReward(DataModel.GemShopItemData gemData, int count, int boost, Action buttonAction)
    {
        ActivateStarburst();

        buttonPressAction = buttonAction;

        lastReward = Instantiate(GemsRewardPrefab);
        AttachSubRewardObject(lastReward);

        GemsRewardScript = lastReward.GetComponent<GemsRewardScript>();

        // A null gemData means an amount-only reward, so count and boost go to the count overload;
        // otherwise the shop item is shown.
        if (gemData == null)
        {
            GemsRewardScript.ShowReward(count, boost, this);
        }
        else
        {
            GemsRewardScript.ShowReward(gemData, this);
        }
        AddTouchEvent();
    }

    public void SetNextKeysReward(DataModel.TokenDataModel keyData, int count, int boost, Action buttonAction)
    {
        ActivateStarburst();

        buttonPressAction = buttonAction;

        lastReward = Instantiate(KeysRewardPrefab);
        AttachSubRewardObject(lastReward);

        KeysRewardScript = lastReward.GetComponent<KeysRewardScript>();

        // Same choice as for gems: a null keyData shows count and boost.
        if (keyData == null)
        {
            KeysRewardScript.ShowReward(count, boost, this);
        }
        else
        {
            KeysRewardScript.ShowReward(keyData, this);
        }
        AddTouchEvent();
    }

    /// <summary>
    /// Requires OpeningLootKeys to have created LootRewardScript; the reward is only queued there.
    /// </summary>
    public void SetNextLootReward(LootReward reward)
    {
        LootRewardScript.ShowReward(reward);
    }

    public void SetNextSubscriptionReward(SubscriptionsShopItemData itemData, Action buttonAction)
    {
        ActivateStarburst();

        buttonPressAction = buttonAction;

        lastReward = Instantiate(SubsRewardPrefab);
        AttachSubRewardObject(lastReward);

        SubscriptionRewardScript = lastReward.GetComponent<SubscriptionRewardScript>();
        SubscriptionRewardScript.ShowReward(itemData, this);
        AddTouchEvent();
    }

    public void SetNextBoostReward(BoostsShopItemData itemData, Action buttonAction)
    {
        ActivateStarburst();

        buttonPressAction = buttonAction;

        lastReward = Instantiate(BoostsRewardPrefab);
        AttachSubRewardObject(lastReward);

        BoostRewardScript = lastReward.GetComponent<BoostRewardScript>();
        BoostRewardScript.ShowReward(itemData, this);
        AddTouchEvent();
    }

    public void OpeningLootKeys(Action endAction)
    {
        ActivateStarburst();

        // No button action or touch handler is set here; the loot script drives its own steps and
        // calls endAction when it is done.
        ShowingLootRewards = true;
        lastReward = Instantiate(LootRewardPrefab);
        AttachSubRewardObject(lastReward);

        LootRewardScript = lastReward.GetComponent<LootRewardScript>();
        LootRewardScript.StartRewards(endAction);
    }

    #endregion

    #region Call Backs


    /// <summary>
    /// Works even with nothing shown, because the starburst and popup are each checked before they
    /// are removed.
    /// </summary>
    public void RewardsFinished()
    {
        RemoveStarburst();
        if (lastReward != null)
        {
            Destroy(lastReward);
        }
        lastReward = null;


        SpellRewardScript = null;
        GemsRewardScript = null;
        HeroRewardScript = null;
        LootRewardScript = null;
        KeysRewardScript = null;
    }

    public void ButtonPressed()
    {
        if (buttonPressAction != null)
        {
            //clear the action first
            var temp = buttonPressAction;
            buttonPressAction = null;
            // Nulling before the call matters: in RewardsController the action shows the next
            // reward, which stores a new buttonPressAction that clearing afterwards would erase.
            temp();
        }
    }


    #endregion
}
