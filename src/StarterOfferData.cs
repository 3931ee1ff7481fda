/*
 * Decides when the starter offer is shown. The first offer data from account user data fixes the
 * server timestamps and the local arrival time. It then opens a four-minute window if the account
 * flags the offer as available or the next scheduled time has passed. UpdateOffer must be polled
 * to refresh Available, which also needs player level 3 or more, an active unpurchased offer and
 * an open window.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.Internal;
using System;

[Serializable]
public class StarterOfferDataObject
{
	public String InitTimestamp;
	public String LoginTimestamp;
	public String NextTimestamp;
	public String ExpiryTimestamp;
	public String PurchaseTimestamp;
	public bool IsActive;
}

public class StarterOfferData : IGameData
{
	public static bool Available = false;

	float gameActiveTime = 0;
	DateTime loginTimestamp;
	DateTime initTimestamp;
	DateTime nextTimestamp;
	DateTime expiryTimestamp;
	DateTime localLoginTimestamp;
	bool wasPurchased = false;
	int playerLevel = -1;

	StarterOfferDataObject serverOfferData = null;

	public static StarterOfferData Instance { get; private set; }

	public static event Action offerDataReceivedEvent;
	
	public void Awake()
	{
		if (StarterOfferData.Instance == null) {
			StarterOfferData.Instance = this;
		}
		playerLevel  = -1;
	}

	public void Start()
	{
		if(AccountManager.Instance != null)
		{
			AccountUserData.userStarterOfferDataChanged += AccountUserData_userStarterOfferDataChanged;
		}
		if (HeroData.Instance != null) {
			HeroData.Instance.heroLevelDataChangedEvent += Instance_heroLevelDataChangedEvent;
		}
	}

	void AccountUserData_userStarterOfferDataChanged ()
	{
		// Only the first arrival is processed; later server data changes are ignored for the
		// session.
		if (serverOfferData == null) {
			//load the data, and it's a first time
			serverOfferData = JsonWrapper.DeserializeObject<StarterOfferDataObject> (AccountUserData.Instance.UserStarterOfferData);
			localLoginTimestamp = DateTime.Now;
			initTimestamp = DateTime.Parse (serverOfferData.InitTimestamp);
			loginTimestamp = DateTime.Parse (serverOfferData.LoginTimestamp);
			nextTimestamp = DateTime.Parse (serverOfferData.NextTimestamp);
			expiryTimestamp = DateTime.Parse (serverOfferData.ExpiryTimestamp);

			//have we just been created?
			CheckServerOfferAvailable ();

			CheckNextTimeStamp ();
		}

	}

	void Instance_heroLevelDataChangedEvent ()
	{
		playerLevel = HeroData.Instance.LevelData.Level;
	}

	public void UpdateOffer()
	{
		if( serverOfferData == null || playerLevel < 3 || wasPurchased || !serverOfferData.IsActive || serverOfferData.PurchaseTimestamp != null) {
			Available = false;
			return;
		}

		CheckNextTimeStamp ();

		Available = UnityEngine.Time.time < gameActiveTime;

	}

	void CheckNextTimeStamp()
	{
		// Server time is estimated as the server login timestamp plus the local time elapsed since
		// the data arrived, so the device clock only contributes elapsed time.
		TimeSpan runningTime = DateTime.Now - localLoginTimestamp;
		DateTime now = loginTimestamp + runningTime;
		if (now > expiryTimestamp) {
			gameActiveTime = UnityEngine.Time.time; // make unavailable
			return;
		}
		if(now > nextTimestamp)
		{
			SetActivetime();
			// Advances the next time in 12-hour steps until it is past now; e.g. next at 08:00 and
			// now at 21:00 moves to 20:00, then to 08:00 the following day.
			while(now > nextTimestamp)
			{
				nextTimestamp = nextTimestamp.AddHours(12);
			}
		}
	}

	void CheckServerOfferAvailable()
	{
		if (AccountData.Instance.StarterOfferAvailable) {
			SetActivetime();
			//Trigger a message up that it is now available
			AccountData.Instance.StarterOfferAvailable = false;
		}
	}

	void SetActivetime()
	{
		// 60 * 4 seconds, so the window stays open for four minutes of game time from now.
		gameActiveTime = UnityEngine.Time.time + 60 * 4;
	}

	public void PurchasedThisGame()
	{
		wasPurchased = true;
		Available = false;
		gameActiveTime = UnityEngine.Time.time;
	}

	 
	

}
