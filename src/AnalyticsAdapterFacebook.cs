/*
 * Sends analytics events to the Facebook Android plugin from Prime31. Init defers itself until the
 * network is reachable, then hooks login and game-dialog callbacks, which only log, and starts the
 * plugin with single-sign-on login. Page views and plain events are ignored; events with
 * parameters or a value are passed on by their enum name.
 */
using System.Collections.Generic;
using Prime31;

public class AnalyticsAdapterFacebook : IAnalyticsAdapter {

	private bool initialized;

	public AnalyticsAdapterFacebook() {}

	public override void Init() {
		if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) {
			PluginManager.OnConnectionOpened += Init;
			return;
		}
		
		// Removing the handler stops a retry started by OnConnectionOpened from running Init again
		// on later connection events; when Init was never deferred there is nothing to remove.
		PluginManager.OnConnectionOpened -= Init;
		FacebookManager.gameDialogFailedEvent += FacebookManager_gameDialogFailedEvent;
		FacebookManager.gameDialogSucceededEvent += FacebookManager_gameDialogSucceededEvent;
		FacebookManager.loginFailedEvent += FacebookManager_loginFailedEvent;
		FacebookManager.preLoginSucceededEvent += FacebookManager_preLoginSucceededEvent;
		FacebookManager.sessionOpenedEvent += FacebookManager_sessionOpenedEvent;
		FacebookAndroid.init(true);
		FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSO_Only);
		initialized = true;
	}
	
	public override void PageView(ePageView p) {
	}
	
	public override void TrackEvent(eEvent e, bool timed = false) {
	}
	
	public override void TrackEvent(eEvent e, Dictionary<string, string> par, bool timed = false) {
		// The string pairs are copied into an object-valued dictionary, the type handed to
		// logEvent; a null par yields an empty dictionary instead of being passed on.
		Dictionary<string, object> d = new Dictionary<string, object>();
	
		if(par != null) {
			foreach(KeyValuePair<string, string> kvp in par) {
				Logger.Log("Figyelni: trackevent " + kvp.Key + " " + kvp.Value);
				d.Add(kvp.Key, kvp.Value);
			}
		}

		Logger.Log("Figyelni: FacebookAndoird: " + e.ToString());

		FacebookAndroid.logEvent(e.ToString(), d);
	}
	
	public override void TrackEvent(eEvent e, double valuetosum) {
		FacebookAndroid.logEvent(e.ToString(), valuetosum, null);
	}
	
	private void FacebookManager_sessionOpenedEvent() {
		Logger.Log("FBManager_event: session opened ");
	}
	
	private void FacebookManager_preLoginSucceededEvent() {
		Logger.Log("FBManager_event: pre login succeeded ");
	}
	
	private void FacebookManager_loginFailedEvent(P31Error obj) {
		Logger.Log("FBManager_event: login failed: " + obj.code + " " + obj.message);
	}
	
	private void FacebookManager_gameDialogSucceededEvent(Dictionary<string, object> obj) {
		Logger.Log("FBManager_event: game dialog succeeded ");
	}
	
	private void FacebookManager_gameDialogFailedEvent(P31Error obj) {
		Logger.Log("FBManager_event: game dialog failed: " + obj.code + " " + obj.message);
	}
}
