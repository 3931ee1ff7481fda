// Stand-in for the PlayFab SDK's PlayFab.ClientModels: the login, account and player-data requests
// and results the game sends and reads.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
        public object Request;
        public object CustomData;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AndroidDeviceId;
        public string OS;
        public string AndroidDevice;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithEmailAddressRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Email;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithPlayFabRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Username;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithGoogleAccountRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AccessToken;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithGameCenterRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string PlayerId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class AddUsernamePasswordRequest : PlayFabRequestCommon
    {
        public string Email;
        public string Username;
        public string Password;
    }

    public class AddUsernamePasswordResult : PlayFabResultCommon
    {
        public string Username;
    }

    public class LinkGoogleAccountRequest : PlayFabRequestCommon
    {
        public string AccessToken;
    }

    public class LinkGoogleAccountResult : PlayFabResultCommon
    {
    }

    public class LinkGameCenterAccountRequest : PlayFabRequestCommon
    {
        public string GameCenterId;
    }

    public class LinkGameCenterAccountResult : PlayFabResultCommon
    {
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    /// <summary>
    /// The SDK's UserAccountInfo also holds the linked-account details, such as Google, Game Center
    /// and Facebook info; this stub keeps only these fields.
    /// </summary>
    public class UserAccountInfo
    {
        public string PlayFabId;
        public DateTime Created;
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserPrivateAccountInfo PrivateInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
        public DateTime Created;
        public DateTime? FirstLogin;
        public DateTime? LastLogin;
        public bool? isBanned;
    }

    public class UserPrivateAccountInfo
    {
        public string Email;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    /// <summary>
    /// Unlike the PlayFab SDK's class, this one has no key lists (UserDataKeys, TitleDataKeys,
    /// PlayerStatisticNames) to narrow what comes back, only the on/off flags.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        public bool GetUserReadOnlyData;
        public bool GetTitleData;
        public bool GetPlayerStatistics;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public Dictionary<string, string> TitleData;
        public List<StatisticValue> PlayerStatistics;
    }

    public enum UserDataPermission { Private, Public }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }
}
