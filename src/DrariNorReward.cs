/// <summary>
/// Pairs a reward kind with an untyped payload; RewardsController casts Data back according to
/// Type.
/// </summary>
public class DrariNorReward
{
    public RewardType Type;
    public object Data;

    public DrariNorReward(RewardType type, object data)
    {
        Type = type;
        Data = data;
    }

    public enum RewardType
    {
        Spell,
        Hero,
        LootItem,
        Gems,
        Keys,
        Subscription,
        Boost,
        Success,
    }
}
