/*
 * Drives the paused checkpoint panel, where the player spends stored and mission coins, rewarded
 * videos or store purchases to refill ammo and health and to mark the checkpoint as saved. Init
 * must run first: it binds the SafeZone, subscribes to ad events, and fills in prices and lives.
 * OnCheckpointButton then opens the panel and freezes time. Each button handler changes coins or
 * the savedOnThisCheckpoint flag and then calls RefreshButtons, which recomputes prices from
 * current health and ammo and updates the controls. Taking off restores time and, if the
 * checkpoint was marked saved, writes the SafeZone state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CheckpointGUI : GUIPopup
{
	#region Variables

	public Text coins;
	public Text Lifes;
	public Text LifesTimer;
	public int ammoPrice = 100;
	public int healthPrice = 100;
	public int checkpointPrice = 100;
	public Text buyAllCheckpointsPrice;
	public Text buyAllCheckpointSavePrice;
	public Text hp_percent;
	public Text ammo_percent;
	/// <summary>
	/// Pending rewarded-video purpose, read by OnVideoFinished: 1 from the ammo and HP+ammo video
	/// buttons, 2 from the health video, 3 from the checkpoint video, and 0 when nothing is
	/// pending.
	/// </summary>
	private int videoRequestType;
	/// <summary>
	/// Set once the player has paid, watched or bought for this checkpoint; it hides the save
	/// buttons, shows cp_ok, and decides in OnTakeoff and CheckCheckpointSave whether
	/// SafeZone.SaveState runs.
	/// </summary>
	private bool savedOnThisCheckpoint = false;
	/// <summary>
	/// Coin costs recomputed by RefreshButtons and charged by OnGetAmmo and OnGetHealth, so those
	/// handlers rely on RefreshButtons having run since health or ammo last changed.
	/// </summary>
	private float endAmmoPrice = 0;
	private float endHealthPrice = 0;
	private SafeZone safeZone;
	public LocalizedData[] LocalizableTexts;
	public Animator[] CoinAnims = new Animator[0];
    /// <summary>
    /// Last ad availability seen by Update; a mismatch with User.rewardvideoavailable triggers a
    /// refresh.
    /// </summary>
    bool adAvailable = false;
    /// <summary>
    /// Last balance written by Update, so the coin text is rewritten only when the total changes.
    /// </summary>
    int currentCoins;
    /// <summary>
    /// Lives value last written to Lifes; Update compares it against User.Lifes each frame.
    /// </summary>
    int currentLifes;
    [HideInInspector]
    public float FixedDeltaTime = 0.02f;
    [Space( 8 )]
	#region Panel
	public GameObject Panel;
	public Button CPButton;
    [Space(8)] 
    public GameObject cp_ok;
	public GameObject ammo_ok;
	public GameObject ammo_unarmed;
	public GameObject hp_ok;
	[Space( 8 )]
	public Button btn_cp_free;
	public Text lbl_cp_free;

	public Button btn_cp_coin;
	public Text lbl_cp_coin;

	public Button btn_cp_video;
	public Text lbl_cp_video;


	public Button btn_ammo_coin;
	public Text lbl_ammo_coin;
	
	public Button btn_ammo_video;
	public Text lbl_ammo_video;
	
	public Button btn_health_coin;
	public Text lbl_health_coin;


	public GameObject IAP_Button_freeservice;
	public GameObject IAP_Button_freesave;

    public GameObject AutosaveIcon;
	public GameObject[] TakeOFFButtons;
	#endregion

	#endregion

	#region Init
	public void Init(SafeZone sz)
	{
        // Resets the saved flag so a reused popup does not carry the previous checkpoint's save
        // into this one.
        savedOnThisCheckpoint = false;
        FixedDeltaTime = Time.fixedDeltaTime;
		Panel.SetActive(false);
		CPButton.gameObject.SetActive(!User.HasIAP_UnlockCheckpoints);

		// Includes inactive children so texts on the hidden Panel get the localized font too;
		// point filtering and zero anisotropy are set on the font's material texture.
		var texts = GetComponentsInChildren<Text>(true);
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].font = Localization.GetFont();
			texts[i].font.material.mainTexture.filterMode = FilterMode.Point;
			texts[i].font.material.mainTexture.anisoLevel = 0;
		}

		foreach(LocalizedData l in LocalizableTexts)
		{
			l.textObject.text = Localization.Localize(l.ID);
		}

		safeZone = sz;

		// The shown balance is stored coins plus coins collected in this mission, since purchases
		// draw on both pools.
		coins.text = ((User.coins + CGame.gameManager.CollectedCoins).ToString());


        // These ad handlers are removed in OnDisable; purchase handlers are attached separately,
        // per purchase, in BuyAnyway.
        if (PluginManager.ads != null)
        {
            PluginManager.ads.OnVideoFinished += OnVideoFinished;
            PluginManager.ads.OnVideoCancelled += OnVideoCancelled;
        }
        // Owners of the checkpoint unlock get an automatic refill and save on arriving at a true
        // checkpoint; the ammo refill is skipped while a tutorial is running.
        if(User.HasIAP_UnlockCheckpoints && safeZone.isCheckpoint )
        {
            savedOnThisCheckpoint = true;
            if(!CGame.Instance.p_Tutorial)
                safeZone.AddAmmo();
            safeZone.AddHealth();
            safeZone.SaveState();
            CGame.gameManager.HasSavedOnCheckpoint = true;
            if(AutosaveIcon != null)
                AutosaveIcon.SetActive(true);
        }
		// Runs after the autosave so the save buttons are hidden and cp_ok is shown.
		RefreshButtons();

		// The tutorial forces the checkpoint button visible even for unlock owners and hands the
		// tutorial references to these buttons.
		if (CGame.Instance.p_Tutorial)
		{
			CPButton.gameObject.SetActive(true);
			CGame.Instance.p_Tutorial.CPButton = CPButton.gameObject;
			CGame.Instance.p_Tutorial.AmmoButton = btn_ammo_coin.gameObject;
			CGame.Instance.p_Tutorial.TakeOffButtons = TakeOFFButtons;
        }


        if (PluginManager.iap != null)
        {
            var checkpoints = PluginManager.iap.GetIAPProduct(eIAP.Checkpoint);
            if (checkpoints != null)
            {
                // A currency longer than one character gets a space before the price, e.g. "USD
                // 0.99", while a one-character symbol is joined directly, e.g. "$0.99".
                buyAllCheckpointsPrice.text = checkpoints.currency + (checkpoints.currency.Length > 1 ? " " : String.Empty) + checkpoints.price;
            }
            else
            {
                // A missing product or a missing store plugin shows the localized error text in
                // place of a price.
                buyAllCheckpointsPrice.text = Localization.Localize("error");
            }

            var checkpointssave = PluginManager.iap.GetIAPProduct(eIAP.CheckpoinSave);
            if (checkpointssave != null)
            {
                buyAllCheckpointSavePrice.text = checkpointssave.currency + (checkpointssave.currency.Length > 1 ? " " : String.Empty) + checkpointssave.price;
            }
            else
            {
                buyAllCheckpointSavePrice.text = Localization.Localize("error");
            }
        }
        else
        {
            buyAllCheckpointsPrice.text = Localization.Localize("error");
            buyAllCheckpointSavePrice.text = Localization.Localize("error");
        }
        currentLifes = User.Lifes;
        Lifes.text = currentLifes + "/" + User.MaxLifes;

        // Zero lives shows red, one to three shows yellow, and more shows white.
        Lifes.color = currentLifes == 0 ? Color.red : currentLifes <= 3 ? Color.yellow : Color.white;
	}

	/// <summary>
	/// Recomputes the health and ammo prices from the game manager and sets visibility,
	/// interactability, colour and text for the panel's controls; called after purchases, videos
	/// and saves, and when ad availability changes.
	/// </summary>
	public void RefreshButtons()
	{
        // Video buttons stay visible without an ad but become non-interactable with red labels.
        bool showVideo = PluginManager.ads != null && PluginManager.ads.IsVideoAdAvailable();

		btn_cp_free.gameObject.SetActive(User.HasIAP_UnlockCheckpoints || User.HasIAP_FreeSave);
		btn_cp_coin.gameObject.SetActive(!User.HasIAP_UnlockCheckpoints && !User.HasIAP_FreeSave);
        btn_cp_video.gameObject.SetActive(!User.HasIAP_UnlockCheckpoints && !User.HasIAP_FreeSave);

        // These later calls decide the final state: the coin and video save buttons appear only
        // while this checkpoint is unsaved and neither purchase is owned, and the free button only
        // while it is unsaved and either purchase is owned.
        btn_cp_coin.gameObject.SetActive(!savedOnThisCheckpoint && !User.HasIAP_UnlockCheckpoints && !User.HasIAP_FreeSave);
		btn_cp_coin.interactable = true;
		// Red marks a price the combined balance cannot cover; the button stays interactable, and
		// its handler then shows the insufficient-funds dialog.
		lbl_cp_coin.color = User.coins + CGame.gameManager.CollectedCoins >= checkpointPrice  || User.HasIAP_UnlockCheckpoints ? Color.black : Color.red;
		lbl_cp_coin.text = User.HasIAP_UnlockCheckpoints ? Localization.Localize("free") : checkpointPrice.ToString();

        btn_cp_video.gameObject.SetActive(!savedOnThisCheckpoint && !User.HasIAP_UnlockCheckpoints && !User.HasIAP_FreeSave);
		btn_cp_free.gameObject.SetActive(!savedOnThisCheckpoint && (User.HasIAP_UnlockCheckpoints || User.HasIAP_FreeSave));
		btn_cp_video.interactable = showVideo;
		lbl_cp_video.color = showVideo ? Color.black : Color.red;
		cp_ok.SetActive(savedOnThisCheckpoint);

		// The health price scales with the missing fraction, e.g. health 30 of 120 gives hp 0.25
		// and a cost of 100 × 0.75 = 75 at the default price; the button hides at full health.
		float hp = CGame.gameManager.health / CGame.gameManager.maxHealth;
		endHealthPrice = healthPrice * (1f - hp);
		btn_health_coin.gameObject.SetActive(hp < 1);
		btn_health_coin.interactable = true;
		lbl_health_coin.color = User.coins + CGame.gameManager.CollectedCoins >= endHealthPrice  ? Color.black : Color.red;
		lbl_health_coin.text = ((int)endHealthPrice).ToString();

		// Clamped only for display, after the price is computed; exactly 25% falls in the red band
		// because yellow needs more than 25.
		hp = Mathf.Clamp01(hp);
		int hp_p = (int)(hp * 100f); 
		hp_percent.text = hp_p + "%";
		hp_percent.color = hp_p > 75 ? new Color(0.1f, 0.8f, 0.1f): hp_p > 25 ? Color.yellow : Color.red;
		hp_ok.SetActive(hp >= 1);

		// One missing-ammo fraction per weapon type listed in the HUD's MaxAmmo; isUnarmed stays
		// true only when that list is empty.
		List<float> ammofractions = new List<float>();
		endAmmoPrice = 0f;
		var isUnarmed = true;
		foreach (var type in CGame.gameManager.hud.MaxAmmo.Keys)
		{
			// Marks which of the four mount groups carry this type; each group counts once however
			// many weapons of the type it holds, and the count multiplies the refill price.
			var weaponTypeSlotCount = new Dictionary<WeaponCard.eWeaponSlot, int>();
			isUnarmed = false;
			float max = 0f;
			float current = 0f;

			weaponTypeSlotCount.Add(WeaponCard.eWeaponSlot.Nose, 0);
			weaponTypeSlotCount.Add(WeaponCard.eWeaponSlot.WingInner, 0);
			weaponTypeSlotCount.Add(WeaponCard.eWeaponSlot.WingMiddle, 0);
			weaponTypeSlotCount.Add(WeaponCard.eWeaponSlot.WingOuter, 0);

			for (int i = 0; i < CGame.gameManager.mainWeapons.Count; i++)
			{
				if (CGame.gameManager.mainWeapons[i].Type == type)
				{
					max += CGame.gameManager.mainWeapons[i].MaxAmmo;
					current += CGame.gameManager.mainWeapons[i].CurrentAmmo;
				    if(weaponTypeSlotCount[WeaponCard.eWeaponSlot.Nose] == 0)
				        weaponTypeSlotCount[WeaponCard.eWeaponSlot.Nose]++;
				}
			}

			for (int i = 0; i < CGame.gameManager.wingInnerWeapons.Count; i++)
			{
				if (CGame.gameManager.wingInnerWeapons[i].Type == type)
				{
					max += CGame.gameManager.wingInnerWeapons[i].MaxAmmo;
					current += CGame.gameManager.wingInnerWeapons[i].CurrentAmmo;
					if (weaponTypeSlotCount[WeaponCard.eWeaponSlot.WingInner] == 0)
						weaponTypeSlotCount[WeaponCard.eWeaponSlot.WingInner]++;
				}
			}

			for (int i = 0; i < CGame.gameManager.wingMiddleWeapons.Count; i++)
			{
				if (CGame.gameManager.wingMiddleWeapons[i].Type == type)
				{
					max += CGame.gameManager.wingMiddleWeapons[i].MaxAmmo;
					current += CGame.gameManager.wingMiddleWeapons[i].CurrentAmmo;
					if (weaponTypeSlotCount[WeaponCard.eWeaponSlot.WingMiddle] == 0)
						weaponTypeSlotCount[WeaponCard.eWeaponSlot.WingMiddle]++;
				}
			}

			for (int i = 0; i < CGame.gameManager.wingOuterWeapons.Count; i++)
			{
				if (CGame.gameManager.wingOuterWeapons[i].Type == type)
				{
					max += CGame.gameManager.wingOuterWeapons[i].MaxAmmo;
					current += CGame.gameManager.wingOuterWeapons[i].CurrentAmmo;
					if (weaponTypeSlotCount[WeaponCard.eWeaponSlot.WingOuter] == 0)
						weaponTypeSlotCount[WeaponCard.eWeaponSlot.WingOuter]++;
				}
			}

            var weaponSlots = 0;
            foreach (var kvp in weaponTypeSlotCount)
                weaponSlots += kvp.Value;

			// Example: a type on the nose with 50 of 200 and on the inner wing with 100 of 100
			// gives max 300, current 150, fraction 0.5 and two groups, so 0.5 × 100 × 2 = 100
			// coins at the default price.
			ammofractions.Add(1f - current/max);
			endAmmoPrice += (1f - current / max) * ammoPrice * weaponSlots;
		}

		// The percent is the plain mean over types, not weighted by capacity, e.g. fractions 0.5
		// and 0 average 0.25 and show 75%, which is yellow.
		float ammo = 0f;
		for (int i = 0; i < ammofractions.Count; i++)
			ammo += ammofractions[i];
		ammo /= ammofractions.Count;
		ammo = (int)(100 - ammo * 100f);
		ammo_percent.text = isUnarmed ? "---" : ammo + "%";
		
		ammo_percent.color = isUnarmed ? Color.white : ammo > 75 ? new Color(0.1f, 0.8f, 0.1f) : ammo > 25 ? Color.yellow : Color.red;

		btn_ammo_coin.gameObject.SetActive(endAmmoPrice > 0);
		btn_ammo_coin.interactable = true;
		// In the tutorial ammo is free, so its label is black and reads the localized free text.
		lbl_ammo_coin.color = CGame.Instance.IsTutorial || User.coins + CGame.gameManager.CollectedCoins >= endAmmoPrice ? Color.black : Color.red;
		lbl_ammo_coin.text = !CGame.Instance.IsTutorial ? ((int)endAmmoPrice).ToString() : Localization.Localize("free");
		lbl_ammo_video.color = showVideo ? Color.black : Color.red;

		ammo_unarmed.SetActive(isUnarmed);
		// ammo_ok marks a fully loaded craft; the unarmed marker replaces it when no type is
		// listed.
		ammo_ok.SetActive(endAmmoPrice == 0 && !isUnarmed);
		IAP_Button_freeservice.SetActive(!User.HasIAP_UnlockCheckpoints);
		IAP_Button_freesave.SetActive(!(User.HasIAP_FreeSave || User.HasIAP_UnlockCheckpoints));
        // The combined video is offered only if an ad is ready and health, or ammo when armed, is
        // below 100%.
        btn_ammo_video.interactable = (hp_p != 100 || (!isUnarmed && ammo != 100)) && showVideo;
		// The ammo coin button is left enabled while the other purchase buttons set here are
		// locked for the tutorial.
		if (CGame.Instance.IsTutorial)
		{
			btn_cp_coin.interactable = false;
			btn_cp_free.interactable = false;
			btn_cp_video.interactable = false;
			btn_ammo_video.interactable = false;
			btn_health_coin.interactable = false;
			IAP_Button_freeservice.GetComponent<Button>().interactable = false;
			IAP_Button_freesave.GetComponent<Button>().interactable = false;
		}
	}
    #endregion


    #region Listener

    /// <summary>
    /// Runs for whichever ad finished. Requests 1 and 2 both grant ammo and health, and request 3
    /// only marks the checkpoint saved without charging coins. The request is reported to analytics
    /// before it is cleared.
    /// </summary>
    void OnVideoFinished()
    {

		switch (videoRequestType)
		{
			case 1:
			case 2:
				safeZone.AddAmmo();
				safeZone.AddHealth();
				break;
			case 3:
				savedOnThisCheckpoint = true;
				break;
		}
		UserAnalytics.MissionVideoAds(CGame.gameManager.mission.AppLevel, videoRequestType);
		videoRequestType = 0;

		RefreshButtons();
        User.watchingvideo = false;
    }

    /// <summary>
    /// Clears the busy flag so another video or purchase can start; nothing is granted.
    /// </summary>
    void OnVideoCancelled()
    {
		User.watchingvideo = false;
        videoRequestType = 0;
    }

    #endregion

    #region Panel
    /// <summary>
    /// Charges endAmmoPrice, so RefreshButtons must have run since ammo last changed; the tutorial
    /// refills for free.
    /// </summary>
    public void OnGetAmmo()
	{
		SoundManager.Instance.PlayGUITap();
		if (safeZone != null && (CGame.Instance.IsTutorial || User.coins + CGame.gameManager.CollectedCoins >= endAmmoPrice))
		{
			if (!CGame.Instance.IsTutorial)
			{
				// Mission coins are spent first and any shortfall comes from stored coins. For
				// example, 30 collected and a price of 75 leaves −45, so User.coins drops by 45
				// and CollectedCoins returns to 0. The price is truncated to an int, as in the
				// label.
				CGame.gameManager.CollectedCoins -= (int)endAmmoPrice;
                if (CGame.gameManager.CollectedCoins < 0)
                {
                    User.coins += CGame.gameManager.CollectedCoins;
                    CGame.gameManager.CollectedCoins = 0;
                }
			}

			safeZone.AddAmmo();
		}
		else if (safeZone != null && (CGame.Instance.IsTutorial || User.coins + CGame.gameManager.CollectedCoins < endAmmoPrice))
		{
			// Offers a jump to the shop; the back action does nothing.
			CGame.popupLayer.ShowDialogGUI( Localization.Localize( "INSUFFICIENT_FUNDS_TITLE" ), Localization.Localize( "INSUFFICIENT_FUNDS_DESCRIPTION" ),
										() =>{CGame.popupLayer.ShowShopPopupGUI();},
										() =>{},
										Localization.Localize( "SHOP" ), Localization.Localize( "back" ), DialogGUI.eDialogType.coins );
		}


		// Redraws the balance and buttons whether or not the purchase went through.
		coins.text = ((User.coins + CGame.gameManager.CollectedCoins).ToString());
		RefreshButtons();
    }

	/// <summary>
	/// Uses the same two-pool charge as OnGetAmmo, but with endHealthPrice and no tutorial
	/// exemption.
	/// </summary>
	public void OnGetHealth()
    {
        SoundManager.Instance.PlayGUITap();
		if (safeZone != null && User.coins + CGame.gameManager.CollectedCoins >= endHealthPrice)
		{
            CGame.gameManager.CollectedCoins -= (int)endHealthPrice;
            if (CGame.gameManager.CollectedCoins < 0)
            {
                User.coins += CGame.gameManager.CollectedCoins;
                CGame.gameManager.CollectedCoins = 0;
            }

			safeZone.AddHealth();
		}
		else if (safeZone != null && User.coins + CGame.gameManager.CollectedCoins < endHealthPrice)
		{
			CGame.popupLayer.ShowDialogGUI(Localization.Localize("INSUFFICIENT_FUNDS_TITLE"), Localization.Localize("INSUFFICIENT_FUNDS_DESCRIPTION"), () => { CGame.popupLayer.ShowShopPopupGUI(); }, () => { }, Localization.Localize("SHOP"), Localization.Localize("back"), DialogGUI.eDialogType.coins);
		}

		coins.text = ((User.coins + CGame.gameManager.CollectedCoins).ToString());
		RefreshButtons();
    }

    /// <summary>
    /// Does nothing while another video or purchase holds User.watchingvideo; the reward arrives
    /// later through OnVideoFinished with request 1.
    /// </summary>
    public void OnGetAmmoVideo() 
    {
        if (safeZone != null)
        {
            SoundManager.Instance.PlayGUITap();
            if (PluginManager.ads.IsVideoAdAvailable() && !User.watchingvideo)
            {
                User.watchingvideo = true;
                videoRequestType = 1;
                PluginManager.ads.ShowVideoAd();
            }
        }
    }

    /// <summary>
    /// Restores the HUD, removes the ad handlers added in Init and any pending purchase handlers,
    /// and hides the autosave icon, so a closed popup receives no further callbacks.
    /// </summary>
    void OnDisable ()
    {
        if(CGame.gameManager != null && CGame.gameManager.hud != null)
        {
            CGame.gameManager.ShowHud (true);
        }
        if (PluginManager.ads != null)
        {
            PluginManager.ads.OnVideoFinished -= OnVideoFinished;
            PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;
        }

        if (PluginManager.iap != null)
        {
            PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
        }

        if(AutosaveIcon != null)
            AutosaveIcon.SetActive(false);
    }

    /// <summary>
    /// Request 2 is rewarded the same way as request 1 in OnVideoFinished, refilling both ammo and
    /// health.
    /// </summary>
    public void OnGetHealthVideo() 
    {
        if (safeZone != null)
        {
            SoundManager.Instance.PlayGUITap();
            if (PluginManager.ads.IsVideoAdAvailable() && !User.watchingvideo)
            {
                User.watchingvideo = true;
                videoRequestType = 2;
                PluginManager.ads.ShowVideoAd();
            }
        }
    }

	/// <summary>
	/// Shows a confirmation first; the purchase starts only when the player accepts the dialog.
	/// </summary>
	public void OnBuyFreeSave()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.popupLayer.ShowDialogGUI(Localization.Localize("Item_in_bigger_pack_title"), Localization.Localize("Item_in_bigger_pack_freesave"),
		                               () => { BuyAnyway(eIAP.CheckpoinSave); },
		                               () => { },
		                               Localization.Localize("BUYANWAY"), Localization.Localize("back"), DialogGUI.eDialogType.coins);
	}

	public void OnBuyCheckpointsUnlock()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.popupLayer.ShowDialogGUI(Localization.Localize("Item_in_bigger_pack_title"), Localization.Localize("Item_in_bigger_pack_freedom"),
		                               () => { BuyAnyway(eIAP.Checkpoint); },
		                               () => { },
		                               Localization.Localize("BUYANWAY"), Localization.Localize("back"), DialogGUI.eDialogType.coins);
	}

	/// <summary>
	/// With the store available, marks the player busy and subscribes to the purchase results.
	/// Every result handler unsubscribes again, so each attempt attaches exactly once.
	/// </summary>
	void BuyAnyway(eIAP item)
	{
		if (PluginManager.iap.IsAvailable())
		{
			User.watchingvideo = true;
			PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
			PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
			PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
			PluginManager.iap.PurchaseProduct(item);
		}
		else
		{
			CGame.popupLayer.ShowStoreNotAvailablePopup();
		}
		RefreshButtons();
	}

	/// <summary>
	/// Both products close the panel through takeOff; the full unlock also grants the free-save
	/// flag and refills health and ammo.
	/// </summary>
	void OnPurchaseSuccess(eIAP id)
	{
		User.watchingvideo = false;

		switch (id)
		{
			case eIAP.CheckpoinSave:
				User.HasIAP_FreeSave = true;
				savedOnThisCheckpoint = true;
				takeOff();
				break;
			case eIAP.Checkpoint:
				User.HasIAP_UnlockCheckpoints = true;
				User.HasIAP_FreeSave = true;
				safeZone.AddHealth();
				safeZone.AddAmmo();
				savedOnThisCheckpoint = true;
				takeOff();
				break;
			default:
				break;
		}

		PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
		PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;

		RefreshButtons();
	}

    void Update()
    {
	    base.Update();

        if(Panel.activeInHierarchy)
        {
            // Leaving the in-progress state closes the panel.
            if(CGame.gameManager.State != GameManager.eState.inprogress)
            {
                CGame.popupLayer.CloseCheckpointGUI (false);
            }
            if (currentCoins != User.coins + CGame.gameManager.CollectedCoins)
            {
                currentCoins = User.coins + CGame.gameManager.CollectedCoins;
                coins.text = currentCoins.ToString();
            }
            // The counter is in seconds, e.g. 125 shows "02:05". The timer is hidden when lives
            // are full.
            var sec = (int)TimeManager.Instance.Counter % 60;
            var min = (int)TimeManager.Instance.Counter / 60;
            LifesTimer.text = String.Format("{0:00}:{1:00}",min, sec);
            LifesTimer.transform.parent.gameObject.SetActive(!(currentLifes == User.MaxLifes));

            // Owners of the fuel purchase see the § mark instead of a count, and the count update
            // is skipped while it is set.
            if (User.HasIAP_fuel)
            {
                Lifes.text = "§";
                Lifes.color = Color.white;
            }
            else if(currentLifes != User.Lifes)
            {
                currentLifes = User.Lifes;
                Lifes.text = currentLifes + "/" + User.MaxLifes;
                Lifes.color = currentLifes == 0 ? Color.red : currentLifes <= 3 ? Color.yellow : Color.white;
            }
        }

	    // Checked even while the panel is closed, so the buttons are current when it opens.
	    if (PluginManager.ads != null && adAvailable != User.rewardvideoavailable)
	    {
            adAvailable = PluginManager.ads.IsVideoAdAvailable();
		    RefreshButtons();
	    }
    }

	/// <summary>
	/// Marks the checkpoint saved at no cost; SafeZone.SaveState waits for take-off.
	/// </summary>
	public void OnCheckpointFree()
	{
		SoundManager.Instance.PlayGUITap();
		savedOnThisCheckpoint = true;
		RefreshButtons();
	}
    
    /// <summary>
    /// Charges only when neither purchase is owned; owners are routed to the third branch.
    /// </summary>
    public void OnCheckpoint()
    {
        SoundManager.Instance.PlayGUITap();
		if (safeZone != null && User.coins + CGame.gameManager.CollectedCoins >= checkpointPrice && !User.HasIAP_UnlockCheckpoints && !User.HasIAP_FreeSave)
        {
            // The remaining mission coins are folded into User.coins here even when they stay
            // positive, e.g. 150 collected and a price of 100 adds 50 to stored coins and zeroes
            // the mission count.
            CGame.gameManager.CollectedCoins -= checkpointPrice;
            User.coins += CGame.gameManager.CollectedCoins;
            CGame.gameManager.CollectedCoins = 0;
            savedOnThisCheckpoint = true;
            RefreshButtons();
        }
		else if (safeZone != null && User.coins + CGame.gameManager.CollectedCoins < checkpointPrice && !User.HasIAP_UnlockCheckpoints && !User.HasIAP_FreeSave)
		{
			CGame.popupLayer.ShowDialogGUI(Localization.Localize("INSUFFICIENT_FUNDS_TITLE"), Localization.Localize("INSUFFICIENT_FUNDS_DESCRIPTION"), () => { CGame.popupLayer.ShowShopPopupGUI(); }, () => { }, Localization.Localize("SHOP"), Localization.Localize("back"), DialogGUI.eDialogType.coins);
        } 
		else if(safeZone != null && (User.HasIAP_UnlockCheckpoints || User.HasIAP_FreeSave))
		{
			savedOnThisCheckpoint = true;
			RefreshButtons();
		}

        coins.text = ((User.coins + CGame.gameManager.CollectedCoins).ToString());
    }

    /// <summary>
    /// Request 3; OnVideoFinished then marks the checkpoint saved.
    /// </summary>
    public void OnVideoCheckpoint()
    {
        SoundManager.Instance.PlayGUITap();
        if (PluginManager.ads.IsVideoAdAvailable() && !User.watchingvideo)
        {
            User.watchingvideo = true;

            videoRequestType = 3;
            PluginManager.ads.ShowVideoAd();
        }
	}

	/// <summary>
	/// Refills and saves at once, without charging, checking purchases or touching
	/// savedOnThisCheckpoint.
	/// </summary>
	public void InstantService()
	{
		safeZone.AddAmmo();
		safeZone.AddHealth();
		safeZone.SaveState();
		CGame.gameManager.HasSavedOnCheckpoint = true;
	}
	#endregion
	
	#region Listener
	
	/// <summary>
	/// Opens the panel and pauses the game with timeScale 0 until takeOff restores it. The coin
	/// animators start staggered at normalized times 1, 1/2, 1/3 and so on.
	/// </summary>
	public void OnCheckpointButton()
	{
		SoundManager.Instance.PlayGUITap();
		Panel.SetActive(true);
		for (int i = 0; i < CoinAnims.Length; i++)
		{
			CoinAnims[i].Play("coinRotate", -1, 1f / (1 + i));
		}
		CPButton.gameObject.SetActive(false);
		Time.timeScale = 0f;
		if(CGame.gameManager.hud != null)
		CGame.gameManager.ShowHud(false);
		CGame.popupLayer.HideMenuGUIs();
	}

	public void OnShop()
	{
		SoundManager.Instance.PlayGUITap();
		UserAnalytics.ShopVisitedEvent();
		CGame.popupLayer.ShowShopPopupGUI();
	}

	/// <summary>
	/// Resumes time and the physics step, closes this panel and the shop, tells the tutorial the
	/// checkpoint is done, and syncs the HUD coin count with the combined balance. It does not save
	/// the SafeZone; callers do that when savedOnThisCheckpoint is set.
	/// </summary>
	private void takeOff()
    {
		User.watchingvideo = false;
		Time.fixedDeltaTime = FixedDeltaTime;
		Time.timeScale = 1f;
        CGame.popupLayer.CloseCheckpointGUI(false);
		CGame.popupLayer.CloseShopPopupGUI();

		if (CGame.Instance.p_Tutorial)
		{
			CGame.Instance.p_Tutorial.CheckpointDone();
		}
		CGame.gameManager.hud.coins = User.coins + CGame.gameManager.CollectedCoins;
		CGame.gameManager.hud.UpdateCoins();
	}

    public void OnTakeoff(BaseEventData data)
    {
		// Only a press on an object named "lightgray" leads to take-off.
		var eventData = data as PointerEventData;

        Logger.Log("Selected object: " + data.selectedObject);
        // In the tutorial both take-off buttons must also be active, and this path neither writes
        // a save nor removes purchase handlers.
        if(CGame.Instance.IsTutorial)
        {
            if(eventData.pointerEnter.name == "lightgray" && TakeOFFButtons[0].activeInHierarchy && TakeOFFButtons[1].activeInHierarchy)
            {
                takeOff();
            }
            return;
        }

	    if (eventData.pointerEnter.name != "lightgray")
	    {
			return;
	    }

		takeOff();
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;

        // The save is written after takeOff has closed the panel.
        if (savedOnThisCheckpoint == true)
        {
            safeZone.SaveState();
            CGame.gameManager.HasSavedOnCheckpoint = true;
        }
    }

    /// <summary>
    /// Removes any pending purchase handlers and writes the save if this checkpoint was marked
    /// saved, without closing anything or resuming time.
    /// </summary>
    public void CheckCheckpointSave()
    {
        if (PluginManager.iap != null)
        {
            PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
        }

        if (savedOnThisCheckpoint == true)
        {
            safeZone.SaveState();
            CGame.gameManager.HasSavedOnCheckpoint = true;
        }
    }

    /// <summary>
    /// Releases the busy flag, closes the wait popup, and shows the store's message inside the
    /// localized failure text; nothing is granted.
    /// </summary>
    void OnPurchaseFailed(eIAP id, string text)
    {
		User.watchingvideo = false;
        RefreshButtons();
        CGame.popupLayer.CloseWaitGUI();
        CGame.popupLayer.ShowDialogGUI(Localization.Localize("PURCHASE"),String.Format(Localization.Localize("PURCHASE_FAILED"), text), () => { }, null, Localization.Localize("OK"), String.Empty, DialogGUI.eDialogType.none);

        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }

    /// <summary>
    /// Does the same cleanup as a failure, but shows the cancelled message.
    /// </summary>
    void OnPurchaseCancelled(eIAP id)
    {
		User.watchingvideo = false;
        RefreshButtons();
        CGame.popupLayer.CloseWaitGUI();
        CGame.popupLayer.ShowDialogGUI(Localization.Localize("PURCHASE"),Localization.Localize("PURCHASE_CANCELLED"), () => { }, null, Localization.Localize("OK"), String.Empty, DialogGUI.eDialogType.none);

        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }
    #endregion

	/// <summary>
	/// Same as OnGetAmmoVideo: request 1, which grants both ammo and health.
	/// </summary>
	public void OnVideoHPAmmo()
	{
		if (safeZone != null) {
			SoundManager.Instance.PlayGUITap ();
			if (PluginManager.ads.IsVideoAdAvailable () && !User.watchingvideo) {
				User.watchingvideo = true;
				videoRequestType = 1;
				PluginManager.ads.ShowVideoAd ();
			}
		}
	}

}
