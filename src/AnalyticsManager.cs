/// <summary>
/// Declares the event, user-property, page-view and provider names used for analytics, plus
/// AnalyticsManager, which forwards each tracked event to every adapter in a dictionary keyed by
/// provider. The manager keeps no state besides that dictionary and does no filtering, so what
/// happens to an event depends only on the adapters.
/// </summary>
public enum eEvent
{
    FirstTimeStarted,
    SessionPlayTime,
    FocusBack,
    SinceLastPlayed,
    LastStartedSince,
    SessionOnOneDay,
    SessionTotalTimeOnOneDay,
    Dustoff1Pressed,
    TutorialFailed,
    TutorialSuccess,
    MissionFailed,
    MissionSuccess,
    MissionFailedRepeat,
    MissionSuccessfullyRepeated,
    ShopVisitedFirstTime,
    ShopVisited,
    ItemPurchase,
    UserPurchasedItems,
    FuelBoughtForCoins,
    FinishedInitialGame,
    VideoAdSeen,
    VideoAdAmmo,
    VideoAdHealth,
    VideoAdCheckpoint,
    VideoAdFuel,
    MissionStarted,
    SessionStartedEvent,
};

public enum UserAnalyticsNames
{
    firststartedDate,
    deviceModel ,
    operatingSystem ,
    systemLanguage ,
    SessionStarted , 
    InActiveTime , 
    SessionsOneDay , 
    TotalSessionNumber ,
    MissionPlayTime , 
    TotalMissionsPlayed ,
    FinishedGame ,
    TimesDustoff1Pressed ,
    AfterHowManySession ,
    AfterHowManyMission ,
    ShopVisitedTimes ,
    SessionsSinceLastVisit ,
    MissionsSinceLastVisit ,
    TotalPurchase ,
    BoughtCoinPack1 , 
    BoughtCoinPack2 ,
    BoughtCoinPack3 ,
    BoughtCoinPack4 ,
    SessionsSinceLastPurchase ,
    MissionsSinceLastPurchase ,
    TotalFuelPurchase , 
    SessionsSinceFuelBought , 
    MissionsSinceFuelBought , 
    VideoAdAmmo , 
    VideoAdHealth , 
    VideoAdCheckpoint , 
    VideoAdFuel , 
    MAX
};

/*=====  Enum khai báo ========*/

public enum ePageView
{
	test_pageview1,

};

public enum eAnalytics
{
	Test,
	GoogleAnalytics,
	Flurry,
	Playnomics,
	Facebook,
};

/// <summary>
/// Hands each event to every analytics adapter at once; callers reuse their dictionary right after.
/// </summary>
public class AnalyticsManager
{
    /// <summary>
    /// This is held by reference, not copied, so adding or removing entries in the caller's
    /// dictionary later changes which adapters receive events.
    /// </summary>
    System.Collections.Generic.Dictionary<eAnalytics, IAnalyticsAdapter> adapters;

    /// <summary>
    /// A null dictionary is accepted here and only fails at the first TrackEvent call.
    /// </summary>
    public AnalyticsManager(System.Collections.Generic.Dictionary<eAnalytics, IAnalyticsAdapter> adapters)
    {
        this.adapters = adapters;
    }

    public void TrackEvent(eEvent e, System.Collections.Generic.Dictionary<string, string> par, bool timed)
    {
        // Dictionary value order is unspecified, and the same par instance goes to every adapter,
        // so changes one adapter makes to it are seen by the next.
        foreach (IAnalyticsAdapter adapter in adapters.Values)
            adapter.TrackEvent(e, par, timed);
    }

    public void TrackEvent(eEvent e, double value)
    {
        foreach (IAnalyticsAdapter adapter in adapters.Values)
            adapter.TrackEvent(e, value);
    }
}
