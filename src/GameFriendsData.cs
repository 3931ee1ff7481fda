/*
 * Keeps a singleton list of friend records, built from the friends list and filled in as each
 * friend's user data arrives. When the friends list changes, each unseen account gets a record
 * with the default hero "Ivee" and a request for that account's data. When client user data for a
 * known friend changes, the record takes its hero name, level, display name and unique username,
 * and gameFriendsDataHeroNameChangedEvent is raised. Callers can test friendship by account id or
 * unique username and pick random friend hero names. RemoveFriend runs a cloud script and drops
 * the record once the call answers.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFriendsData : IGameData
{
    /// <summary>
    /// Set by the first Awake; later copies return from Awake without subscribing to any event.
    /// </summary>
    public static GameFriendsData Instance {get; private set;}

    [HideInInspector]
    public List<GameFriendInfo> Friends = new List<GameFriendInfo>();

    [HideInInspector]
    public List<string> FriendHeroes = new List<string>();

    /// <summary>
    /// Raised with the account id after a friend's user data has been copied into its record; it is
    /// static, so subscribers need no instance.
    /// </summary>
    public static event System.Action<string> gameFriendsDataHeroNameChangedEvent;

    public void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            return;

        // Subscribing only on the first instance keeps the handlers from running twice per event.
        ClientUserData.clientUserDataChangedEvent += ClientUserData_clientUserDataChangedEvent;
        FriendsListData.friendsListDataChangedEvent += FriendsListData_friendsListDataChangedEvent;
    }

    public void Start()
    {
    }

    public List<string> GetRandomFriendList()
    {
        // Rebuilds the distinct hero list first so the pick reflects the current Friends data.
        UpdateFriendHeroNames();

        // With 0, 1 or 2 distinct heroes the whole list object itself is returned; for example,
        // heroes {Ivee, Blayde} yields both.
        if (FriendHeroes.Count < 3)
            return FriendHeroes;

        List<string> friendList = new List<string>();

        // Draws until two distinct names are held, which always ends because there are at least 3;
        // for example, {A, B, C} might give [C, A].
        while (friendList.Count < 2)
        {
            int idx = Random.Range(0, FriendHeroes.Count);

            if (!friendList.Contains(FriendHeroes[idx]))
            {
                friendList.Add(FriendHeroes[idx]);
            }
        }

        return friendList;
    }

    void UpdateFriendHeroNames()
    {
        FriendHeroes.Clear();

        foreach (var f in Friends)
        {
            if (!FriendHeroes.Contains(f.HeroName))
            {
                FriendHeroes.Add(f.HeroName);
            }
        }
    }

    void FriendsListData_friendsListDataChangedEvent()
    {
        foreach (var friend in FriendsListData.Instance.FriendList)
        {
            // Lookup by account id leaves existing records, and any data already loaded into them,
            // untouched on repeated list changes.
            GameFriendInfo friendInfo = Friends.Find(e => e.AccountId.Equals(friend.AccountId));
            if (friendInfo == null)
            {
                friendInfo = new GameFriendInfo();

                friendInfo.AccountId = friend.AccountId;
                friendInfo.DisplayName = friend.DisplayName;

                // default
                friendInfo.HeroName = "Ivee";

                Friends.Add(friendInfo);

                // Requests this account's user data with no callback; the remaining fields are
                // filled only by the client-user-data handler below.
                AccountManager.Instance.GetOtherUserData(friendInfo.AccountId, null);
            }
        }
    }

    void ClientUserData_clientUserDataChangedEvent(string clientId)
    {
        // Client data changes for accounts that are not in Friends are ignored.
        GameFriendInfo friendInfo = Friends.Find(e => e.AccountId.Equals(clientId));

        if (friendInfo == null)
        {
            return;
        }

        string heroName = ClientUserData.Instance.GetClientUserData(clientId, "currentHeroName");
        string uniqueUsername = ClientUserData.Instance.GetClientUserData(clientId, "UniqueUsername");
        string displayName = ClientUserData.Instance.GetClientUserData(clientId, "UserDisplayName");
        string levelString = ClientUserData.Instance.GetClientUserData(clientId, "HeroLevel");

        // A missing hero name falls back to the same default hero used for new records.
        if (heroName != null)
        {
            friendInfo.HeroName = heroName;
        }
        else
        {
            friendInfo.HeroName = "Ivee";
        }

        // A missing or non-numeric level parses to 0 and is then raised to 1, so HeroLevel is at
        // least 1; "7" gives 7.
        int.TryParse(levelString, out friendInfo.HeroLevel);

        if (friendInfo.HeroLevel < 1)
        {
            friendInfo.HeroLevel = 1;
        }

        // The display name taken from the friends list is overwritten with whatever this lookup
        // returned.
        friendInfo.DisplayName = displayName;
        friendInfo.UniqueUsername = uniqueUsername;

        if (gameFriendsDataHeroNameChangedEvent != null)
        {
            gameFriendsDataHeroNameChangedEvent(clientId);
        }
    }

    public bool IsAFriend(string clientId)
    {
        GameFriendInfo friendInfo = Friends.Find(e => e.AccountId.Equals(clientId));

        return friendInfo != null;
    }

    public bool IsAFriendByUniqueUsername(string username)
    {
        // UniqueUsername is only set once user data has arrived; before that it is null and such
        // a friend does not match.
        GameFriendInfo friendInfo = Friends.Find(e => e.UniqueUsername != null && e.UniqueUsername.Equals(username));

        return friendInfo != null;
    }

    public GameFriendInfo GetFriendByIndex(int index)
    {
        // An index at or past the end gives null instead of throwing.
        return ((index < Friends.Count) ? Friends[index] : null);
    }

    public void RemoveFriend(GameFriendInfo friendData, System.Action<bool> resultAction = null)
    {
        FriendsServerRemoveObject removeFriend = new FriendsServerRemoveObject();

        // The request identifies the friend by both unique code and account id, and the local user
        // by unique code.
        removeFriend.hisUniqueCode = friendData.UniqueUsername;
        removeFriend.hisAccountId = friendData.AccountId;
        removeFriend.myUniqueCode = AccountData.Instance.UserInfo.UniqueUserName;

        AccountManager.CloudScriptResponseDelegate responseDelegate = delegate(Dictionary<string, string> data, bool result) 
        {
            // The record is dropped whenever the cloud script answers, whatever its result; the
            // Contains check keeps a repeat answer harmless, and the result flag is then passed to
            // the caller.
            if (Friends.Contains(friendData))
            {
                Friends.Remove(friendData);
            }

            if (resultAction != null)
            {
                resultAction(result);
            }
        };

        AccountManager.Instance.RunCloudScript("RemoveFriend", removeFriend, responseDelegate);
    }
}
