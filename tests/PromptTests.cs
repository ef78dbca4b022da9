/*
 * Covers three prompts: the notification opt-in, the rate request and the quit dialog raised by
 * Escape on the main menu. Each is checked through User flags and the records kept by Application
 * and the plugin classes.
 */
using UnityEngine;
using Xunit;

public class PromptTests : GameTest
{
    [Fact]
    public void NotificationPromptYesSchedulesTheLivesNoticeOnPause()
    {
        Load(0);
        CGame.popupLayer.ShowNotificationGUI();
        CGame.popupLayer.NotificationGUI.OnYes();
        Assert.True(LocalNotification.userwantsnotif);
        Assert.False(User.askedForNotification);

        // With 8 lives, pausing must schedule exactly one notice, between one and two
        // life-regeneration times ahead, and resuming must clear it.
        User.Lifes = 8;
        EngineHost.SendApplicationPause(true);
        var scheduled = Assert.Single(Prime31.EtceteraAndroid.Scheduled);
        Assert.InRange(scheduled.secondsFromNow, TimeManager.Instance.LifeRegenerationTime, 2 * TimeManager.Instance.LifeRegenerationTime);
        EngineHost.SendApplicationPause(false);
        Assert.Empty(Prime31.EtceteraAndroid.Scheduled);
        NoExceptions();
    }

    [Fact]
    public void RatePromptYesOpensTheStoreAndStopsAsking()
    {
        Load(0);
        CGame.popupLayer.ShowRateGUI(string.Empty);
        CGame.popupLayer.RateGUI.OnYes();
        Assert.NotNull(Application.LastOpenedURL);
        Assert.False(User.askForRate);
        Assert.Equal(-1, User.nextRateAsk);
        NoExceptions();
    }

    [Fact]
    public void BackOnTheMainMenuAsksToQuitAndYesQuits()
    {
        Load(0);
        // Escape is pressed only after a first frame on the menu, and the dialog is read a frame
        // after release; Yes then sets QuitRequested.
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
        var dialog = CGame.popupLayer.dialogGUI;
        Assert.NotNull(dialog);
        Assert.False(Application.QuitRequested);
        dialog.OnYes();
        Assert.True(Application.QuitRequested);
        NoExceptions();
    }
}
