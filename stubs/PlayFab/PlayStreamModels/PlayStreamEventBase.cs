// Stand-in for the PlayFab SDK's PlayStream base types that the game's own copy of the PlayStream
// models (src/PlayFab/PlayStreamModels) derives from and names.
using System;

namespace PlayFab.PlayStreamModels
{
    public abstract class PlayStreamEventBase
    {
        public string EventId;
        public string EventName;
        public string EntityId;
        public DateTime Timestamp;
    }

    public enum NewsStatus { None, Unpublished, Published, Archived }

    public enum MetricUnit { Value, Count, Percent, Milliseconds }

    public enum StatisticResetIntervalOption { Never, Hour, Day, Week, Month }

    public enum PushNotificationPlatform { ApplePushNotificationService, GoogleCloudMessaging }

    public enum LoginIdentityProvider { Unknown, PlayFab, AndroidDevice, GooglePlay, GameCenter, Facebook }
}
