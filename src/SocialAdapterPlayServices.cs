using System.Collections.Generic;
using Prime31;

/// <summary>
/// Google Play games: sign-in, achievements and leaderboards, with the ids in PluginManager.
/// </summary>
public class SocialAdapterPlayServices : ISocialAdapter
{
    /// <summary>
    /// The service's achievements, empty until InitAllAchis reads them; never null.
    /// </summary>
    public static List<GPGAchievementMetadata> allachis = new List<GPGAchievementMetadata>();

    /// <summary>
    /// Runs every frame while allachis is empty, so it only asks when signed in.
    /// </summary>
    public static void InitAllAchis()
    {
        if (PlayGameServices.isSignedIn())
        {
            allachis = PlayGameServices.getAllAchievementMetadata();
        }
    }

    /// <summary>
    /// Reveals the star achievements and adds the newly collected stars to each; the service
    /// drops it while signed out.
    /// </summary>
    public static void PostAndRevealAchi(int difference)
    {
        for (int i = (int)eAchievement.stars10; i <= (int)eAchievement.stars90; i++)
        {
            PlayGameServices.revealAchievement(PluginManager.Achievements[i]);
            PlayGameServices.incrementAchievement(PluginManager.Achievements[i], difference);
        }
    }

    public override bool IsLoggedIn()
    {
        return PlayGameServices.isSignedIn();
    }

    public override void Login()
    {
        PlayGameServices.authenticate();
    }

    public override void Logout()
    {
        PlayGameServices.signOut();
    }

    public override void ReportAchievement(eAchievement id, float value)
    {
        if (value >= 100f)
            PlayGameServices.unlockAchievement(PluginManager.Achievements[(int)id]);
        else
            PlayGameServices.incrementAchievement(PluginManager.Achievements[(int)id], (int)value);
    }

    public override void SubmitScore(eLeaderboard id, long score)
    {
        PlayGameServices.submitScore(PluginManager.Leaderboards[(int)id], score);
    }

    public override void ShowAchievements()
    {
        PlayGameServices.showAchievements();
    }

    public override void ShowLeaderboards()
    {
        PlayGameServices.showLeaderboards();
    }
}
