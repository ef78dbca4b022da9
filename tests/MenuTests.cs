/*
 * Goes through the menus into a mission. Choosing a mission on the map either refuses with a
 * dialog or opens the briefing, and starting from the briefing loads the mission's scene into
 * flight preparation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MissionSelectOpensBriefingOfUnlockedAndRefusesLocked()
    {
        var map = OpenMap();

        // One past the current level is still locked, so a dialog opens and no briefing is
        // created.
        map.OnSelectMission(User.ActLevel + 1);
        Assert.NotNull(CGame.popupLayer.dialogGUI);
        Assert.Null(Find<MissionDetailsGUI>());
        CGame.popupLayer.CloseDialogGUI();

        map.OnSelectMission(User.ActLevel);
        EngineHost.Step();
        var details = Find<MissionDetailsGUI>();
        Assert.NotNull(details);
        Assert.Equal(Mission.eMissionMode.Soldier.ToString(), details.Type.text);
        NoExceptions();
    }

    [Fact]
    public void BriefingStartLoadsTheMissionSceneAndFlightPreparation()
    {
        Load(0);
        CGame.popupLayer.ShowMissionDetailsGUI(2);
        Find<MissionDetailsGUI>().OnStart();
        // Two seconds give the scene load and the flight preparation time to appear.
        EngineHost.Run(2f);

        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(2, CGame.gameManager.mission.Level);
        Assert.NotNull(CGame.menuLayer.StartGameGUI);
        Assert.Equal(GameManager.eState.waitToStart, CGame.gameManager.State);
        NoExceptions();
    }
}
