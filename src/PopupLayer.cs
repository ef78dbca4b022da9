/*
 * Manages the game's popups as children of this object. Each Show method clones the matching p_
 * prefab, parents it here and calls its Init, and each Close method destroys the popup (or, for a
 * few, deactivates it) and clears the field that tracks it. The checkpoint, mission completed and
 * mission failed popups are created once in Init and reused, so Init has to run before any of them
 * is shown. Some Show methods ignore a call while their popup is already open, and the rest
 * replace the open popup. HideMenuGUIs and ShowMenuGUIs hide and restore the HUD and menu layer
 * around full-screen popups, and several Close methods also start the delayed close of the wait
 * popup.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PopupLayer : MonoBehaviour {
	/// <summary>
	/// Prefabs, one for each popup kind; the Show methods clone these and never show the prefab
	/// itself.
	/// </summary>
	public MissionCompletedGUI	p_MissionCompletedGUI;
	public MissionFailedGUI		p_MissionFailedGUI;
	public  PauseGUI					p_PauseGUI;
	public  OptionsGUI					p_OptionsGUI;
	public  CreditsGUI					p_CreditsGUI;
	public LoadingGUI					p_LoadingGUI;
	public CongratPopupGUI				p_CongratPopupGUI;
	public PurchaseLoadingGUI		p_PurchaseLoadingGUI;
	public InfoPopupGUI					p_InfoPopupGUI;
	public TutorialGUI					p_TutorialGUI;
	public TutorialSuccessGUI		p_TutorialSuccessGUI;
	public  ControlHintGUI					p_ControlHintGUI;
	public  CheckpointGUI					p_CheckpointGUI;
	public  MissionDetailsGUI					p_MissionDetailsGUI;
	public  ShopPopupGUI					p_ShopPopupGUI;
	public  DialogGUI						p_dialogGUI;
	public OutOfFuelGUI						p_OutOfFuelGUI;
	public WaitGUI							p_WaitGUI;
	/// <summary>
	/// Open notification and rate dialogs. Both are cloned from p_dialogGUI, and each is null when
	/// closed.
	/// </summary>
	[HideInInspector]	public DialogGUI NotificationGUI;
	[HideInInspector]	public DialogGUI RateGUI;
	/// <summary>
	/// Generic dialog opened by ShowDialogGUI; while it is set, later ShowDialogGUI calls are
	/// dropped.
	/// </summary>
	public DialogGUI dialogGUI;
	public OutOfFuelGUI outOfFuelGUI;
	ShopPopupGUI shopPopupGUI;
	MissionDetailsGUI missionDetailsGUI;
	/// <summary>
	/// Currently shown checkpoint popup, or null. Besides its own Show and Close, it blocks
	/// ShowMissionDetailsGUI and keeps ShowMenuGUIs from showing the HUD.
	/// </summary>
	public CheckpointGUI checkpointGUI;
	/// <summary>
	/// Inactive instances made by Init and reused by the checkpoint, failed and completed Show
	/// methods.
	/// </summary>
	CheckpointGUI checkpointGUIInstance;
	MissionCompletedGUI missionCompletedGUIInstance;
	MissionFailedGUI missionFailedGUIInstance;
	public MissionCompletedGUI missionCompletedGUI;
	public MissionFailedGUI missionFailedGUI;
	PauseGUI pauseGUI;
	OptionsGUI optionsGUI;
	CreditsGUI creditsGUI;
	WaitGUI waitGUI;
	/// <summary>
	/// Pending delayed close of the wait popup, kept so that a later show or close can cancel it.
	/// </summary>
	Coroutine closeWaitRoutine;
	LoadingGUI loadingGUI;
	public CongratPopupGUI congratPopupGUI;
	PurchaseLoadingGUI purchaseLoadingGUI;
	InfoPopupGUI infoPopupGUI;
	public TutorialGUI tutorialGUI;
	bool tutorialOpened;
	public TutorialSuccessGUI tutorialSuccessGUI;
	ControlHintGUI controlHintGUI;
	public StartGameGUI StartGameGUI;

	struct unlockinfo
	{
		public string t;
		public HelicopterInfo h; public WeaponInfo w;
	}

	List<unlockinfo> unlockInfos = new List<unlockinfo>();

	/// <summary>
	/// Creates the three reusable popups as inactive children. ShowCheckpointGUI,
	/// ShowMissionFailedGUI and ShowMissionCompletedGUI only activate these instances, so this must
	/// run first.
	/// </summary>
	public void Init()
	{
		checkpointGUIInstance = Instantiate(p_CheckpointGUI) as CheckpointGUI;
		checkpointGUIInstance.transform.SetParent(transform);
		checkpointGUIInstance.gameObject.SetActive(false);

		missionFailedGUIInstance = Instantiate(p_MissionFailedGUI) as MissionFailedGUI;
		missionFailedGUIInstance.transform.SetParent(transform);
		missionFailedGUIInstance.gameObject.SetActive(false);

		missionCompletedGUIInstance = Instantiate(p_MissionCompletedGUI) as MissionCompletedGUI;
		missionCompletedGUIInstance.transform.SetParent(transform);
		missionCompletedGUIInstance.gameObject.SetActive(false);
	}

	public void ShowStoreNotAvailablePopup()
	{
		// Single OK button with an empty callback. Like any ShowDialogGUI call, it is dropped if a
		// dialog is already open.
		ShowDialogGUI(
				    Localization.Localize("error"),
				    Localization.Localize("Store_not_available"),
				    () =>
			    {
			    },
				    null,
				    Localization.Localize("OK"),
				    null);
	}

	public void ShowNotificationGUI()
	{
		// Unity's bool test on an object is false once the object is destroyed, so a notification
		// destroyed elsewhere lets a new one open.
		if(NotificationGUI)
		{
			return;
		}

		CloseNotificationGUI();

		NotificationGUI = Instantiate(p_dialogGUI) as DialogGUI;
		NotificationGUI.transform.SetParent(transform);
		NotificationGUI.InitNotificationAsk();
	}

	public void CloseNotificationGUI()
	{
		if (NotificationGUI!=null) {
			Destroy (NotificationGUI.gameObject);
		}
		NotificationGUI=null;
	}

	public void ShowRateGUI(string button="")
	{	
		if(RateGUI)
		{
			return;
		}
		CloseRateGUI();
		RateGUI = Instantiate(p_dialogGUI) as DialogGUI;
		RateGUI.transform.SetParent(transform);
		RateGUI.InitRateAsk(button);
	}

	public void CloseRateGUI()
	{
		if (RateGUI!=null) {
			Destroy (RateGUI.gameObject);
		}
		RateGUI=null;
	}

	/// <summary>
	/// Titles, button labels, callbacks and type are only handed to DialogGUI.Init; nothing here
	/// invokes the callbacks.
	/// </summary>
	public void ShowDialogGUI(string title, string description, System.Action yescallback, System.Action nocallback, string yesButtonString, string noButtonString, DialogGUI.eDialogType dialogType = DialogGUI.eDialogType.none)
	{
		if(dialogGUI )
		{
			return;
		}
		CloseDialogGUI();
		dialogGUI = Instantiate(p_dialogGUI) as DialogGUI;
		dialogGUI.transform.SetParent(transform);
		dialogGUI.Init(title, description, yescallback, nocallback, yesButtonString, noButtonString, dialogType);
	}

	public void CloseDialogGUI()
	{
		if (dialogGUI!=null) {
			Destroy (dialogGUI.gameObject);
		}
		dialogGUI=null;
	}

	public void ShowOutOfFuelGUI()
	{

		// Replaces any open out-of-fuel popup instead of ignoring the call.
		CloseOutOfFuelGUI();
		outOfFuelGUI = Instantiate(p_OutOfFuelGUI) as OutOfFuelGUI;
		outOfFuelGUI.transform.SetParent(transform);
		outOfFuelGUI.Init();
	}

	public void CloseOutOfFuelGUI()
	{
		if (outOfFuelGUI!=null) {
			Destroy (outOfFuelGUI.gameObject);
		}
		outOfFuelGUI=null;
		// Closing also starts the one-second delayed close of the wait popup.
		CloseWaitGUI();
	}

	public void ShowShopPopupGUI()
	{
		if(shopPopupGUI)
		{
			return;
		}
		// Hides the HUD and menu layer while the shop is open. A shown checkpoint popup is
		// deactivated but stays in checkpointGUI, so it can come back on close.
		HideMenuGUIs();
		shopPopupGUI = Instantiate(p_ShopPopupGUI) as ShopPopupGUI;
		shopPopupGUI.transform.SetParent(transform);
		shopPopupGUI.Init();
		if(checkpointGUI != null)
		{
			checkpointGUI.gameObject.SetActive(false);
		}
	}

	public void CloseShopPopupGUI()
	{
		if (shopPopupGUI!=null) {
			Destroy(shopPopupGUI.gameObject);
		}
		shopPopupGUI=null;
		// ShowMenuGUIs runs while checkpointGUI is still set, so the HUD stays hidden when the
		// player returns to an open checkpoint.
		ShowMenuGUIs() ;
		if(checkpointGUI != null)
		{
			checkpointGUI.gameObject.SetActive(true);
			checkpointGUI.RefreshButtons();
		}
		CloseWaitGUI();
	}


	public void ShowMissionDetailsGUI(int level)
	{
		// Mission details cannot open over the checkpoint popup or over another details popup.
		if(checkpointGUI)
		{
			return;
		}
		if(missionDetailsGUI)
		{
			return;
		}
		CloseMissionDetailsGUI();
		HideMenuGUIs();
		missionDetailsGUI = Instantiate(p_MissionDetailsGUI) as MissionDetailsGUI;
		missionDetailsGUI.transform.SetParent(transform);
		missionDetailsGUI.Init(level);
	}

	public void CloseMissionDetailsGUI()
	{
		if (missionDetailsGUI!=null) {
			Destroy(missionDetailsGUI.gameObject);
		}
		missionDetailsGUI=null;
		// Until the TUTORIAL_PLAYED preference is 1 (a missing key counts as 0), the main menu is
		// opened again before the menu layer is restored.
		if(PlayerPrefs.GetInt("TUTORIAL_PLAYED", 0) == 1){
			ShowMenuGUIs() ;
		}
		else
		{
			CGame.menuLayer.ShowMainMenuGUI() ;
			ShowMenuGUIs() ;
		}
	}

	public void ShowCheckpointGUI(SafeZone sz)
	{
		if(checkpointGUI)
		{
			return;
		}
		// Shows the instance created by Init, so Init must have run.
		checkpointGUI = checkpointGUIInstance;
		checkpointGUI.Init(sz);
		checkpointGUI.gameObject.SetActive(true);
	}

	public void CloseCheckpointGUI(bool resetTime = false)
	{
		if (checkpointGUI!=null) {
			// Restores normal time scale and the fixed step that the checkpoint popup stored.
			Time.timeScale = 1;
			Time.fixedDeltaTime = checkpointGUI.FixedDeltaTime;

			checkpointGUI.gameObject.SetActive(false);
		}
		// Cleared before ShowMenuGUIs is called, because that method shows the HUD only when no
		// checkpoint popup is set.
		checkpointGUI=null;
		ShowMenuGUIs() ;
		CloseWaitGUI();
	}

	public void ShowMissionCompletedGUI(Result result)
	{
		CloseMissionCompletedGUI();
		// Reuses the instance from Init; CloseMissionCompletedGUI only deactivates it and never
		// destroys it.
		missionCompletedGUI = missionCompletedGUIInstance;
		missionCompletedGUI.Init( result );
		missionCompletedGUI.gameObject.SetActive(true);
	}

	public void CloseMissionCompletedGUI()
	{
		if (missionCompletedGUI!=null) {
			missionCompletedGUI.gameObject.SetActive(false);
		}
		missionCompletedGUI=null;
	}

	public void ShowMissionFailedGUI(Result result)
	{
		CloseMissionFailedGUI();
		missionFailedGUI = missionFailedGUIInstance;
		missionFailedGUI.Init( result );
		missionFailedGUI.gameObject.SetActive(true);
	}

	public void CloseMissionFailedGUI()
	{
		if (missionFailedGUI!=null) {
			missionFailedGUI.gameObject.SetActive(false);
		}
		missionFailedGUI=null;
	}

	public void ShowPauseGUI()
	{
		ClosePauseGUI();
		pauseGUI = Instantiate(p_PauseGUI) as PauseGUI;
		pauseGUI.transform.SetParent(transform);
		pauseGUI.Init();
	}

	/// <summary>
	/// True while a pause popup exists; ClosePauseGUI clears it.
	/// </summary>
	public bool HasPauseGUI()
	{
		return pauseGUI != null;
	}

	public void ClosePauseGUI()
	{
		if (pauseGUI!=null) {
			Destroy(pauseGUI.gameObject);
		}
		pauseGUI=null;
	}

	public void ShowOptionsGUI()
	{
		CloseOptionsGUI();
		optionsGUI = Instantiate(p_OptionsGUI) as OptionsGUI;
		optionsGUI.transform.SetParent(transform);
		optionsGUI.Init();
	}

	public void CloseOptionsGUI()
	{
		if (optionsGUI!=null) {
			Destroy(optionsGUI.gameObject);
		}
		optionsGUI=null;
	}

	public void ShowCreditsGUI(bool end=false)
	{
		CloseCreditsGUI() ;
		creditsGUI = Instantiate(p_CreditsGUI) as CreditsGUI;
		creditsGUI.transform.SetParent(transform);
		creditsGUI.Init(end);
	}

	public void CloseCreditsGUI()
	{
		if (creditsGUI!=null) {
			Destroy(creditsGUI.gameObject);
		}
		creditsGUI=null;
	}

	/// <summary>
	/// Each call creates a new wait popup in place of the one open, and cancels a pending close.
	/// </summary>
	public void ShowWaitGUI(string type)
	{
		// Opening the wait popup also removes any credits popup.
		CloseCreditsGUI() ;
		// Stopping a pending close keeps the new popup from being destroyed when an earlier call's
		// delay runs out.
		if (closeWaitRoutine != null)
			StopCoroutine(closeWaitRoutine);
		if (waitGUI != null)
			Destroy(waitGUI.gameObject);
		waitGUI = Instantiate(p_WaitGUI) as WaitGUI;
		waitGUI.transform.SetParent(transform);
		waitGUI.Init(type);
	}

	public bool IsWaitGUIOpen()
	{
		return waitGUI != null ;
	}

	/// <summary>
	/// Does not close at once. Each call restarts a one-second timer, so repeated closes push the
	/// destruction later.
	/// </summary>
	public void CloseWaitGUI()
	{
		if (closeWaitRoutine != null)
			StopCoroutine(closeWaitRoutine);
		closeWaitRoutine = StartCoroutine(closewait());
	}

	//btw in NOT scaled time to show loading GUI smoothly transitioned to next level
	IEnumerator closewait()
	{
		// Counts down one second; at 60 frames per second that is about 60 frames, and the
		// do-while always yields at least one frame.
		float t=1;
		do {
			t-=Time.unscaledDeltaTime;
			yield return null;
		} while (t>0);
		if (waitGUI!=null) {
			Destroy(waitGUI.gameObject);
		}
		waitGUI=null;
	}

	public void ShowLoadingGUI()
	{
		CloseLoadingGUI() ;
		loadingGUI = Instantiate(p_LoadingGUI) as LoadingGUI;
		loadingGUI.transform.SetParent(transform);
		loadingGUI.Init();
	}

	public void CloseLoadingGUI()
	{
		if (loadingGUI!=null) {
			Destroy(loadingGUI.gameObject);
		}
		loadingGUI=null;
	}

	public void ShowCongratPopupGUI(Action onOk)
	{
		CloseCongratPopupGUI() ;
		congratPopupGUI = Instantiate(p_CongratPopupGUI) as CongratPopupGUI;
		congratPopupGUI.transform.SetParent(transform);
		congratPopupGUI.Init(onOk);
	}

	public void CloseCongratPopupGUI()
	{
		if (congratPopupGUI!=null) {
			Destroy(congratPopupGUI.gameObject);
		}
		congratPopupGUI=null;
	}

	public void ShowPurchaseLoadingGUI()
	{
		ClosePurchaseLoadingGUI() ;
		purchaseLoadingGUI = Instantiate(p_PurchaseLoadingGUI) as PurchaseLoadingGUI;
		purchaseLoadingGUI.transform.SetParent(transform);
		purchaseLoadingGUI.Init();
	}

	public void ClosePurchaseLoadingGUI()
	{
		if (purchaseLoadingGUI!=null) {
			Destroy(purchaseLoadingGUI.gameObject);
		}
		purchaseLoadingGUI=null;
	}

	public void ShowInfoPopupGUI( string text)
	{
		CloseInfoPopupGUI() ;
		infoPopupGUI = Instantiate(p_InfoPopupGUI) as InfoPopupGUI;
		infoPopupGUI.transform.SetParent(transform);
		infoPopupGUI.Init( text);
	}

	public void CloseInfoPopupGUI()
	{
		if (infoPopupGUI!=null) {
			Destroy(infoPopupGUI.gameObject);
		}
		infoPopupGUI=null;
	}

	/// <summary>
	/// A single tutorial popup is kept. It is created on the first call unless one is already
	/// assigned, then reactivated and re-parented on each call.
	/// </summary>
	public void ShowTutorialGUI( string title, string desc, int leftTouch, int rightTouch)
	{
		CloseTutorialGUI();
		{
			if(!tutorialGUI)
			{
				tutorialGUI = Instantiate(p_TutorialGUI) as TutorialGUI;
			}
			tutorialGUI.gameObject.SetActive(true);
			tutorialGUI.transform.SetParent(transform);
		}
		tutorialGUI.Init( title, desc, leftTouch, rightTouch);
		tutorialOpened = true;
	}

	public bool IsTutorialOpen()
	{
		// Stays true once a tutorial popup exists, since CloseTutorialGUI keeps the instance.
		return tutorialGUI != null;
	}

	public void CloseTutorialGUI()
	{
		if (tutorialGUI!=null) {
			// Closing blanks the popup with empty texts and -1 touch values instead of destroying
			// or hiding it.
			tutorialGUI.Init(string.Empty, string.Empty, -1, -1);
		}
		tutorialOpened = false;
	}

	public bool IsTutorialSuccessOpen()
	{
		return tutorialSuccessGUI != null;
	}

	public void ShowTutorialSuccessGUI(Result result)
	{
		CloseTutorialSuccessGUI();
		{
			tutorialSuccessGUI = Instantiate(p_TutorialSuccessGUI) as TutorialSuccessGUI;
			tutorialSuccessGUI.transform.SetParent(transform );
		}
		tutorialSuccessGUI.Init( result);
	}

	public void CloseTutorialSuccessGUI()
	{
		if (tutorialSuccessGUI!=null) {
			Destroy(tutorialSuccessGUI.gameObject);
		}
		tutorialSuccessGUI=null;
	}

	public void ShowControlHintGUI()
	{
		CloseControlHintGUI();
		{
			controlHintGUI = Instantiate(p_ControlHintGUI) as ControlHintGUI;
			controlHintGUI.transform.SetParent(transform );
		}
		controlHintGUI.Init();
	}

	public void CloseControlHintGUI()
	{
		if (controlHintGUI!=null) {
			Destroy(controlHintGUI.gameObject);
		}
		controlHintGUI=null;
	}

	public static bool HasOpenedPopup() {
		// Always false, whichever popups are open.
		return false;
	}

	public static float GetActualPopupZ(Transform x) {
		return x.localPosition.z;
	}

	public void RefreshUserCashInfoGUI()
	{
	}

	public void HideMenuGUIs()
	{
		// Each part is touched only if it exists, so parts that are not yet set up are simply
		// skipped.
		if(CGame.gameManager != null && CGame.gameManager.hud != null)
		{
			CGame.gameManager.ShowHud(false);
		}
		if(CGame.menuLayer != null)
		{
			CGame.menuLayer.gameObject.SetActive(false);
		}
	}

	public void ShowMenuGUIs()
	{
		if(CGame.gameManager != null && CGame.gameManager.hud != null)
		{
			// The HUD comes back only if the start-game screen is absent or inactive and no
			// checkpoint popup is set; the menu layer is reactivated whenever it exists.
			if((StartGameGUI != null && !StartGameGUI.gameObject.activeSelf) || StartGameGUI == null)
			{
				if(checkpointGUI == null)
				{
					CGame.gameManager.ShowHud(true);
				}
			}
		}
		if(CGame.menuLayer != null)
		{
			CGame.menuLayer.gameObject.SetActive(true);
		}
	}
}
