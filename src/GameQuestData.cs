/*
 * Holds quest definitions from title data and the player's quest progress from user data, and
 * sorts the player's quests into five display lists. The lists are completed unclaimed, completed
 * claimed, available daily, available progressive and fully completed progressive. A player-data
 * change always re-sorts, while a title-data change re-sorts only if player data is already
 * present. If definitions have not loaded yet, every quest is skipped. Quests whose definition is
 * missing or whose Type is not in the accepted set are left out of every list, and static flags
 * report which source has loaded.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Per-player quest state read from user data; IsCompleted, IsClaimed and IsDaily choose its list,
/// and CurrentCompleted is compared with the definition's QuestData length for progressive quests.
/// </summary>
[System.Serializable]
public class SingleQuestObject
{
    public string QuestId;
    public bool IsDaily;
    public int Completion;
    public bool IsCompleted;
    public bool IsClaimed;
    public int CurrentCompleted;
}

/// <summary>
/// One entry of a definition's QuestData array, with a Target and its rewards.
/// </summary>
[System.Serializable]
public class SingleQuestItemData
{
    public int Target;
    public int GemReward;
    public int TokenReward;
    public string ItemReward;
}

/// <summary>
/// Quest definition from title data, matched to player quests by QuestId; its Type must be accepted
/// for the quest to be listed, and its QuestData length marks full progressive completion.
/// </summary>
[System.Serializable]
public class FullQuestItemData
{
    public string QuestId;
    public string Class;
    public string Type;
    public bool SingleGame;
    public SingleQuestItemData[] QuestData;
}


public class GameQuestData : IGameData
{
    public static GameQuestData Instance {get; private set;}
    
    /// <summary>
    /// Replaced whole on each player-data update from the "Data" array.
    /// </summary>
    [HideInInspector]
    public SingleQuestObject[] PlayerQuestData;

    /// <summary>
    /// Replaced whole from the "Quests" array of the title data entry named by kTitleQuestDataId.
    /// </summary>
    [HideInInspector]
    public FullQuestItemData[] TitleQuestData;

    /// <summary>
    /// Set once title quest data has been parsed; as a static, it is shared by all instances.
    /// </summary>
    [HideInInspector]
    public static bool HasTitleData;

    [HideInInspector]
    public static bool HasUserQuestData;

    /// <summary>
    /// The five lists are cleared and refilled together by UpdateQuestPlayerData, and each accepted
    /// quest lands in exactly one of them.
    /// </summary>
    private List<SingleQuestObject> CompletedUnclaimedQuests = new List<SingleQuestObject>();
    private List<SingleQuestObject> CompletedQuests = new List<SingleQuestObject>();
    private List<SingleQuestObject> AvailableDailyQuests = new List<SingleQuestObject>();
    private List<SingleQuestObject> AvailableProgressiveQuests = new List<SingleQuestObject>();
    private List<SingleQuestObject> CompletedProgressiveQuests = new List<SingleQuestObject>();

    public static string kTitleQuestDataId = "TitleQuestDataV2";

    [HideInInspector]
    public int QuestBonus = 1;

    public int CompletedClaimedQuestsCount
    {
        get
        {
            return CompletedQuests.Count;
        }
    }

    public int CompletedUnclaimedQuestsCount
    {
        get
        {
            return CompletedUnclaimedQuests.Count;
        }
    }

    public int AvailableDailyQuestsCount
    {
        get
        {
            return AvailableDailyQuests.Count;
        }
    }

    public int AvailableProgressiveQuestsCount
    {
        get
        {
            return AvailableProgressiveQuests.Count;
        }
    }

    public int CompletedProgressiveQuestsCount
    {
        get
        {
            return CompletedProgressiveQuests.Count;
        }
    }

    /// <summary>
    /// Quest Types that UpdateQuestPlayerData accepts; they are filled in Awake only on the first
    /// instance.
    /// </summary>
    private List<string> validTypes = new List<string>();

    public void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if(Instance != this)
            return;

        validTypes.Add("CastSpells");
        validTypes.Add("CityLevel");
        validTypes.Add("SlayMonsters");
        validTypes.Add("PlayGames");
        validTypes.Add("SummonFriends");
        validTypes.Add("DragonsSlayed");
        validTypes.Add("GoblinTreasures");
        validTypes.Add("SkeletonsSlayed");
        validTypes.Add("WizardsSlayed");
    }

    public void Start()
    {
        // Each subscription is made only if its guard instance exists at Start; this instance does
        // not subscribe to a source that was missing then.
        if (TitleData.Instance != null)
        {
            TitleData.titleDataChangedEvent += TitleData_titleDataChangedEvent;
        }

        if (AccountManager.Instance != null)
        {
            // The guard checks AccountManager's instance, although the event belongs to
            // AccountUserData.
            AccountUserData.userQuestDataChanged += AccountUserData_userQuestDataChanged;
        }

        if (UserReadOnlyTitleData.Instance != null)
        {
            UserReadOnlyTitleData.userReadOnlyTitleDataChangedEvent += UserReadOnlyTitleData_dataChangedEvent;
        }
    }

    void UserReadOnlyTitleData_dataChangedEvent(Dictionary<string, string> userData)
    {
    }

    /// <summary>
    /// Each indexed getter here returns null for an index at or past the end of its list.
    /// </summary>
    public SingleQuestObject GetCompletedClaimedQuestAtIndex(int index)
    {
        if (index < CompletedQuests.Count)
        {
            return CompletedQuests[index];
        }
        
        return null;
    }

    public SingleQuestObject GetCompletedUnclaimedQuestAtIndex(int index)
    {
        if (index < CompletedUnclaimedQuests.Count)
        {
            return CompletedUnclaimedQuests[index];
        }
        
        return null;
    }

    public SingleQuestObject GetAvailableDailyQuestAtIndex(int index)
    {
        if (index < AvailableDailyQuests.Count)
        {
            return AvailableDailyQuests[index];
        }

        return null;
    }

    public SingleQuestObject GetAvailableProgressiveQuestAtIndex(int index)
    {
        if (index < AvailableProgressiveQuests.Count)
        {
            return AvailableProgressiveQuests[index];
        }
        
        return null;
    }

    public SingleQuestObject GetCompletedProgressiveQuestAtIndex(int index)
    {
        if (index < CompletedProgressiveQuests.Count)
        {
            return CompletedProgressiveQuests[index];
        }
        
        return null;
    }

    public FullQuestItemData GetQuestObjectSourceData(string id)
    {
        // Null until title data has loaded, so any lookup before then finds nothing.
        if (TitleQuestData == null)
        {
            return null;
        }

        foreach (FullQuestItemData questData in TitleQuestData)
        {
            // Linear scan; if ids repeat, the first matching definition wins.
            if (questData.QuestId.Equals(id))
            {
                return questData;
            }
        }
        
        return null;
    }
    
    void TitleData_titleDataChangedEvent ()
    {
        // The title data entry is a JSON object whose "Quests" key holds the definition array; if
        // that key is absent, the dictionary indexer throws.
        Dictionary<string, FullQuestItemData[]> tempTitleData = JsonWrapper.DeserializeObject<Dictionary<string, FullQuestItemData[]>>(TitleData.Instance.GetValueAsString(kTitleQuestDataId, string.Empty));
        TitleQuestData = tempTitleData["Quests"];

        // Re-sorts only when player quests are loaded; otherwise the player-data handler does the
        // sort when that data arrives.
        if (PlayerQuestData != null && PlayerQuestData.Length > 0)
        {
            UpdateQuestPlayerData();
        }

        HasTitleData = true;
    }

    void AccountUserData_userQuestDataChanged()
    {
        // User quest data is a JSON object whose "Data" key holds the player's quest array.
        Dictionary<string, SingleQuestObject[]> newPlayerQuestData = JsonWrapper.DeserializeObject<Dictionary<string, SingleQuestObject[]>>(AccountUserData.Instance.UserDataQuestData);
        PlayerQuestData = newPlayerQuestData["Data"];

        // Sorts even without definitions, in which case every quest is dropped until title data
        // arrives and re-sorts.
        UpdateQuestPlayerData();

        HasUserQuestData = true;
    }

    void UpdateQuestPlayerData()
    {
        // Clearing first makes each call a full rebuild rather than an append.
        CompletedUnclaimedQuests.Clear();
        CompletedQuests.Clear();
        AvailableDailyQuests.Clear();
        AvailableProgressiveQuests.Clear();
        CompletedProgressiveQuests.Clear();

        foreach (SingleQuestObject playerQuestData in PlayerQuestData)
        {
            FullQuestItemData sourceData = GetQuestObjectSourceData(playerQuestData.QuestId);

            if (sourceData != null && validTypes.Contains(sourceData.Type))
            {
                // Check order matters: IsCompleted wins over IsDaily, so a completed daily quest
                // goes to a claimed or unclaimed list, and only unfinished non-daily quests are
                // tested for full progressive completion.
                if (playerQuestData.IsCompleted)
                {
                    if (!playerQuestData.IsClaimed)
                    {
                        CompletedUnclaimedQuests.Add(playerQuestData);
                    }
                    else
                    {
                        CompletedQuests.Add(playerQuestData);
                    }
                }
                else if (playerQuestData.IsDaily)
                {
                    AvailableDailyQuests.Add(playerQuestData);
                }
                else if (IsProgressiveQuestFullyCompleted(playerQuestData))
                {
                    CompletedProgressiveQuests.Add(playerQuestData);
                }
                else
                {
                    AvailableProgressiveQuests.Add(playerQuestData);
                }
            }
        }
    }

    private bool IsProgressiveQuestFullyCompleted(SingleQuestObject questItem)
    {
        // wrong kind of quest
        if (questItem.IsDaily || TitleQuestData == null)
        {
            return false;
        }

        FullQuestItemData source = GetQuestObjectSourceData(questItem.QuestId);
        
        if (source == null)
        {
            return false;
        }
        
        int completed = (questItem.IsDaily ? 0 : questItem.CurrentCompleted);
        
        // Only an exact match with the entry count counts as fully completed.
        if (completed == source.QuestData.Length)
        {
            return true;
        }
        
        return false;
    }
}
