/*
 * Checks fixed game rules: the mission table, the medal thresholds, and the gap in back-button
 * handling while a scene changes. The first test reads GameSettings only, the second drives
 * User.CompleteMission without playing, and the third watches ControlManager's input flag to tell
 * when Escape is ignored.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void MissionTableMatchesSceneIndexModeAndUnlock()
    {
        Load(0);
        Assert.Equal(33, GameSettings.Missions.Count);
        // Levels 1 to 33 map one to one onto their application level, and none needs stars to
        // unlock.
        for (int level = 1; level <= 33; level++)
        {
            var m = GameSettings.GetMission(level);
            Assert.Equal(level, m.Level);
            Assert.Equal(level, (int)m.AppLevel);
            Assert.Equal(0, m.unlockCondition.stars);
        }
        Assert.Equal(CGame.eApplicationLevel.tutorial, GameSettings.GetMission(1).AppLevel);
        // Spot-checks eleven levels: their modes and, in the same order, which count as attack
        // missions; for example level 5, SearchAndDestroy, is one and level 7, Convoj, is not.
        var modes = new[] { 2, 4, 5, 7, 26, 27, 28, 29, 30, 31, 33 }.Select(l => GameSettings.GetMission(l).Mode).ToArray();
        Assert.Equal(new[] {
            Mission.eMissionMode.Soldier, Mission.eMissionMode.Cargo, Mission.eMissionMode.SearchAndDestroy, Mission.eMissionMode.Convoj,
            Mission.eMissionMode.PrecisionStrike, Mission.eMissionMode.CloseAirSupport, Mission.eMissionMode.Escort, Mission.eMissionMode.AttackSupply,
            Mission.eMissionMode.Deploy, Mission.eMissionMode.Build, Mission.eMissionMode.DeployFastRope }, modes);
        Assert.Equal(new[] { false, false, true, false, true, true, true, true, false, false, false },
            new[] { 2, 4, 5, 7, 26, 27, 28, 29, 30, 31, 33 }.Select(l => GameSettings.GetMission(l).IsAttackMission()).ToArray());
        // No Test mission is in the table, so an unknown level has no fallback.
        Assert.Null(GameSettings.GetMission(99));
    }

    [Fact]
    public void MedalFollowsTheBestTimeAgainstTheThreeThresholds()
    {
        Load(0);
        var m = GameSettings.GetMission(3);
        Assert.Equal(Mission.eMedal.None, User.GetMedal(3));
        // Times are tried at the boundaries: BronzeTime itself earns bronze, one below SilverTime
        // earns silver and TimeLimit earns gold, so a lower time gives a better medal.
        User.CompleteMission(3, m.BronzeTime);
        Assert.Equal(Mission.eMedal.Bronze, User.GetMedal(3));
        User.CompleteMission(3, m.SilverTime - 1);
        Assert.Equal(Mission.eMedal.Silver, User.GetMedal(3));
        User.CompleteMission(3, m.TimeLimit);
        Assert.Equal(Mission.eMedal.Gold, User.GetMedal(3));
        // A slower run later keeps the best time.
        User.CompleteMission(3, m.BronzeTime + 100);
        Assert.Equal(Mission.eMedal.Gold, User.GetMedal(3));
    }

    [Fact]
    public void HardwareBackSleepsThroughASceneChange()
    {
        Load(0);
        // Right after a level change the input flag is still off 0.3 s later and Escape opens no
        // dialog; a second after that it is back on and Escape does.
        CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.menu);
        EngineHost.Run(0.3f);
        Assert.False(ControlManager.ControlManagerUpdateInput);
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
        Assert.Null(CGame.popupLayer.dialogGUI);

        EngineHost.Run(1f);
        Assert.True(ControlManager.ControlManagerUpdateInput);
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        Assert.NotNull(CGame.popupLayer.dialogGUI);
        NoExceptions();
    }
}
