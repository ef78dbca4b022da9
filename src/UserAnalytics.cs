/*
 * Tracks player behaviour (sessions, missions, video ads, shop visits and purchases) in static
 * counters, reports each change as an event through PluginManager.analytics, and keeps the
 * counters in PlayerPrefs. One instance survives scene loads. Its Update waits for a
 * "GameSettings" object, sizes the per-mission lists from GameSettings.Missions, then loads the
 * saved state and starts a session. Public event methods change the counters, fill the shared temp
 * dictionary and call ReportEvent. RefreshUserAnalytics then copies the counters into the
 * userAnalytics string list and writes everything to PlayerPrefs under one key. Unity's focus,
 * pause and quit callbacks time sessions from DateTime ticks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Security.Cryptography;




/// <summary>
/// All state is static, so event methods can be called without a reference to the instance, but
/// they index lists that are only built once Update has run InitAnalytics.
/// </summary>
public class UserAnalytics : MonoBehaviour {

    //--------------USER ANALYTICS----------------
    public static UserAnalytics Instance = null;

   
    /// <summary>
    /// Ticks when the app was last paused; FocusBackOnGame subtracts it from the next focus gain to
    /// get the time away.
    /// </summary>
    private static long focusoff;
   

    /// <summary>
    /// Ticks of the very first launch, set only by CheckFirstTimeRun.
    /// </summary>
    private static long firststartedDate = 0;
    private static string deviceModel = string.Empty;
    private static string operatingSystem = string.Empty;
    private static string systemLanguage = string.Empty;
    /// <summary>
    /// Ticks of the current session start, kept in userAnalytics so the next launch can tell
    /// whether it falls on the same calendar day.
    /// </summary>
    private static long SessionStarted = 0;
    /// <summary>
    /// Ticks of the last quit or pause, stored under its own PlayerPrefs key rather than in
    /// userAnalytics.
    /// </summary>
    private static long SessionQuitDate = 0;
    private static long InActiveTime = 0;
    /// <summary>
    /// Number of sessions started on the calendar day of SessionStarted; reported and reset when a
    /// later day begins.
    /// </summary>
    private static int SessionsOneDay = 0;
    /// <summary>
    /// Ticks of play summed for the current day, stored under its own PlayerPrefs key and reset
    /// after it is reported.
    /// </summary>
    private static long TotalSessionTimeOneDay = 0;
    private static int TotalSessionNumber = 0;
    /// <summary>
    /// Ticks spent in missions across all levels, summed from every success and failure.
    /// </summary>
    public static long MissionPlayTime = 0;
    private static int TotalMissionsPlayed = 0;
    private static int FinishedGame = 0;
    /// <summary>
    /// Number of Dustoff1 presses; the two fields below hold the session and mission totals at the
    /// last press, so subtracting them gives the counts since that press.
    /// </summary>
    private static int TimesDustoff1Pressed = 0;
    private static int AfterHowManySession = 0;
    private static int AfterHowManyMission = 0;
    /// <summary>
    /// Shop visit count; the two fields below are snapshots of the session and mission totals at
    /// the last visit, not differences.
    /// </summary>
    private static int ShopVisitedTimes = 0;
    private static int SessionsSinceLastVisit = 0;
    private static int MissionsSinceLastVisit = 0;
    private static int TotalPurchase = 0;
    private static int BoughtCoinPack1 = 0;
    private static int BoughtCoinPack2 = 0;
    private static int BoughtCoinPack3 = 0;
    private static int BoughtCoinPack4 = 0;
    /// <summary>
    /// Snapshots of the session and mission totals at the last in-app purchase, used to report
    /// counts since that purchase.
    /// </summary>
    private static int SessionsSinceLastPurchase = 0;
    private static int MissionsSinceLastPurchase = 0;
    /// <summary>
    /// Fuel bought with coins, with its own pair of snapshot fields below, kept apart from the
    /// in-app purchase snapshots.
    /// </summary>
    private static int TotalFuelPurchase = 0;
    private static int SessionsSinceFuelBought = 0;
    private static int MissionsSinceFuelBought = 0;

    private static bool playedtoday = false;

    /// <summary>
    /// Shared payload for events. Every method clears it before filling it, so a payload carries
    /// only that event's keys.
    /// </summary>
    private static Dictionary<string, string> temp = new Dictionary<string, string>();

    /// <summary>
    /// Level index whose first success marks the game as finished.
    /// </summary>
    private static int initialnumberofmissions = CGame.LEVELCOUNT;
    /// <summary>
    /// Length of every per-mission list. Update replaces it with GameSettings.Missions.Count + 1
    /// before any list is built.
    /// </summary>
    private static int numberofmissions = 32;

    //Mission Dependent Analytics
    private static List<int> missionplayedtimes = new List<int>();          //Total played times for each missions
    /// <summary>
    /// Per-mission lists are indexed by (int)level. This one holds elapsed ticks summed over all
    /// attempts, not minutes.
    /// </summary>
    private static List<long> missionplayminute = new List<long>();         //Total played time for each missions
    private static List<bool> missionsuccess = new List<bool>();            //Has success, first time only
    /// <summary>
    /// Each entry packs four view counters (ammo, health, checkpoint, fuel) into one long; see
    /// MissionVideoAds and GetMissionVideoAds.
    /// </summary>
    private static List<long> missionvideoads = new List<long>();
    /// <summary>
    /// Ticks at the last MissionPlayCounter call; success and failure measure the attempt from
    /// here.
    /// </summary>
    private static long missionstarttime = 0;


    //Collecting sum at start with load method and save data at the end
    private static List<string> userAnalytics = new List<string>();

    /// <summary>
    /// Makes the setup in Update run once per app run.
    /// </summary>
    private static bool initiated = false;
    /// <summary>
    /// The first focus gain after launch has no pause before it, so FocusBackOnGame must not
    /// measure a gap for it.
    /// </summary>
    private static bool juststarted = true;
    /// <summary>
    /// Ticks of the last focus gain; after a day's first quit, GameQuitEvent measures play from
    /// this point.
    /// </summary>
    private static long focuson = 0;

    /// <summary>
    /// A second copy created by a later scene load destroys itself, so the static state is driven
    /// by one set of Unity callbacks.
    /// </summary>
    void Awake()
    {
        //Check if instance already exists
        if (Instance == null)
        {
            //if not, set instance to this
            Instance = this;

            //Sets this to not be destroyed when reloading scene
            DontDestroyOnLoad(gameObject);
        }
        //If instance already exists:
        else
        {
            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of this class.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs every frame, but the setup branch only fires on the first frame where a "GameSettings"
    /// object exists.
    /// </summary>
    void Update()
    {
        //---------------USER ANALYTICS------------------
        if (!initiated && GameObject.Find("GameSettings"))
        {
            // The lists get one slot more than there are missions. For example, 31 missions give
            // 32 slots, indices 0 to 31.
            numberofmissions = GameSettings.Missions.Count;

            numberofmissions++;


            // Must come after numberofmissions is set, because loading sizes the per-mission lists
            // from it.
            InitAnalytics();
            initiated = true;
        }

        // Checked every frame; InitAllAchis runs whenever the achievement list is empty.
        if (SocialAdapterPlayServices.allachis.Count == 0 || SocialAdapterPlayServices.allachis == null)
        {
            SocialAdapterPlayServices.InitAllAchis(); 
        }

    }

    /// <summary>
    /// The order matters. Saved data must be loaded before FindValue reads it, and SessionQuitDate
    /// must be read before GameStartEvent uses it.
    /// </summary>
    private static void InitAnalytics()
    {
        // Rebuilds userAnalytics and the per-mission lists from PlayerPrefs, falling back to
        // defaults where nothing was saved.
        LoadAnalytics();

        // SessionStarted still holds the previous launch's start here, which GameStartEvent
        // compares with today.
        SessionStarted = FindValue((int)UserAnalyticsNames.SessionStarted);
        SessionsOneDay = Convert.ToInt32(FindValue((int)UserAnalyticsNames.SessionsOneDay));
        TotalSessionNumber = Convert.ToInt32(FindValue((int)UserAnalyticsNames.TotalSessionNumber));
        MissionPlayTime = FindValue((int)UserAnalyticsNames.MissionPlayTime);
        TotalMissionsPlayed = Convert.ToInt32(FindValue((int)UserAnalyticsNames.TotalMissionsPlayed));
        FinishedGame = Convert.ToInt32(FindValue((int)UserAnalyticsNames.FinishedGame));
        TimesDustoff1Pressed = Convert.ToInt32(FindValue((int)UserAnalyticsNames.TimesDustoff1Pressed));
        AfterHowManySession = Convert.ToInt32(FindValue((int)UserAnalyticsNames.AfterHowManySession));
        AfterHowManyMission = Convert.ToInt32(FindValue((int)UserAnalyticsNames.AfterHowManyMission));
        ShopVisitedTimes = Convert.ToInt32(FindValue((int)UserAnalyticsNames.ShopVisitedTimes));
        SessionsSinceLastVisit = Convert.ToInt32(FindValue((int)UserAnalyticsNames.SessionsSinceLastVisit));
        MissionsSinceLastVisit = Convert.ToInt32(FindValue((int)UserAnalyticsNames.MissionsSinceLastVisit));
        TotalPurchase = Convert.ToInt32(FindValue((int)UserAnalyticsNames.TotalPurchase));
        BoughtCoinPack1 = Convert.ToInt32(FindValue((int)UserAnalyticsNames.BoughtCoinPack1));
        BoughtCoinPack2 = Convert.ToInt32(FindValue((int)UserAnalyticsNames.BoughtCoinPack2));
        BoughtCoinPack3 = Convert.ToInt32(FindValue((int)UserAnalyticsNames.BoughtCoinPack3));
        BoughtCoinPack4 = Convert.ToInt32(FindValue((int)UserAnalyticsNames.BoughtCoinPack4));
        SessionsSinceLastPurchase = Convert.ToInt32(FindValue((int)UserAnalyticsNames.SessionsSinceLastPurchase));
        MissionsSinceLastPurchase = Convert.ToInt32(FindValue((int)UserAnalyticsNames.MissionsSinceLastPurchase));
        TotalFuelPurchase = Convert.ToInt32(FindValue((int)UserAnalyticsNames.TotalFuelPurchase));
        SessionsSinceFuelBought = Convert.ToInt32(FindValue((int)UserAnalyticsNames.SessionsSinceFuelBought));
        MissionsSinceFuelBought = Convert.ToInt32(FindValue((int)UserAnalyticsNames.MissionsSinceFuelBought));



        //FirstTimeRun
        if (PlayerPrefs.GetInt("FirstTimeRun", 0) == 0)
        {
            // Runs only while the FirstTimeRun flag is 0. It calls RefreshUserAnalytics, which
            // writes back the counters just loaded.
            CheckFirstTimeRun();
        }

        // long.Parse of the stored tick string; a missing key gives "0".
        SessionQuitDate = long.Parse(PlayerPrefs.GetString("SessionQuitDate", "0"));
        TotalSessionTimeOneDay = long.Parse(PlayerPrefs.GetString("TotalSessionTimeOneDay", "0"));


        // Counts this launch as a session and overwrites SessionStarted with the current time.
        GameStartEvent();



    }

    /// <summary>
    /// n is a UserAnalyticsNames index. An empty slot, as on a fresh install, reads as 0; any other
    /// text goes through Convert.ToInt64.
    /// </summary>
    private static long FindValue(int n)
    {
         return (string.IsNullOrEmpty(userAnalytics[n])) ? 0 : Convert.ToInt64(userAnalytics[n]);
    }

    /// <summary>
    /// Records the first-run date and device details in their userAnalytics slots and reports them
    /// once.
    /// </summary>
    private static void CheckFirstTimeRun()
    {
        // This local hides the static field of the same name, so the static is set through the
        // class name.
        DateTime firststartedDate = DateTime.Now;

        UserAnalytics.firststartedDate = firststartedDate.Ticks;

        deviceModel = SystemInfo.deviceModel;
        operatingSystem = SystemInfo.operatingSystem;
        systemLanguage = Application.systemLanguage.ToString();

        // The slot stores ticks, while the event below sends the DateTime formatted as text.
        userAnalytics[(int)UserAnalyticsNames.firststartedDate] = UserAnalytics.firststartedDate.ToString();
        userAnalytics[(int)UserAnalyticsNames.deviceModel] = deviceModel;
        userAnalytics[(int)UserAnalyticsNames.operatingSystem] = operatingSystem;
        userAnalytics[(int)UserAnalyticsNames.systemLanguage] = systemLanguage;

        temp.Clear();
        temp.Add("FirstStartedDate", firststartedDate.ToString());
        temp.Add("DeviceModel", deviceModel);
        temp.Add("OperatingSystem", operatingSystem);
        temp.Add("SystemLanguage", systemLanguage);

        ReportEvent(eEvent.FirstTimeStarted, temp);
        // Setting the flag stops this from running on later launches.
        PlayerPrefs.SetInt("FirstTimeRun", 1);
        RefreshUserAnalytics();

    }

    //--ALL ANALYTICS--//    

    public static void MissionPlayCounter()
    {
        // Sends a count of 1 for the mission start. The start time recorded below is required by
        // MissionSuccessEvent and MissionFailedEvent.
        ReportEvent(eEvent.MissionStarted, 1);
        TotalMissionsPlayed++;

        missionstarttime = DateTime.Now.Ticks;

        RefreshUserAnalytics();
    }



    /// <summary>
    /// Called on focus gain with the current ticks. It reports how long the app was away if the gap
    /// is long enough.
    /// </summary>
    private static void FocusBackOnGame(long focus)
    {
        int min = 0;

        focuson = focus;

        //Check this first, because no quit event at first game start
        if (juststarted)
        {
            // First focus after launch: only clears the flag, since focusoff has not been set by a
            // pause yet.
            juststarted = false;
        }else
        {
            // The tick difference becomes whole minutes, truncated; for example, 7.9 minutes
            // becomes 7.
            min = (int)new System.TimeSpan(focuson - focusoff).TotalMinutes;

            // Gaps of 5 minutes or less are not reported.
            if (min > 5)
            {
                ReportEvent(eEvent.FocusBack, "Inactive_Time", Convert.ToString(min));
            }

        }





    }

    /// <summary>
    /// Counts a new session, handles the day rollover for the daily counters, and reports the time
    /// since the last quit.
    /// </summary>
    private static void GameStartEvent()
    {
        // Sends a session count of 1 before any counters change.
        ReportEvent(eEvent.SessionStartedEvent, 1);

        TotalSessionNumber++;
        int min = 0;

        //Same day, we increment the session counter
        if (DateTime.Today.Equals(new DateTime(SessionStarted).Date))
        {

            // Same day as the last session start. On a fresh install SessionStarted is 0, which
            // dates to year 1, so neither branch runs and SessionsOneDay stays as loaded.
            SessionsOneDay += 1;
        }
        
        //A later day, we send the previous day's values and reset them
        else if (SessionStarted > 0 && DateTime.Today > new DateTime(SessionStarted).Date)
        {


            //Sending time how many sessions were played on that day
            ReportEvent(eEvent.SessionOnOneDay, "SessionsPlayedOnOneDay", SessionsOneDay.ToString());
            // Restarts the daily count at 1 so it includes the session now starting.
            SessionsOneDay = 1; //From the current session

            //Sending total session time of that day
            min = (int)new System.TimeSpan(TotalSessionTimeOneDay).TotalMinutes;
            ReportEvent(eEvent.SessionTotalTimeOnOneDay, "SessionTotalPlayTimeOnOneDay", Convert.ToString(min));
            TotalSessionTimeOneDay = 0;

        }
        
        // Overwritten only after the day comparison above, which needs the previous start.
        SessionStarted = DateTime.Now.Ticks;

        //If this is not the first session
        if (TotalSessionNumber > 1)
        {

            // The gap runs from the last quit or pause to now. For example, 3 days 4 hours gives
            // "03 days, 04 hrs, 00 mins" and a MoreThan3Days event with "3".
            System.TimeSpan lastsession = new System.TimeSpan(SessionStarted - SessionQuitDate);
            //Sending how much time has past since last session
            ReportEvent(eEvent.SinceLastPlayed, "TimeSinceLastPlayed", string.Format("{0:D2} days, {1:D2} hrs, {2:D2} mins", lastsession.Days, lastsession.Hours, lastsession.Minutes));

            // Gaps fall into the buckets 3–6, 7–19 or 20 and more whole days; gaps under 3 days
            // send no bucket event.
            if (lastsession.Days >= 3 && lastsession.Days < 7)
            {
                ReportEvent(eEvent.LastStartedSince, "MoreThan3Days", lastsession.Days.ToString());
            }
            else if (lastsession.Days >= 7 && lastsession.Days < 20)
            {
                ReportEvent(eEvent.LastStartedSince, "MoreThan7Days", lastsession.Days.ToString());
            }
            else if (lastsession.Days >= 20)
            {
                ReportEvent(eEvent.LastStartedSince, "MoreThan20Days", lastsession.Days.ToString());
            }
        }

        
        //Always set this
        SessionQuitDate = SessionStarted;
        // SessionQuitDate is set to the start time, so a gap can still be measured on the next
        // launch if no pause or quit is recorded.
        PlayerPrefs.SetString("SessionQuitDate", SessionQuitDate.ToString());
        PlayerPrefs.SetString("TotalSessionTimeOneDay", TotalSessionTimeOneDay.ToString());
        RefreshUserAnalytics();
    }

    /// <summary>
    /// Gives other code the session count, including the current session once InitAnalytics has
    /// run.
    /// </summary>
    public static int GetTotalSessionNumber()
    {
        return TotalSessionNumber;
    }

    /// <summary>
    /// Runs on quit and on every pause. The first one of the day measures from SessionStarted;
    /// later ones measure from the last focus gain. For example, a start at 10:00 and a pause at
    /// 10:20 add 20 minutes; focus at 11:00 and a pause at 11:15 add 15 more, for a total of 35.
    /// </summary>
    private static void GameQuitEvent(long quittime)
    {
        int min = 0;

        SessionQuitDate = quittime;
        // A zero total means no play time has been recorded for the day yet.
        if (TotalSessionTimeOneDay == 0) {
            TotalSessionTimeOneDay = SessionQuitDate - SessionStarted;
            min = (int)new System.TimeSpan(SessionQuitDate - SessionStarted).TotalMinutes;
            ReportEvent(eEvent.SessionPlayTime, "SessionPlayTime", Convert.ToString(min));
            
        }
        else
        {
            // Play time counts only from the last focus gain, so time spent paused is left out.
            TotalSessionTimeOneDay += SessionQuitDate - focuson;
            min = (int)new System.TimeSpan(SessionQuitDate - focuson).TotalMinutes;
            ReportEvent(eEvent.SessionPlayTime, "SessionPlayTime", Convert.ToString(min));
        }

        // No PlayerPrefs.Save follows here. These values reach disk on the next
        // RefreshUserAnalytics or when Unity writes preferences on quit.
        PlayerPrefs.SetString("SessionQuitDate", SessionQuitDate.ToString());
        PlayerPrefs.SetString("TotalSessionTimeOneDay", TotalSessionTimeOneDay.ToString());
    }

    /// <summary>
    /// The first press reports the totals so far; later presses report the differences since the
    /// previous press. For example, presses at session 4/mission 10 and session 6/mission 15 report
    /// 2 and 5.
    /// </summary>
    public static void Dustoff1PressedEvent()
    {

        //FIRST TIME PRESSED
        if (TimesDustoff1Pressed == 0)
        {
            
            // Only reached while the count is 0, so this is the same as an increment.
            TimesDustoff1Pressed = 1;
            AfterHowManySession = TotalSessionNumber;
            AfterHowManyMission = TotalMissionsPlayed;

            temp.Clear();
            temp.Add("TimesDustoff1Pressed", TimesDustoff1Pressed.ToString());
            temp.Add("AfterHowManySession", AfterHowManySession.ToString());
            temp.Add("AfterHowManyMission", AfterHowManyMission.ToString());

            ReportEvent(eEvent.Dustoff1Pressed, temp);
        }
        //Already pressed
        else
        {
            // The differences below use the snapshots from the previous press, so those are
            // updated only after reporting.
            TimesDustoff1Pressed++;

            temp.Clear();
            temp.Add("TimesDustoff1Pressed", TimesDustoff1Pressed.ToString());
            temp.Add("HowManySessionSinceLastPressed", (TotalSessionNumber - AfterHowManySession).ToString());
            temp.Add("HowManyMissionSinceLastPressed", (TotalMissionsPlayed - AfterHowManyMission).ToString());

            ReportEvent(eEvent.Dustoff1Pressed, temp);

            AfterHowManySession = TotalSessionNumber;
            AfterHowManyMission = TotalMissionsPlayed;
        }

        RefreshUserAnalytics();

    }

    /// <summary>
    /// Expects MissionPlayCounter to have set missionstarttime for this attempt. The elapsed ticks
    /// go into both the level's total and the overall total.
    /// </summary>
    public static void MissionFailedEvent(CGame.eApplicationLevel level, GameManager.eDeathType deathtype)
    {
        //SEND HOW LONG THEY PLAYED THE MISSION
        missionplayminute[(int)level] += DateTime.Now.Ticks - missionstarttime;
        MissionPlayTime += DateTime.Now.Ticks - missionstarttime;

        // A tutorial failure only counts the attempt and sends the death type's enum name.
        if (level == CGame.eApplicationLevel.tutorial)
        {
            missionplayedtimes[(int)level] += 1;

            RefreshUserAnalytics();
            ReportEvent(eEvent.TutorialFailed, "TutorialFailedReason", Enum.GetName(typeof(GameManager.eDeathType), deathtype));

        }
        else
        {
            missionplayedtimes[(int)level] += 1;

            // Before the level's first success, failures send MissionFailed; after it, they send
            // MissionFailedRepeat.
            if (!missionsuccess[(int)level])
            {
                temp.Clear();
                temp.Add("MissionLevel", Convert.ToString((int)level));
                temp.Add("DeathType", Enum.GetName(typeof(GameManager.eDeathType), deathtype));
                temp.Add("MissionPlayedTotalTimes", missionplayedtimes[(int)level].ToString());

                ReportEvent(eEvent.MissionFailed, temp);

            }
            else
            {
                temp.Clear();
                temp.Add("MissionLevel", Convert.ToString((int)level));
                temp.Add("MissionPlayedTotalTimes", missionplayedtimes[(int)level].ToString());
                temp.Add("MissionFailedReason", Enum.GetName(typeof(GameManager.eDeathType), deathtype));

                ReportEvent(eEvent.MissionFailedRepeat, temp);
            }
        }

        RefreshUserAnalytics();
    }

    /// <summary>
    /// min is the level's play time summed over all attempts so far, not this attempt alone. For
    /// example, attempts of 4 and 6 minutes give 10.
    /// </summary>
    public static void MissionSuccessEvent(CGame.eApplicationLevel level)
    {
        int min = 0;
        //SEND HOW LONG THEY PLAYED THE MISSION
        MissionPlayTime += DateTime.Now.Ticks - missionstarttime;
        missionplayminute[(int)level] += DateTime.Now.Ticks - missionstarttime;


        TimeSpan age = new System.TimeSpan(missionplayminute[(int)level]);
        min = (int)age.TotalMinutes;

        //Sending only sucessful for the first time
        if (level == CGame.eApplicationLevel.tutorial && !missionsuccess[(int)level])
        {
            //Setting true if tutorial is done at least once
            missionsuccess[(int)level] = true;

            // The first tutorial success does not increment missionplayedtimes, so the count sent
            // is the number of earlier tutorial failures. Later tutorial successes fall into the
            // repeat branch below.
            temp.Clear();
            temp.Add("TutorialFailedTimesBeforeSuccess", missionplayedtimes[(int)level].ToString());
            temp.Add("TutorialTotalPlayTime", Convert.ToString(min));

            ReportEvent(eEvent.TutorialSuccess, temp);
        }
        else
        {
            // A first success for a non-tutorial level reports the attempt count taken before
            // incrementing, along with coins and ad views for that level.
            if (!missionsuccess[(int)level])
            {
                //Setting true if mission is sucessful
                missionsuccess[(int)level] = true;

                temp.Clear();
                temp.Add("MissionLevel", Convert.ToString((int)level));
                temp.Add("MissionFailedTimesBeforeSuccess", missionplayedtimes[(int)level].ToString());
                temp.Add("MissionTotalPlayTime", Convert.ToString(min));
                temp.Add("Coin", User.coins.ToString());
                temp.Add("VideoAdSeenAmmo", GetMissionVideoAds((int)level, 1).ToString());
                temp.Add("VideoAdSeenHealth", GetMissionVideoAds((int)level, 2).ToString());
                temp.Add("VideoAdSeenCheckpoint", GetMissionVideoAds((int)level, 3).ToString());
                temp.Add("VideoAdSeenFuel", GetMissionVideoAds((int)level, 4).ToString());

                ReportEvent(eEvent.MissionSuccess, temp);

                missionplayedtimes[(int)level] += 1;
            }
            else
            {
                // For repeats, the increment comes first, so the count sent includes this attempt.
                missionplayedtimes[(int)level] += 1;

                temp.Clear();
                temp.Add("MissionLevel", Convert.ToString((int)level));
                temp.Add("MissionPlayedTotalTimes", missionplayedtimes[(int)level].ToString());
                temp.Add("MissionTotalPlayTime", Convert.ToString(min));

                ReportEvent(eEvent.MissionSuccessfullyRepeated, temp);

            }
        }

       

        


        //FINISHED INITIAL GAME!
        if ((int)level == initialnumberofmissions && (missionsuccess[(int)level] && FinishedGame == 0))
        {
            // Fires once, on the first success of the level at index CGame.LEVELCOUNT.
            // FinishedGame is saved, so the event does not repeat on later launches.
            FinishedGame = 1;

            temp.Clear();
            temp.Add("TotalSessionStarts", TotalSessionNumber.ToString());
            temp.Add("TotalMissionStarts", TotalMissionsPlayed.ToString());
            // Sent as raw ticks, unlike the minute values in other events.
            temp.Add("TotalMissionPlayTime", MissionPlayTime.ToString());


            // These are totals summed across every mission slot, decoded from each packed counter.
            long videoadammo = 0;
            long videoadhealth = 0;
            long videoadcheckpoint = 0;

            //Summing up all the videoads watched
            for (int i = 0; i < numberofmissions; i++)
            {

                videoadammo += GetMissionVideoAds(i, 1);
                videoadhealth += GetMissionVideoAds(i, 2);
                videoadcheckpoint += GetMissionVideoAds(i, 3);
                videoadcheckpoint += GetMissionVideoAds(i, 4);
            }

            temp.Add("VideoAdSeenAmmo", videoadammo.ToString());
            temp.Add("VideoAdSeenHealth", videoadhealth.ToString());
            temp.Add("VideoAdSeenCheckpoint", videoadcheckpoint.ToString());
            temp.Add("Coin", User.coins.ToString());

            ReportEvent(eEvent.FinishedInitialGame, temp);
        }


        RefreshUserAnalytics();
        

    }

    /// <summary>
    /// Adds one view to a group of the level's packed counter: 1 adds 1,000,000,000 (ammo), 2 adds
    /// 1,000,000 (health), 3 adds 1,000 (checkpoint), 4 adds 1 (fuel). Any other type changes
    /// nothing and sends nothing, but still saves.
    /// </summary>
    public static void MissionVideoAds(CGame.eApplicationLevel level, int videotype)
    {

        temp.Clear();
        switch (videotype)
        {
            // For example, a checkpoint view turns 100100100100 into 100100101100.
            case 1:
                
                    missionvideoads[(int)level] += 1000000000;
                    temp.Add("MissionLevel", Convert.ToString((int)level));
                    temp.Add("Type", "ammo");
                    ReportEvent(eEvent.VideoAdSeen, temp);
                    ReportEvent(eEvent.VideoAdAmmo, 1);
                break;
            case 2:
                
                    missionvideoads[(int)level] += 1000000;
                    temp.Add("MissionLevel", Convert.ToString((int)level));
                    temp.Add("Type", "health");
                    ReportEvent(eEvent.VideoAdSeen, temp);
                    ReportEvent(eEvent.VideoAdHealth, 1);
                break;
            case 3:
                
                    missionvideoads[(int)level] += 1000;
                    temp.Add("MissionLevel", Convert.ToString((int)level));
                    temp.Add("Type", "checkpoint");
                    ReportEvent(eEvent.VideoAdSeen, temp);
                    ReportEvent(eEvent.VideoAdCheckpoint, 1);  
                break;
            case 4:
                    missionvideoads[(int)level] += 1;
                    temp.Add("MissionLevel", Convert.ToString((int)level));
                    temp.Add("Type", "fuel");
                    ReportEvent(eEvent.VideoAdSeen, temp);
                    ReportEvent(eEvent.VideoAdFuel, 1);
                break;
        }

        RefreshUserAnalytics();
    }

    /// <summary>
    /// Decodes one counter from the packed value: integer division shifts the group down, % 1000
    /// keeps three digits, and subtracting the stored offset of 100 gives the count. A type outside
    /// 1–4 returns 0.
    /// </summary>
    private static long GetMissionVideoAds(int level, int type)
    {
        switch (type)
        {
            case 1:
                // The ammo group is the top, so it has no % 1000. For example, 100100101100 /
                // 1,000,000,000 = 100, giving 0.
                return missionvideoads[level] / 1000000000 - 100;
            
            case 2:
                // For example, 100100101100 / 1,000,000 = 100100, and % 1000 gives 100, so the
                // count is 0.
                return (missionvideoads[level] / 1000000) % 1000 - 100;
            
            case 3:
                // For example, 100100101100 / 1,000 = 100100101, and % 1000 gives 101, so the
                // count is 1.
                return (missionvideoads[level] / 1000) % 1000 - 100;
            
            case 4:
                // Each lower group holds 0 to 899 views; more would carry into the group above.
                return (missionvideoads[level] % 1000) - 100;
            
        }
        return 0;
    }




    /// <summary>
    /// Uses the same snapshot pattern as Dustoff1PressedEvent: the first visit reports totals,
    /// later visits report differences since the last visit.
    /// </summary>
    public static void ShopVisitedEvent()
    {
        ShopVisitedTimes++;
        
        // Checked after the increment, so 1 means this is the first visit.
        if (ShopVisitedTimes == 1)
        {
            SessionsSinceLastVisit = TotalSessionNumber;
            MissionsSinceLastVisit = TotalMissionsPlayed;

            temp.Clear();
            temp.Add("SessionsStartedBeforeFirstVisit", TotalSessionNumber.ToString());
            temp.Add("MissionsPlayedBeforeFirstVisit", TotalMissionsPlayed.ToString());

            ReportEvent(eEvent.ShopVisitedFirstTime, temp);

        }
        else
        {
            temp.Clear();
            temp.Add("NthVisitToShop", ShopVisitedTimes.ToString());
            temp.Add("SessionsSinceLastVisit", (TotalSessionNumber - SessionsSinceLastVisit).ToString());
            temp.Add("MissionsPlayedSinceLastVisit", (TotalMissionsPlayed - MissionsSinceLastVisit).ToString());

            ReportEvent(eEvent.ShopVisited, temp);

            SessionsSinceLastVisit = TotalSessionNumber;
            MissionsSinceLastVisit = TotalMissionsPlayed;
        }

        RefreshUserAnalytics();
    }

    /// <summary>
    /// Reports the purchase with counts since the previous purchase. On the first purchase the
    /// snapshots are 0, so the counts are the totals.
    /// </summary>
    public static void ItemPurchasedEvent(eIAP item)
    {
        TotalPurchase++;

        temp.Clear();
        temp.Add("TotalPurchases", TotalPurchase.ToString());
        temp.Add("Purchased", Enum.GetName(typeof(eIAP), item));
        temp.Add("SessionsSinceLastPurchase", (TotalSessionNumber - SessionsSinceLastPurchase).ToString());
        temp.Add("MissionsPlayedSinceLastPurchase", (TotalMissionsPlayed - MissionsSinceLastPurchase).ToString());

        // Snapshots are taken after the differences are put into temp, so this purchase is
        // measured against the previous one.
        SessionsSinceLastPurchase = TotalSessionNumber;
        MissionsSinceLastPurchase = TotalMissionsPlayed;

        //User could buy the same item multiple times
        switch (item)
        {
            // Only coin packs have their own counters; other eIAP items raise only TotalPurchase.
            case eIAP.CoinPack1:
                BoughtCoinPack1++;
                break;

            case eIAP.CoinPack2:
                BoughtCoinPack2++;
                break;
            case eIAP.CoinPack3:
                BoughtCoinPack3++;
                break;
            case eIAP.CoinPack4:
                BoughtCoinPack4++;
                break;
        }

        ReportEvent(eEvent.ItemPurchase, temp);

        RefreshUserAnalytics();

        //Setting and sending all the user purchased items
        UserPurchasedItems();
    }

    /// <summary>
    /// Builds a second event describing everything the user owns, with the User flags sent as "yes"
    /// or "no" and the coin pack counts. It runs after each in-app purchase.
    /// </summary>
    private static void UserPurchasedItems()
    {
        temp.Clear();
        temp.Add("TotalPurchases", TotalPurchase.ToString());

        if (User.hasIAP_PremiumHelicopter)
        {
            temp.Add("UserHasHind", "yes");
        }
        else
        {
            temp.Add("UserHasHind", "no");
        }


        if (User.hasIAP_noads)
        {
            temp.Add("UserHasNoAds", "yes");
        }
        else
        {
            temp.Add("UserHasNoAds", "no");
        }

        if (User.HasIAP_UnlockCheckpoints)
        {
            temp.Add("UserHasAllCheckpoints", "yes");
        }
        else
        {
            temp.Add("UserHasAllCheckpoints", "no");
        }


        if (User.HasIAP_fuel)
        {
            temp.Add("UserHasUnlimitedFuel", "yes");
        }
        else
        {
            temp.Add("UserHasUnlimitedFuel", "no");
        }

        //Internal counters
        temp.Add("UserBoughtCoinPack1", BoughtCoinPack1.ToString());
        temp.Add("UserBoughtCoinPack2", BoughtCoinPack2.ToString());
        temp.Add("UserBoughtCoinPack3", BoughtCoinPack3.ToString());
        temp.Add("UserBoughtCoinPack4", BoughtCoinPack4.ToString());

        ReportEvent(eEvent.UserPurchasedItems, temp);
    }

    /// <summary>
    /// Coin-bought fuel keeps its own snapshots, so in-app purchases do not reset these
    /// differences, although the event keys share names with ItemPurchasedEvent.
    /// </summary>
    public static void BoughtFuelWithCoinsEvent()
    {
        TotalFuelPurchase++;

        temp.Clear();
        temp.Add("TotalFuelPurchases", TotalFuelPurchase.ToString());
        temp.Add("SessionsSinceLastPurchase", (TotalSessionNumber - SessionsSinceFuelBought).ToString());
        temp.Add("MissionsPlayedSinceLastPurchase", (TotalMissionsPlayed - MissionsSinceFuelBought).ToString());

        SessionsSinceFuelBought = TotalSessionNumber;
        MissionsSinceFuelBought = TotalMissionsPlayed;

        ReportEvent(eEvent.FuelBoughtForCoins, temp);

        RefreshUserAnalytics();
    }



    //This will be the analytics workhorse
    private static void RefreshUserAnalytics()
    {
        // Copies every counter into its userAnalytics slot. The first-run date and device slots
        // are not touched here and keep whatever was loaded or set by CheckFirstTimeRun.
        userAnalytics[(int)UserAnalyticsNames.SessionStarted] = SessionStarted.ToString();
        userAnalytics[(int)UserAnalyticsNames.InActiveTime] = InActiveTime.ToString();
        userAnalytics[(int)UserAnalyticsNames.SessionsOneDay] = SessionsOneDay.ToString();
        userAnalytics[(int)UserAnalyticsNames.TotalSessionNumber] = TotalSessionNumber.ToString();
        userAnalytics[(int)UserAnalyticsNames.MissionPlayTime] = MissionPlayTime.ToString();
        userAnalytics[(int)UserAnalyticsNames.TotalMissionsPlayed] = TotalMissionsPlayed.ToString();
        userAnalytics[(int)UserAnalyticsNames.FinishedGame] = FinishedGame.ToString();
        userAnalytics[(int)UserAnalyticsNames.TimesDustoff1Pressed] = TimesDustoff1Pressed.ToString();
        userAnalytics[(int)UserAnalyticsNames.AfterHowManySession] = AfterHowManySession.ToString();
        userAnalytics[(int)UserAnalyticsNames.AfterHowManyMission] = AfterHowManyMission.ToString();
        userAnalytics[(int)UserAnalyticsNames.ShopVisitedTimes] = ShopVisitedTimes.ToString();
        userAnalytics[(int)UserAnalyticsNames.SessionsSinceLastVisit] = SessionsSinceLastVisit.ToString();
        userAnalytics[(int)UserAnalyticsNames.MissionsSinceLastVisit] = MissionsSinceLastVisit.ToString();
        userAnalytics[(int)UserAnalyticsNames.TotalPurchase] = TotalPurchase.ToString();
        userAnalytics[(int)UserAnalyticsNames.BoughtCoinPack1] = BoughtCoinPack1.ToString();
        userAnalytics[(int)UserAnalyticsNames.BoughtCoinPack2] = BoughtCoinPack2.ToString();
        userAnalytics[(int)UserAnalyticsNames.BoughtCoinPack3] = BoughtCoinPack3.ToString();
        userAnalytics[(int)UserAnalyticsNames.BoughtCoinPack4] = BoughtCoinPack4.ToString();
        userAnalytics[(int)UserAnalyticsNames.SessionsSinceLastPurchase] = SessionsSinceLastPurchase.ToString();
        userAnalytics[(int)UserAnalyticsNames.MissionsSinceLastPurchase] = MissionsSinceLastPurchase.ToString();
        userAnalytics[(int)UserAnalyticsNames.TotalFuelPurchase] = TotalFuelPurchase.ToString();
        userAnalytics[(int)UserAnalyticsNames.SessionsSinceFuelBought] = SessionsSinceFuelBought.ToString();
        userAnalytics[(int)UserAnalyticsNames.MissionsSinceFuelBought] = MissionsSinceFuelBought.ToString();

        

       
        //Save this into PlayerPrefs
        SaveAnalytics();
        // Flushes to disk, so every event method that ends with this call writes PlayerPrefs right
        // away.
        PlayerPrefs.Save();

    }

   
    

    /// <summary>
    /// Fills every slot and list with defaults, using "0" rather than the empty strings
    /// LoadFromHashtable uses, saves them, and reloads from the saved form.
    /// </summary>
    private static void ResetAnalytics()
    {
        userAnalytics.Clear();
        for (int i = 0; i < (int)UserAnalyticsNames.MAX; i++)
        {
            userAnalytics.Add("0");
        }

        missionsuccess.Clear();
        for (int i = 0; i < numberofmissions; i++)
        {
            missionsuccess.Add(false);
        }

        missionplayedtimes.Clear();
        for (int i = 0; i < numberofmissions; i++)
        {
            missionplayedtimes.Add(0);
        }

        missionplayminute.Clear();
        for (int i = 0; i < numberofmissions; i++)
        {
            missionplayminute.Add(0);
        }

        missionvideoads.Clear();
        //Ammo-health-checkpoint-fuel(4 digits)
        for (int i = 0; i < numberofmissions; i++)
        {
            // Each of the four three-digit groups holds the offset 100, which decodes to zero
            // views.
            missionvideoads.Add(100100100100);
        }

        SaveAnalytics();
        // Reloading parses the saved strings, so memory matches exactly what was stored.
        LoadAnalytics();
    }


    /// <summary>
    /// Reads the "AnalyticsData" string and hands its decoded hashtable to LoadFromHashtable.
    /// </summary>
    private static void LoadAnalytics()
    {
        string savedata = PlayerPrefs.GetString("AnalyticsData", "nodata");
        Hashtable jsonObject = null;

        // With no saved data, an empty Hashtable makes every list fall back to its defaults.
        if (savedata == "nodata")
        {

            jsonObject = new Hashtable();
        }
        else
        {

            jsonObject = MiniJSON_Old.JsonDecode(savedata) as Hashtable;


        }



        LoadFromHashtable(jsonObject);


    }

    /// <summary>
    /// Each section builds a list of default values at the current size, then overwrites it in
    /// order from the saved array. Extra saved entries are ignored and missing ones keep their
    /// defaults, so a change in mission count keeps the first slots.
    /// </summary>
    private static void LoadFromHashtable(Hashtable ht)
    {

        // Empty strings are the defaults here, and FindValue reads them as 0.
        userAnalytics.Clear();
        for (int i = 0; i < (int)UserAnalyticsNames.MAX; i++)
        {
            userAnalytics.Add(string.Empty);
        }

        // The keys UAS, MSB, MPT, MST and MVA must match the ones ToHashtable writes.
        if (ht["UAS"] != null)
        {
            int i = 0;

            ArrayList ul = ht["UAS"] as ArrayList;

            if (ul != null)
            {

                foreach (object o in ul)
                {
                    // Slots are matched by position, so the order of UserAnalyticsNames decides
                    // which saved value goes into which counter.
                    if (i < (int)UserAnalyticsNames.MAX)
                    {
                        userAnalytics[i] = o.ToString();
                        
                    }
                    else
                    {
                        break;
                    }
                    i++;
                }
            }

            
        }

        missionsuccess.Clear();
        for (int i = 0; i < numberofmissions; i++)
        {
            missionsuccess.Add(false);
        }

        if (ht["MSB"] != null)
        {
            int i = 0;

            ArrayList ml = ht["MSB"] as ArrayList;

            if (ml != null)
            {
                foreach (object o in ml)
                {
                    if (i < missionsuccess.Count)
                    {
                        // Parses the "True"/"False" text produced by bool.ToString in ToHashtable.
                        missionsuccess[i] = bool.Parse(o.ToString());
                        
                    }
                    else
                    {
                        break;
                    }
                    i++;
                }
            }

            
        }

        missionplayedtimes.Clear();
        for (int i = 0; i < numberofmissions; i++)
        {
            missionplayedtimes.Add(0);
        }

        if (ht["MPT"] != null)
        {
            int i = 0;

            ArrayList ml = ht["MPT"] as ArrayList;

            if (ml != null)
            {
                foreach (object o in ml)
                {
                    if (i < missionplayedtimes.Count)
                    {
                        missionplayedtimes[i] = int.Parse(o.ToString());
                        
                    }
                    else
                    {
                        break;
                    }
                    i++;
                }
            }

            
        }

        missionplayminute.Clear();
        for (int i = 0; i < numberofmissions; i++)
        {
            missionplayminute.Add(0);
        }

        if (ht["MST"] != null)
        {
            int i = 0;

            ArrayList mp = ht["MST"] as ArrayList;

            if (mp != null)
            {
                foreach (object o in mp)
                {
                    if (i < missionplayminute.Count)
                    {
                        missionplayminute[i] = Convert.ToInt64(o.ToString());
                        
                    }
                    else
                    {
                        break;
                    }
                    i++;
                }
            }
            
        }

        // The packed zero value is also the default for missing ad entries, so they decode to 0
        // views.
        missionvideoads.Clear();
        for (int i = 0; i < numberofmissions; i++)
        {
            missionvideoads.Add(100100100100);
        }

        if (ht["MVA"] != null)
        {
            int i = 0;

            ArrayList mp = ht["MVA"] as ArrayList;

            if (mp != null)
            {
                foreach (object o in mp)
                {
                    if (i < missionvideoads.Count)
                    {
                        missionvideoads[i] = Convert.ToInt64(o.ToString());
                        
                    }
                    else
                    {
                        break;
                    }
                    i++;
                }
            }
            
        }
        

    }

    /// <summary>
    /// Only stages the string in PlayerPrefs; callers that need it on disk call PlayerPrefs.Save.
    /// </summary>
    private static void SaveAnalytics()
    {

        // The whole state is stored as one string, so every save rewrites all sections.
        string jsonString = MiniJSON_Old.JsonEncode(ToHashtable());

        PlayerPrefs.SetString("AnalyticsData", jsonString);
    }

    /// <summary>
    /// Writes every list as an ArrayList of strings under a short key, keeping list order so
    /// loading can match entries by index.
    /// </summary>
    private static Hashtable ToHashtable()
    {

        Hashtable ht = new Hashtable();

        //UserAnalytics
        ArrayList ul = new ArrayList();

        // userAnalytics entries are already strings; the other lists are turned into text below.
        foreach (string s in userAnalytics)
        {
            ul.Add(s);
        }

        ht["UAS"] = ul;

        //Missionsuccess bool
        ArrayList ms = new ArrayList();

        foreach (bool b in missionsuccess)
        {
            ms.Add(b.ToString());
        }

        ht["MSB"] = ms;

        //Missionplayedtimes int
        ArrayList mp = new ArrayList();

        foreach (int i in missionplayedtimes)
        {
            mp.Add(i.ToString());
        }

        ht["MPT"] = mp;

        //Missionplayminute long
        ArrayList mpm = new ArrayList();

        foreach (long f in missionplayminute)
        {
            mpm.Add(f.ToString());
        }

        ht["MST"] = mpm;

        //Missionvideoads long
        ArrayList media = new ArrayList();

        foreach (long l in missionvideoads)
        {
            media.Add(l.ToString());
        }

        ht["MVA"] = media;

        

        return ht;

    }

    //----ANALYTICS SPECIFIC REPORTS/CALLS----
    public static void ReportEvent(eEvent e, Dictionary<string, string> dict)
    {
        // With no analytics object, events are dropped silently, while the counters are still
        // updated and saved by the callers.
        if (PluginManager.analytics != null)
        {
            PluginManager.analytics.TrackEvent(e, dict, false);
        }
    }

    /// <summary>
    /// Wraps a single key/value pair in a new dictionary, so callers with one field need not touch
    /// temp.
    /// </summary>
    public static void ReportEvent(eEvent e, string name, string description)
    {
        if (PluginManager.analytics != null)
        {
            Dictionary<string, string> single = new Dictionary<string, string>();
            single.Add(name, description);

            PluginManager.analytics.TrackEvent(e, single, false);
        }
    }

   

    /// <summary>
    /// The numeric overload; callers in this class pass 1 to count an occurrence.
    /// </summary>
    public static void ReportEvent(eEvent e, double valuetosum)
    {
        if (PluginManager.analytics != null)
        {
            PluginManager.analytics.TrackEvent(e, valuetosum);
        }
    }


    /// <summary>
    /// Records the final quit time and the day's play time before the app closes.
    /// </summary>
    private void OnApplicationQuit()
    {
        GameQuitEvent(DateTime.Now.Ticks);
    }

    /// <summary>
    /// Only focus gain is handled here; the pause callback handles losing focus.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus == true)
        {
            FocusBackOnGame(DateTime.Now.Ticks);
        }
    }

    /// <summary>
    /// Treats every pause as a session end for timing, and records when the app went away.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {

        if (pauseStatus == true)
        {
            // Set before GameQuitEvent so the next focus gain can measure the time away.
            focusoff = DateTime.Now.Ticks;
            GameQuitEvent(DateTime.Now.Ticks);
        }

    }

    
}
