using System;

/// <summary>
/// An ad network behind AdManager. Every hook does nothing here; Init runs from this constructor,
/// as in IAnalyticsAdapter. A subclass reports a watched video with OnVideoAdFinished.
/// </summary>
public class IADAdapter
{
    public eAdNetwork adNetwork;
    public event Action VideoAdStarted;
    public event Action VideoAdFinished;

    public IADAdapter()
    {
        Init();
    }

    public virtual void Init()
    {
    }

    public virtual bool IsFullscreenAdAvailable()
    {
        return false;
    }

    public virtual bool CacheFullscreenAd()
    {
        return false;
    }

    public virtual bool CacheFullscreenAd(string param)
    {
        return false;
    }

    public virtual bool ShowFullscreenAd()
    {
        return false;
    }

    public virtual bool ShowFullscreenAd(string param)
    {
        return false;
    }

    public virtual bool IsVideoAdAvailable()
    {
        return false;
    }

    public virtual void ShowVideoAd()
    {
    }

    public virtual void CacheVideoAd()
    {
    }

    protected void OnVideoAdStart()
    {
        if (VideoAdStarted != null)
            VideoAdStarted();
    }

    protected void OnVideoAdFinished()
    {
        if (VideoAdFinished != null)
            VideoAdFinished();
    }
}
