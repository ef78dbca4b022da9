/*
 * Drives the options screen opened from the main menu and checks each effect against the live User
 * state and the JSON save kept in PlayerPrefs. Open and SavedKey are the shared helpers: a test
 * opens the screen, presses option buttons, then reads User fields or one key from the decoded
 * "saveData" string. The cloud-save and wait-popup tests step the engine with EngineHost.Run
 * between presses so that delayed completions and timed closes happen before the asserts. Every
 * test ends with NoExceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
    /// <summary>
    /// Loads with index 0, presses the main menu's options button and steps one frame before
    /// looking the screen up; the test fails here if no OptionsGUI appears.
    /// </summary>
    static OptionsGUI Open()
    {
        Load(0);
        Find<MainMenuGUI>().OnOptions();
        EngineHost.Step();
        var options = Find<OptionsGUI>();
        Assert.NotNull(options);
        return options;
    }

    /// <summary>
    /// Decodes all of "saveData" as a Hashtable and returns one entry as text, so asserts compare
    /// strings such as "0"; a missing key gives null from the indexer and ToString then throws.
    /// </summary>
    static string SavedKey(string key) => ((System.Collections.Hashtable)MiniJSON_Old.JsonDecode(PlayerPrefs.GetString("saveData")))[key].ToString();

    [Fact]
    public void SoundMusicQualityAndControlAreToggledAndSaved()
    {
        var options = Open();
        // Menu music must already be playing when the options open, so the music toggle has
        // something to stop.
        Assert.Contains(FMODUnity.RuntimeManager.Created, e => e.Path.Contains("Music_Menu") && e.State == FMOD.Studio.PLAYBACK_STATE.PLAYING);

        // Each audio toggle is checked three ways: the User flag, the live audio object becoming
        // null, and the value written to the save.
        options.OnMusic();
        Assert.False(User.IsMusicEnabled);
        Assert.Null(CGame.Instance.audio_menumusic);
        Assert.Equal("0", SavedKey("ISE"));

        options.OnSounds();
        Assert.False(User.IsSoundEnabled);
        Assert.Null(SoundManager.Instance.GetEvent(SoundManager.eSoundType.GUI));
        Assert.Equal("0", SavedKey("IVE"));

        // Quality and control difficulty are only checked to change from the value captured just
        // before the press, not to reach a given value.
        var quality = User.Quality;
        options.OnQuality();
        Assert.NotEqual(quality, User.Quality);

        var control = User.ControlDifficulty;
        options.OnControlDifficulty();
        Assert.NotEqual(control, User.ControlDifficulty);
        NoExceptions();
    }

    [Fact]
    public void ControlHintDifficultyButtonStepsTheDifficultyAndSaves()
    {
        Load(0);
        // The control hint popup is opened directly rather than from the options screen, and needs
        // one frame before its button can be found.
        CGame.popupLayer.ShowControlHintGUI();
        EngineHost.Step();
        var control = User.ControlDifficulty;
        // The click is sent with a null event; the saved "CDY" entry must hold the new enum value
        // as an integer string, so a value of 2 is stored as "2".
        Find<ControlHintGUI>().btn_control_difficulty.OnPointerClick(null);
        Assert.NotEqual(control, User.ControlDifficulty);
        Assert.Equal(((int)User.ControlDifficulty).ToString(), SavedKey("CDY"));
        NoExceptions();
    }

    [Fact]
    public void DeviceLanguageIsTakenWhenNoneIsSaved()
    {
        // The device language is set before loading so start-up sees it; this relies on no
        // language having been saved yet.
        Application.systemLanguage = SystemLanguage.Spanish;
        Load(0);
        Assert.Equal(Language.eLanguage.Spanish, Localization.Instance.CurrentLanguageId);
        NoExceptions();
    }

    [Fact]
    public void LanguageSwitchGoesToTheNextLanguageAndIsKept()
    {
        var options = Open();
        // One press moves from English to French, and the new language is stored under "Lang" as
        // its enum integer.
        Assert.Equal(Language.eLanguage.English, Localization.Instance.CurrentLanguageId);
        options.OnLocalization();
        Assert.Equal(Language.eLanguage.French, Localization.Instance.CurrentLanguageId);
        Assert.Equal((int)Language.eLanguage.French, PlayerPrefs.GetInt("Lang"));
        NoExceptions();
    }

    [Fact]
    public void CreditsScrollToTheEndAndReportTheAchievementWhenSignedIn()
    {
        var options = Open();
        // Signing in first matters, since the credits achievement is expected in the unlocked
        // list.
        options.OnLogInOut();
        Assert.True(PluginManager.social.IsLoggedIn());
        options.OnCredits();
        EngineHost.Step();
        var credits = Find<CreditsGUI>();
        Assert.NotNull(credits);
        Assert.False(string.IsNullOrEmpty(credits.content.text));
        // The long run lets the credits reach their end before the achievement is looked for.
        EngineHost.Run(30f, 0.1f);
        Assert.Contains(PluginManager.Achievements[(int)eAchievement.WatchCredits], Prime31.PlayGameServices.Unlocked);

        // Closing the credits returns to the options screen.
        credits.OnClose();
        EngineHost.Step();
        Assert.NotNull(Find<OptionsGUI>());
        NoExceptions();
    }

    [Fact]
    public void CloudSaveFailsSignedOutAndRestoresProgressSignedIn()
    {
        var options = Open();
        // Signed out, a cloud save must raise a dialog; closing it lets later dialogGUI checks
        // start from null.
        options.OnSaveToCloud();
        EngineHost.Step();
        Assert.NotNull(CGame.popupLayer.dialogGUI);
        CGame.popupLayer.CloseDialogGUI();

        options.OnLogInOut();
        // An empty cloud slot leaves the local save as it is.
        Prime31.PlayGameServices.saveSnapshot("Dustoff2SaveFile", true, new byte[0], "", Prime31.GPGSnapshotConflictPolicy.LAST_KNOWN_GOOD);
        // Five coins are written to the local save first, so the "MON" check after the load shows
        // nothing overwrote it.
        User.coins = 5;
        User.Save(false);
        options.OnLoadFromCloud();
        EngineHost.Run(0.2f);
        Assert.Equal("5", SavedKey("MON"));

        // The cloud now holds 777; no dialog after the run means the save did not fail. The local
        // copy is then reset to 5, so reading 777 afterwards can only come from the cloud restore.
        User.coins = 777;
        options.OnSaveToCloud();
        EngineHost.Run(0.2f);
        Assert.Null(CGame.popupLayer.dialogGUI);

        User.coins = 5;
        User.Save(false);
        options.OnLoadFromCloud();
        EngineHost.Run(0.2f);
        Assert.Equal(777, User.coins);
        NoExceptions();
    }

    [Fact]
    public void WaitPopupClosesASecondAfterTheLastCloseAndOnlyItself()
    {
        Open();
        var popups = CGame.popupLayer;
        // Two closes 0.5 s apart: 0.7 s after the second close (1.2 s after the first) the popup
        // is still open, and 1.2 s after it the popup is gone, so the one-second delay counts from
        // the last close.
        popups.ShowWaitGUI("cloudsave");
        popups.CloseWaitGUI();
        EngineHost.Run(0.5f);
        popups.CloseWaitGUI();
        EngineHost.Run(0.7f);
        Assert.True(popups.IsWaitGUIOpen());
        EngineHost.Run(0.5f);
        Assert.False(popups.IsWaitGUIOpen());

        // A new wait popup opened while an earlier one waits to close stays up.
        popups.ShowWaitGUI("cloudsave");
        popups.CloseWaitGUI();
        EngineHost.Run(0.5f);
        // This popup opens 0.5 s after the first was asked to close; 0.7 s later, 1.2 s after that
        // close, it is still up and is the only WaitGUI in the scene.
        popups.ShowWaitGUI("cloudload");
        EngineHost.Run(0.7f);
        Assert.True(popups.IsWaitGUIOpen());
        Assert.Single(Object.FindObjectsOfType<WaitGUI>());
        NoExceptions();
    }
}
