/*
 * Takes off with TakeOff(2), presses Escape in flight, and checks that the pause popup stops time,
 * toggles sound, and that Resume brings back a time scale of 1.
 */
using UnityEngine;
using Xunit;

public class PauseTests : MissionTest
{
    [Fact]
    public void BackInFlightPausesAndResumeRestoresTime()
    {
        TakeOff(2, () => { });
        EngineHost.Run(1.2f);
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        Assert.True(CGame.popupLayer.HasPauseGUI());
        // The time scale is read a frame after the popup appears.
        EngineHost.Step();
        Assert.Equal(0f, Time.timeScale);

        var pause = Find<PauseGUI>();
        pause.OnSound();
        Assert.False(User.IsSoundEnabled);
        pause.OnResume();
        EngineHost.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CGame.popupLayer.HasPauseGUI());
        NoExceptions();
    }
}
