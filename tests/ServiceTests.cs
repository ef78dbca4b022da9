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
    public void AchievementsAndLeaderboardsGoToTheSignedInService()
    {
        Soldier soldier = null;
        SafeZone zone = null;
        TakeOff(2, () =>
        {
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            zone = Scenes.Zone(new Vector3(40, 0.5f, 0), "BaseZone");
        });
        PluginManager.social.Login();
        LandAt(soldier.transform.position);
        LandAt(zone.transform.position, 2f);
        Assert.Equal(GameManager.eState.success, GM.State);

        // The mission's time goes to its leaderboard, the new stars to the star achievements.
        Assert.True(Prime31.PlayGameServices.Scores.ContainsKey(PluginManager.Leaderboards[(int)eLeaderboard.mission1]));
        Assert.True(Prime31.PlayGameServices.Steps[PluginManager.Achievements[(int)eAchievement.stars10]] >= 2);
        Assert.Equal(1, Prime31.PlayGameServices.Steps[PluginManager.Achievements[(int)eAchievement.Transport200Soldiers]]);

        PluginManager.social.ShowLeaderboards();
        Assert.Equal("leaderboards", Prime31.PlayGameServices.Showing);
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
