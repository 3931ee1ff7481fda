/*
 * Keeps the player's account state: details the server reports, the player's own display name and
 * unique login, and whether this build is current. Awake makes the first instance the shared
 * Instance, and Start then subscribes to user title data changes so the display name can be
 * updated from there. When title data changes, CalculateVersionInfo reads the per-platform version
 * entry and sets the two version flags. Display-name changes go through SetUserDisplayName, which
 * raises userDisplayNameChanged only when the value really differs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// One platform's entry in the version data; latestId and lastCriticalId must be three-part dotted
/// versions for VersionToValue to compare them.
/// </summary>
[System.Serializable]
public class AppInfoObject
{
	public string latestId;
	public string lastCriticalId;
	public string storeURL;
	public string rateURL;
	public string techSupportURL;
}

///////////////////////////
public class AccountData : IGameData
{
	public class ServerAccountInfo
	{
		public bool IsBanned;
		public string DisplayName = string.Empty;
		public string UserName = string.Empty;
		public string Email = string.Empty;
	}

	public class UserAccountInfo
	{
		public string DisplayName = "Default";
		public string UniqueUserName = string.Empty;
		public string LinkPassword = string.Empty;
	}
	
	public static int PasswordLength = 30;
	public static int LinkPasswordLength = 12;

	public const string kUserDisplayNameKey = "UserDisplayName";
	const string kVersionDataKey = "VersionData";
	const string kIosKey = "ios";
	const string kAndroidKey = "android";
	
	[HideInInspector]
	public ServerAccountInfo ServerAccount = new ServerAccountInfo();
	[HideInInspector]
	public UserAccountInfo UserInfo = new UserAccountInfo();

	public bool IsFirstTimeGame { get; set; }
	public bool StarterOfferAvailable { get; set; }

	public AppInfoObject AppInfo = null;
	public bool HasLatestVersion = false;
	public bool HasLatestCriticalVersion = false;

	/// <summary>
	/// Fallback returned by GetTechsupportURL while AppInfo is still null, before version data has
	/// been processed.
	/// </summary>
	string TechSupportURL = "https://helpdesk.example";

	// Gathered stuff.
	[HideInInspector]
	public DateTime Created;

	public StringProperty AccountId = new StringProperty();

	public static AccountData Instance { get; private set; }

	public static event Action uniqueAccountDisplayNameChangedEvent;
	public static event Action usernamePasswordChangedEvent;
	public static event Action uniqueUsernamePasswordChangedEvent;
	public static event Action userDisplayNameChanged;

	public void Awake()
	{
		// A later duplicate returns before setting Created, so only the singleton records its
		// creation time, in local time.
		if( Instance == null )
		{
			Instance = this;
		}
		else if( Instance != this )
		{
			// This is a duplicate object.
			return;
		}

		Created = DateTime.Now;
	}
	
	// Use this for initialization
	public void Start ()
	{
		UserTitleData.userTitleDataChangedEvent += UserTitleData_userTitleDataChangedEvent;
	}

	public void TitleDataChanged()
	{
		CalculateVersionInfo();
	}

	public string GetTechsupportURL()
	{
		if( AppInfo == null )
		{
			return TechSupportURL;
		}

		return AppInfo.techSupportURL;
	}

	void CalculateVersionInfo()
	{
		Debug.Log( "CalculateVersionInfo" );
		string versionData = TitleData.Instance.GetValueAsString( kVersionDataKey, string.Empty );
		// Version data is a JSON map from platform key to AppInfoObject; a missing key or empty
		// value makes the platform lookup throw.
		Dictionary<string, AppInfoObject> data = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, AppInfoObject>>(versionData);
		
		// Reads the iOS entry on iOS and the Android entry on every other platform.
		AppInfo = data[Application.platform == RuntimePlatform.IPhonePlayer ? kIosKey : kAndroidKey];

		// Example: app version 1.2.3 gives 10203 and latest 1.3.0 gives 10300, so HasLatestVersion
		// is false; an equal value counts as latest.
		int currentVersion = VersionToValue(Application.version);
		int latestVersion = VersionToValue( AppInfo.latestId );
		int lastCriticalVersion = VersionToValue( AppInfo.lastCriticalId );

		HasLatestVersion = latestVersion > currentVersion ? false : true;
		HasLatestCriticalVersion = lastCriticalVersion > currentVersion ? false : true;
	}

	/// <summary>
	/// Weights major by 10000, minor by 100 and patch by 1, so values keep their order only while
	/// minor and patch stay under 100; int.Parse throws on a part that is not a number.
	/// </summary>
	public int VersionToValue( string version )
	{
		int retVal = 0;
		string[] versionSplit = version.Split( '.' );
		if( versionSplit.Length != 3 )
		{
			// A malformed latestId gives 0, which never exceeds the current value, so the app
			// counts as up to date.
			return 0;
		}
		
		retVal = int.Parse( versionSplit[0] ) * 10000;
		retVal += int.Parse( versionSplit[1] ) * 100;
		retVal += int.Parse( versionSplit[2] );

		return retVal;
	}

	///////////////////////////
	void UserTitleData_userTitleDataChangedEvent(System.Collections.Generic.Dictionary<string, string> data)
	{
		if( data.ContainsKey( kUserDisplayNameKey ) )
		{
			SetUserDisplayName( data[kUserDisplayNameKey] );
		}
	}

	/// <summary>
	/// Used for names changed in the game: the local value is updated and also written to server
	/// user data. Changes that arrive through the title data handler skip the server write.
	/// </summary>
	public void GameChangedUserDisplayName(string name)
	{
		if( UserInfo.DisplayName.Equals(name) )
		{
			return;
		}

		SetUserDisplayName( name );
		AccountUserData.Instance.UpdateServerUserData( kUserDisplayNameKey, name );

	}

	void SetUserDisplayName(string name)
	{
		// Skipping an unchanged name means listeners are only told about real changes.
		if( UserInfo.DisplayName.Equals(name) )
		{
			return;
		}

		UserInfo.DisplayName = name;

		if( userDisplayNameChanged != null )
		{
			userDisplayNameChanged();
		}
	}

	public bool HasUniqueUsername()
	{
		return UserInfo.UniqueUserName != string.Empty;
	}

	public void UpdateAccountId(string id)
	{
		AccountId.Value = id;
	}

	///////////////////////////
	public void UpdateLoginData(Dictionary<string,string> data)
	{
		// The event depends only on the username differing; a new password alone does not raise
		// it.
		bool fireUniqueUsernamePassword = false;

		if( data.ContainsKey("UniqueUsername" ) )
		{
			if( !UserInfo.UniqueUserName.Equals(data["UniqueUsername"]) )
			{
				fireUniqueUsernamePassword = true;
			}
			UserInfo.UniqueUserName = data["UniqueUsername"];
			// Runs for every username supplied, even when it matches the stored one.
			AccountUserData.Instance.CheckPlayerUniqueUsername( UserInfo.UniqueUserName );
		}
		
		if( data.ContainsKey("UniquePassword") )
		{
			UserInfo.LinkPassword = data["UniquePassword"];
		}

		if( data.ContainsKey("starterOfferAvailable") )
		{
			// bool.Parse accepts only "true" or "false" in any letter case, and throws on anything
			// else.
			StarterOfferAvailable = bool.Parse(data["starterOfferAvailable"]);
		}
	
		// Raised after the password and offer flag are stored, so handlers see the complete
		// update.
		if( fireUniqueUsernamePassword && uniqueUsernamePasswordChangedEvent != null )
		{
			uniqueUsernamePasswordChangedEvent();
		}

		if( data.ContainsKey("NewAccount") )
		{
			bool newAccount = bool.Parse( data["NewAccount"] );
			if( newAccount )
			{
				// A new account restarts the local game load count at zero.
				LocalUserData.Instance.SetGameLoadCount(0);
			}
		}
	}

	///////////////////////////
	public bool HasValidEmail()
	{
		// Example: null, "" and "test" are rejected here, "name" fails the @ check below, and
		// "a@b" passes.
		if( ServerAccount.Email == string.Empty ||
		   ServerAccount.Email == "test" || 
		   ServerAccount.Email == null )
		{
			return false;
		}

		if( !ServerAccount.Email.Contains( "@" ) )
		{
			return false;
		}
			
		return ServerAccount.Email != string.Empty;
	}
	
	
	///////////////////////////
	public void UpdateLoginEmail( string email )
	{
		// A null argument leaves the stored value unchanged, while an empty string still
		// overwrites it.
		if(email == null)
		{
			return;
		}
		
		ServerAccount.Email = email;
	}
	
	///////////////////////////
	public void UpdateLoginUsername(string username)
	{
		if(username == null)
		{
			return;
		}
		
		ServerAccount.UserName = username;
	}
	
	///////////////////////////
	public void UpdateServerDisplayName(string displayName)
	{
		if(displayName == null)
		{
			return;
		}
		ServerAccount.DisplayName = displayName;				
	}

	///////////////////////////
	public void UpdatedBannedState( bool banned )
	{
		ServerAccount.IsBanned = banned;
	}

	///////////////////////////
	public bool IsBanned()
	{
		return ServerAccount.IsBanned;
	}

	///////////////////////////
	public string GetAccountSupportName()
	{
		// Picks the first non-empty name in priority order: unique username, server username, then
		// the server display name with a leading dot; returns empty if none is set.
		if( UserInfo.UniqueUserName != string.Empty )
		{
			return UserInfo.UniqueUserName;
		}
		
		if( ServerAccount.UserName != string.Empty )
		{
			return ServerAccount.UserName;
		}
		
		if( ServerAccount.DisplayName != string.Empty )
		{
			return "." + ServerAccount.DisplayName;
		}
		
		return string.Empty;
	}
}
