/// <summary>
/// Describes one statistic by id, server name, type, amount and two flags.
/// </summary>
public class SingleStatistic
{
    public string Id;
    public string ServerStatName;
    public LeaderStatistics.StatisticType Type;
    public int Amount;
    public bool LowerTarget;
    public bool SingleGame;
}
