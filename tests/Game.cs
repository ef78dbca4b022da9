// Test helper: every test starts the player afresh, with a fresh user, on the start's scene builder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

    protected GameTest()
    {
        EngineHost.Echo = false;
        EngineHost.Reset();
        PlayerPrefs.FilePath = prefs;
        Prime31.PlayGameServices.Reset();
        Prime31.EtceteraAndroid.Reset();
        Prime31.FacebookAndroid.Reset();
        Supersonic.Agent.Reset();
        GooglePlayBilling.Billing.Reset();
        Scenes.Content = null;
        Scenes.Register();
        // User.Reset sizes its lists from the mission table, so a GameSettings must have woken.
        var settings = new GameObject("GameSettings").AddComponent<GameSettings>();
        User.Reset();
        UnityEngine.Object.DestroyImmediate(settings.gameObject);
        User.started = false;
        User.ShowMissionSelect = false;
        User.watchingvideo = false;
        SaveableObject.Init();
    }

    public void Dispose()
    {
        Scenes.Content = null;
        PlayerPrefs.FilePath = null;
        File.Delete(prefs);
    }

    /// <summary>Loads a scene and runs a few frames.</summary>
    protected static void Load(int index, float seconds = 0.5f)
    {
        EngineHost.LoadScene(index);
        EngineHost.Run(seconds);
    }

    /// <summary>Quits and starts the player again: only what was saved to PlayerPrefs is left.</summary>
    protected static void Restart()
    {
        EngineHost.Quit();
        EngineHost.Reset();
        User.started = false;
        User.coins = 0;
        typeof(User).GetField("lifes", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
    }

    /// <summary>From the main menu to the mission map, as a player who has played the tutorial.</summary>
    protected static SelectMissionGUI OpenMap()
    {
        Load(0);
        PlayerPrefs.SetInt("TUTORIAL_PLAYED", 1);
        Find<MainMenuGUI>().OnStart();
        EngineHost.Step();
        var map = Find<SelectMissionGUI>();
        Assert.NotNull(map);
        return map;
    }

    /// <summary>Runs whole seconds of frames until the condition holds or the seconds are up.</summary>
    protected static void RunUntil(Func<bool> done, int seconds)
    {
        for (int i = 0; i < seconds && !done(); i++) EngineHost.Run(1f);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>The store's own state: whether billing is supported on this device.</summary>
    protected static void StoreSupported(bool on) =>
        typeof(GooglePlayBilling.Billing).GetField("supported", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, on);

    protected static void NoExceptions()
    {
        if (EngineHost.Exceptions.Count > 0) Assert.Fail(EngineHost.Exceptions.Count + " exceptions, first: " + EngineHost.Exceptions[0]);
    }
}
