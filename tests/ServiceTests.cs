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
        var shop = Prime31.FacebookAndroid.Logged.Last(e => e.Key.StartsWith("ShopVisited"));
        Assert.Equal(eEvent.ShopVisitedFirstTime.ToString(), shop.Key);
        Assert.True(shop.Value.ContainsKey("SessionsStartedBeforeFirstVisit"));
        NoExceptions();
    }

    [Fact]
    public void AchievementsAndLeaderboardsShowOnlyWhenSignedIn()
    {
        var map = OpenMap();
        map.OnAchievements();
        Assert.Null(Prime31.PlayGameServices.Showing);

        PluginManager.social.Login();
        map.OnLeaderboards();
        Assert.Equal("leaderboards", Prime31.PlayGameServices.Showing);
        map.OnAchievements();
        Assert.Equal("achievements", Prime31.PlayGameServices.Showing);

        PluginManager.social.Logout();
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
        if (CGame.popupLayer.dialogGUI != null) CGame.popupLayer.dialogGUI.OnNo();
        EngineHost.Step();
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
        EngineHost.Run(1f);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        NoExceptions();
    }
}
