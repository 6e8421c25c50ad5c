// Stand-in for VoxelBusters Cross-Platform Native Plugins (game services, the cloud key-value
// store and local notifications), which no registry serves. The local player signs in; reported
// scores and achievement progress are kept; showing a leaderboard or the achievements prints it.
// The cloud store is kept on this machine, is initialised from the app's launch and raises its
// events. Scheduled local notifications are kept until cancelled; scheduling and cancelling print.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace VoxelBusters.NativePlugins
{
    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }
    public enum eCloudDataStoreValueChangeReason { SERVER_CHANGE, INITIAL_SYNC, QUOTA_VIOLATION_CHANGE, NEW_ACCOUNT, NOT_PULLED }

    public class NPBinding
    {
        static NPBinding _instance;
        static GameServices _gameServices;
        static CloudServices _cloudServices;
        static NotificationService _notificationService;
        public static NPBinding Instance => _instance ?? (_instance = new NPBinding());
        public static GameServices GameServices => _gameServices ?? (_gameServices = new GameServices());
        public static CloudServices CloudServices => _cloudServices ?? (_cloudServices = new CloudServices());
        public static NotificationService NotificationService => _notificationService ?? (_notificationService = new NotificationService());
    }

    public class Score { public long Value; }

    public class Achievement
    {
        public string GlobalIdentifier;
        public double PercentageCompleted;
    }

    public class Leaderboard
    {
        public string GlobalIdentifier;
        public int MaxResults;
        public Score LocalUserScore = new Score();
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }
        /// <summary>Stand-in: whether signing in succeeds (the device's player account).</summary>
        public static bool signInSucceeds = true;

        public void Authenticate(Action<bool, string> onCompletion)
        {
            IsAuthenticated = signInSucceeds;
            onCompletion(IsAuthenticated, IsAuthenticated ? null : "The player did not sign in.");
        }
    }

    public class GameServices
    {
        public LocalUser LocalUser { get; } = new LocalUser();
        /// <summary>Stand-in: the best score reported to each leaderboard.</summary>
        public Dictionary<string, long> scores = new Dictionary<string, long>();
        /// <summary>Stand-in: the progress reported for each achievement.</summary>
        public Dictionary<string, double> achievements = new Dictionary<string, double>();

        public void LoadAchievements(Action<Achievement[], string> onCompletion)
        {
            onCompletion(achievements.Select(a => new Achievement { GlobalIdentifier = a.Key, PercentageCompleted = a.Value }).ToArray(), null);
        }

        public Leaderboard CreateLeaderboardWithID(string leaderboardID)
        {
            var board = new Leaderboard { GlobalIdentifier = leaderboardID };
            if (scores.TryGetValue(leaderboardID, out var s)) board.LocalUserScore.Value = s;
            return board;
        }

        public void ReportScoreWithID(string leaderboardID, long score, Action<bool, string> onCompletion)
        {
            if (!LocalUser.IsAuthenticated) { onCompletion(false, "Not signed in."); return; }
            if (!scores.ContainsKey(leaderboardID) || scores[leaderboardID] < score) scores[leaderboardID] = score;
            onCompletion(true, null);
        }

        public void ReportProgressWithID(string achievementID, double percentageCompleted, Action<bool, string> onCompletion)
        {
            if (!LocalUser.IsAuthenticated) { onCompletion(false, "Not signed in."); return; }
            achievements[achievementID] = percentageCompleted;
            onCompletion(true, null);
        }

        public void ShowLeaderboardUIWithID(string leaderboardID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            Engine.Print("Leaderboard " + leaderboardID + " (" + timeScope + "): " + (scores.TryGetValue(leaderboardID, out var s) ? s.ToString() : "no score"));
            onCompletion(null);
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            Engine.Print("Achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
            onCompletion(null);
        }
    }

    public class CloudServices
    {
        public static event Action<bool> KeyValueStoreDidInitialiseEvent;
        public static event Action<bool> KeyValueStoreDidSynchroniseEvent;
        public static event Action<eCloudDataStoreValueChangeReason, string[]> KeyValueStoreDidChangeExternallyEvent;
        /// <summary>Stand-in: the values kept in the cloud.</summary>
        public Dictionary<string, string> store = new Dictionary<string, string>();

        /// <summary>The plug-in initialises the store by itself when the app launches.</summary>
        public bool IsInitialised() => true;

        /// <summary>Starts using the store; it is ready at once and says so.</summary>
        public void Initialise()
        {
            KeyValueStoreDidInitialiseEvent?.Invoke(true);
        }

        public void Synchronise() { KeyValueStoreDidSynchroniseEvent?.Invoke(true); }
        public string GetString(string key) => store.TryGetValue(key, out var v) ? v : null;
        public void SetString(string key, string value) { store[key] = value; }
        public void RemoveKey(string key) { store.Remove(key); }

        /// <summary>Stand-in: another device changed these keys in the cloud.</summary>
        public void ChangeExternally(eCloudDataStoreValueChangeReason reason, Dictionary<string, string> values)
        {
            foreach (var kv in values) store[kv.Key] = kv.Value;
            KeyValueStoreDidChangeExternallyEvent?.Invoke(reason, values.Keys.ToArray());
        }
    }

    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public class CrossPlatformNotification
    {
        public string AlertBody;
        public DateTime FireDate;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;

        public class iOSSpecificProperties { public int BadgeCount; }
        public class AndroidSpecificProperties { public string ContentTitle; }
    }

    public class NotificationService
    {
        /// <summary>Stand-in: the kinds of notification the player allowed (all that were asked).</summary>
        public NotificationType allowedTypes;
        /// <summary>Stand-in: the local notifications waiting to fire.</summary>
        public List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();

        public void RegisterNotificationTypes(NotificationType types) { allowedTypes = types; }

        public void ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            scheduled.Add(notification);
            Engine.Print("Notification scheduled: " + notification.AndroidProperties?.ContentTitle + ": " + notification.AlertBody + " (fires " + notification.FireDate.ToString("yyyy-MM-dd HH:mm") + ")");
        }

        public void CancelAllLocalNotifications()
        {
            if (scheduled.Count > 0)
                Engine.Print("Notifications cancelled: " + scheduled.Count);
            scheduled.Clear();
        }
    }
}

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string s) => s ?? "null";
    }
}
