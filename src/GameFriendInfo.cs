/// <summary>
/// Plain data record of a friend's display name, account id, unique username and hero name and
/// level.
/// </summary>
public class GameFriendInfo
{
    public string DisplayName;
    public string AccountId;
    public string UniqueUsername;
    public string HeroName;
    public int HeroLevel;
}
