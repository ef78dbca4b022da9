// Stand-in for the Prime31 Android plug-ins (Etcetera alerts and notifications, Play Game Services
// sign-in, achievements and snapshots, Facebook analytics). No device: each keeps what it is given, and
// its answers come on a later frame, where a host or test can see and give them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow; this.title = title; this.subtitle = subtitle; this.tickerText = tickerText;
        }
        public long secondsFromNow;
        public string title, subtitle, tickerText;
        public int requestCode;
        public int color;
        public bool vibrate;
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;
        public static event Action alertCancelledEvent;
        internal static void Clicked(string button) => alertButtonClickedEvent?.Invoke(button);
        internal static void Cancelled() => alertCancelledEvent?.Invoke();
        internal static void Clear() { alertButtonClickedEvent = null; alertCancelledEvent = null; }
    }

    public static class EtceteraAndroid
    {
        /// <summary>The alert on screen (title, message, buttons), or null.</summary>
        public static string[] OpenAlert { get; private set; }
        public static readonly List<AndroidNotificationConfiguration> Scheduled = new List<AndroidNotificationConfiguration>();
        public static bool ImmersiveMode { get; private set; }

        public static void showAlert(string title, string message, string positiveButton) => OpenAlert = new[] { title, message, positiveButton };
        public static void showAlert(string title, string message, string positiveButton, string negativeButton) =>
            OpenAlert = new[] { title, message, positiveButton, negativeButton };
        /// <summary>Host or test side: the player presses a button of the open alert.</summary>
        public static void AnswerAlert(string button) { OpenAlert = null; EtceteraAndroidManager.Clicked(button); }
        public static void CancelAlert() { OpenAlert = null; EtceteraAndroidManager.Cancelled(); }

        public static int scheduleNotification(AndroidNotificationConfiguration config) { Scheduled.Add(config); return config.requestCode; }
        public static void cancelNotification(int requestCode) => Scheduled.RemoveAll(n => n.requestCode == requestCode);
        public static void cancelAllNotifications() => Scheduled.Clear();
        public static void enableImmersiveMode(bool shouldEnable) => ImmersiveMode = shouldEnable;
        /// <summary>Host or test side: a fresh device.</summary>
        public static void Reset() { OpenAlert = null; Scheduled.Clear(); ImmersiveMode = false; EtceteraAndroidManager.Clear(); }
    }

    public enum GPGSnapshotConflictPolicy { LAST_KNOWN_GOOD }

    public class GPGSnapshotMetadata
    {
        public string name;
        public string description;
        public double lastModifiedTimestamp;
    }
    public class GPGSnapshot
    {
        public GPGSnapshotMetadata metadata;
        public byte[] snapshotData;
    }
    public class GPGAchievementMetadata
    {
        public string achievementId;
        public int completedSteps;
        public int state;
    }

    public static class GPGManager
    {
        public static event Action saveSnapshotSucceededEvent;
        public static event Action<string> saveSnapshotFailedEvent;
        public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
        public static event Action<string> loadSnapshotFailedEvent;
        internal static void Saved() => saveSnapshotSucceededEvent?.Invoke();
        internal static void Loaded(GPGSnapshot s) => loadSnapshotSucceededEvent?.Invoke(s);
        internal static void LoadFailed(string e) => loadSnapshotFailedEvent?.Invoke(e);
        internal static void Clear() { saveSnapshotSucceededEvent = null; saveSnapshotFailedEvent = null; loadSnapshotSucceededEvent = null; loadSnapshotFailedEvent = null; }
    }

    /// <summary>The player is not signed in until authenticate; the service keeps snapshots and achievements.</summary>
    public static class PlayGameServices
    {
        static bool signedIn;
        static readonly Dictionary<string, GPGSnapshot> snapshots = new Dictionary<string, GPGSnapshot>();
        /// <summary>Steps of each reported achievement; unlocked ones are in Unlocked.</summary>
        public static readonly Dictionary<string, int> Steps = new Dictionary<string, int>();
        public static readonly HashSet<string> Unlocked = new HashSet<string>();
        public static readonly HashSet<string> Revealed = new HashSet<string>();
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public static string Showing { get; private set; }

        public static bool isSignedIn() => signedIn;
        public static void authenticate() => signedIn = true;
        public static void signOut() => signedIn = false;
        public static void showAchievements() => Showing = signedIn ? "achievements" : null;
        public static void showLeaderboards() => Showing = signedIn ? "leaderboards" : null;
        /// <summary>
        /// The latest score always replaces the stored one, even when it is lower, whereas a Play
        /// Games leaderboard keeps the player's best score.
        /// </summary>
        public static void submitScore(string leaderboardId, long score) { if (signedIn) Scores[leaderboardId] = score; }
        public static void unlockAchievement(string achievementId) { if (signedIn) { Unlocked.Add(achievementId); Revealed.Add(achievementId); } }
        /// <summary>
        /// Steps add up without a cap and never unlock the achievement, whereas Play Games unlocks
        /// an incremental achievement once its total steps are reached.
        /// </summary>
        public static void incrementAchievement(string achievementId, int numSteps)
        {
            if (!signedIn) return;
            Steps.TryGetValue(achievementId, out int s);
            Steps[achievementId] = s + numSteps;
            Revealed.Add(achievementId);
        }
        public static void revealAchievement(string achievementId) { if (signedIn) Revealed.Add(achievementId); }
        public static List<GPGAchievementMetadata> getAllAchievementMetadata() =>
            !signedIn ? new List<GPGAchievementMetadata>() :
            Revealed.Select(id => new GPGAchievementMetadata
            {
                achievementId = id,
                completedSteps = Steps.TryGetValue(id, out int s) ? s : 0,
                state = Unlocked.Contains(id) ? 0 : 1
            }).ToList();

        /// <summary>
        /// createIfMissing and the conflict policy are ignored, and the save always succeeds,
        /// whereas Play Games fails to open a missing snapshot when creating it is not allowed.
        /// </summary>
        public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy policy)
        {
            snapshots[snapshotName] = new GPGSnapshot
            {
                metadata = new GPGSnapshotMetadata { name = snapshotName, description = description, lastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                snapshotData = (byte[])data.Clone()
            };
            EngineHost.Later(GPGManager.Saved);
        }
        public static void loadSnapshot(string snapshotName)
        {
            // The stored snapshot object itself is handed to listeners, so a listener that changes
            // its data or metadata changes what the next load returns, unlike the service, which
            // hands out fresh data on each load.
            if (snapshots.TryGetValue(snapshotName, out var s)) EngineHost.Later(() => GPGManager.Loaded(s));
            else EngineHost.Later(() => GPGManager.LoadFailed("No snapshot named " + snapshotName));
        }
        /// <summary>Host or test side: a fresh service.</summary>
        public static void Reset() { signedIn = false; snapshots.Clear(); Steps.Clear(); Unlocked.Clear(); Revealed.Clear(); Scores.Clear(); Showing = null; GPGManager.Clear(); }
    }

    public class P31Error
    {
        public int code;
        public string message;
    }
    public enum FacebookSessionLoginBehavior { SSO_Only }

    public static class FacebookManager
    {
        public static event Action<P31Error> gameDialogFailedEvent;
        public static event Action<Dictionary<string, object>> gameDialogSucceededEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action preLoginSucceededEvent;
        public static event Action sessionOpenedEvent;
        internal static void Clear() { gameDialogFailedEvent = null; gameDialogSucceededEvent = null; loginFailedEvent = null; preLoginSucceededEvent = null; sessionOpenedEvent = null; }
    }

    public static class FacebookAndroid
    {
        /// <summary>Every event logged, with its value and parameters.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Logged = new List<KeyValuePair<string, Dictionary<string, object>>>();
        public static bool Initialized { get; private set; }
        public static FacebookSessionLoginBehavior LoginBehavior { get; private set; }
        public static void init(bool printKeyHash) => Initialized = true;
        public static void setSessionLoginBehavior(FacebookSessionLoginBehavior behavior) => LoginBehavior = behavior;
        public static void logEvent(string eventName, Dictionary<string, object> parameters) =>
            Logged.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, parameters));
        /// <summary>
        /// valueToSum is kept, under the key _valueToSum, only when parameters is null; with
        /// parameters it is dropped, while the Facebook SDK sends the value to sum with the event
        /// either way.
        /// </summary>
        public static void logEvent(string eventName, double valueToSum, Dictionary<string, object> parameters) =>
            Logged.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, parameters ?? new Dictionary<string, object> { ["_valueToSum"] = valueToSum }));
        /// <summary>Host or test side: a fresh SDK.</summary>
        public static void Reset() { Logged.Clear(); Initialized = false; FacebookManager.Clear(); }
    }
}
