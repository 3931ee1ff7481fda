/*
 * Plays the loot-chest opening sequence as a state machine on StateController. Each RewardStates
 * value is registered by name with an init callback and, for most, an update callback, and
 * NextState moves between them. StartRewards must come first because it clears the queue; rewards
 * then arrive through ShowReward. The chest animation runs until at least one reward is queued.
 * Rewards are then popped one at a time, each shown by a card or gems state and finished in
 * ItemCompleted. An empty queue or a back press returns to Idle and runs the end action given to
 * StartRewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LootRewardScript : StateController
{
    /// <summary>
    /// States:
    ///     Start with:
    ///         Chest Starting -> Show Gems Reward -> item completed
    ///         Chest Starting -> Show Previously Unlocked -> item complete
    ///         Chest Starting -> Show Will Not Unlock -> item complete
    ///         Chest Starting -> Show New Unlock -> item complete
    ///         
    /// </summary>
    LootReward nextReward;

    private enum RewardStates
    {
        Idle,

        ChestStarting,

        ShowGemsReward,
        ShowPreviouslyUnlocked,
        ShowWillNotUnlock,
        ShowWillUnlock, 
        ItemCompleted,
    }

    public LootCardRewardController CardController;
    public LootChestRewardController ChestController;
    public GemsRewardScript GemsController;

    public AudioClip GemsRewardSound;

    private Action EndAction;
    private List<LootReward> RewardsList = new List<LootReward>();

    private BackButtonAction BackAction;

    void Awake()
    {
        // BackButtonAction must be on the same GameObject; Opening is called as the popup appears.
        BackAction = GetComponent<BackButtonAction>();
        BackAction.Opening();

        AddState(RewardStates.Idle.ToString(), IdleStart);
        AddState(RewardStates.ChestStarting.ToString(), ChestStartingInit, ChestStartingUpdate);

        AddState(RewardStates.ShowGemsReward.ToString(), ShowGemsRewardInit, ShowGemsRewardUpdate);
        AddState(RewardStates.ShowPreviouslyUnlocked.ToString(), ShowPreviouslyUnlockedInit, ShowPreviouslyUnlockedUpdate);
        AddState(RewardStates.ShowWillNotUnlock.ToString(), ShowWillNotUnlockInit, ShowWillNotUnlockUpdate);
        AddState(RewardStates.ShowWillUnlock.ToString(), ShowWillUnlockInit, ShowWillUnlockUpdate);

        AddState(RewardStates.ItemCompleted.ToString(), ItemCompletedInit, ItemCompletedUpdate);

        // Both controllers are activated before any state starts; the gems controller is only
        // activated later, by the gems state.
        CardController.gameObject.SetActive(true);
        ChestController.gameObject.SetActive(true);

        NextState(RewardStates.Idle.ToString());
    }

    public void BackPressed()
    {
        // Back discards queued rewards and drops the gems touch handler, so no later tap can
        // advance the state. The end action still runs and the currency refresh is still
        // requested.
        RewardsList.Clear();
        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;
        NextState(RewardStates.Idle.ToString());
        EndAction();
        UpdateVirtualCurrency();
    }
    /// <summary>
    /// Both the gems state and BackPressed call UpdateVirtualCurrency; this flag limits the account
    /// currency request to one per instance.
    /// </summary>
    private bool currencyUpdated;
    private void UpdateVirtualCurrency()
    {
        if (currencyUpdated)
        {
            return;
        }
        currencyUpdated = true;
        var payLoads = new List<AccountManager.eAccountDataPayload>();
        payLoads.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
        AccountManager.Instance.GetCombinedAccountInfo(payLoads, null);
    }

    #region IDLE

    void IdleStart()
    {

    }
    #endregion

    public void ShowReward(LootReward lootReward)
    {
        RewardsList.Add(lootReward);
    }

    /// <summary>
    /// Clearing here means rewards must be queued with ShowReward after this call; anything queued
    /// earlier is dropped.
    /// </summary>
    public void StartRewards(Action endAction)
    {
        EndAction = endAction;
        RewardsList.Clear();
        NextState(RewardStates.ChestStarting.ToString());
    }

    /// <summary>
    /// Precondition: RewardsList is not empty, which both callers ensure. The first queued reward
    /// picks the display state. With Unlocked false, collectedTokens 3 and costTokens 5 go to
    /// ShowWillNotUnlock, while 5 of 5 goes to ShowPreviouslyUnlocked.
    /// </summary>
    void SetNextReward()
    {
        nextReward = RewardsList[0];
        RewardsList.RemoveAt(0);
        var loot = nextReward.Loot;
        // A reward without loot data is shown as a gems reward using its Count.
        if (loot == null)
        {
            NextState(RewardStates.ShowGemsReward.ToString());
            return;
        }

        if (nextReward.Unlocked)
        {
            NextState(RewardStates.ShowWillUnlock.ToString());
        }
        else if (loot.collectedTokens < loot.costTokens)
        {
            NextState(RewardStates.ShowWillNotUnlock.ToString());
        }
        else
        {
            NextState(RewardStates.ShowPreviouslyUnlocked.ToString());
        }
    }


    #region CHEST STARTING
    void ChestStartingInit()
    {
        CardController.ChestIsOpening();
        ChestController.MoveChestAndJiggle();
        StartCoroutine(ChestStartingCoroutine());
    }

    IEnumerator ChestStartingCoroutine()
    {
        //first wait until the fly is complete
        while (ChestController.IsBusy || (RewardsList.Count == 0))
        {
            yield return null;
        }

        //wait a little before popping the chest
        yield return new WaitForSeconds(0.2f);
        ChestController.ShowOpenChest();

        //open card delay
        yield return new WaitForSeconds(1.4f);
        SetNextReward();
    }

    void ChestStartingUpdate()
    {

    }
    #endregion

    #region SHOW GEMS REWARD
    void ShowGemsRewardInit()
    {
        CardController.gameObject.SetActive(false);
        GemsController.gameObject.SetActive(true);

        // The boost amount shouldn't do anything here, the rewards are already calculated
        // to have the boost added at the end
        GemsController.ShowReward(nextReward.Count, 1, null);
        UpdateVirtualCurrency();

        //sound effect
        SoundManager.Instance.PlaySound(GemsRewardSound);

        // Unlike the card states, the gems state has no update-driven end. It waits for the next
        // touch release, whose handler unsubscribes itself and moves to ItemCompleted.
        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;
    }

    private void Instance_touchReleaseEvent()
    {
        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;
        NextState(RewardStates.ItemCompleted.ToString());
    }

    void ShowGemsRewardUpdate()
    {

    }
    #endregion

    #region SHOW PREVIOUSLY UNLOCKED
    void ShowPreviouslyUnlockedInit()
    {
        CardController.gameObject.SetActive(true);
        CardController.ShowPreviouslyUnlocked(nextReward.Loot, nextReward.Count);
    }

    void ShowPreviouslyUnlockedUpdate()
    {
        // Polled every update; the state advances on the first frame in which CardController
        // reports not busy.
        if (!CardController.IsBusy)
        {
            NextState(RewardStates.ItemCompleted.ToString());
        }
    }

    #endregion

    #region SHOW WILL NOT UNLOCK
    void ShowWillNotUnlockInit()
    {
        CardController.gameObject.SetActive(true);
        CardController.ShowWillNotUnlock(nextReward.Loot, nextReward.Count);
    }

    void ShowWillNotUnlockUpdate()
    {
        if (!CardController.IsBusy)
        {
            NextState(RewardStates.ItemCompleted.ToString());
        }
    }
    #endregion

    #region SHOW WILL UNLOCK
    void ShowWillUnlockInit()
    {
        CardController.gameObject.SetActive(true);
        CardController.ShowNewUnlock(nextReward.Loot, nextReward.Count);
    }

    void ShowWillUnlockUpdate()
    {
        if (!CardController.IsBusy)
        {
            NextState(RewardStates.ItemCompleted.ToString());
        }
    }
    #endregion

    #region ITEM COMPLETEd
    void ItemCompletedInit()
    {
        // An empty queue ends the sequence by returning to Idle and then running the end action
        // given to StartRewards.
        if (RewardsList.Count == 0)
        {
            NextState(RewardStates.Idle.ToString());

            //We are done
            EndAction();
            return;
        }
        SetNextReward();
    }

    void ItemCompletedUpdate()
    {


    }
    #endregion

}
