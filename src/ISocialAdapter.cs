/// <summary>
/// A games service behind SocialManager. Every hook does nothing here; Init runs from this
/// constructor, as in IAnalyticsAdapter.
/// </summary>
public class ISocialAdapter
{
    public ISocialAdapter()
    {
        Init();
    }

    public virtual void Init()
    {
    }

    public virtual bool IsLoggedIn()
    {
        return false;
    }

    public virtual void Login()
    {
    }

    public virtual void Logout()
    {
    }

    public virtual void ReportAchievement(eAchievement id, float value)
    {
    }

    public virtual void SubmitScore(eLeaderboard id, long score)
    {
    }

    public virtual void ShowAchievements()
    {
    }

    public virtual void ShowLeaderboards()
    {
    }
}
