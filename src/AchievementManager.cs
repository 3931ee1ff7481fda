/*
 * Keeps the title's achievement definitions and the player's progress for them in a singleton, and
 * writes that progress back through AccountUserData. Start subscribes to title data and user data
 * change events; each handler loads its own list and then calls DataConsolidationUpdate, which
 * adds a zero-progress user entry for each definition the player lacks and raises
 * achievementDataChanged. ReportUpdatedAchievement and consolidation set dataChanged, and Update
 * then serializes the user list wrapped under a "Data" key and queues it under UserAchievements.
 */
using System;
using System.Collections.Generic;

using PlayFab.ClientModels;
using PlayFab.CloudScriptModels;

/// <summary>
/// One achievement definition from title data, with an id for each store platform.
/// </summary>
public class TitleAchievementData
{
    public string Id;
    public string Type;
    public int Amount;
    public string ExtraData;
    public string GoogleId;
    public string AppleId;
    public string SteamId;
}
/// <summary>
/// The player's progress on one achievement, matched to its definition by Id.
/// </summary>
public class UserAchievementData
{
    public string Id;
    public int Amount;
    public bool Completed;
}

public class AchievementData : IGameData
{
    private static string kTitleAchievementDataId = "AchievementData";
    private static string kUserAchievementDataId = "UserAchievements";

    [UnityEngine.HideInInspector]
    public List<TitleAchievementData> TitleAchievementData = new List<TitleAchievementData>();
    [UnityEngine.HideInInspector]
    public List<UserAchievementData> UserAchievementData = new List<UserAchievementData>();

    public static AchievementData Instance { get; private set; }
    public static event Action achievementDataChanged;

    /// <summary>
    /// Set when user entries change; Update clears it after queuing the save.
    /// </summary>
    private bool dataChanged = false;

    public void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            return;
    }
    //--------------------------------------- Start ------------------------------------

    public void Start()
    {
        // Subscriptions happen only if the data singletons already exist at Start; there is no
        // later attempt.
        if (TitleData.Instance != null)
        {
            TitleData.titleDataChangedEvent += this.TitleData_titleDataChangedEvent;
        }

        if (UserTitleData.Instance != null)
        {
            UserTitleData.userTitleDataChangedEvent += this.UserTitleData_userTitleDataChangedEvent;
        }
    }

    public void Update()
    {
        if (dataChanged)
        {
            // Wrapping the array under "Data" matches the shape the user data handler reads back.
            Dictionary<string, UserAchievementData[]> storeData = new Dictionary<string, UserAchievementData[]>();
            UserAchievementData[] entryData = new UserAchievementData[UserAchievementData.Count];
            for (int i = 0; i < UserAchievementData.Count; ++i)
            {
                entryData[i] = UserAchievementData[i];
            }
            storeData.Add("Data", entryData);

            string serializedData = PlayFab.Json.JsonWrapper.SerializeObject(storeData, PlayFab.Internal.PlayFabUtil.ApiSerializerStrategy);
            // Without AccountUserData the flag is still cleared below, so this change is not
            // queued.
            if (AccountUserData.Instance != null)
            {
                AccountUserData.Instance.UpdateServerUserData(kUserAchievementDataId, serializedData);
            }
            dataChanged = false;
        }
    }

    public void ReportUpdatedAchievement(string Id, int amount, bool completed)
    {
        // The Id must already be in UserAchievementData, normally added by consolidation, since
        // the lookup returns null otherwise.
        UserAchievementData userAchievementData = GetUserAchievementDataById(Id);

        userAchievementData.Amount = amount;
        userAchievementData.Completed = completed;
        dataChanged = true;
    }


    /// <summary>
    /// Linear search returning the first entry with an equal Id; if none matches, it logs an error
    /// and returns null.
    /// </summary>
    public UserAchievementData GetUserAchievementDataById(string Id)
    {
        foreach (UserAchievementData userAchievementData in UserAchievementData)
        {
            if (userAchievementData.Id.Equals(Id))
            {
                return userAchievementData;
            }
        }
        UnityEngine.Debug.LogError("Shouldn't get here");
        return null;
    }

    public TitleAchievementData GetTitleAchievementDataById(string Id)
    {
        foreach (TitleAchievementData titleAchievementData in TitleAchievementData)
        {
            if (titleAchievementData.Id.Equals(Id))
            {
                return titleAchievementData;
            }
        }
        UnityEngine.Debug.LogError("Shouldn't get here");
        return null;
    }


    private void UserTitleData_userTitleDataChangedEvent(Dictionary<string, string> userData)
    {
        if (userData.ContainsKey(kUserAchievementDataId))
        {
            // Expects a JSON object whose "Data" member is the array of entries.
            Dictionary<string, UserAchievementData[]> data = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, UserAchievementData[]>>(userData[kUserAchievementDataId]);
            UserAchievementData[] deserializedData = data["Data"];
            for (int i = 0; i < deserializedData.Length; ++i)
            {
                UserAchievementData entry = deserializedData[i];
                // Only entries with new Ids are added; an Id already held locally keeps its local
                // Amount and Completed, so the server copy does not overwrite it.
                if (!UserAchievementData.Exists(e => e.Id == entry.Id))
                {
                    UserAchievementData.Add(entry);
                }
            }
        }
        DebugLogger.Log("Got user achievement data: " + UserAchievementData.Count);
        DataConsolidationUpdate();
    }

    private void TitleData_titleDataChangedEvent()
    {
        // Title data is read with an empty default and is expected to use the same "Data" wrapper.
        Dictionary<string, TitleAchievementData[]> data = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, TitleAchievementData[]>>(TitleData.Instance.GetValueAsString(AchievementData.kTitleAchievementDataId, string.Empty));
        TitleAchievementData[] deserializedData = data["Data"];
        // Unlike user entries, the title list is replaced wholesale on every change.
        TitleAchievementData.Clear();
        for (int i = 0; i < deserializedData.Length; ++i)
        {
            TitleAchievementData entry = deserializedData[i];
            TitleAchievementData.Add(entry);
        }
        
        DebugLogger.Log("Got title achievement data: " + TitleAchievementData.Count);
        DataConsolidationUpdate();
    }

    private void DataConsolidationUpdate()
    {
        // Until the definitions have arrived nothing is added and no event is raised.
        if (TitleAchievementData.Count == 0)
            return;

        foreach (var titleEntry in TitleAchievementData)
        {
            if (!UserAchievementData.Exists(e => e.Id == titleEntry.Id))
            {
                UserAchievementData newEntry = new UserAchievementData();
                newEntry.Id = titleEntry.Id;
                newEntry.Amount = 0;
                newEntry.Completed = false;
                UserAchievementData.Add(newEntry);
                // Only added entries mark the list dirty: five definitions and three user entries
                // add two entries, which are saved on the next Update.
                dataChanged = true;
            }
        }

        // Raised on every consolidation that has definitions, even when nothing was added.
        if (achievementDataChanged != null)
        {
            achievementDataChanged();
        }
    }
}
