/// <summary>
/// Names quality tiers, leaderboards, achievements, saved-preference keys, merge rules and layer
/// kinds. eQuality and ePlayerPrefsValueNames end with a max member after their real entries.
/// </summary>
public enum eQuality
{
    low,
    mid,
    high,
    max
};

public enum eLeaderboard
{

    /// <summary>
    /// mission1 through mission30 take values 0 to 29, so mission N has value N - 1.
    /// </summary>
    mission1 ,
    mission2 ,
    mission3 ,
    mission4 ,
    mission5 ,
    mission6 ,
    mission7,
    mission8 ,
    mission9 ,
    mission10 ,
    mission11 ,
    mission12 ,
    mission13 ,
    mission14 ,
    mission15 ,
    mission16 ,
    mission17 ,
    mission18 ,
    mission19 ,
    mission20 ,
    mission21 ,
    mission22 ,
    mission23 ,
    mission24 ,
    mission25 ,
    mission26 ,
    mission27 ,
    mission28 ,
    mission29 ,
    mission30

};


public enum eAchievement
{
    WatchCredits = 0,
    LandOnEveryCheckpoint = 1,
    CompleteMissionWithNoAmmo = 2,
    DestroyHeliInTutorial = 3,
    GetAllWeapons = 4,
    CompleteAttackWithCargo = 5,
    BuyAllHelis = 6,
    FindStargate = 7,
    FindFerrisWheel = 8,
    CompleteLastMissionWithoutRespawn = 9,

    Bunda = 10,
    FindRubiksCube = 11,
    FindSwords = 12,
    Desrtoy50OfEveryEnemy = 13,
    Transport200Soldiers = 14,
    CompleteTutorial = 15,

    /// <summary>
    /// Star achievements continue at 16, one for each 10 stars from 10 to 90.
    /// </summary>
    stars10 = 16,
    stars20 = 17,
    stars30 = 18,
    stars40 = 19,
    stars50 = 20,
    stars60 = 21,
    stars70 = 22,
    stars80 = 23,
    stars90 = 24
};

internal enum ePlayerPrefsValueNames
{
    TUTORIAL_ASKED = 0,
    SocialLoggedIn,
    FirstLaunchGPS,
    QUALITY_AUTODETECTED,
    S_A_D,
    /// <summary>
    /// Values keep counting across this line, so HeliIndex is 5 and TUTORIAL_PLAYED is 8.
    /// </summary>
    HeliIndex , HeliWeapon , hr_slogenindex, TUTORIAL_PLAYED, 
    hr_saved_soldiers , 
    hr_pickedup_soldiers_wl ,
    hr_user_get_congrat_poup , 
    max
};

public enum eMergeType
{
    Replace , 
    HigherIsBetter , 
    LowerIsBetter
};

public enum eLayerType
{
    Menu,
    Game
}
