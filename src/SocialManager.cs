using System.Collections.Generic;

/// <summary>
/// Achievements, leaderboards and sign-in, forwarded to the default adapter.
/// </summary>
public class SocialManager
{
    Dictionary<eSocialAdapter, ISocialAdapter> adapters;
    ISocialAdapter adapter;

    public SocialManager(Dictionary<eSocialAdapter, ISocialAdapter> adapters)
    {
        this.adapters = adapters;
    }

    public void SetDefaultAdapter(eSocialAdapter id)
    {
        adapters.TryGetValue(id, out adapter);
    }

    public bool IsLoggedIn()
    {
        return adapter != null && adapter.IsLoggedIn();
    }

    public void Login()
    {
        if (adapter != null)
            adapter.Login();
    }

    public void Logout()
    {
        if (adapter != null)
            adapter.Logout();
    }

    /// <summary>
    /// A value of 100 unlocks the achievement; a smaller one adds that many steps.
    /// </summary>
    public void ReportAchievement(eAchievement id, float value)
    {
        if (adapter != null)
            adapter.ReportAchievement(id, value);
    }

    public void SubmitScore(eLeaderboard id, long score)
    {
        if (adapter != null)
            adapter.SubmitScore(id, score);
    }

    public void ShowAchievements()
    {
        if (adapter != null)
            adapter.ShowAchievements();
    }

    public void ShowLeaderboards()
    {
        if (adapter != null)
            adapter.ShowLeaderboards();
    }
}
