/*
 * Checks the links to outside services: analytics events reaching the Facebook adapter, analytics
 * waiting for a connection, analytics totals kept across a restart, Play Games screens and
 * achievements gated by sign-in, and the end-of-game chain after the last mission. Most checks
 * read what the Prime31 classes record, such as Logged, Initialized, Showing and Unlocked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ServiceTests : MissionTest
{
    [Fact]
    public void AnalyticsEventsReachTheAdapterWithTheirParameters()
    {
        Load(0);
        Find<MainMenuGUI>().OnShop();
        EngineHost.Step();
        // Takes the latest event whose name starts with "ShopVisited"; on a first visit it must be
        // ShopVisitedFirstTime and carry the sessions-before-first-visit parameter.
        var shop = Prime31.FacebookAndroid.Logged.Last(e => e.Key.StartsWith("ShopVisited"));
        Assert.Equal(eEvent.ShopVisitedFirstTime.ToString(), shop.Key);
        Assert.True(shop.Value.ContainsKey("SessionsStartedBeforeFirstVisit"));
        NoExceptions();
    }

    [Fact]
    public void AnalyticsStartedOfflineBeginsWhenTheConnectionComesBack()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Load(0);
        Assert.False(Prime31.FacebookAndroid.Initialized);
        // Reachability is switched back only after loading, so the adapter first starts offline.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The menu runs at a tenth of real time, and the connection is checked every 1.5 s of game
        // time.
        EngineHost.Run(16f, 0.1f);
        Assert.True(Prime31.FacebookAndroid.Initialized);
        NoExceptions();
    }

    [Fact]
    public void AnalyticsTotalsOutliveARestartAndAnEarlierDayIsReported()
    {
        TakeOff(2, () => Scenes.Soldier(new Vector3(20, 0.9f, 0)));
        // The helicopter is crashed with a large negative health change, and 1.5 s are run so that
        // play time is counted.
        Heli.AddHealth(-10000f, GameManager.eDeathType.crash);
        EngineHost.Run(1.5f);
        long played = UserAnalytics.MissionPlayTime;
        Assert.True(played > 0);

        // The next start is three days after the last session began.
        Restart();
        var saved = (System.Collections.Hashtable)MiniJSON_Old.JsonDecode(PlayerPrefs.GetString("AnalyticsData"));
        ((System.Collections.ArrayList)saved["UAS"])[4] = System.DateTime.Now.AddDays(-3).Ticks.ToString();
        PlayerPrefs.SetString("AnalyticsData", MiniJSON_Old.JsonEncode(saved));
        // Clears UserAnalytics' private static initiated flag and zeroes the play time, so Load
        // runs the analytics start-up again and the total can only come back from the save.
        typeof(UserAnalytics).GetField("initiated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        UserAnalytics.MissionPlayTime = 0;
        Load(0);
        Assert.Equal(played, UserAnalytics.MissionPlayTime);
        Assert.Contains(Prime31.FacebookAndroid.Logged, e => e.Key == eEvent.SessionOnOneDay.ToString());
        NoExceptions();
    }

    [Fact]
    public void AchievementsAndLeaderboardsShowOnlyWhenSignedIn()
    {
        var map = OpenMap();
        map.OnAchievements();
        // Signed out, asking for achievements shows nothing.
        Assert.Null(Prime31.PlayGameServices.Showing);

        PluginManager.social.Login();
        map.OnLeaderboards();
        Assert.Equal("leaderboards", Prime31.PlayGameServices.Showing);
        map.OnAchievements();
        Assert.Equal("achievements", Prime31.PlayGameServices.Showing);

        PluginManager.social.Logout();
        // A report made while signed out must not unlock, even at 100.
        PluginManager.social.ReportAchievement(eAchievement.Bunda, 100);
        Assert.DoesNotContain(PluginManager.Achievements[(int)eAchievement.Bunda], Prime31.PlayGameServices.Unlocked);
        NoExceptions();
    }

    [Fact]
    public void LastMissionOpensCongratulationsThenCreditsThenTheMenu()
    {
        Load(31);
        User.ActLevel = 31;
        CGame.menuLayer.StartGameGUI.OnPlay();
        // A dialog may appear before play; it is declined so the mission starts.
        if (CGame.popupLayer.dialogGUI != null) CGame.popupLayer.dialogGUI.OnNo();
        EngineHost.Step();
        // Success is forced without flying, and 1.5 s lets the completed popup appear.
        GM.ChangeState(GameManager.eState.success);
        EngineHost.Run(1.5f);
        CGame.popupLayer.missionCompletedGUI.OnNext();
        EngineHost.Step();
        Assert.True(User.GetCongratPopup);
        var congrat = Find<CongratPopupGUI>();
        Assert.NotNull(congrat);

        congrat.OnOk();
        EngineHost.Step();
        var credits = Find<CreditsGUI>();
        Assert.NotNull(credits);
        credits.OnClose();
        // After the credits close, one second is enough to be back at scene index 0.
        EngineHost.Run(1f);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        NoExceptions();
    }
}
