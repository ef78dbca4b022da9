/*
 * Covers the wall-clock life timer and the saved game. The first test sets the next-life date into
 * the past and expects the lives and the countdown to catch up on the next frame. The second test
 * saves progress, changes values in memory after a restart, edits the stored JSON, and checks that
 * loading brings every saved value back.
 */
using System;
using UnityEngine;
using Xunit;

public class LivesTests : GameTest
{
    [Fact]
    public void LivesComeBackOnTheWallClockUpToTheMaximum()
    {
        Load(0);
        int period = TimeManager.Instance.LifeRegenerationTime;
        User.Lifes = 5;
        // The date is one period plus one second overdue. That makes two lives due: one at the
        // date and one a period later, a second ago. So 5 becomes 7, and the countdown restarts
        // with nearly a full period left.
        User.NextLifeDate = DateTime.Now.AddSeconds(-period - 1);
        EngineHost.Step();
        Assert.Equal(7, User.Lifes);
        Assert.InRange(TimeManager.Instance.Counter, period - 5, period);
        EngineHost.Run(0.5f);
        Assert.Contains(":", Find<MainMenuGUI>().Timeleft.text);

        // Time spent away counts, but never past the maximum.
        User.NextLifeDate = DateTime.Now.AddSeconds(-10 * period);
        EngineHost.Step();
        Assert.Equal(User.MaxLifes, User.Lifes);
        Assert.Equal(0f, TimeManager.Instance.Counter);
        NoExceptions();
    }

    [Fact]
    public void ProgressIsSavedAndLoadedAcrossARestart()
    {
        Load(0);
        User.ActLevel = 6;
        User.BuyHelicopter(HelicopterInfo.eType.Cobra);
        User.BuyWeapon(WeaponInfo.eType.Rocket);
        User.CompleteMission(3, 95.5f);
        User.IsMusicEnabled = false;
        User.Save(false);
        Restart();
        // Set to other values after the restart, so the asserts after loading show that the saved
        // values replaced them.
        User.ActLevel = 2;
        User.IsMusicEnabled = true;
        // The save also holds two dogtags found in mission 3.
        var saved = (System.Collections.Hashtable)MiniJSON_Old.JsonDecode(PlayerPrefs.GetString("saveData"));
        saved["DTD"] = new System.Collections.ArrayList { "3,1,2" };
        PlayerPrefs.SetString("saveData", MiniJSON_Old.JsonEncode(saved));

        Load(0);
        Assert.Equal(6, User.ActLevel);
        Assert.True(User.isHelicopterOwned(HelicopterInfo.eType.Cobra));
        Assert.True(User.isWeaponOwned(WeaponInfo.eType.Rocket));
        Assert.Equal(95.5f, User.GetMissionTime(3), 2);
        Assert.False(User.IsMusicEnabled);
        Assert.Equal(2, User.GetAllFoundDogtags());
        // Loading the save again (as a cloud load does) keeps the same dogtags.
        User.Load();
        Assert.Equal(2, User.GetAllFoundDogtags());
        NoExceptions();
    }
}
