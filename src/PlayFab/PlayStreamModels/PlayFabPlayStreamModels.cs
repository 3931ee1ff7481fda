using System;
using System.Collections.Generic;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    /// <summary>
    /// PlayStream event payload for a title news change. Nullable enum fields such as Status stay
    /// null when the event leaves them out.
    /// </summary>
    public class TitleNewsUpdatedEventData : PlayStreamEventBase
    {
        public string NewsId;
        public string NewsTitle; // More details here https://api.playfab.com/docs/tutorials/playstream/titlenews
        public DateTime DateCreated;
        public NewsStatus? Status;
        public TitleNewsUpdatedEventData() { }
    }
    public class TitlePublishedCloudScriptEventData : PlayStreamEventBase
    {
        public int Revision;
        public string UserId;
        public string DeveloperId;
        public TitlePublishedCloudScriptEventData() { }
    }
    /// <summary>
    /// Holds the previous and the new limit level side by side. The double? prices and values are
    /// null when the event omits them, so check HasValue before doing arithmetic.
    /// </summary>
    public class TitleRequestedLimitChangeEventData : PlayStreamEventBase
    {
        public string LimitId;
        public string LimitDisplayName;
        public MetricUnit? Unit;
        public string TransactionId;
        public string PreviousLevelName;
        public double? PreviousPriceUSD;
        public double? PreviousValue;
        public string LevelName;
        public double? PriceUSD;
        public double? Value;
        public string UserId;
        public string DeveloperId;
        public TitleRequestedLimitChangeEventData() { }
    }
    /// <summary>
    /// Outcome of a scheduled CloudScript run. CloudScriptExecutionResult carries the return value,
    /// the logs and any error.
    /// </summary>
    public class TitleScheduledCloudScriptExecutedEventData : PlayStreamEventBase
    {
        public NameId ScheduledTask;
        public string FunctionName;
        public ExecuteCloudScriptResult CloudScriptExecutionResult;
        public TitleScheduledCloudScriptExecutedEventData() { }
    }
    public class TitleStatisticVersionChangedEventData : PlayStreamEventBase
    {
        public string StatisticName;
        /// <summary>
        /// This is uint, while PlayerStatistic.StatisticVersion is int, so cast explicitly when
        /// comparing the two.
        /// </summary>
        public uint StatisticVersion;
        public StatisticResetIntervalOption? ScheduledResetInterval;
        public DateTime? ScheduledResetTime;
        public TitleStatisticVersionChangedEventData() { }
    }
    /// <summary>
    /// Deleted tells a store removal apart from an edit of the same StoreId.
    /// </summary>
    public class TitleStoreUpdatedEventData : PlayStreamEventBase
    {
        public string CatalogVersion;
        public string StoreId;
        public bool Deleted;
        public string UserId;
        public string DeveloperId;
        public TitleStoreUpdatedEventData() { }
    }

    /// <summary>
    /// Serializable and made only of public fields, so Unity and .NET serializers see every member.
    /// </summary>
    [Serializable]
    public class CouponGrantedInventoryItem
    {
        /// <summary>
        /// Unique item identifier for this specific instance of the item.
        /// </summary>
        public string InstanceId;
        /// <summary>
        /// Unique item identifier for the item, as defined in the catalog.
        /// </summary>
        public string ItemId;
        /// <summary>
        /// Catalog version for the inventory item, when this instance was created.
        /// </summary>
        public string CatalogVersion;
    }

    [Serializable]
    public class LogStatement
    {
        /// <summary>
        /// Level is a plain string, so the type does not enforce the values listed.
        /// </summary>
        public string Level; // { "Debug", "Info", "Warning", "Error" }
        public string Message;
        /// <summary>
        /// Data is untyped, so callers must inspect or cast it before use.
        /// </summary>
        public object Data;
    }

    [Serializable]
    public class ScriptExecutionError
    {
        /// <summary>
        /// Error code, such as CloudScriptNotFound, JavascriptException, CloudScriptFunctionArgumentSizeExceeded, CloudScriptAPIRequestCountExceeded, CloudScriptAPIRequestError, or CloudScriptHTTPRequestError
        /// </summary>
        public string Error;
        /// <summary>
        /// Details about the error
        /// </summary>
        public string Message;
        /// <summary>
        /// Point during the execution of the script at which the error occurred, if any
        /// </summary>
        public string StackTrace;
    }

    /// <summary>
    /// MemoryConsumedBytes is a uint, so it cannot hold values above about 4 GiB.
    /// </summary>
    [Serializable]
    public class ExecuteCloudScriptResult
    {
        /// <summary>
        /// Name of the function that executed
        /// </summary>
        public string FunctionName;
        /// <summary>
        /// The revision of the CloudScript that executed
        /// </summary>
        public int Revision;
        /// <summary>
        /// The object returned from the CloudScript function, if any
        /// </summary>
        public object FunctionResult;
        /// <summary>
        /// Entries logged during the function execution. These include both entries logged in the function code using log.info() and log.error() and error entires for API and HTTP request failures.
        /// </summary>
        public List<LogStatement> Logs;
        /// <summary>
        /// Processor time consumed while executing the function. This does not include time spent waiting on API calls or HTTP requests.
        /// </summary>
        public double ExecutionTimeSeconds;
        /// <summary>
        /// Amount of time spent inide the Node.js process running the CloudScript function
        /// </summary>
        public double ProcessorTimeSeconds;
        /// <summary>
        /// Memory consumed by the Node.js process running the CloudScript function, in bytes.
        /// </summary>
        public uint MemoryConsumedBytes;
        /// <summary>
        /// Number of PlayFab API requests issued by the CloudScript function
        /// </summary>
        public int APIRequestsIssued;
        /// <summary>
        /// Number of external HTTP requests issued by the CloudScript function
        /// </summary>
        public int HttpRequestsIssued;
        /// <summary>
        /// Information about the error, if any, that occurred during execution
        /// </summary>
        public ScriptExecutionError Error;
    }

    [Serializable]
    public class AdCampaignAttribution
    {
        public string Platform;
        public string CampaignId;
        public DateTime AttributedAt;
    }

    [Serializable]
    public class PushNotificationRegistration
    {
        /// <summary>
        /// A null Platform means the registration did not state one.
        /// </summary>
        public PushNotificationPlatform? Platform;
        public string NotificationEndpointARN;
    }

    [Serializable]
    public class PlayerLinkedAccount
    {
        /// <summary>
        /// Platform is nullable, so handle null before switching on it.
        /// </summary>
        public LoginIdentityProvider? Platform;
        public string PlatformUserId;
        public string Username;
        public string Email;
    }

    [Serializable]
    public class PlayerStatistic
    {
        public string Id;
        public int StatisticVersion;
        public int StatisticValue;
        public string Name;
    }

    /// <summary>
    /// Every flag defaults to false, so any permission that is absent from the source reads as
    /// disallowed.
    /// </summary>
    [Serializable]
    public class APISettings
    {
        public bool AllowClientToAddVirtualCurrency; // For client API access and CloudScript, whether to allow adding virtual currency to a user.
        public bool AllowClientToSubtractVirtualCurrency; // For client API access and CloudScript, whether to allow subtracting virtual currency from a user.
        public bool AllowClientToPostPlayerStatistics; // For client API access and CloudScript, whether to allow clients to post statistics.
        public bool AllowClientToStartGames; // For client API access and CloudScript, whether to allow players to start Game Manager games.
        public bool AllowServerToDeleteUsers; // For server API access, whether to allow server scripts to delete users
        public bool UseSandboxPayments;
        public bool UseExternalGameServerProvider;
        public bool AllowNonUniquePlayerDisplayNames;
    }

    /// <summary>
    /// Pairs a display Name with its Id. TitleScheduledCloudScriptExecutedEventData uses it to name
    /// the scheduled task.
    /// </summary>
    [Serializable]
    public class NameId
    {
        public string Name;
        public string Id;
    }

    [Serializable]
    public class PlayStreamEventHistory
    {
        public string ParentTriggerId;
        public string ParentEventId;
        public bool TriggeredEvents;
    }
}
