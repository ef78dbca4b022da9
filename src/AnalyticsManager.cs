/// <summary>
/// Members take implicit values from zero in declaration order, so inserting or reordering shifts
/// every later value stored or sent by number.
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

/// <summary>
/// MAX is a count sentinel after the last real metric; new metrics belong before it so it stays
/// equal to the number of metrics.
/// </summary>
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

/// <summary>
/// Test is value zero, so a default-initialized eAnalytics field selects it.
/// </summary>
public enum eAnalytics
{
	Test,
	GoogleAnalytics,
	Flurry,
	Playnomics,
	Facebook,
};
