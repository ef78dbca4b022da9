/*
 * Checks how a mission ends. FlySoldierMission builds a line of start zone, soldier, checkpoint
 * and base along x. Tests then place the helicopter with LandAt instead of flying it. They check
 * the completed popup with its stars, scores and the next scene; the failed popup with its cause
 * and restart; and the checkpoint menu, whose paid save lets a crash continue from there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class MissionEndTests : MissionTest
{
    /// <summary>
    /// Set by the content callback, so they are only valid after TakeOff has loaded the scene.
    /// </summary>
    Soldier soldier;
    SafeZone start, checkpoint, zone;

    /// <summary>
    /// Builds zones at x 0, 60 and 100 with a soldier at 20. When armed, it adds an enemy jeep at
    /// 48, sets the level to 3 and buys and mounts the M60 in the door slot during preparation.
    /// </summary>
    void FlySoldierMission(bool armed = false)
    {
        TakeOff(2, () =>
        {
            start = Scenes.Zone(new Vector3(0, 0.5f, 0), "BaseZone", "start");
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            checkpoint = Scenes.Zone(new Vector3(60, 0.5f, 0), "Checkpoint", "checkpoint");
            zone = Scenes.Zone(new Vector3(100, 0.5f, 0), "BaseZone");
            if (armed) Scenes.Jeep(new Vector3(48, 0.5f, 0));
        }, start =>
        {
            if (!armed) return;
            User.ActLevel = 3;
            Equip(start, WeaponInfo.eType.M60DoorMounted, WeaponCard.eWeaponSlot.Door);
        });
    }

    static void Crash()
    {
        // The damage is far beyond any health, so the helicopter dies at once, and 1.5 seconds let
        // the failed state settle.
        Heli.AddHealth(-10000f, GameManager.eDeathType.crash);
        EngineHost.Run(1.5f);
        Assert.Equal(GameManager.eState.failed, GM.State);
    }

    [Fact]
    public void CompletedMissionGivesStarsAndUnlocksAndOpensTheNext()
    {
        FlySoldierMission();
        // Logs in before landing, ahead of the leaderboard and achievement reports checked below.
        PluginManager.social.Login();
        // Placing the helicopter on the soldier picks him up, and setting it down at the base then
        // completes the mission.
        LandAt(soldier.transform.position);
        LandAt(zone.transform.position, 2f);
        Assert.Equal(GameManager.eState.success, GM.State);
        EngineHost.Run(1.5f);

        var completed = CGame.popupLayer.missionCompletedGUI;
        Assert.True(completed != null && completed.gameObject.activeInHierarchy);
        // Finishing mission 2 raises the level to 3, which is also the scene that Next loads.
        Assert.Equal(3, User.ActLevel);
        // One star for completing, one for no continue; the time star needs the limit.
        Assert.Equal(User.CurrentMissionrewards, User.Missionrewards[2]);
        Assert.True((User.Missionrewards[2] & 4) == 4);
        Assert.True(User.GetMissionTime(2) < float.MaxValue);
        // The time goes to the mission's leaderboard, the new stars to the star achievements.
        Assert.True(Prime31.PlayGameServices.Scores.ContainsKey(PluginManager.Leaderboards[(int)eLeaderboard.mission1]));
        Assert.True(Prime31.PlayGameServices.Steps[PluginManager.Achievements[(int)eAchievement.stars10]] >= 2);
        Assert.Equal(1, Prime31.PlayGameServices.Steps[PluginManager.Achievements[(int)eAchievement.Transport200Soldiers]]);

        completed.OnNext();
        EngineHost.Run(1f);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        NoExceptions();
    }

    [Fact]
    public void FailedMissionShowsTheCauseAndRestartsTheScene()
    {
        // Unarmed, in reach of an enemy jeep's gun: it shoots the helicopter down, with the sound off.
        User.IsSoundEnabled = false;
        // The sound setting is saved before take-off.
        User.Save();
        TakeOff(2, () => { Scenes.Soldier(new Vector3(20, 0.9f, 0)); Scenes.Jeep(new Vector3(12, 0.5f, 0)); });
        RunUntil(() => GM.State != GameManager.eState.inprogress, 30);
        Assert.Equal(GameManager.eState.failed, GM.State);
        Assert.Equal(GameManager.eDeathType.shotDown, GM.deathType);
        EngineHost.Run(1.5f);
        var failed = CGame.popupLayer.missionFailedGUI;
        Assert.True(failed != null && failed.gameObject.activeInHierarchy);
        // No checkpoint was paid for, so the failed popup hides its checkpoint button.
        Assert.False(failed.btn_checkpoint.gameObject.activeSelf);

        failed.OnRestart();
        EngineHost.Run(1f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(CGame.menuLayer.StartGameGUI);
        NoExceptions();
    }

    [Fact]
    public void CheckpointServiceRearmsAndSavesForCoinsAndContinueReturnsThere()
    {
        FlySoldierMission(armed: true);
        // On the way the door gun fires at a jeep by itself.
        LandAt(new Vector3(35, 1, 0), 3f);
        var gun = GM.mainWeapons[0];
        Assert.True(gun.CurrentAmmo < gun.MaxAmmo);
        LandAt(checkpoint.transform.position, 1f);
        var cp = CGame.popupLayer.checkpointGUI;
        Assert.NotNull(cp);

        // Opening the checkpoint menu pauses the game by setting the time scale to zero.
        cp.OnCheckpointButton();
        Assert.Equal(0f, Time.timeScale);
        // With no store the free-save purchase says so and leaves the player free to watch videos.
        StoreSupported(false);
        cp.OnBuyFreeSave();
        CGame.popupLayer.dialogGUI.OnYes();
        Assert.False(User.watchingvideo);
        CGame.popupLayer.CloseDialogGUI();
        // Enough coins for the ammo, so that what is left afterward shows the refill cost.
        User.coins = 500;
        cp.OnGetAmmo();
        Assert.Equal(gun.MaxAmmo, gun.CurrentAmmo);
        int left = User.coins;
        Assert.True(left < 500);
        cp.OnCheckpoint();
        // Saving at the checkpoint costs exactly 100 coins on top of the ammo.
        Assert.Equal(left - 100, User.coins);
        cp.OnTakeoff(new PointerEventData { pointerEnter = new GameObject("lightgray") });
        // Taking off resumes time and leaves the checkpoint recorded as saved.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(SaveableObject.Saved);

        // Moved away from the checkpoint before the crash, so that returning there can be
        // measured.
        Heli.transform.position = new Vector3(80, 10, 0);
        EngineHost.Step();
        Crash();
        var failed = CGame.popupLayer.missionFailedGUI;
        Assert.True(failed.btn_checkpoint.gameObject.activeSelf);
        failed.OnLastCheckPoint();
        EngineHost.Run(0.5f);
        Assert.Equal(GameManager.eState.inprogress, GM.State);
        // Continuing from the checkpoint counts one continue and puts the helicopter back within 3
        // units of the checkpoint's x and 1 unit of the stored height.
        Assert.Equal(1, GM.continues);
        Assert.True(Mathf.Abs(Heli.transform.position.x - checkpoint.transform.position.x) < 3f);
        Assert.True(Mathf.Abs(Heli.transform.position.y - GM.checkPoint.y) < 1f);
        NoExceptions();
    }
}
