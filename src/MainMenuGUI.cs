/*
 * Runs the main menu screen. Init fills the lives, coins and slogan labels, hooks the Android
 * alert callbacks and the back/OK quit dialog, and on Android warns when no gamepad is connected.
 * Each button handler plays a tap sound and then hands off to the menu layer, the popup layer or a
 * level change. Update polls User every frame and rewrites the coin and lives labels only when
 * they differ from cached values, and shows a refill countdown while the fuel purchase is absent.
 * The alert handlers added in Init are removed in OnDestroy, so calling Init twice would subscribe
 * them twice while OnDestroy removes them once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31;

#pragma warning disable 618       

public class MainMenuGUI : GUIMenu
{
	/// <summary>
	/// Static, so it is shared by every instance; both alert callbacks, ExitGame and CancelExit,
	/// set it back to true.
	/// </summary>
	public static bool shouldPopEscape = true;
	private bool applicationQuit;

	public Canvas canvas;

	public Button btn_start;
	public Button btn_options;
	public Button btn_tutorial;
	public Button btn_quit;
	public Button btn_playgames_log;
	public Button btn_playgames_ach;
	public Button btn_playgames_sav;

	public Text lbl_slogan;
	public Text lbl_start;
	public Text lbl_options;
	public Text lbl_tutorial;
	public Text lbl_slogen;
	public Text lbl_quit;
	public Text lbl_playgames_login;
	public Text lbl_playgames_logout;
	public Text lbl_playgames_ach;
	public Text lbl_playgames_sav;

	[Space(8f)]
	public Text Lifes;
	public Text Money;
	public Text Timeleft;
	/// <summary>
	/// Set true when the panel is shown, and cleared by CloseMoreGamesOpen after the panel is
	/// hidden.
	/// </summary>
	private bool moregamesopen;
	/// <summary>
	/// Cached copies that Update compares against User so the labels are rewritten only on change;
	/// currentCoins starts at 0, so a nonzero balance is written on the first Update.
	/// </summary>
	private int currentCoins;
	private int currentLifes;

	private void Awake()
	{
		SoundManager.Instance.PlayGUITap();
	}
	// Use this for initialization
	void Start()
	{
	}
	

	public void Init()
	{
		currentLifes = User.Lifes;
		Lifes.text = currentLifes.ToString() + "/" + User.MaxLifes;
		// Colour thresholds: 0 lives is red, 1 to 3 is yellow, anything higher is white; for
		// example 2 lives shows yellow and 5 shows white.
		Lifes.color = currentLifes == 0? Color.red:currentLifes <= 3 ? Color.yellow:Color.white;
		// Random.Range with int arguments excludes the maximum, so this picks 1 to 15 and the keys
		// run from SLOGAN_1 to SLOGAN_15.
		int slogan = UnityEngine.Random.Range(1, 16);
		lbl_slogan.text = Localization.Localize("SLOGAN_" + slogan);
		Money.text = User.coins.ToString();

		EtceteraAndroidManager.alertButtonClickedEvent += ExitGame;
		EtceteraAndroidManager.alertCancelledEvent += CancelExit;

		// The OK/back handler is registered with an empty button list and opens the quit dialog;
		// YES saves and quits, and NO does nothing.
		InitOkButtons(new  List<Button>(),()=>{
			CGame.popupLayer.ShowDialogGUI(Localization.Localize("QUIT"), Localization.Localize("QUIT_TEXT"), () =>
				{
					User.Save(true);
					Application.Quit();
				}, () =>
				{
				}, Localization.Localize("YES"), Localization.Localize("NO"));
		});

		// The warning appears only when no controller is connected and the platform is Android.
		if(!ControlManager.IsControllerConnected)
		{
			if(PlatformChecker.PlatformType == PlatformTypes.Android)
			{
				string controllerString = string.Empty;
				foreach(string name in Input.GetJoystickNames())
				{
					controllerString += "- '" + name + "' \n";
				}
				EtceteraAndroid.showAlert("Gamepad Not Connected"
				                                    , "This game requires a Gamepad. Please connect your gamepad."
				                                    , "Ok");
			}
		}
	}
	private void ShowPanelEventHandler()
	{
		moregamesopen=true;
		// Showing the panel restores normal time scale, and hiding it drops time scale to 0.1 and
		// starts the delayed flag reset.
		Time.timeScale = 1f;
	}
	private void HidePanelEventHandler()
	{
		StartCoroutine( CloseMoreGamesOpen());
		Time.timeScale = 0.1f;
	}
	private IEnumerator CloseMoreGamesOpen()
	{
		// Each loop pass subtracts the fixed step once per rendered frame, not real time; with a
		// fixed step of 0.02 the flag clears after 50 frames.
		float t = 1;
		while(t > 0)
		{
			t -= Time.fixedDeltaTime;
			yield return null;
		}
		moregamesopen=false;
	}
	
	protected void OnApplicationQuit()
	{
		applicationQuit = true;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		EtceteraAndroidManager.alertButtonClickedEvent -= ExitGame;
		EtceteraAndroidManager.alertCancelledEvent -= CancelExit;
	}

	/// <summary>
	/// Receives the label of the pressed alert button; progress is saved whatever was pressed, but
	/// the app quits only for the label "Yes".
	/// </summary>
	private void ExitGame(string s)
	{
		User.Save(true);
		shouldPopEscape = true;
		if(s == "Yes")
		{
			Application.Quit();
		}
	}

	private void CancelExit()
	{
		shouldPopEscape = true;
	}

	/// <summary>
	/// The main menu is closed first. If TUTORIAL_PLAYED is 0 or absent, this opens mission 1
	/// details and stamps the play start time; otherwise it opens mission select.
	/// </summary>
	public void OnStart()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.menuLayer.CloseMainMenuGUI();
		if(PlayerPrefs.GetInt("TUTORIAL_PLAYED", 0) == 0)
		{
			UserAnalytics.MissionPlayTime = DateTime.Now.Ticks;
			Tutorial.goBackToMenu = false;
			CGame.popupLayer.ShowMissionDetailsGUI(1);
		}else
		{
			CGame.menuLayer.ShowSelectMissionGUI();	
		}
	}

	public void OnOptions()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.menuLayer.CloseMainMenuGUI();
		CGame.popupLayer.ShowOptionsGUI();
	}

	public void OnMoreGames()
	{
		UserAnalytics.Dustoff1PressedEvent();
		Application.OpenURL(@"https://play.google.com/store/apps/details?id=com.zalderex.heli.rescue.dustoff.vietnam&hl=en");
	}

	public void OnTutorial()
	{
		SoundManager.Instance.PlayGUITap();
		// Set to true here, while the first-run path in OnStart sets it to false before opening
		// mission 1.
		Tutorial.goBackToMenu = true;

		CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.tutorial);
	}

	public void OnQuit()
	{
		SoundManager.Instance.PlayGUITap();
		// Progress is saved before the dialog appears and again when YES is chosen.
		User.Save(true);
		CGame.popupLayer.ShowDialogGUI(Localization.Localize("QUIT"), Localization.Localize("QUIT_TEXT"), () =>
        {
            User.Save(true);
            Application.Quit();
        }, () =>
        {
        }, Localization.Localize("YES"), Localization.Localize("NO"));

	
	}


	public void OnControlHint()
	{
	}

	public void OnShop()
	{
		SoundManager.Instance.PlayGUITap();
		UserAnalytics.ShopVisitedEvent();
		CGame.popupLayer.ShowShopPopupGUI();
	}

	private void Update ()
	{
		base.Update ();
		if(currentCoins != User.coins)
		{
			currentCoins = User.coins;
			Money.text = currentCoins.ToString();
		}

		if(Time.frameCount%3 == 0)
		{
			// Forces the coin label to rebuild its graphic every third frame, whether or not the
			// text changed.
			Money.SetAllDirty();
		}

		if(!User.HasIAP_fuel)
		{
			// Counter seconds become mm:ss; for example 125.7 becomes (int)125, then 125/60 = 2
			// and 125%60 = 5, shown as "02:05".
			int min = (int)TimeManager.Instance.Counter/60;
			int sec = (int)TimeManager.Instance.Counter%60;
			Timeleft.text = string.Format("{0:00}:{1:00}", min,sec);
			// The countdown container is hidden once the cached lives equal the maximum.
			Timeleft.transform.parent.gameObject.SetActive(!(currentLifes == User.MaxLifes));
		}else if(Timeleft.transform.parent.gameObject.activeInHierarchy)
		{
			Timeleft.transform.parent.gameObject.SetActive(false);
		}

		if(User.HasIAP_fuel)
		{
			// With the fuel purchase the label shows a fixed glyph every frame, and currentLifes
			// is not updated on this path.
			Lifes.text = "§";
			Lifes.color = Color.white;
		}else if(currentLifes != User.Lifes)
		{
			currentLifes = User.Lifes;
			Lifes.text = currentLifes.ToString() + "/" + User.MaxLifes;
			Lifes.color = currentLifes == 0? Color.red:currentLifes <= 3 ? Color.yellow:Color.white;
		}
	}
}
