/*
 * Saves seven lives and 4321 coins, restarts so that only PlayerPrefs keeps them, and expects the
 * main menu to show both again, with time scaled to 0.1.
 */
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void StartShowsMainMenuWithSavedLivesAndCoins()
    {
        Load(0);
        User.Lifes = 7;
        User.coins = 4321;
        User.Save(false);
        Restart();

        Load(0);

        var menu = Find<MainMenuGUI>();
        Assert.NotNull(menu);
        Assert.Equal("7/10", menu.Lifes.text);
        Assert.Contains("4321", menu.Money.text);
        Assert.Equal(0.1f, Time.timeScale, 3);
        NoExceptions();
    }
}
