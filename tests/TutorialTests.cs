/*
 * Plays the whole tutorial from input alone and ends on the mission map. Content builds level 1's
 * ground, two checkpoint zones, four soldiers and three jeeps under an inactive enemies object
 * before Load(1). The test then walks each tutorial state with Hold, Click, Turn and WhileIn.
 * WhileIn repeats an action until the state changes and fails if it never does, so the states must
 * be passed in order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : MissionTest
{
    /// <summary>
    /// Touch points near the two bottom corners; the right one is placed from Screen.width when the
    /// class is first used.
    /// </summary>
    static readonly Touch LeftHalf = new Touch { position = new Vector2(10, 10) };
    static readonly Touch RightHalf = new Touch { position = new Vector2(Screen.width - 10, 10) };

    // The player's thumbs on the two halves of the screen.
    static void Hold(bool left, bool right) => Input.SetTouches(new[] { LeftHalf, RightHalf }.Where((t, i) => i == 0 ? left : right).ToArray());

    /// <summary>
    /// Presses and releases mouse button 0 with one frame each, so a tap is seen both down and up.
    /// </summary>
    static void Click()
    {
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        Input.SetMouseButton(0, false);
        EngineHost.Step();
    }

    // A turn key is read when it is let go.
    static void Turn(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineHost.Step();
        Input.SetKey(key, false);
        EngineHost.Step();
    }

    /// <summary>
    /// Runs act at most times times while the tutorial stays in state, then asserts it moved on;
    /// the default of 900 bounds a stuck state.
    /// </summary>
    static void WhileIn(Tutorial.eTutorialState state, System.Action act, int times = 900)
    {
        var tutorial = Object.FindObjectOfType<Tutorial>();
        for (int i = 0; i < times && tutorial.currentState == state; i++) act();
        Assert.NotEqual(state, tutorial.currentState);
    }

    [Fact]
    public void TutorialIsPlayedToItsEndByInputAndOpensTheMissionMap()
    {
        Scenes.Content = i =>
        {
            // Only level 1 gets this content; the first jeep becomes the tutorial's
            // turnupTutorialObject.
            if (i != 1) return;
            Scenes.Ground();
            var tutorial = Object.FindObjectOfType<Tutorial>();
            tutorial.tutorialSafeZone = Scenes.Zone(new Vector3(0, 0.5f, 0), "BaseZone", "start");
            tutorial.tutorialBaseZone = Scenes.Zone(new Vector3(-40, 0.5f, 0), "BaseZone", "base");
            tutorial.tutorialSafeZone.isCheckpoint = tutorial.tutorialBaseZone.isCheckpoint = true;
            for (int s = 0; s < 4; s++) Scenes.Soldier(new Vector3(30 + s, 0.9f, 0));
            var enemies = tutorial.transform.Find("enemies");
            for (int e = 0; e < 3; e++) Scenes.Jeep(new Vector3(70 + 5 * e, 0.5f, 0), true).transform.SetParent(enemies);
            enemies.gameObject.SetActive(false);
            tutorial.turnupTutorialObject = enemies.GetChild(0).GetComponent<EnemyController>();
        };
        Load(1);
        var tut = Find<Tutorial>();
        Assert.True(CGame.Instance.IsTutorial);
        Assert.Equal(HelicopterInfo.eType.Hind, Heli.Type);
        Assert.Equal(eControl.amateur, User.ControlDifficulty);
        Assert.Equal(Tutorial.eTutorialState.TakeOff1, tut.currentState);
        Assert.True(CGame.popupLayer.IsTutorialOpen());

        // Both thumbs down and thrust up past 15, then down below 10 and onto the ground.
        Hold(true, true);
        // Taps with both thumbs carry the take-off; Land1 is passed with thumbs off and Land2 with
        // both on until landed.
        WhileIn(Tutorial.eTutorialState.TakeOff1, () => Tap(true, true, 3));
        Hold(false, false);
        WhileIn(Tutorial.eTutorialState.Land1, () => EngineHost.Step());
        Hold(true, true);
        WhileIn(Tutorial.eTutorialState.Land2, () => EngineHost.Step());
        Assert.True(Heli.isLanded);
        WhileIn(Tutorial.eTutorialState.TakeOff2, () => Tap(true, true, 3));

        // Turn left, fly left past -50, level out, turn right and come back to the start zone.
        Turn(KeyCode.LeftShift);
        WhileIn(Tutorial.eTutorialState.RotateLeft, () => EngineHost.Step());
        Hold(true, false);
        // The flight stops as soon as the tutorial leaves GoLeft.
        FlyTo(-55, 6, () => tut.currentState != Tutorial.eTutorialState.GoLeft);
        Hold(false, true);
        WhileIn(Tutorial.eTutorialState.Restore, () => EngineHost.Step(), 100);
        Turn(KeyCode.RightShift);
        WhileIn(Tutorial.eTutorialState.RotateRight, () => EngineHost.Step(), 100);
        // Flies back toward 0 until RotateInfo ends, and the next state must be LeftHUD.
        FlyTo(0, 2, () => tut.currentState != Tutorial.eTutorialState.RotateInfo);
        Assert.Equal(Tutorial.eTutorialState.LeftHUD, tut.currentState);

        // The HUD tour, tap by tap, then the checkpoint: free ammunition, and take-off.
        Hold(false, false);
        // Thumbs are lifted and 1.5 s pass before the HUD taps; three more clicks follow LeftHUD.
        EngineHost.Run(1.5f);
        WhileIn(Tutorial.eTutorialState.LeftHUD, Click, 10);
        for (int i = 0; i < 3; i++) Click();
        var checkpoint = CGame.popupLayer.checkpointGUI;
        checkpoint.OnCheckpointButton();
        EngineHost.Step();
        // Take-off buttons stay hidden until the free ammunition is taken; then all show, and
        // take-off is sent as a pointer entering the first one.
        Assert.False(checkpoint.TakeOFFButtons[0].activeSelf);
        checkpoint.OnGetAmmo();
        EngineHost.Step();
        Assert.True(checkpoint.TakeOFFButtons.All(b => b.activeSelf));
        checkpoint.OnTakeoff(new PointerEventData { pointerEnter = checkpoint.TakeOFFButtons[0] });
        EngineHost.Run(0.5f);
        // Radar1 is clicked past with 0.3 s between clicks.
        WhileIn(Tutorial.eTutorialState.Radar1, () => { Click(); EngineHost.Run(0.3f); }, 10);

        // The four soldiers run aboard, and leave at the base.
        Assert.Equal(Tutorial.eTutorialState.PickUp, tut.currentState);
        // Setting down at 26, near the soldiers at 30 to 33, picks them up; setting down at the
        // base at -40 drops them, so saved reaches 4.
        FlyTo(26, 6);
        SetDownAt(26);
        EngineHost.Run(3f);
        Assert.Equal(Tutorial.eTutorialState.RotateInfo2, tut.currentState);
        FlyTo(-40, 8);
        SetDownAt(-40);
        EngineHost.Run(3f);
        Assert.Equal(4, GM.saved);
        Assert.Equal(Tutorial.eTutorialState.Destroy, tut.currentState);

        // The guns take the three enemies; each hint slows time until it is tapped away.
        for (int i = 0; i < 200 && GM.destroyedEnemies < 3; i++)
        {
            // Each pass flies briefly toward 55; when a hint has slowed time below 0.5, four
            // clicks 1.1 s apart dismiss it. The loop stops after 200 passes.
            FlyTo(55, 10, () => false, 0.4f);
            if (Time.timeScale < 0.5f)
                for (int c = 0; c < 4; c++) { EngineHost.Run(1.1f); Click(); }
        }
        EngineHost.Step();
        Assert.Equal(3, GM.destroyedEnemies);
        Assert.Equal(Tutorial.eTutorialState.EndMission, tut.currentState);

        // Signing in before the last landing lets the tutorial achievement be reported.
        PluginManager.social.Login();
        FlyTo(0, 6);
        SetDownAt(0);
        // Setting down at 0 marks the tutorial as played and sets success at once; 1.5 s later the
        // success popup is up.
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_PLAYED", 0));
        Assert.Equal(GameManager.eState.success, GM.State);
        EngineHost.Run(1.5f);
        var success = Find<TutorialSuccessGUI>();
        Assert.NotNull(success);
        Assert.Contains(PluginManager.Achievements[(int)eAchievement.CompleteTutorial], Prime31.PlayGameServices.Unlocked);

        // Next leads to scene index 0 with the mission selection screen open.
        success.OnNext();
        EngineHost.Run(1f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Find<SelectMissionGUI>());
        NoExceptions();
    }
}
