using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : MissionTest
{
    [Fact]
    public void TutorialStartsInFlightStepsOnAndEndsAtMissionSelect()
    {
        SafeZone start = null, baseZone = null;
        Scenes.Content = i =>
        {
            if (i != 1) return;
            Scenes.Ground();
            var tutorial = Object.FindObjectOfType<Tutorial>();
            start = Scenes.Zone(new Vector3(0, 0.5f, 0), "BaseZone", "start");
            baseZone = Scenes.Zone(new Vector3(-40, 0.5f, 0), "BaseZone", "base");
            tutorial.tutorialSafeZone = start;
            tutorial.tutorialBaseZone = baseZone;
            for (int s = 0; s < 4; s++) Scenes.Soldier(new Vector3(30 + s, 0.9f, 0));
            var enemies = tutorial.transform.Find("enemies");
            for (int e = 0; e < 3; e++) Scenes.Jeep(new Vector3(60 + 5 * e, 0.5f, 0), true).transform.SetParent(enemies);
            tutorial.turnupTutorialObject = enemies.GetChild(0).GetComponent<EnemyController>();
            tutorial.TakeOffButtons = new[] { Scenes.Child(tutorial.gameObject, "b0"), Scenes.Child(tutorial.gameObject, "b1") };
        };
        Load(1);
        var tut = Find<Tutorial>();
        Assert.True(CGame.Instance.IsTutorial);
        Assert.Equal(GameManager.eState.inprogress, GM.State);
        Assert.Equal(HelicopterInfo.eType.Hind, Heli.Type);
        Assert.Equal(eControl.amateur, User.ControlDifficulty);
        Assert.Equal(Tutorial.eTutorialState.TakeOff1, tut.currentState);
        Assert.True(CGame.popupLayer.IsTutorialOpen());

        // Both halves of the screen held, and both thrust keys: the helicopter climbs to the next step.
        Input.SetTouches(new Touch { position = new Vector2(10, 10) }, new Touch { position = new Vector2(Screen.width - 10, 10) });
        for (int i = 0; i < 60 && tut.currentState == Tutorial.eTutorialState.TakeOff1; i++)
        {
            Input.SetKey(KeyCode.LeftControl, true);
            Input.SetKey(KeyCode.RightControl, true);
            EngineHost.Step();
            Input.SetKey(KeyCode.LeftControl, false);
            Input.SetKey(KeyCode.RightControl, false);
            EngineHost.Step();
        }
        Input.SetTouches();
        Assert.Equal(Tutorial.eTutorialState.Land1, tut.currentState);

        // The tutorial's own end: every soldier saved, three enemies down, landed at the base.
        PluginManager.social.Login();
        GM.saved = 4;
        GM.destroyedEnemies = 3;
        LandAt(baseZone.transform.position, 2f);
        Assert.Equal(GameManager.eState.success, GM.State);
        EngineHost.Run(1.5f);
        var success = Find<TutorialSuccessGUI>();
        Assert.NotNull(success);
        Assert.Contains(PluginManager.Achievements[(int)eAchievement.CompleteTutorial], Prime31.PlayGameServices.Unlocked);

        success.OnNext();
        EngineHost.Run(1f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Find<SelectMissionGUI>());
        NoExceptions();
    }
}
