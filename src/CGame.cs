/*
 * Sets up a scene on Awake. It picks a quality tier from the GPU name once per install, then
 * applies the physics step, quality level and shader LOD. It spawns the popup and menu layers,
 * wakes Storage and the scene's GameManager, and hooks store purchase events. Start loads the user
 * profile once per process and branches on the scene build index, cast to eApplicationLevel, to
 * open the menu, run the tutorial or show the mission start screen. Scene changes go through
 * ChangeApplicationLevel, which shows a loading screen and loads the scene after a short unscaled
 * delay. The static Instance, layer and manager fields are what other scripts read.
 */
using System.Collections;
using FMOD.Studio;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CGame : MonoBehaviour
{
    /// <summary>
    /// Values are cast to and from scene build indices, so their order must match the build
    /// settings: menu is 0, tutorial 1, mission1 2.
    /// </summary>
    public enum eApplicationLevel
    {
        menu,
        tutorial,
        mission1,
        mission2,
        mission3,
        mission4,
        mission5,
        mission6,
        mission7,
        mission8,
        mission9,
        mission10,
        mission11,
        mission12,
        mission13,
        mission14,
        mission15,
        mission16,
        mission17,
        mission18,
        mission19,
        mission20,
        mission21,
        mission22,
        mission23,
        mission24,
        mission25,
        mission26,
        mission27,
        mission28,
        mission29,
        mission30,
        mission31,

		mission32,

        missionDEBUG
    };

    public const int LEVELCOUNT = 31;

    public Soldier soldierPrefab;
    [Space(8)]
    public static int width = Screen.width;
    public static int height = Screen.height;

    public static CGame Instance;
    public static PopupLayer popupLayer;
    public static MenuLayer menuLayer;
    public static GameManager gameManager;
    public static CameraManager cameraManager;

	public bool IsTutorial = false;

    public static string VERSION = "1.0";
    public static bool IsFree = true;    

	public PopupLayer p_PopupLayer;
	public MenuLayer p_MenuLayer;
    public TimeManager p_timeManager;

    private static Transform _mainCamera;
    /// <summary>
    /// Looks up Camera.main on first read and caches its transform; the lookup runs again only
    /// after the cached camera is destroyed and compares equal to null.
    /// </summary>
    public static Transform mainCamera
    {
        get
        {
            if(_mainCamera == null)
            {
				_mainCamera = UnityEngine.Camera.main.transform;
            }

            return _mainCamera;
        }
    }

    public Material[] materialQueue;

    [System.NonSerialized] public FMOD.Studio.EventInstance audio_menumusic = null;
    public ParameterInstance audio_menumusic_end;

	public static UnityEngine.GameObject vr_guicam = null;
	public static UnityEngine.GameObject vr_hudcam = null;

	public Tutorial p_Tutorial;

	public float MissionRewardMultiplier = 0.25f;

	/// <summary>
	/// Slow means the GPU heuristic below rates the device low, whatever quality the player has
	/// since chosen.
	/// </summary>
	public static bool IsSlowDevice()
	{
		return CalculateQualityLevelAndroid() == eQuality.low;
	}

	/// <summary>
	/// Maps the lower-cased GPU name to a tier by substring checks; any unrecognised vendor falls
	/// through to low.
	/// </summary>
	private static eQuality CalculateQualityLevelAndroid()
	{
		string deviceName = UnityEngine.SystemInfo.graphicsDeviceName.ToLower();
		if(deviceName.Contains("adreno"))
		{
			string number = string.Empty;
			// Every digit in the whole name is joined in order, so "adreno (tm) 540" gives "540"
			// and parses to 540.
			for(int j = 0; j < deviceName.Length; j++)
			{
				if(char.IsDigit(deviceName[j]))
				{
					number += deviceName[j];
				}
			}

			int adrenoNumber = int.Parse(number);
			// Tiers by Adreno number: 330 is under 418 and gives mid, 540 reaches the last branch
			// and gives high unless the screen is wider than 1920, which drops it to mid.
			if(adrenoNumber < 320)
			{
				return eQuality.low;
			}
			else if(adrenoNumber < 418 || adrenoNumber == 505 || adrenoNumber == 510)
			{
				return eQuality.mid;
			}
			else
			{
				return Screen.width > 1920 ? eQuality.mid : eQuality.high;
			}
		}
		else if(deviceName.Contains("powervr"))
		{
			// PowerVR names containing "rogue" rate mid, or high if "hood" also appears; every
			// other PowerVR rates low.
			if(deviceName.Contains("rogue"))
			{
				return deviceName.Contains("hood") ? eQuality.high : eQuality.mid;
			}

			return eQuality.low;
		}
		else if(deviceName.Contains("mali"))
		{
			// Listed Mali T-series models rate high or mid; any other Mali name rates low.
			if(deviceName.Contains("t760") || deviceName.Contains("t860") || deviceName.Contains("t880"))
			{
				return eQuality.high;
			}
			else if(deviceName.Contains("t604") || deviceName.Contains("t658") || deviceName.Contains("t622")
				|| deviceName.Contains("t624") || deviceName.Contains("t628") || deviceName.Contains("t678")
				|| deviceName.Contains("t720"))
			{
				return eQuality.mid;
			}

			return eQuality.low;
		}

		return eQuality.low;
	}

	public static void AutodetectQuality()
	{
		User.Quality = eQuality.high;

        User.Quality = CalculateQualityLevelAndroid();
	}

	private void Awake()
	{
		// The PlayerPrefs flag makes autodetection run only on the first launch, so later launches
		// keep whatever User.Quality holds.
		if(PlayerPrefs.GetInt("QUALITY_AUTODETECTED", 0) == 0)
		{
			AutodetectQuality();

			PlayerPrefs.SetInt("QUALITY_AUTODETECTED", 1);
		}

		UpdateQualitySettings();

        // Capping the global shader LOD at 200 on slow devices makes shaders fall back to
        // subshaders with LOD 200 or lower.
        if (IsSlowDevice())
        {
            Shader.globalMaximumLOD = 200;
        }
        else
        {
            Shader.globalMaximumLOD = int.MaxValue;
        }

		// Non-null materials get consecutive transparent-range queues in array order; nulls are
		// skipped without using a number, so [A, null, B] gives A 3000 and B 3001.
		int queue = 0;
		foreach(Material mat in materialQueue)
		{
			if(mat)
			{
				mat.renderQueue = 3000 + queue;
				queue++;
			}
		}

        if(User.Version != VERSION)
        {
            User.Version = VERSION;
        }

        Application.targetFrameRate = 60;
		// Instance is set before the layers and managers are created, so code they run during
		// setup can already reach it.
		Instance = this; 
		IsMultiTouchEnabled = false;
		// Tutorial mode is decided by the active scene's build index, which ties it to the enum
		// order above.
		IsTutorial = SceneManager.GetActiveScene().buildIndex == (int)eApplicationLevel.tutorial;

		InitLayers();

		Storage storage = GameObject.Find("Storage").GetComponent<Storage>();
		storage.Awaken();

		// The leading slash limits the lookup to a root object; only scenes that have it get
		// multitouch and a GameManager, and menus leave both off.
		GameObject managerObject = GameObject.Find("/GameManager");
		
		if(managerObject != null)
        {
            IsMultiTouchEnabled = true;
			gameManager = managerObject.GetComponent<GameManager>();
			cameraManager = managerObject.GetComponent<CameraManager>();
			
			if(gameManager != null)
			{
				gameManager.Init();
			}
		}

		ControlManager.ControlManagerUpdateInput = false;
		Resources.UnloadUnusedAssets();

		// These handlers are removed again in OnDestroy, so each scene's instance stays subscribed
		// only while it lives.
		if(PluginManager.iap != null)
		{
			PluginManager.iap.OnPurchaseSuccess += OnIAPPurchasedGeneral;
			PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelledGeneral;
			PluginManager.iap.OnPurchaseFailed += OnPurchaseFailedGeneral;
			PluginManager.iap.OnProductsSet += OnIAPProductsSet;
		}
    }

	public void UpdateQualitySettings()
	{
		// The physics step shrinks as quality rises: about 100 steps a second at high, 50 at mid
		// and 33 at low.
		if(User.Quality == eQuality.high)
		{
			Time.fixedDeltaTime = 0.01f;
		}
		else if(User.Quality == eQuality.mid)
		{
			Time.fixedDeltaTime = 0.02f;
		}
		else
		{
			Time.fixedDeltaTime = 0.03f;
		}

		// The cast relies on eQuality values lining up with the quality level indices in the
		// project settings.
		QualitySettings.SetQualityLevel((int)User.Quality);
		// Calling Start directly makes the post effect on the main camera set itself up again for
		// the new quality.
		mainCamera.gameObject.GetComponent<PostEffect>().Start();
	}

	void ScreenSetter()
	{
		// The static flag limits the resize to once per process; a screen over 1920 wide is scaled
		// to 75%, so 2560x1440 becomes 1920x1080.
		if(resolutionSet)
		{
			return;
		}

		resolutionSet = true;
		if (UnityEngine.Screen.width > 1920)
        {
			UnityEngine.Screen.SetResolution((int)(UnityEngine.Screen.width * 0.75f), (int)(UnityEngine.Screen.height * 0.75f), true);
		}
	}   

	void Start()
	{
		// User.started is static, so the profile loads and the prompt check runs only for the
		// first scene of a session.
		if(!User.started)
		{
			User.Load();
			// The notification prompt wins when both prompts are due; the rate prompt shows only
			// when the notification one does not.
			if (LocalNotification.notifasktimes == 3 && User.askedForNotification)
			{
				popupLayer.ShowNotificationGUI();
			}
			else if (User.rateasktimes == 5 && User.askForRate)
			{
				popupLayer.ShowRateGUI(string.Empty);
			}

			User.started = true;
		}

		if(TimeManager.Instance == null)
		{
			Instantiate(p_timeManager);
		}

		switch((CGame.eApplicationLevel)SceneManager.GetActiveScene().buildIndex)
		{
			case (CGame.eApplicationLevel.menu):

				// The menu runs at a tenth of normal time; gameplay branches reset it to 1.
				Time.timeScale = .1f;

				// ShowMissionSelect is a one-shot request: it picks the mission list over the main
				// menu and is cleared right after.
				if(!User.ShowMissionSelect)
				{
					menuLayer.ShowMainMenuGUI();
				}
				else
				{
					menuLayer.ShowSelectMissionGUI();
				}

                User.ShowMissionSelect = false;

				InitMenuMusic();

				break;

			case (CGame.eApplicationLevel.tutorial):

				Time.timeScale = 1f;

				// The tutorial skips the start screen: HUD, ammo list, in-progress state and game
				// start happen straight away in this order.
				gameManager.ShowHud(true);
				gameManager.hud.CollectAmmoTypes();
				gameManager.ChangeState(GameManager.eState.inprogress);
				gameManager.StartGame();		
												
				break;

			default:
				
				Time.timeScale = 1f;

				menuLayer.ShowStartGameGUI();

				break;
		}
    }

	public static void CreateVRGUICamera()
	{
	}

	void OnDestroy()
	{
        ControlManager.ControlManagerUpdateInput = false;
        ControlManager.ResetButtons ();
        
		if(PluginManager.iap != null)
		{
			PluginManager.iap.OnPurchaseSuccess -= OnIAPPurchasedGeneral;
			PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelledGeneral;
			PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailedGeneral;
			PluginManager.iap.OnProductsSet -= OnIAPProductsSet;
		}
	}

	private void OnApplicationFocus(bool paused)
	{
		// Unity passes true when the app gains focus, so this block runs when focus is lost and
		// not while a video ad is playing.
		if(!paused && !User.watchingvideo)
		{
			// Only an in-progress, non-tutorial mission without a pause screen already open is
			// frozen and paused; the profile is saved either way.
			if(gameManager != null && gameManager.State == GameManager.eState.inprogress 
				&& gameManager.mission.AppLevel != CGame.eApplicationLevel.tutorial && !popupLayer.HasPauseGUI())
			{
				UnityEngine.Time.timeScale = 0;
				popupLayer.ShowPauseGUI();
			}
			User.Save(true);
		}
	}

	public void  OnApplicationQuit()
	{
		User.Save(true);
	}

	void LateUpdate()
	{
		// Running input in LateUpdate means it sees the state left after every Update of the
		// frame.
		ControlManager.UpdateInput();

		// On each mouse or touch release a coroutine waits for the screen to be free of touches
		// before reapplying the multitouch flag.
		if (UnityEngine.Input.GetMouseButtonUp (0)) {
			StartCoroutine (SetMultitouch());		
		}

	}

	/// <summary>
	/// Assigning the property to itself reruns its setter, which pushes the stored flag to Input
	/// once touchCount is zero.
	/// </summary>
	System.Collections.IEnumerator SetMultitouch()
	{
		while (UnityEngine.Input.touchCount != 0) {
			yield return new WaitForEndOfFrame ();
		}
		
		IsMultiTouchEnabled = IsMultiTouchEnabled;
	}

	/// <summary>
	/// Seconds left before the gamepad check; it counts down in unscaled time so it still runs
	/// while the game is paused or slowed.
	/// </summary>
	float ControllerDetectTimeout = 3f;
	void Update()
	{
		if(ControllerDetectTimeout > 0f)
		{
			ControllerDetectTimeout = Mathf.Clamp(ControllerDetectTimeout - Time.unscaledDeltaTime, 0f, 3f);
		}

		// After 3 seconds without a controller on Android, an alert is shown; -1 stops both the
		// countdown and this check until the alert is answered.
		if(ControllerDetectTimeout == 0f && !ControlManager.IsControllerConnected)
		{
			if(PlatformChecker.PlatformType == PlatformTypes.Android)
			{
				EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;

				string joysticksList = string.Empty;
				foreach(string str in Input.GetJoystickNames())
				{
					joysticksList += "- '" + str + "' \n";
				}

				EtceteraAndroid.showAlert("Gamepad Not Connected","This game requires a Gamepad. Please connect your gamepad.", "Ok");
				ControllerDetectTimeout = -1f;
			}
		}
	}
	/// <summary>
	/// Pressing the alert button restarts the 3-second countdown and unsubscribes, so each alert
	/// adds the handler once and removes it once.
	/// </summary>
	public void alertButtonClickedEvent(string str)
	{
		ControllerDetectTimeout = 3f;
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}

	void InitLayers()
	{
		// Both layers are placed one unit towards the camera; only the popup layer needs Init, and
		// only in Game layer mode.
		popupLayer = Instantiate<PopupLayer>(p_PopupLayer);
		popupLayer.transform.localPosition = new Vector3(0f, 0f, -1f);
		if(layerType == eLayerType.Game)
		{
			popupLayer.Init();
		}

		menuLayer = Instantiate<MenuLayer>(p_MenuLayer);
		menuLayer.transform.localPosition = new Vector3(0f, 0f, -1f);
	}

	GUILayer LastGUI = null;

    public eLayerType layerType = eLayerType.Game;

    public void ChangeApplicationLevel(eApplicationLevel level)
	{
		// The device may sleep only in the menu; in missions the screen is kept on.
		if(level == eApplicationLevel.menu)
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		// The loading screen is shown first so it is visible during the delay before the scene is
		// replaced.
		popupLayer.ShowLoadingGUI();		
		StartCoroutine(DelayMapLoad(level));
	}

	IEnumerator DelayMapLoad(eApplicationLevel level)
	{
		if(gameManager != null)
		{
			gameManager.DestroyMusic();
		}

		ControlManager.sleep = 1f;

		// Waits about 0.1 s of unscaled time, so it also finishes when timeScale is 0; the
		// tutorial divides this by 1000, leaving about one frame.
		float initialTime = 0.1f;

		if(IsTutorial)
		{
			initialTime /= 1000f;
		}
		
		while(initialTime > 0f)
		{
			initialTime -= Time.unscaledDeltaTime;
			yield return null;
		}

		// Loads by build index, relying on the enum order; returning to the menu also resets
		// buttons and input sleep.
		SceneManager.LoadScene((int)level);

		if(level == eApplicationLevel.menu)
		{
			ControlManager.ResetButtons();
			ControlManager.sleep = 1f;
		}
		
		StopCoroutine(DelayMapLoad(level));
	}

    public void CheckMissionsForGameCenter()
    {
		float completedGold = 0f;
        float completedSilver=0f;

        foreach(Mission mission in GameSettings.Missions)
		{
			Mission.eMedal medal = User.GetMedal(mission.Level);
			
			if(medal == Mission.eMedal.Gold)
			{
				completedGold++;
			}

            if (medal == Mission.eMedal.Gold || medal == Mission.eMedal.Silver)
            {
                completedSilver++;
            }
		}
    }

	/// <summary>
	/// The setter always stores the value but changes Input.multiTouchEnabled only while nothing
	/// touches the screen; SetMultitouch applies it later otherwise.
	/// </summary>
	public static bool IsMultiTouchEnabled
	{
		get
		{
			return _isMultiTouchEnabled;
		}

		set
		{
			_isMultiTouchEnabled = value;
			
			if(UnityEngine.Input.touchCount == 0)
			{
				UnityEngine.Input.multiTouchEnabled = value;
            }
		}
	}

	private static bool _isMultiTouchEnabled = false;

	/// <summary>
	/// Starts the menu music event and keeps a handle to its "End" parameter; both are dropped in
	/// DestroyMenuMusic.
	/// </summary>
	public void InitMenuMusic()
	{
		audio_menumusic = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Music_Menu_2);
		if (audio_menumusic != null)
		{
			audio_menumusic.start();

			audio_menumusic.getParameter("End", out audio_menumusic_end);
		}
	}

	public void DestroyMenuMusic()
	{
		// Stops at once, releases the FMOD instance and clears both references, so a second call
		// does nothing.
		if (audio_menumusic != null)
		{
			audio_menumusic.stop(STOP_MODE.IMMEDIATE);
			audio_menumusic.release();

			audio_menumusic = null;

			audio_menumusic_end = null;
		}
	}

	void OnDisable()
	{
		DestroyMenuMusic();
	}

	private static bool debug_isMainMenuEnabled = true;

	private static bool resolutionSet = false;

	public void OnIAPPurchasedGeneral(eIAP iapId)
	{
		// Every purchase outcome closes the loading popup; only success also shows the localized
		// confirmation.
		popupLayer.ClosePurchaseLoadingGUI();
		popupLayer.ShowInfoPopupGUI(Localization.Localize("GENERAL_purchase_success"));
	}

	public void OnPurchaseFailedGeneral(eIAP iapId, string message)
	{
		popupLayer.ClosePurchaseLoadingGUI();
	}
	
	public void OnPurchaseCancelledGeneral(eIAP iapId)
	{
		popupLayer.ClosePurchaseLoadingGUI();
	}

	private void OnIAPProductsSet()
	{	
		
	}
};
