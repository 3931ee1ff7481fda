/*
 * Queues non-loot rewards and feeds them one at a time to the scene's RewardsMenu, and also starts
 * the separate loot-chest sequence. The Add methods append a typed payload and set HasRewards;
 * ActivateRewardsMenu stores the end action and shows the first entry. Each reward is given
 * RewardsMenuButtonPressed as its button action, so every dismissal tears down the current display
 * and shows the next entry in order. When the queue is empty, the end action runs once and
 * HasRewards is cleared. While loot rewards are showing the queue does not advance; the loot
 * sequence's own finish path ends it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardsController : MonoBehaviour
{
    private List<DrariNorReward> rewards;
    private Action EndRewardsAction;
    private Action EndLootAction;

    private bool ShowingLootRewards
    {
        get;
        set;
    }

    public static RewardsController Instance
    {
        get;
        private set;
    }

    public bool HasRewards { get; private set; }

    public AudioClip DefaultSfx;

    #region Unity Functions

    /// <summary>
    /// Singleton: the first instance is kept across scene loads; any later copy destroys its own
    /// GameObject and returns before creating a queue.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        } 
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
		}

        DontDestroyOnLoad(gameObject);

        rewards = new List<DrariNorReward>();
    }

    #endregion

    public void AddRealMoneyPurchaseReward(string itemId)
    {
        var catalogItem = CatalogData.Instance.GetCatalogItem(itemId);

        // Only currency_pack, offer_pack and token_pack items produce a reward; other item classes
        // add nothing. The bundled amount is cast to int.
        if ("currency_pack".Equals(catalogItem.ItemClass) || "offer_pack".Equals(catalogItem.ItemClass))
        {
            var info = new GemsReward();
            info.GemData = null;
            info.Count = (int)catalogItem.Bundle.BundledVirtualCurrencies[AccountManager.GemsIdString];
            AddGemsReward(info);
        }

        if ("token_pack".Equals(catalogItem.ItemClass))
        {
            var info = new KeysReward();
            info.KeyData = null;
            info.Count = (int)catalogItem.Bundle.BundledVirtualCurrencies[AccountManager.TokensIdString];
            AddKeysReward(info);
        }
    }

    public void AddSuccessReward()
    {
        rewards.Add(new DrariNorReward(DrariNorReward.RewardType.Success, null));
        HasRewards = true;
    }

    public void AddSpellReward(SpellReward spellReward)
    {
        rewards.Add(new DrariNorReward(DrariNorReward.RewardType.Spell, spellReward));
        HasRewards = true;
    }

    public void AddHeroReward(HeroReward heroReward)
    {
        rewards.Add(new DrariNorReward(DrariNorReward.RewardType.Hero, heroReward));
        HasRewards = true;
    }

    public void AddGemsReward(GemsReward gemsReward)
    {
        rewards.Add(new DrariNorReward(DrariNorReward.RewardType.Gems, gemsReward));
        HasRewards = true;
    }
    
    public void AddKeysReward(KeysReward keysReward)
    {
        rewards.Add(new DrariNorReward(DrariNorReward.RewardType.Keys, keysReward));
        HasRewards = true;
    }

    /// <summary>
    /// Loot rewards bypass the queue and go straight to the menu's loot script, so OpeningLootKeys
    /// must already have created that script.
    /// </summary>
    public void AddLootReward(LootReward lootReward)
    {
        var menu = RewardsMenu();
        menu.SetNextLootReward(lootReward);
    }

    public void AddSubscriptionReward(SubscriptionReward subsReward)
    {
        rewards.Add(new DrariNorReward(DrariNorReward.RewardType.Subscription, subsReward));
        HasRewards = true;
    }

    public void AddBoostReward(BoostReward boostReward)
    {
        rewards.Add(new DrariNorReward(DrariNorReward.RewardType.Boost, boostReward));
        HasRewards = true;
    }

    public void OpeningLootKeys(Action lootFinishedAction)
    {
        // Runs when the loot sequence ends. NoMoreRewards resets the loot flag and invokes
        // lootFinishedAction, which is stored as EndRewardsAction below, and then the popup is
        // hidden.
        Action keysFinished = () =>
        {
            NoMoreRewards();
            MenuManager.Instance.HideRewardsPopup();
            Debug.Log("loot items were finihed!!!!");
        };
        ShowingLootRewards = true;
        MenuManager.Instance.ActivateRewardsPopup();
        EndRewardsAction = lootFinishedAction;
        var menu = RewardsMenu();
        menu.OpeningLootKeys(keysFinished);
    }

    /// <summary>
    /// Logs an error and queues nothing; callers must use one of the typed Add methods.
    /// </summary>
    public void AddReward(string rewardName, string rewardDescription, Sprite rewardSprite, AudioClip sfx = null)
    {
        Debug.LogError("Please use specific add reward method");
    }

    public void ActivateRewardsMenu(Action endAction)
    {
        EndRewardsAction = endAction;

        ShowNextReward();
    }

    #region Rewards Menu functions

    private void RewardsMenuButtonPressed()
    {
        ShowNextReward();
    }

    void ShowNextReward()
    {
        // The previous display is destroyed first, so each button press replaces the reward popup
        // rather than stacking a new one on top.
        var menu = RewardsMenu();
        menu.RewardsFinished();

        if (ShowingLootRewards)
        {
            return;
        }

        if (rewards.Count == 0)
        {
            NoMoreRewards();
            return;
        }

        // Entries are read in insertion order, and each is shown before it is removed from the
        // list.
        var reward = rewards[0];
        SetNextRewardInfo(reward);
        rewards.RemoveAt(0);
    }

    void NoMoreRewards()
    {
        var menu = RewardsMenu();
        menu.RewardsFinished();
        HasRewards = false;
        ShowingLootRewards = false;
        // The end action is cleared after it runs, so a later NoMoreRewards does not call it
        // again.
        if (EndRewardsAction != null)
        {
            EndRewardsAction();
        }
        EndRewardsAction = null;
    }

    void SetNextRewardInfo(DrariNorReward reward)
    {
        var menu = RewardsMenu();

        switch (reward.Type)
        {
            case DrariNorReward.RewardType.Gems:
                var gemReward = reward.Data as GemsReward;
                menu.SetNextGemsReward(gemReward.GemData, gemReward.Count, gemReward.Multiplier, RewardsMenuButtonPressed);
            break;
            case DrariNorReward.RewardType.Keys:
                var keyReward = reward.Data as KeysReward;
                menu.SetNextKeysReward(keyReward.KeyData, keyReward.Count, keyReward.Multiplier, RewardsMenuButtonPressed);
                break;
            case DrariNorReward.RewardType.Hero:
                var heroReward = reward.Data as HeroReward;
                menu.SetNextHeroReward(heroReward.Hero, RewardsMenuButtonPressed);
                break;
            case DrariNorReward.RewardType.Spell:
                var spellReward = reward.Data as SpellReward;
                menu.SetNextSpellReward(spellReward.Spell, RewardsMenuButtonPressed);
                break;
            // Nothing in this class queues LootItem entries; one here would only be logged and
            // nothing would be shown.
            case DrariNorReward.RewardType.LootItem:
                Debug.LogError("These shouldn't be in the list");
                break;
            case DrariNorReward.RewardType.Subscription:
                var subsReward = reward.Data as SubscriptionReward;
                menu.SetNextSubscriptionReward(subsReward.Subscription, RewardsMenuButtonPressed);
                break;
            case DrariNorReward.RewardType.Boost:
                var boostReward = reward.Data as BoostReward;
                menu.SetNextBoostReward(boostReward.Boost, RewardsMenuButtonPressed);
                break;
            case DrariNorReward.RewardType.Success:
                menu.SetNextSuccessReward(RewardsMenuButtonPressed);
                break;
        }
    }

    #endregion

    /// <summary>
    /// Looks up the GameObject named SceneConnector on every call, so the loaded scene must contain
    /// one with a GameObjectSceneConnector component.
    /// </summary>
    public static RewardsMenu RewardsMenu()
    {
        var sceneConnector = GameObject.Find("SceneConnector").GetComponent<GameObjectSceneConnector>();
        return sceneConnector.RewardsMenu;
    }
}
