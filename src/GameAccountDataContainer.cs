/*
 * Owns a list of game data objects that are not MonoBehaviours and forwards Unity's Awake and
 * Start to them, plus Update to three of them. The set depends on the scene active at Awake. The
 * BuilderGame scene gets only the base set, while any other scene also gets leaderboard, friends,
 * achievement, kingdom and related data. Every object's Awake runs in list order before any
 * object's Start. The container survives scene loads, and a duplicate destroys itself before
 * building a list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameAccountDataContainer : MonoBehaviour
{
    public static GameAccountDataContainer Instance { get; private set; }

    private List<IGameData> GameDataList = new List<IGameData>();
    /// <summary>
    /// These references are kept only to drive Update; AccountUserData and AchievementData stay
    /// null in the BuilderGame scene.
    /// </summary>
    private LocalUserData LocalUserData;
    private AccountUserData AccountUserData;
    private AchievementData AchievementData;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if(Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Read once here, so a later scene change does not add or remove data objects.
        string currentSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        GameDataList.Add(new HeroData());
        GameDataList.Add(new AccountData());
        GameDataList.Add(new GameConfigData());
        GameDataList.Add(new GemData());
        GameDataList.Add(new BoostsData());
        GameDataList.Add(new SubscriptionsData());
        GameDataList.Add(new LootData());
        GameDataList.Add(new SpellData());
        GameDataList.Add(new TokenData());
        GameDataList.Add(new GameQuestData());
        GameDataList.Add(new DailyLoginData());
        GameDataList.Add(new UserNotificationData());
        GameDataList.Add(new UserGameActionData());
        LocalUserData = new LocalUserData();
        GameDataList.Add(LocalUserData);
        GameDataList.Add(new StarterOfferData());
        GameDataList.Add(new TitleNewsData());
        GameDataList.Add(new PlayerDataGameTimestamps());
        GameDataList.Add(new ShareNotificationData());

        if (currentSceneName != "BuilderGame")
        {
            GameDataList.Add(new LeaderboardData());
            AccountUserData = new AccountUserData();
            GameDataList.Add(AccountUserData);
            GameDataList.Add(new FriendsDataManager());
            GameDataList.Add(new GameFriendsData());
            GameDataList.Add(new PostGameData());
            GameDataList.Add(new RewardsData());

            AchievementData = new AchievementData();
            GameDataList.Add(AchievementData);
            GameDataList.Add(new Achievements());

            GameDataList.Add(new KingdomData());
            GameDataList.Add(new LeaderStatistics());
        }

        DontDestroyOnLoad(gameObject);

        // Every object has been created before any Awake runs, so an Awake can subscribe to
        // another data class's static events even if that class comes later in the list.
        foreach (IGameData game in GameDataList)
        {
            game.Awake();
        }
    }

    // Use this for initialization
    void Start()
    {
        foreach (IGameData game in GameDataList)
        {
            game.Start();
        }
    }

    /// <summary>
    /// The null checks cover the BuilderGame scene, where two of these fields are never set.
    /// </summary>
    private void Update()
    {
        if (LocalUserData != null)
        {
            LocalUserData.Update();
        }

        if (AccountUserData != null)
        {
            AccountUserData.Update();
        }

        if (AchievementData != null)
        {
            AchievementData.Update();
        }
    }
}
