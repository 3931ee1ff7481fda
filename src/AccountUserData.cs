/*
 * Caches the player's server-side user data and read-only title data in one singleton, and batches
 * local edits back to the server. Start subscribes to the change events of UserTitleData and
 * UserReadOnlyTitleData; the two handlers copy the values that are present into fields and raise
 * static events so other components can read the new values. Local edits either go into a pending
 * dictionary through UpdateServerUserData, or set the spellbook or general-data flags, and Update
 * sends all of them to UserTitleData on the next frame. Awake seeds defaults before Start
 * subscribes, so any value that arrives later from the server overwrites them.
 */
using System;
using System.Collections.Generic;
using PlayFab.CloudScriptModels;
using PlayFab.ClientModels;
using PlayFab.Json;

public class AccountUserData : IGameData
{
    // key ids for playfab server User Data
    public const string kGeneralPlayerDataKey = "GeneralPlayerData";
    public const string kUniqueUsernameKey = "UniqueUsername";
    public const string kCurrentHeroNameKey = "currentHeroName";
    /// <summary>
    /// Used by Awake as the hero name until the server reports one.
    /// </summary>
    public const string kDefaultHeroName = "Ivee";
    public const string kDefaultHeroId = "hero_01";
    /// <summary>
    /// Older per-slot spell keys: the user data handler still reads them into the spellbook, and
    /// Update deletes all three from the server each time it writes the whole spellbook.
    /// </summary>
    public const string kPlayerSelectedSpell01Key = "selectedSpell01";
    public const string kPlayerSelectedSpell02Key = "selectedSpell02";
    public const string kPlayerSelectedSpell03Key = "selectedSpell03";
    public const string kPlayerSpellBookKey = "PlayerSpellBook";
    public const string kDefaultSpell = "spell_01";
    /// <summary>
    /// Marks an empty spell slot; Awake fills slots two and three with it.
    /// </summary>
    public const string kNoSpell = "none";
    public const string kPlayerQuestDataKey = "PlayerQuestData";
    public const string kPlayerLootDatakey = "PlayerLootData";
    public const string kQuestsCompletedKey = "QuestsCompleted";
    public const string kProgressiveCompletionKey = "ProgressiveCompletion";
    public const string kGameNotificationsKey = "GameNotifications";
    public const string kGameMenuActionsKey = "GameMenuActions";


    // private variables 
    private bool userHeroNameChanged = false;
    /// <summary>
    /// Writing through CurrentHeroName also tells HeroData; writing this field directly, as
    /// ChangeCurrentHeroName does, does not.
    /// </summary>
    protected string currentHeroName;                   // reported from Server UserData
    [UnityEngine.HideInInspector]
    public SpellBook UserSpellbook = new SpellBook();   // reported from Server UserData
    /// <summary>
    /// Set by ChangeSpellbookEntry and cleared by Update once the whole spellbook has been written.
    /// </summary>
    private bool useSpellbookChanged = false;
    /// <summary>
    /// Public so callers can set it after editing generalPlayerData; Update then serializes the
    /// whole object and clears the flag.
    /// </summary>
    public bool generalPlayerDataChanged = false;

    [UnityEngine.HideInInspector]
    public GeneralPlayerData generalPlayerData;          // reported from Server UserData
    [UnityEngine.HideInInspector]
    public int dailyLoginStreak;                        // reported from DailyLoginData

    [UnityEngine.HideInInspector]
    public Dictionary<string, string> CurrentUserReadOnlyData;       // reported from playfab UserReadOnlyTitleData

    // properties
    public static AccountUserData Instance { get; private set; }    // this never changes - it remains static between instances
    public string CurrentHeroName
    {
        get { return currentHeroName; }
        // Forwards to HeroData.Instance, so HeroData must exist whenever this is assigned,
        // including from the server handler.
        set { currentHeroName = value; HeroData.Instance.SetCurrentHero(value); }
    }
    public string UserDataQuestData { get; private set; }          // reported from UserReadOnlyTitleData (read only data)
    public string UserDataLootData { get; private set; }           // reported from UserReadOnlyTitleData (read only data)
    public string UserDataGameNotifications { get; private set; }  // reported from Server UserData
    public string UserDataGameActions { get; private set; }        // reported from Server UserData
    public string UserStarterOfferData { get; private set; }       // reported from UserReadOnlyTitleData (read only data)

    /// <summary>
    /// Static, so the flags are shared across instances; in this class they are only ever set to
    /// true.
    /// </summary>
    public static bool HasUniqueUsername = false;
    public static bool HasUserData = false;
    public static bool HasReadOnlyUserData = false;

    // notification from account manager
    private Dictionary<string, string> ChangedServerEntries = new Dictionary<string, string>();

    //---------------------------------------------------------------------------------------
    // game data event to notify clients of change in data
    //---------------------------------------------------------------------------------------
    public static event Action userDataChanged;
    //---------------------------------------------------------------------------------------
    // quest event to notify clients of change in data
    //---------------------------------------------------------------------------------------
    public static event Action userQuestDataChanged;
    //---------------------------------------------------------------------------------------
    // loot event to notify clients of change in data
    //---------------------------------------------------------------------------------------
    public static event Action userLootDataChanged;
    //---------------------------------------------------------------------------------------
    // notifications event to notify clients of change in data
    //---------------------------------------------------------------------------------------
    public static event Action userGameNotificationsDataChanged;
    //---------------------------------------------------------------------------------------
    // menu actions event to notify clients of change in data
    //---------------------------------------------------------------------------------------
    public static event Action userGameActionsDataChanged;
    //---------------------------------------------------------------------------------------
    // spellbook event to notify clients of change in data
    //---------------------------------------------------------------------------------------
    public static event Action userSpellbookChanged;
    //---------------------------------------------------------------------------------------
    // starter offer event to notify clients of change in data
    //---------------------------------------------------------------------------------------
    public static event Action userStarterOfferDataChanged;
    
    //--------------------------------------- Awake ------------------------------------
	public void Awake()
    {
        // Only the first instance claims Instance; any later one returns here without seeding
        // defaults.
        if(Instance == null)
            Instance = this;
        else if(Instance != this)
            return;

        // reset
        currentHeroName = kDefaultHeroName;
        // An empty dictionary lets readers look up keys before read-only data arrives.
        CurrentUserReadOnlyData = new Dictionary <string, string>();
        UserDataQuestData = string.Empty;
        UserDataLootData = string.Empty;
        // A new player starts with the default spell in slot one and the other two slots empty.
        UserSpellbook.Spell01 = kDefaultSpell;
        UserSpellbook.Spell02 = kNoSpell;
        UserSpellbook.Spell03 = kNoSpell;
        generalPlayerData = new GeneralPlayerData();
        generalPlayerData.AppRated = false;
        dailyLoginStreak = 1;
    }
    //--------------------------------------- Start ------------------------------------
    public void Start()
    {
        // From here on the handlers run each time those sources report new data.
        UserTitleData.userTitleDataChangedEvent += this.AccountManager_UserDataChanged;
        UserReadOnlyTitleData.userReadOnlyTitleDataChangedEvent += AccountManager_UserReadOnlyDataChanged;
    }
    //--------------------------------------- Update ------------------------------------
    public void Update()
    {
        // Each pending key is sent once with its latest value; the dictionary is only cleared
        // after the loop, since it cannot change while its keys are being enumerated.
        if (ChangedServerEntries.Count != 0)
        {
            foreach (string key in ChangedServerEntries.Keys)
            {
                UserTitleData.Instance.UpdateUserData(key, ChangedServerEntries[key]);
            }
            ChangedServerEntries.Clear();
        }

        // special case for spellbook because it needs to reset invalid servercentry entries
        if (useSpellbookChanged)
        {
            // The spellbook is stored as one JSON value under PlayerSpellBook rather than one key
            // per slot.
            string serializedSpellbook = PlayFab.Json.JsonWrapper.SerializeObject(UserSpellbook, PlayFab.Internal.PlayFabUtil.ApiSerializerStrategy);
            UserTitleData.Instance.UpdateUserData(kPlayerSpellBookKey, serializedSpellbook);
            
            // in the new spell book system - we want to remove these three entries
            UserTitleData.Instance.RemoveUserData(kPlayerSelectedSpell01Key);
            UserTitleData.Instance.RemoveUserData(kPlayerSelectedSpell02Key);
            UserTitleData.Instance.RemoveUserData(kPlayerSelectedSpell03Key);

            useSpellbookChanged = false;
        }

        if (generalPlayerDataChanged)
        {
            // The whole object is rewritten as one JSON value, so every field goes to the server,
            // not just the one that changed.
            string serializedPlayerData = PlayFab.Json.JsonWrapper.SerializeObject(generalPlayerData, PlayFab.Internal.PlayFabUtil.ApiSerializerStrategy);
            UserTitleData.Instance.UpdateUserData(kGeneralPlayerDataKey, serializedPlayerData);

            generalPlayerDataChanged = false;
        }
    }
    //--------------------------------------- UpdateServerUserData ------------------------------------
    // interface function to add Dictionary data to the userdata (each entry will be updated to the server)
    public void UpdateServerUserData(string key, string value)
    {
        // Last write wins per key until the next Update: queuing "currentHeroName" as A and then
        // as B in one frame sends only B.
        if (ChangedServerEntries.ContainsKey(key))
        {
            ChangedServerEntries[key] = value;
        }
        else
        {
            ChangedServerEntries.Add(key, value);
        }
    }
    //--------------------------------------- ChangeSpellbookEntry ------------------------------------
    public void ChangeSpellbookEntry(int index, string spellId)
    {
        // Indexes 0, 1 and 2 map to Spell01, Spell02 and Spell03; any other index changes nothing
        // and sets no flag.
        switch (index)
        {
            case 0:
                UserSpellbook.Spell01 = spellId;
                useSpellbookChanged = true;
                break;
             case 1:
                UserSpellbook.Spell02 = spellId;
                useSpellbookChanged = true;
                break;
             case 2:
                UserSpellbook.Spell03 = spellId;
                useSpellbookChanged = true;
                break;
        }
    }
    //--------------------------------------- ChangeCurrentHeroName ------------------------------------
    public void ChangeCurrentHeroName(string name)
    {
        // Assigns the field rather than the property, so HeroData is not told here; it is told
        // when the server value comes back through the handler.
        this.currentHeroName = name;
        UpdateServerUserData(kCurrentHeroNameKey, currentHeroName);
    }
    //--------------------------------------- UpdateGameNotification ------------------------------------
    public void UpdateGameNotification(string data)
    {
        // The value is stored and queued, but userGameNotificationsDataChanged is raised only when
        // the server reports the key back to the handler.
        UserDataGameNotifications = data;
        UpdateServerUserData(kGameNotificationsKey, UserDataGameNotifications);
    }
    //--------------------------------------- UpdateGameActions ------------------------------------
    public void UpdateGameActions(string data)
    {
        UserDataGameActions = data;
        UpdateServerUserData(kGameMenuActionsKey, UserDataGameActions);
    }
    //--------------------------------------- CheckPlayerUniqueUsername ------------------------------------
    // called when name is set and we do not have a unique username yet
    public void CheckPlayerUniqueUsername(string name)
    {
        // can we set this player name
        if (HasUniqueUsername) return;  // cannot set a new name since we already have a unique username 

        // now update the unique username on server userdata
        UpdateServerUserData(kUniqueUsernameKey, name);
        // Set as soon as the name is queued, before Update sends it, so any later call returns
        // early even within the same frame.
        HasUniqueUsername = true;
    }
	//--------------------------------------- AccountManager_UserDataChanged ------------------------------------
	private void AccountManager_UserDataChanged(Dictionary<string, string> userData)
	{
        // Every key is optional; only the keys present in this batch are applied, and absent ones
        // leave the current values alone.
        if (userData.ContainsKey(kCurrentHeroNameKey))
        {
            // Goes through the property so HeroData is switched to the reported hero.
            this.CurrentHeroName = userData[kCurrentHeroNameKey];
        }

        if (userData.ContainsKey(kUniqueUsernameKey))
        {
            // Only the key's presence counts; its value is not read.
            HasUniqueUsername = true;
        }

        if (userData.ContainsKey(kGeneralPlayerDataKey))
        {
            // Replaces the whole object and raises no event.
            generalPlayerData = PlayFab.Json.JsonWrapper.DeserializeObject <GeneralPlayerData> (userData[kGeneralPlayerDataKey]);
        }

        if (userData.ContainsKey(kGameNotificationsKey))
        {
            UserDataGameNotifications = userData[kGameNotificationsKey];
            if (userGameNotificationsDataChanged != null)
            {
                userGameNotificationsDataChanged();
            }
        }

        if (userData.ContainsKey(kGameMenuActionsKey))
        {
            UserDataGameActions = userData[kGameMenuActionsKey];
            if (userGameActionsDataChanged != null)
            {
                userGameActionsDataChanged();
            }
        }


        // The JSON spellbook is applied first and the older per-slot keys after it, so they win.
        // Example: a book holding spell_01, none, none together with selectedSpell02 set to "x"
        // yields Spell02 = "x".
        bool updateSpellbook = false;
        if (userData.ContainsKey(kPlayerSpellBookKey))
        {
            // Assigns a new SpellBook object, so references taken earlier to the old one do not
            // see the server values.
            UserSpellbook = PlayFab.Json.JsonWrapper.DeserializeObject < SpellBook > (userData[kPlayerSpellBookKey]);
            updateSpellbook = true;
        }
        if (userData.ContainsKey(kPlayerSelectedSpell01Key))
        {
            UserSpellbook.Spell01 = userData[kPlayerSelectedSpell01Key]; // read from server
            updateSpellbook = true;
        }
        if (userData.ContainsKey(kPlayerSelectedSpell02Key))
        {
            UserSpellbook.Spell02 = userData[kPlayerSelectedSpell02Key]; // read from server
            updateSpellbook = true;
        }
        if (userData.ContainsKey(kPlayerSelectedSpell03Key))
        {
            UserSpellbook.Spell03 = userData[kPlayerSelectedSpell03Key]; // read from server
            updateSpellbook = true;
        }

        // Raised once per batch, however many spellbook keys were present.
        if (updateSpellbook)
        {
            if (userSpellbookChanged != null)
            {
                userSpellbookChanged();
            }
        }

        // Set after any batch, even one with none of the keys above.
        HasUserData = true;
    }
    //--------------------------------------- AccountManager_UserReadOnlyDataChanged ------------------------------------
    public void AccountManager_UserReadOnlyDataChanged(Dictionary<string, string> userData)
    {
        CurrentUserReadOnlyData = userData;

        // Quest, loot and starter offer each raise their own event, only when their key is
        // present.
        if (userData.ContainsKey(kPlayerQuestDataKey))
        {
            UserDataQuestData = userData[kPlayerQuestDataKey];

            // client can access Instance.UserDataQuestData
            if (userQuestDataChanged != null)
            {
                userQuestDataChanged();
            }
        }

        if(userData.ContainsKey(kPlayerLootDatakey))
        {
            UserDataLootData = userData[kPlayerLootDatakey];
            if(userLootDataChanged != null)
            {
                userLootDataChanged();
            }
        }

        // This key is written as a literal here, not as one of the constants above.
        if (userData.ContainsKey("StarterOfferData"))
        {
            UserStarterOfferData = userData["StarterOfferData"];
            if (userStarterOfferDataChanged != null)
            {
                userStarterOfferDataChanged();
            }
        }

        // Set after any batch, even one with none of these keys.
        HasReadOnlyUserData = true;
    }
    //------------------------------- ReadGeneralPlayerData --------------------------
    private void ReadGeneralPlayerData(string data)
    {
    }
}
