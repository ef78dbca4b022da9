/*
 * Analytics adapter that only tracks readiness: Init waits for connectivity by subscribing itself
 * to PluginManager.OnConnectionOpened, then unsubscribes and sets initialized, while the page view
 * and event calls do nothing.
 */
using System.Collections.Generic;

public class AnalyticsAdapterEditor : IAnalyticsAdapter {
	private bool initialized;

	public AnalyticsAdapterEditor() {}

	public override void Init() {
		if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) {
			PluginManager.OnConnectionOpened += Init;
			return;
		}

		PluginManager.OnConnectionOpened -= Init;

		initialized = true;
	}
	
	public override void PageView(ePageView p) {
	}
	
	public override void TrackEvent(eEvent e, bool timed = false) {
	}
	
	public override void TrackEvent(eEvent e, Dictionary<string, string> par, bool timed = false) {
	}
}
