// Stand-in for the PlayFab SDK's PlayFab.ClientModels: news, friends, shared groups, leaderboards
// and cloud script requests and results the game sends and reads.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetTitleNewsRequest : PlayFabRequestCommon
    {
        public int? Count;
    }

    public class GetTitleNewsResult : PlayFabResultCommon
    {
        public List<TitleNewsItem> News;
    }

    public class TitleNewsItem
    {
        public string NewsId;
        public string Title;
        public string Body;
        public DateTime Timestamp;
    }

    /// <summary>
    /// The SDK's request also has other options, such as IncludeSteamFriends, that this stub does
    /// not have.
    /// </summary>
    public class GetFriendsListRequest : PlayFabRequestCommon
    {
        public bool? IncludeFacebookFriends;
    }

    public class GetFriendsListResult : PlayFabResultCommon
    {
        public List<FriendInfo> Friends;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string Username;
        public string TitleDisplayName;
    }

    public class AddFriendRequest : PlayFabRequestCommon
    {
        public string FriendPlayFabId;
        public string FriendUsername;
        public string FriendEmail;
        public string FriendTitleDisplayName;
    }

    public class AddFriendResult : PlayFabResultCommon
    {
        public bool Created;
    }

    public class RemoveFriendRequest : PlayFabRequestCommon
    {
        public string FriendPlayFabId;
    }

    public class RemoveFriendResult : PlayFabResultCommon
    {
    }

    public class CreateSharedGroupRequest : PlayFabRequestCommon
    {
        public string SharedGroupId;
    }

    public class CreateSharedGroupResult : PlayFabResultCommon
    {
        public string SharedGroupId;
    }

    public class GetSharedGroupDataRequest : PlayFabRequestCommon
    {
        public string SharedGroupId;
        public List<string> Keys;
        public bool? GetMembers;
    }

    public class GetSharedGroupDataResult : PlayFabResultCommon
    {
        public Dictionary<string, SharedGroupDataRecord> Data;
        public List<string> Members;
    }

    public class SharedGroupDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public string LastUpdatedBy;
        public UserDataPermission? Permission;
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
    }

    public class GetFriendLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public string PlayFabId;
        public int? MaxResultsCount;
    }

    /// <summary>
    /// The SDK's result also carries the statistic's Version and NextReset, and this stub has
    /// neither.
    /// </summary>
    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public enum CloudScriptRevisionOption { Live, Latest, Specific }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }

    /// <summary>
    /// The SDK's result also reports how the run went, with fields such as Logs and
    /// ExecutionTimeSeconds, and this stub has none of them.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public int Revision;
        public object FunctionResult;
        public ScriptExecutionError Error;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }
}
