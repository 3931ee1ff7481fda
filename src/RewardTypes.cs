/// <summary>
/// puclic variables for each reward type
/// </summary>


public class SpellReward
{
    public DataModel.SpellDataModel Spell;
}

/// <summary>
/// When GemData is null, RewardsMenu shows the gems reward from Count and Multiplier instead of a
/// shop item.
/// </summary>
public class GemsReward
{
    public DataModel.GemShopItemData GemData;
    public int Count;
    public int Multiplier;
}

public class HeroReward
{
    public DataModel.HeroDataModel Hero;
}

public class SubscriptionReward
{
    public SubscriptionsShopItemData Subscription;
}

public class BoostReward
{
    public BoostsShopItemData Boost;
}

public class LootReward
{
    public DataModel.LootDataModel Loot;
    public int NewTotal;
    public int Count;
    /// <summary>
    /// When true, LootRewardScript shows the new-unlock card regardless of token counts.
    /// </summary>
    public bool Unlocked;


    public LootReward() { }
    /// <summary>
    /// The previous argument is stored in NewTotal.
    /// </summary>
    public LootReward(DataModel.LootDataModel loot, int previous, int count, bool unlocked = false)
    {
        Loot = loot;
        NewTotal = previous;
        Count = count;
        Unlocked = unlocked;
    }
}

/// <summary>
/// As with GemsReward, a null KeyData selects the count-and-multiplier display.
/// </summary>
public class KeysReward
{
    public DataModel.TokenDataModel KeyData;
    public int Count;
    public int Multiplier;
}
