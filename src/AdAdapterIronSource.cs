using UnityEngine;

public class AdAdapterIronSource : IADAdapter {
	private bool InterstitialInit;
	private bool RewardInit;

	/// <summary>
	/// When set, RequestInterstitial loads even if an ad is already ready, and
	/// InterstitialReadyEvent shows the ad as soon as it loads and then clears this. Only a show
	/// failure sets it.
	/// </summary>
	private bool forceinterstitial=false;	//UTáni nem töltődött -> csak erőltetve

	//műsor/zene ,hangok bajok
	private bool musicchanged = false;
	private bool audiochanged = false;
	private bool menumusicchanged= false;

	private string appkey = "YOUR_APP_KEY";
	private string uniqueuserid = string.Empty;

	public override void Init() {
		Supersonic.Agent.start ();
		
		// Handlers are attached before the init calls below so their init results have a
		// subscriber.
		SupersonicEvents.onInterstitialInitSuccessEvent   += InterstitialInitSuccessEvent;
		SupersonicEvents.onInterstitialInitFailedEvent    += InterstitialInitFailEvent;
		SupersonicEvents.onInterstitialReadyEvent 	      += InterstitialReadyEvent;
		SupersonicEvents.onInterstitialLoadFailedEvent    += InterstitialLoadFailedEvent;
		SupersonicEvents.onInterstitialShowSuccessEvent   += InterstitialShowSuccessEvent;
		SupersonicEvents.onInterstitialShowFailedEvent    += InterstitialShowFailEvent;
		SupersonicEvents.onInterstitialClickEvent 	      += InterstitialAdClickedEvent;
		SupersonicEvents.onInterstitialOpenEvent 	      += InterstitialAdOpenedEvent;
		SupersonicEvents.onInterstitialCloseEvent		      += InterstitialAdClosedEvent;
		
		
		SupersonicEvents.onRewardedVideoInitSuccessEvent  += RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent 	  += RewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent     += RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent   += RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent     += RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent  += VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent 				  += VideoStartEvent;
		SupersonicEvents.onVideoEndEvent   				  += VideoEndEvent;
		
		// The advertiser id is passed as the user id for both ad types.
		Supersonic.Agent.initInterstitial (appkey,Supersonic.Agent.getAdvertiserId());
		Supersonic.Agent.initRewardedVideo (appkey,Supersonic.Agent.getAdvertiserId());

		adNetwork = eAdNetwork.SuperSonic;
		Logger.Log("Supersonic/ironsource init");
	}


	void OnApplicationPause(bool isPaused) {
		if (isPaused) {
			Supersonic.Agent.onPause();
		}
	}
	
	void OnApplicationFocus(bool focusStatus) {
		if (focusStatus) {
			Supersonic.Agent.onResume();
		}
	}
	
	/// <summary>
	/// SupersonicEvents is used through its type, so without these removals its events would keep
	/// calling this instance after it is destroyed.
	/// </summary>
	void OnDestroy() {		
		SupersonicEvents.onInterstitialInitSuccessEvent   -= InterstitialInitSuccessEvent;
		SupersonicEvents.onInterstitialInitFailedEvent    -= InterstitialInitFailEvent;
		SupersonicEvents.onInterstitialReadyEvent 	      -= InterstitialReadyEvent;
		SupersonicEvents.onInterstitialLoadFailedEvent    -= InterstitialLoadFailedEvent;
		SupersonicEvents.onInterstitialShowSuccessEvent   -= InterstitialShowSuccessEvent;
		SupersonicEvents.onInterstitialShowFailedEvent    -= InterstitialShowFailEvent;
		SupersonicEvents.onInterstitialClickEvent 	      -= InterstitialAdClickedEvent;
		SupersonicEvents.onInterstitialOpenEvent 	      -= InterstitialAdOpenedEvent;
		SupersonicEvents.onInterstitialCloseEvent		      -= InterstitialAdClosedEvent;
		
		SupersonicEvents.onRewardedVideoInitSuccessEvent  -= RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent 	  -= RewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent     -= RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent   -= RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent     -= RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent  -= VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent 				  -= VideoStartEvent;
		SupersonicEvents.onVideoEndEvent   				  -= VideoEndEvent;
	}



	
	#region Interstitial API


	//	-----------------------------------------------------------------
	private void RequestInterstitial() {


		//csak erőltetve, vagy nincs interstitial betöltve
		if(!Supersonic.Agent.isInterstitialReady() || forceinterstitial){

			Supersonic.Agent.loadInterstitial();
		}
	}

	public override bool IsFullscreenAdAvailable() {
		return Supersonic.Agent.isInterstitialReady();
	}

	/// <summary>
	/// Returns true once a load is requested or an ad is already ready. It does not mean an ad is
	/// loaded.
	/// </summary>
	public override bool CacheFullscreenAd() {
		RequestInterstitial();
		return true;
	}
	
	/// <summary>
	/// The parameter is ignored.
	/// </summary>
	public override bool CacheFullscreenAd(string param) {
		return CacheFullscreenAd();
	}
	
	public override bool ShowFullscreenAd() {
		// If nothing is ready, a load is started before the show call. A failed show then sets
		// forceinterstitial, so the ad is shown when the load finishes.
		if(!Supersonic.Agent.isInterstitialReady()){
			Logger.Log("supersonic interstitial not loaded");
			RequestInterstitial();
		}

		Supersonic.Agent.showInterstitial();
		return true;
	}
	
	public override bool ShowFullscreenAd(string param) {
		return ShowFullscreenAd();
	}
	#endregion
	
	#region Video API
	public override bool IsVideoAdAvailable() {
		return Supersonic.Agent.isRewardedVideoAvailable();
	}
	
	public override void ShowVideoAd() {
		// Mutes audio before the video. In-game music and sound are muted only while a gameManager
		// exists. Otherwise only menu music is stopped.
		FMOD.Studio.PLAYBACK_STATE pstate;

		//zene
		if(User.IsMusicEnabled && CGame.gameManager!=null)
		{
			//kikapcs
			User.IsMusicEnabled = !User.IsMusicEnabled;
			// RefreshMusic applies the flipped setting.
			CGame.gameManager.RefreshMusic();
			musicchanged = true;
		}
		else if(User.IsMusicEnabled && CGame.gameManager==null && CGame.Instance.audio_menumusic!=null) //preloader - menüzene
		{
			// Menu music is destroyed only if it is actually playing, so the restore does not
			// start music that was silent.
			CGame.Instance.audio_menumusic.getPlaybackState(out pstate);
			if(pstate == FMOD.Studio.PLAYBACK_STATE.PLAYING) //hátha nem szólt !
			{
				menumusicchanged=true;
				CGame.Instance.DestroyMenuMusic();
			}
		}

		//hangok
		if(User.IsSoundEnabled && CGame.gameManager!=null)
		{
			//kikapcs
			User.IsSoundEnabled = !User.IsSoundEnabled;
			CGame.gameManager.RefreshMusic();
			audiochanged = true;
		}


		Supersonic.Agent.showRewardedVideo ();
	}
	
	/// <summary>
	/// This SDK has no rewarded video preload, so this is intentionally empty.
	/// </summary>
	public override void CacheVideoAd() {
		//supersonic cannot cache a rewarded video
	}
	
	/// <summary>
	/// Undoes the muting done in ShowVideoAd or InterstitialAdOpenedEvent: what was switched off
	/// there is switched back on, once.
	/// </summary>
	void RestoreAudio() {
		if(musicchanged )
		{
			//visszacsuk
			User.IsMusicEnabled = !User.IsMusicEnabled;
			if(CGame.gameManager!=null)
			{
				CGame.gameManager.RefreshMusic();
			}
			musicchanged=false;
		}

		if(menumusicchanged)
		{
			CGame.Instance.InitMenuMusic();
			menumusicchanged=false;
		}

		if(audiochanged)
		{
			User.IsSoundEnabled = !User.IsSoundEnabled;
			if(CGame.gameManager!=null)
			{
				CGame.gameManager.RefreshMusic();
			}
			audiochanged=false;
		}
	}
	#endregion


	#region Interstitial Callback Handlers
	
	void InterstitialInitSuccessEvent () {
		Logger.Log ("SuperSonicEvent: InterstitialInitSuccessEvent");
		InterstitialInit = true;
		// Mirrors the init result into User.initinter and requests the first interstitial.
		User.initinter = true;
		RequestInterstitial ();
	}
	
	void InterstitialInitFailEvent (SupersonicError obj) {
		Logger.Log ("SuperSonicEvent: InterstitialInitFailEvent");
		InterstitialInit = false;
		User.initinter = false;
	}
	
	void InterstitialReadyEvent () {
		Logger.Log ("SuperSonicEvent: InterstitialReadyEvent");
		if(forceinterstitial)
		{
			// The forced show happens once. The flag is cleared after showing, so later loads do
			// not auto-show.
			ShowFullscreenAd();
			forceinterstitial=false;
		}
	}
	
	
	void InterstitialLoadFailedEvent (SupersonicError error) {
		
		Logger.Log ("SuperSonicEvent: InterstitialLoadFailedEvent, code: "
		            + error.getCode () + ", description : " + error.getDescription ());
	}
	
	void InterstitialShowSuccessEvent () {
		Logger.Log ("SuperSonicEvent: InterstitialShowSuccessEvent");
		RequestInterstitial ();

	}
	
	void InterstitialShowFailEvent (SupersonicError error) {
		Logger.Log ("SuperSonicEvent: InterstitialShowFailEvent, code :  " 
		            + error.getCode ()	+ ", description : " + error.getDescription ());
		// A failed show may mean the ad was still loading. Forcing makes the next ready event show
		// it.
		forceinterstitial = true;	//lehet, hogy nem volt ready és töltődik
		RequestInterstitial();


		// Undoes any muting done in InterstitialAdOpenedEvent or ShowVideoAd, the same way the
		// close handler does.
		RestoreAudio();



	}
	
	void InterstitialAdClickedEvent () {
		Logger.Log ("SuperSonicEvent: InterstitialAdClickedEvent");
	}
	
	void InterstitialAdOpenedEvent () {
		Logger.Log ("SuperSonicEvent: InterstitialAdOpenedEvent");


		// Same muting as ShowVideoAd, done when the interstitial opens.
		FMOD.Studio.PLAYBACK_STATE pstate;
		
		//zene
		if(User.IsMusicEnabled && CGame.gameManager!=null)
		{
			//kikapcs
			User.IsMusicEnabled = !User.IsMusicEnabled;
			CGame.gameManager.RefreshMusic();
			musicchanged = true;
		}
		else if(User.IsMusicEnabled && CGame.gameManager==null && CGame.Instance.audio_menumusic!=null) //preloader - menüzene
		{
			CGame.Instance.audio_menumusic.getPlaybackState(out pstate);
			if(pstate == FMOD.Studio.PLAYBACK_STATE.PLAYING) //hátha nem szólt !
			{
				menumusicchanged=true;
				CGame.Instance.DestroyMenuMusic();
			}
		}
		
		//hangok
		if(User.IsSoundEnabled && CGame.gameManager!=null)
		{
			//kikapcs
			User.IsSoundEnabled = !User.IsSoundEnabled;
			CGame.gameManager.RefreshMusic();
			audiochanged = true;
		}
	}
	
	void InterstitialAdClosedEvent () {
		Logger.Log ("SuperSonicEvent: InterstitialAdClosedEvent");
		// Requests the next interstitial first, then restores audio.
		RequestInterstitial ();

		RestoreAudio();
	}

	void ISAvailability (bool available)
	{
		
	}
	#endregion


	#region Rewarded Video Callback Handlers
	
	//Invoked when initialization process has succeeded.
	void RewardedVideoInitSuccessEvent() { 
		Logger.Log ("SuperSonicEvent: Init rewarded video success ");
		RewardInit = true;
	}
	
	//Invoked when initialization process has failed.
	//Description of the failure will be provided inside the SupersonicError object
	void RewardedVideoInitFailEvent(SupersonicError error) { 
		Logger.Log ("SuperSonicEvent: Init rewarded video error " + error);
		RewardInit = false;


		// A failed init restores any audio that ShowVideoAd muted.
		RestoreAudio();
	}
	
	//Invoked when the RewardedVideo ad view has opened.
	//Your Activity will lose focus. Please avoid performing heavy 
	//tasks till the video ad will be closed.
	void RewardedVideoAdOpenedEvent() {
	}
	
	//Note: the events below are not available for all supported rewarded video ad networks. 
	//Please check which events are available per ad network you choose
	//to integrate. 
	//We recommend using the ad rewarded event as it is provided by all ad networks 
	//that support rewarded videos.
	
	
	//Invoked when the RewardedVideo ad view is about to be closed.
	//Your activity will now regain its focus.
	void RewardedVideoAdClosedEvent() {

		// A video closed or skipped before its reward restores the audio ShowVideoAd muted.
		RestoreAudio();
	}
	
	//Invoked when there is a change in the ad availability status.
	//@param - available - value will change to true when rewarded videos are available. 
	//You can then show the video by calling showRewardedVideo().
	//Value will change to false when no videos are available.
	void VideoAvailabilityChangedEvent(bool available) {
		// Availability is mirrored into User.rewardvideoavailable for the rest of the game.
		User.rewardvideoavailable = available;
	}
	
	//Invoked when the video ad starts playing.
	void VideoStartEvent() {
		OnVideoAdStart ();	
	}
	
	//Invoked when the video ad finishes playing.
	void VideoEndEvent() {
		
	}
	
	//Invoked when the user completed the video and should be rewarded. 
	//If using server-to-server callbacks you may ignore this events and wait for the callback from the ad network.
	//@param - placement - the Placement the user completed a video from.
	void RewardedVideoAdRewardedEvent(SupersonicPlacement placement) {
		Logger.Log ("SuperSonicEvent: Rewarded video ad");

		
		// Audio is restored before OnVideoAdFinished, so reward handling runs with normal sound
		// settings.
		RestoreAudio();

		OnVideoAdFinished ();

		
	}
	#endregion
}
