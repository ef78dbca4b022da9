using System;
using System.Collections.Generic;

/// <summary>
/// Ads through the network adapters. The calls without a network go to the first adapter, the only
/// one there is. A watched video comes back as OnVideoFinished, on a later frame.
/// </summary>
public class AdManager
{
    public event Action OnVideoFinished;
    public event Action OnVideoCancelled;
    public event Action<int> OnVirtualCurrencyEarned;

    Dictionary<eAdNetwork, IADAdapter> adapters;
    IADAdapter adapter;

    public AdManager(Dictionary<eAdNetwork, IADAdapter> adapters)
    {
        this.adapters = adapters;
        foreach (IADAdapter a in adapters.Values)
        {
            if (adapter == null)
                adapter = a;
            a.VideoAdFinished += () => { if (OnVideoFinished != null) OnVideoFinished(); };
        }
    }

    public bool IsVideoAdAvailable()
    {
        return adapter != null && adapter.IsVideoAdAvailable();
    }

    public void ShowVideoAd()
    {
        if (adapter != null)
            adapter.ShowVideoAd();
    }

    public bool IsFullscreenAdAvailable(eAdNetwork network)
    {
        IADAdapter a;
        return adapters.TryGetValue(network, out a) && a.IsFullscreenAdAvailable();
    }

    public void ShowFullscreenAd()
    {
        if (adapter != null)
            adapter.ShowFullscreenAd();
    }

    public void CacheFullscreenAd()
    {
        if (adapter != null)
            adapter.CacheFullscreenAd();
    }
}
