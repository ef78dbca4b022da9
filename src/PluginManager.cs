/*
 * A Unity object that keeps itself alive across scenes and, in its first Awake, builds the static
 * social, purchase, cloud save, ad and analytics managers, each from a single adapter. It also
 * exposes product, achievement and leaderboard id tables as statics. After building the managers
 * it raises a connection event for the current reachability and starts a coroutine that polls
 * reachability every 1.5 seconds, raising OnConnectionOpened or OnConnectionClosed only when the
 * value changes. Start then invokes the static Init hook. A duplicate instance destroys its
 * GameObject in Awake before touching any shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager : MonoBehaviour
{
    #region Event
    /// <summary>
    /// Raised from OnConnection, once in Awake for the starting state and then on each change. Any
    /// reachability other than NotReachable, carrier or local area network, counts as opened.
    /// </summary>
    public static System.Action OnConnectionOpened, OnConnectionClosed;
    #endregion



    #region Plugin variable

    public static SocialManager social;
    public static CloudSave cloudSave;
    public static IAPManager iap;
    public static AdManager ads;
    public static AnalyticsManager analytics;

    #endregion


    #region Id & key

    /// <summary>
    /// Maps each eIAP value to its store product id. IAPs below holds the same nine ids in a
    /// different order, so adding a product means editing both tables.
    /// </summary>
    public static Dictionary<eIAP, string> IAP_Ids = new Dictionary<eIAP, string>
    {
        {eIAP.CoinPack1, "com.zalderex.coinpack1"},
        {eIAP.CoinPack2, "com.zalderex.coinpack2"},
        {eIAP.CoinPack3, "com.zalderex.coinpack3"},
        {eIAP.CoinPack4, "com.zalderex.coinpack4"},
        {eIAP.Checkpoint, "com.zalderex.dustoff2.checkpoints"},
        {eIAP.Hind, "com.zalderex.dustoff2.hind"},
        {eIAP.Fuel, "com.zalderex.dustoff2.fuel"},
        {eIAP.CheckpoinSave, "com.zalderex.dustoff2.freesaves"},
        {eIAP.HindFullCPFuel, "com.zalderex.dustoff2.hindfullservicefuel"},
    };

    public static Dictionary<string, string> Ad_Ids = new Dictionary<string, string>
    {
    };

    #endregion

    #region Instance

    public static PluginManager Instance = null;

    void Awake()
    {
        // A later copy, such as one brought in by reloading a scene, destroys its whole GameObject
        // and returns, so the managers and the polling coroutine are set up only once.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this);
        // Passing the GameObject keeps the object, its children and this component alive across
        // scene loads.
        DontDestroyOnLoad(this.gameObject);
        Instance = this;

        Logger.Log("Figyelni: android resz1");

        Dictionary<eSocialAdapter, ISocialAdapter> SocialAdapterList = new Dictionary<eSocialAdapter, ISocialAdapter>
        {
            {eSocialAdapter.GooglePlayServices, new SocialAdapterPlayServices()},
        };
        social = new SocialManager(SocialAdapterList);
        // The default key is the only one registered in the dictionary above, so it must match
        // that entry.
        social.SetDefaultAdapter(eSocialAdapter.GooglePlayServices);

        //iap
        iap = new IAPManager(new IAPAdapterGP());

        cloudSave = new GooglePlayCloudSave();

        Dictionary<eAdNetwork, IADAdapter> AdAdapterList = new Dictionary<eAdNetwork, IADAdapter>
        {
            {eAdNetwork.SuperSonic, new AdAdapterIronSource()},
        };
        ads  = new AdManager(AdAdapterList);

        Dictionary<eAnalytics, IAnalyticsAdapter> AnalyticsAdapter = new Dictionary<eAnalytics, IAnalyticsAdapter>
        {
            {eAnalytics.Facebook, new AnalyticsAdapterFacebook()},
        };
        analytics = new AnalyticsManager(AnalyticsAdapter);

        Logger.Log("Figyelni: android resz2");

        StopAllCoroutines();

        // Seeding the cached value before the first OnConnection makes that event reflect the
        // current state. It also keeps the poller from raising a second event for the same state.
        lastReachability = Application.internetReachability;

        OnConnection();
        StartCoroutine(CheckConnection());

        // Cloud save initialises last, after the first connection event has already been raised.
        if (cloudSave != null)
            cloudSave.Initialize();
    }

    private IEnumerator Detection()
    {
        ControlManager.DetectController();
        float _time = 2;
        while (_time > 0)
        {
            _time -= Time.unscaledDeltaTime;
            yield return null;
        }
        StartCoroutine(Detection());
    }
    public static Action Init;

    void Start()
    {
        // Subscribers must assign Init before this Start runs, or the hook is skipped.
        if (Init != null) Init();
    }

    IEnumerator ImmersiveMode()
    {
        Prime31.EtceteraAndroid.enableImmersiveMode(true);

        yield return new WaitForSeconds(2);
    }
    #endregion


    public void RateAsk(bool now = false)
    {
    }

    #region CheckConnection

    private NetworkReachability lastReachability;
    public bool ForceCheckConnection;

    /// <summary>
    /// Runs until the component stops its coroutines or is destroyed. Example: reachability goes
    /// from local area network to NotReachable, and within about 1.5 seconds OnConnectionClosed
    /// fires. A change that reverts within one interval is never seen.
    /// </summary>
    private IEnumerator CheckConnection()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.5f);
            if (lastReachability != Application.internetReachability)
            {
                lastReachability = Application.internetReachability;
                OnConnection();
            }
        }
    }

    /// <summary>
    /// Reads the cached lastReachability rather than the live value, so callers must update the
    /// cache first.
    /// </summary>
    void OnConnection()
    {
        if(lastReachability != NetworkReachability.NotReachable)
        {
            if (OnConnectionOpened != null)
                OnConnectionOpened();
        }else
        {
            if (OnConnectionClosed != null)
                OnConnectionClosed();
        }
    }
    #endregion

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    void OnApplicationPause(bool isPaused)
    {
    }

    #region IAP helpers

    #region Purchases

    public static string[] IAPs = new string[]{
        "com.zalderex.coinpack1",
        "com.zalderex.coinpack2",
        "com.zalderex.coinpack3",
        "com.zalderex.coinpack4",
        "com.zalderex.dustoff2.checkpoints",
        "com.zalderex.dustoff2.freesaves",
        "com.zalderex.dustoff2.fuel",
        "com.zalderex.dustoff2.hind",
        "com.zalderex.dustoff2.hindfullservicefuel",
    };

    #endregion

    #endregion

    #region Achievements helpers

    /// <summary>
    /// The entries carry no keys, so only their order in the array tells them apart.
    /// </summary>
    public static string[] Achievements = new string[]{
        "CgkIyP3C0NoKEAIQAQ",
        "CgkIyP3C0NoKEAIQAg",
        "CgkIyP3C0NoKEAIQAw",
        "CgkIyP3C0NoKEAIQBA",
        "CgkIyP3C0NoKEAIQBQ",
        "CgkIyP3C0NoKEAIQBg",
        "CgkIyP3C0NoKEAIQBw",
        "CgkIyP3C0NoKEAIQCA",
        "CgkIyP3C0NoKEAIQCQ",
        "CgkIyP3C0NoKEAIQCg",
        "CgkIyP3C0NoKEAIQCw",
        "CgkIyP3C0NoKEAIQDA",
        "CgkIyP3C0NoKEAIQDQ",
        "CgkIyP3C0NoKEAIQDg",
        "CgkIyP3C0NoKEAIQDw",
        "CgkIyP3C0NoKEAIQEA",
        "CgkIyP3C0NoKEAIQEQ",
        "CgkIyP3C0NoKEAIQEg",
        "CgkIyP3C0NoKEAIQEw",
        "CgkIyP3C0NoKEAIQFA",
        "CgkIyP3C0NoKEAIQFQ",
        "CgkIyP3C0NoKEAIQFg",
        "CgkIyP3C0NoKEAIQFw",
        "CgkIyP3C0NoKEAIQGA",
        "CgkIyP3C0NoKEAIQGQ",
    };

    #endregion

    /// <summary>
    /// Like Achievements, these ids are identified only by their position.
    /// </summary>
    public static string[] Leaderboards = new string[]{
        "CgkIyP3C0NoKEAIQGg",
        "CgkIyP3C0NoKEAIQGw",
        "CgkIyP3C0NoKEAIQHA",
        "CgkIyP3C0NoKEAIQHQ",
        "CgkIyP3C0NoKEAIQHg",
        "CgkIyP3C0NoKEAIQHw",
        "CgkIyP3C0NoKEAIQIA",
        "CgkIyP3C0NoKEAIQIQ",
        "CgkIyP3C0NoKEAIQIg",
        "CgkIyP3C0NoKEAIQIw",
        "CgkIyP3C0NoKEAIQJA",
        "CgkIyP3C0NoKEAIQJQ",
        "CgkIyP3C0NoKEAIQJg",
        "CgkIyP3C0NoKEAIQJw",
        "CgkIyP3C0NoKEAIQKA",
        "CgkIyP3C0NoKEAIQKQ",
        "CgkIyP3C0NoKEAIQKg",
        "CgkIyP3C0NoKEAIQKw",
        "CgkIyP3C0NoKEAIQLA",
        "CgkIyP3C0NoKEAIQLQ",
        "CgkIyP3C0NoKEAIQLg",
        "CgkIyP3C0NoKEAIQLw",
        "CgkIyP3C0NoKEAIQMA",
        "CgkIyP3C0NoKEAIQMQ",
        "CgkIyP3C0NoKEAIQMg",
        "CgkIyP3C0NoKEAIQMw",
        "CgkIyP3C0NoKEAIQNA",
        "CgkIyP3C0NoKEAIQNQ",
        "CgkIyP3C0NoKEAIQNg",
        "CgkIyP3C0NoKEAIQNw",
    };

    #region Flurry helpers
    public static string FlurryApiKey = "YOUR_FLURRY_API_KEY";
    #endregion

    #region Android specific
    public static string ANDROID_PublicKey = "YOUR_ANDROID_PUBLIC_KEY";
    #endregion

    public static string AdMob_Intersitial_AdUnit = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
    public static string AdMob_RewardedVide_AdUnit = "YOUR_ADMOB_REWARDED_VIDEO_AD_UNIT_ID";
}
