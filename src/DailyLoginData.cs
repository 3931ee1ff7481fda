/*
 * Tracks when the next daily login reward is due by registering a timer with TimedEventManager
 * whose end time is read from DailyTimestamp through a closure. The read-only data handler
 * recomputes DailyTimestamp from the server's DailyLoginData record. CheckDailyTick polls the
 * timer at most once per 120 seconds of game time and returns true once it has run out.
 */
using System;
using System.Collections.Generic;
using PlayFab.CloudScriptModels;
using PlayFab.ClientModels;

/// <summary>
/// JSON shape of the DailyLoginData record in read-only user data.
/// </summary>
[Serializable]
public class DailyDataClass
{
    public DateTime loginTimestamp;
    public int loginTimestampHours;
    public string lastLogin;
    public DateTime loginStreak;
    public string timestampUTC;
}
public class DailyLoginData : IGameData
{
    private static string kDailyLoginDataKey = "DailyLoginData";
    private static string kDailyLoginTimerId = "DailyLoginTimer";

    private DailyDataClass DailyData;
    private string DailyTimestamp;

    /// <summary>
    /// Measured in seconds of UnityEngine.Time.time.
    /// </summary>
    private const float kUpdateDailyTime = 120;  // time delay between checking for daily timestamp
    [UnityEngine.HideInInspector]
    public float LastUpdateTime;            // the last time the daily was checked

    // Singleton
    public static DailyLoginData Instance { get; private set; }    // this never changes - it remains static between instances

    //---------------------------------------Awake---------------------------------------------
    // Event is raised when the client has loaded from the title data game configuration
    //-----------------------------------------------------------------------------------------
    public void Awake()
    {
        if(Instance == null)
            Instance = this;
        else if(Instance != this)
            return;

    }
    //---------------------------------------Start---------------------------------------------
    // Event is raised when the client has loaded from the title data game configuration
    //-----------------------------------------------------------------------------------------
    public void Start()
    {
        // Empty until the server record is parsed.
        DailyTimestamp = string.Empty;

        if (UserReadOnlyTitleData.Instance != null)
        {
            UserReadOnlyTitleData.userReadOnlyTitleDataChangedEvent += UserReadOnlyTitleData_dataChangedEvent;
        }

        LastUpdateTime = UnityEngine.Time.time;

        // The timer is registered once; because its lambda reads DailyTimestamp each time, later
        // updates take effect without registering again.
        InitialiseDailyLoginEvent();
    }

    //---------------------------------CheckDailyTick----------------------------
    public bool CheckDailyTick()
    {
        float currentTime = UnityEngine.Time.time;
        // With LastUpdateTime at 10, a call at time 100 gives 90, under 120, so it returns false;
        // a call at 130 goes on to check the timer.
        float deltaTime = currentTime - LastUpdateTime;
        if (deltaTime < kUpdateDailyTime)
            return false;

        // Reset before the timer is checked, so the next check waits another 120 seconds whatever
        // the result.
        LastUpdateTime = UnityEngine.Time.time;
        TimeSpan remainingTime = TimedEventManager.Instance.Remaining(kDailyLoginTimerId);
        UnityEngine.Debug.Log("Checking Daily Login - remaining minutes: "+remainingTime.TotalMinutes);
        // True only once the remaining time is zero or less.
        if (remainingTime.TotalSeconds > 0)
        {
            return false;   // daily timer still running
        }
        return true;
    }
    //---------------------------------UserReadOnlyTitleData_dataChangedEvent----------------------------
	private void UserReadOnlyTitleData_dataChangedEvent(Dictionary<string, string> data)
	{
		if (data.ContainsKey(kDailyLoginDataKey))
        {
            DailyData = PlayFab.Json.JsonWrapper.DeserializeObject<DailyDataClass>(data[kDailyLoginDataKey]);

            // next day timestamp is the login timestamp plus 24 hours
            DateTime dtTimestamp = DailyData.loginTimestamp;
            // Local path: the due time is the login timestamp plus 24 hours and 10 seconds.
            dtTimestamp = dtTimestamp.AddHours(24);
            dtTimestamp = dtTimestamp.AddSeconds(10);
            DailyTimestamp = dtTimestamp.ToString();

            // UTC version
            string utcString = DailyData.timestampUTC;
            DateTime dtUTC;
            // If timestampUTC does not parse, the local value computed above is kept.
            if(!DateTime.TryParse(utcString, out dtUTC)) {
                return;
            }
            // No 24 hours are added here: the parsed UTC value plus 10 seconds becomes the due
            // time and replaces the local one.
            dtUTC = dtUTC.AddSeconds(10);
            DailyTimestamp = dtUTC.ToString();
        }
	}
    //---------------------------------InitialiseDailyLoginEvent----------------------------
    private void InitialiseDailyLoginEvent()
    {
        Func<string> value = () => { return DailyTimestamp; };
        TimedGameEvent evt = new TimedGameEvent(TimedEventManager.TimedEventType.EndTime, value);
        if(TimedEventManager.Instance != null)
            TimedEventManager.Instance.AddGameTimedEvent(kDailyLoginTimerId, evt);
    }
}
