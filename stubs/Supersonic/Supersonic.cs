// Stand-in for the Supersonic (IronSource) ad network SDK: no ads are shown. Init makes a rewarded video
// available; a shown video or interstitial plays through at once (only a test's SkipNextVideo closes a
// video unrewarded), and every answer arrives on a later frame through SupersonicEvents, never inside
// the call that asked for it.
using System;
using UnityEngine;

namespace Supersonic
{
    public static class Agent
    {
        static bool interstitialReady, videoAvailable, skipNext;
        public static int VideosShown { get; private set; }
        public static int InterstitialsShown { get; private set; }
        public static bool Paused { get; private set; }

        public static void start() { }
        /// <summary>
        /// Returns a fixed string, where the SDK returns the device's advertising ID.
        /// </summary>
        public static string getAdvertiserId() => "stand-in-advertiser";
        public static void onPause() => Paused = true;
        public static void onResume() => Paused = false;
        public static void initInterstitial(string appKey, string userId) => EngineHost.Later(SupersonicEvents.InterstitialInit);
        public static void initRewardedVideo(string appKey, string userId) => EngineHost.Later(() =>
        {
            SupersonicEvents.VideoInit();
            videoAvailable = true;
            SupersonicEvents.VideoAvailable(true);
        });
        public static bool isInterstitialReady() => interstitialReady;
        public static void loadInterstitial() => EngineHost.Later(() => { interstitialReady = true; SupersonicEvents.InterstitialReady(); });
        public static void showInterstitial()
        {
            if (!interstitialReady) { EngineHost.Later(() => SupersonicEvents.InterstitialShowFailed(new SupersonicError(509, "No ads to show"))); return; }
            interstitialReady = false;
            InterstitialsShown++;
            EngineHost.Later(SupersonicEvents.InterstitialShown);
        }
        public static bool isRewardedVideoAvailable() => videoAvailable;
        public static void showRewardedVideo()
        {
            if (!videoAvailable) return;
            VideosShown++;
            bool rewarded = !skipNext;
            skipNext = false;
            EngineHost.Later(() => SupersonicEvents.VideoPlayed(rewarded));
        }
        /// <summary>Test side only: the player closes the next video before its reward.</summary>
        public static void SkipNextVideo() => skipNext = true;
        /// <summary>Host or test side: a fresh SDK.</summary>
        public static void Reset() { interstitialReady = videoAvailable = skipNext = false; VideosShown = InterstitialsShown = 0; Paused = false; SupersonicEvents.Clear(); }
    }
}

public class SupersonicError
{
    readonly int code;
    readonly string description;
    public SupersonicError(int code, string description) { this.code = code; this.description = description; }
    public int getCode() => code;
    public string getDescription() => description;
    public override string ToString() => code + " : " + description;
}

/// <summary>
/// Reports only a fixed name through ToString and carries no reward name or amount, both of which
/// the SDK's placement also gives.
/// </summary>
public class SupersonicPlacement
{
    public override string ToString() => "DefaultRewardedVideo";
}

public static class SupersonicEvents
{
    public static event Action onInterstitialInitSuccessEvent;
    public static event Action<SupersonicError> onInterstitialInitFailedEvent;
    public static event Action onInterstitialReadyEvent;
    public static event Action<SupersonicError> onInterstitialLoadFailedEvent;
    public static event Action onInterstitialShowSuccessEvent;
    public static event Action<SupersonicError> onInterstitialShowFailedEvent;
    public static event Action onInterstitialClickEvent;
    public static event Action onInterstitialOpenEvent;
    public static event Action onInterstitialCloseEvent;
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;

    internal static void Clear()
    {
        foreach (var f in typeof(SupersonicEvents).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
    }
    internal static void InterstitialInit() => onInterstitialInitSuccessEvent?.Invoke();
    internal static void InterstitialReady() => onInterstitialReadyEvent?.Invoke();
    internal static void InterstitialShowFailed(SupersonicError e) => onInterstitialShowFailedEvent?.Invoke(e);
    internal static void InterstitialShown()
    {
        onInterstitialOpenEvent?.Invoke();
        onInterstitialShowSuccessEvent?.Invoke();
        onInterstitialCloseEvent?.Invoke();
    }
    internal static void VideoInit() => onRewardedVideoInitSuccessEvent?.Invoke();
    internal static void VideoAvailable(bool available) => onVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void VideoPlayed(bool rewarded)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onVideoStartEvent?.Invoke();
        onVideoEndEvent?.Invoke();
        // Here the reward always comes before the close, while the SDK may deliver the reward
        // event after the close event.
        if (rewarded) onRewardedVideoAdRewardedEvent?.Invoke(new SupersonicPlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}
