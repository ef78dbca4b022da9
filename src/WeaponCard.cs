/*
 * Drives one weapon's card in the loadout screen for the slot currently selected in StartGameGUI.
 * Start looks up the weapon's data and localizes fixed labels. Refresh reads ownership and unlock
 * state from User, grants a free Gunpod, then sets which buttons show, the card's background and
 * the stat bars. The handlers equip with coins, equip for free, unequip, unlock with coins or
 * unlock by watching a video ad, routing the choice through StartGameGUI by slot.
 * User.watchingvideo is shared so that only one ad flow runs at a time, and each ad flow removes
 * both of its handlers when it ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponCard : MonoBehaviour
{
    public eWeaponSlot Slot;
    public WeaponInfo.eType Type;
    public Text Name;

    [Space(8)]
    public GameObject LockedLevel;
    public Text LockedLevelLabel;
    public GameObject LockedButton;

    [Space(8)]

    public GameObject FreeUnlockButton;
    public GameObject InstantUnlockButton;
    public Text InstantUnlockLabel;
    public Text BuyLabel;
    public Text EquipLabel;

    [Space(8)]

    public GameObject FreeEquipVideoButton;
    public GameObject FreeEquipButton;
    public GameObject EquipButton;
    public Text EquipButtonLabel;
    public GameObject UnEquipButton;
    public GameObject Equipped;

    [Space(8)]

    public Image Ammo;
    public Image FireRate;
    public Image Damage;
    public Text LBL_Ammo;
    public Text LBL_FireRate;
    public Text LBL_Damage;

    [Space(8)]

    public Image bg_left;
    public Image bg_mid;
    public Image bg_right;

    /// <summary>
    /// Weapon data for Type; null until Start or the first Refresh fills it, and the handlers that
    /// read prices need it filled.
    /// </summary>
    WeaponInfo info = null;

    public enum eWeaponSlot
    {
        Nose,
        Door,
        WingInner,
        WingMiddle,
        WingOuter
    };

    void Start()
    {
        info = GameSettings.GetWeaponInfo(Type);

        LBL_Ammo.text = Localization.Localize("ammo");
        LBL_FireRate.text = Localization.Localize("firerate");
        LBL_Damage.text = Localization.Localize("damage");
        // Both lookups need a Text component somewhere under the Equipped and UnEquip objects.
        Equipped.GetComponentInChildren<Text>().text = Localization.Localize("Equipped");
        UnEquipButton.GetComponentInChildren<Text>().text = Localization.Localize("unequip");
    }

    /// <summary>
    /// Refresh may run before Start, so it loads info itself when missing. It rebuilds the whole
    /// card from current User state, so it has to run again after anything changes ownership or the
    /// equipped weapon.
    /// </summary>
    public void Refresh()
    {
        if (info == null)
        {
            info = GameSettings.GetWeaponInfo(Type);
        }
		BuyLabel.text = Localization.Localize ("BUY");
		EquipLabel.text = Localization.Localize ("EQUIP");
        //Gunpod gratis
        bool ownItem = User.isWeaponOwned(Type);
        bool unLocked = User.IsWeaponUnlocked(Type);
        // A Gunpod counts as owned as soon as it is unlocked: the first Refresh that sees it
        // unlocked but unowned buys it for the user and saves, and ownItem is forced true for the
        // rest of this call.
        bool freeGunpod = Type == WeaponInfo.eType.Gunpod && unLocked;

        if (freeGunpod && !ownItem && unLocked)
        {
            User.BuyWeapon(Type);
            User.Save(true);
        }

        ownItem = ownItem || freeGunpod;

        Name.text = Localization.Localize(info.Name);
        EquipButtonLabel.text = info.EquipPrice.ToString();
        InstantUnlockLabel.text = info.UnlockPrice.ToString();
        // Shows one less than the unlock level, so UnlockLevel 5 fills the format's first
        // placeholder with 4.
        LockedLevelLabel.text = string.Format(Localization.Localize("COMPLETE_MISSION_TO_UNLOCK"), info.UnlockLevel - 1);

        // The state comes from StartGameGUI.selectedslot, not this card's Slot field. Each case
        // reads that slot's equipped weapon from User and applies the same rules; Nose and Door
        // use the main and door weapons.
        switch (CGame.menuLayer.StartGameGUI.selectedslot)
        {
            case eWeaponSlot.Nose:
                {
                    EquipButton.SetActive(User.ActMainWeaponType != Type && ownItem);
                    FreeEquipVideoButton.SetActive(User.ActMainWeaponType != Type && ownItem);
                    UnEquipButton.SetActive(User.ActMainWeaponType == Type && ownItem);
                    InstantUnlockButton.SetActive(User.ActMainWeaponType != Type && unLocked);
                    FreeUnlockButton.SetActive(User.ActMainWeaponType != Type && unLocked);
                    Equipped.SetActive(User.ActMainWeaponType == Type);
					// Sprites 0 to 2 are the left, middle and right background when equipped, 3 to
					// 5 when unlocked but not equipped, and 6 to 8 when locked, so p_sprites needs
					// at least nine entries.
					bg_left.sprite = User.ActMainWeaponType == Type ? Storage.Instance.p_sprites[0] : unLocked ? Storage.Instance.p_sprites[3] : Storage.Instance.p_sprites[6];
					bg_mid.sprite = User.ActMainWeaponType == Type ? Storage.Instance.p_sprites[1] : unLocked ? Storage.Instance.p_sprites[4] : Storage.Instance.p_sprites[7];
					bg_right.sprite = User.ActMainWeaponType == Type ? Storage.Instance.p_sprites[2] : unLocked ? Storage.Instance.p_sprites[5] : Storage.Instance.p_sprites[8];
                    break;
                }
            case eWeaponSlot.Door:
                {
                    EquipButton.SetActive(User.ActDoorWeaponType != Type && ownItem);
                    FreeEquipVideoButton.SetActive(User.ActDoorWeaponType != Type && ownItem);
                    UnEquipButton.SetActive(User.ActDoorWeaponType == Type && ownItem);
                    InstantUnlockButton.SetActive(User.ActDoorWeaponType != Type && unLocked);
                    FreeUnlockButton.SetActive(User.ActDoorWeaponType != Type && unLocked);
                    Equipped.SetActive(User.ActDoorWeaponType == Type);
					bg_left.sprite = User.ActDoorWeaponType == Type ? Storage.Instance.p_sprites[0] : unLocked ? Storage.Instance.p_sprites[3] : Storage.Instance.p_sprites[6];
					bg_mid.sprite = User.ActDoorWeaponType == Type ? Storage.Instance.p_sprites[1] : unLocked ? Storage.Instance.p_sprites[4] : Storage.Instance.p_sprites[7];
					bg_right.sprite = User.ActDoorWeaponType == Type ? Storage.Instance.p_sprites[2] : unLocked ? Storage.Instance.p_sprites[5] : Storage.Instance.p_sprites[8];
                    break;
                }
            case eWeaponSlot.WingInner:
                {
                    EquipButton.SetActive(User.ActWingInnerWeaponType != Type && ownItem);
                    FreeEquipVideoButton.SetActive(User.ActWingInnerWeaponType != Type && ownItem);
                    UnEquipButton.SetActive(User.ActWingInnerWeaponType == Type && ownItem);
                    InstantUnlockButton.SetActive(User.ActWingInnerWeaponType != Type && unLocked);
                    FreeUnlockButton.SetActive(User.ActWingInnerWeaponType != Type && unLocked);
                    Equipped.SetActive(User.ActWingInnerWeaponType == Type);
					bg_left.sprite = User.ActWingInnerWeaponType == Type ? Storage.Instance.p_sprites[0] : unLocked ? Storage.Instance.p_sprites[3] : Storage.Instance.p_sprites[6];
					bg_mid.sprite = User.ActWingInnerWeaponType == Type ? Storage.Instance.p_sprites[1] : unLocked ? Storage.Instance.p_sprites[4] : Storage.Instance.p_sprites[7];
					bg_right.sprite = User.ActWingInnerWeaponType == Type ? Storage.Instance.p_sprites[2] : unLocked ? Storage.Instance.p_sprites[5] : Storage.Instance.p_sprites[8];
                    break;
                }
            case eWeaponSlot.WingMiddle:
                {
                    EquipButton.SetActive(User.ActWingMiddleWeaponType != Type && ownItem);
                    FreeEquipVideoButton.SetActive(User.ActWingMiddleWeaponType != Type && ownItem);
                    UnEquipButton.SetActive(User.ActWingMiddleWeaponType == Type && ownItem);
                    InstantUnlockButton.SetActive(User.ActWingMiddleWeaponType != Type && unLocked);
                    FreeUnlockButton.SetActive(User.ActWingMiddleWeaponType != Type && unLocked);
                    Equipped.SetActive(User.ActWingMiddleWeaponType == Type);
					bg_left.sprite = User.ActWingMiddleWeaponType == Type ? Storage.Instance.p_sprites[0] : unLocked ? Storage.Instance.p_sprites[3] : Storage.Instance.p_sprites[6];
					bg_mid.sprite = User.ActWingMiddleWeaponType == Type ? Storage.Instance.p_sprites[1] : unLocked ? Storage.Instance.p_sprites[4] : Storage.Instance.p_sprites[7];
					bg_right.sprite = User.ActWingMiddleWeaponType == Type ? Storage.Instance.p_sprites[2] : unLocked ? Storage.Instance.p_sprites[5] : Storage.Instance.p_sprites[8];
                    break;
                }
            case eWeaponSlot.WingOuter:
                {
                    EquipButton.SetActive(User.ActWingOuterWeaponType != Type && ownItem);
                    FreeEquipVideoButton.SetActive(User.ActWingOuterWeaponType != Type && ownItem);
                    UnEquipButton.SetActive(User.ActWingOuterWeaponType == Type && ownItem);
                    InstantUnlockButton.SetActive(User.ActWingOuterWeaponType != Type && unLocked);
                    FreeUnlockButton.SetActive(User.ActWingOuterWeaponType != Type && unLocked);
                    Equipped.SetActive(User.ActWingOuterWeaponType == Type);
					bg_left.sprite = User.ActWingOuterWeaponType == Type ? Storage.Instance.p_sprites[0] : unLocked ? Storage.Instance.p_sprites[3] : Storage.Instance.p_sprites[6];
					bg_mid.sprite = User.ActWingOuterWeaponType == Type ? Storage.Instance.p_sprites[1] : unLocked ? Storage.Instance.p_sprites[4] : Storage.Instance.p_sprites[7];
					bg_right.sprite = User.ActWingOuterWeaponType == Type ? Storage.Instance.p_sprites[2] : unLocked ? Storage.Instance.p_sprites[5] : Storage.Instance.p_sprites[8];
                    break;
                }
        }

        // This block must follow the switch because it reads Equipped.activeSelf as just set
        // there. Either branch leaves EquipButton, FreeUnlockButton and FreeEquipVideoButton
        // hidden and keeps the switch's UnEquipButton. The free-Gunpod branch also hides
        // InstantUnlockButton, while the other branch keeps the switch's value for it.
        if (unLocked && !Equipped.activeSelf && freeGunpod)
        {
            FreeEquipButton.SetActive(true);
            EquipButton.SetActive(false);
            InstantUnlockButton.SetActive(false);
            FreeUnlockButton.SetActive(false);
            FreeEquipVideoButton.SetActive(false);
        }
        else
        {
            // Any owned weapon not equipped in the slot gets the free equip button; an owned,
            // unlocked weapon that is not equipped ends up showing FreeEquip and InstantUnlock.
            FreeEquipButton.SetActive(ownItem && !Equipped.activeSelf);
            EquipButton.SetActive(false);
            FreeUnlockButton.SetActive(false);
            FreeEquipVideoButton.SetActive(false);
        }

        // Each bar is the stat divided by a fixed maximum: Ammo 100 fills half of 200, fire rate
        // uses 15 and damage 150. Image.fillAmount clamps anything above the maximum to a full
        // bar.
        Ammo.fillAmount = info.Ammo / 200.0f;
        FireRate.fillAmount = info.GUI_FireRate / 15.0f;
        Damage.fillAmount = info.GUI_Damage / 150.0f;


    }

    public void OnEquip()
    {
        // Coins are charged before the weapon is routed to StartGameGUI. When SpendCoins returns
        // false the user gets the insufficient-funds dialog, whose shop button opens the shop and
        // whose back button does nothing.
        if (User.SpendCoins(info.EquipPrice))
        {
			SoundManager.Instance.PlayGUITap();
            switch (CGame.menuLayer.StartGameGUI.selectedslot)
            {
                // Nose and Door share SelectWeapon, which also takes the helicopter's Purpose;
                // each wing slot has its own selector.
                case eWeaponSlot.Nose:
                case eWeaponSlot.Door:
                    CGame.menuLayer.StartGameGUI.SelectWeapon(Type,CGame.gameManager.helicopter.Purpose);
                    break;
                case eWeaponSlot.WingInner:
                    CGame.menuLayer.StartGameGUI.SelectWeaponInnerWing(Type);
                    break;
                case eWeaponSlot.WingMiddle:
                    CGame.menuLayer.StartGameGUI.SelectWeaponMiddleWing(Type);
                    break;
                case eWeaponSlot.WingOuter:
                    CGame.menuLayer.StartGameGUI.SelectWeaponOuterWing(Type);
                    break;
            }
        }
        else
        {
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("INSUFFICIENT_FUNDS_TITLE"),Localization.Localize("INSUFFICIENT_FUNDS_DESCRIPTION"), delegate()
            {
                CGame.popupLayer.ShowShopPopupGUI();
            }, delegate()
            {

            },Localization.Localize("SHOP"),Localization.Localize("back"),DialogGUI.eDialogType.coins);
        }
    }

    /// <summary>
    /// Same routing as OnEquip without a charge; Refresh only shows its button for owned weapons
    /// not already equipped.
    /// </summary>
    public void OnFreeEquip()
    {
		SoundManager.Instance.PlayGUITap();
        switch (CGame.menuLayer.StartGameGUI.selectedslot)
        {
            case eWeaponSlot.Nose:
            case eWeaponSlot.Door:
                CGame.menuLayer.StartGameGUI.SelectWeapon(Type,CGame.gameManager.helicopter.Purpose);
                break;
            case eWeaponSlot.WingInner:
                CGame.menuLayer.StartGameGUI.SelectWeaponInnerWing(Type);
                break;
            case eWeaponSlot.WingMiddle:
                CGame.menuLayer.StartGameGUI.SelectWeaponMiddleWing(Type);
                break;
            case eWeaponSlot.WingOuter:
                CGame.menuLayer.StartGameGUI.SelectWeaponOuterWing(Type);
                break;
        }
    }

    //INICIO PUBLICIDAD VIDEO
    public void OnVideoEquip()
    {
        // The watchingvideo flag blocks a second ad flow from this or any other card while one is
        // showing; nothing happens when no ad is ready.
        if (PluginManager.ads.IsVideoAdAvailable() && !User.watchingvideo)
        {
            User.watchingvideo = true;
            PluginManager.ads.ShowVideoAd();
            // The handlers stay attached to the shared ads events until one of them fires, and
            // each removes both, so only the first finish or cancel after this call reaches this
            // card.
            PluginManager.ads.OnVideoFinished += OnVideoEquipSuccess;
            PluginManager.ads.OnVideoCancelled += OnVideoEquipCancel;
        }
    }

    /// <summary>
    /// Clears the flag first so another ad flow can start, equips through the same slot routing as
    /// OnFreeEquip, then unsubscribes.
    /// </summary>
    void OnVideoEquipSuccess()
    {
        User.watchingvideo = false;
        switch (CGame.menuLayer.StartGameGUI.selectedslot)
        {
            case eWeaponSlot.Nose:
            case eWeaponSlot.Door:
                CGame.menuLayer.StartGameGUI.SelectWeapon(Type, CGame.gameManager.helicopter.Purpose);
                break;
            case eWeaponSlot.WingInner:
                CGame.menuLayer.StartGameGUI.SelectWeaponInnerWing(Type);
                break;
            case eWeaponSlot.WingMiddle:
                CGame.menuLayer.StartGameGUI.SelectWeaponMiddleWing(Type);
                break;
            case eWeaponSlot.WingOuter:
                CGame.menuLayer.StartGameGUI.SelectWeaponOuterWing(Type);
                break;
        }

        PluginManager.ads.OnVideoFinished -= OnVideoEquipSuccess;
        PluginManager.ads.OnVideoCancelled -= OnVideoEquipCancel;
    }

    void OnVideoEquipCancel()
    {
        // Cancelling clears the flag and handlers without equipping anything.
        User.watchingvideo = false;
        PluginManager.ads.OnVideoFinished -= OnVideoEquipSuccess;
        PluginManager.ads.OnVideoCancelled -= OnVideoEquipCancel;
    }
    //FIN PUBLICIDAD VIDEO

    public void OnUnequip()
    {
		// Unequipping sends WeaponInfo.eType.None to the selected slot through the same routing
		// used for equipping.
		SoundManager.Instance.PlayGUIBack();
        switch (CGame.menuLayer.StartGameGUI.selectedslot)
        {
            case eWeaponSlot.Nose:
            case eWeaponSlot.Door:
                CGame.menuLayer.StartGameGUI.SelectWeapon(WeaponInfo.eType.None,CGame.gameManager.helicopter.Purpose);
                break;
            case eWeaponSlot.WingInner:
                CGame.menuLayer.StartGameGUI.SelectWeaponInnerWing(WeaponInfo.eType.None);
                break;
            case eWeaponSlot.WingMiddle:
                CGame.menuLayer.StartGameGUI.SelectWeaponMiddleWing(WeaponInfo.eType.None);
                break;
            case eWeaponSlot.WingOuter:
                CGame.menuLayer.StartGameGUI.SelectWeaponOuterWing(WeaponInfo.eType.None);
                break;
        }
    }

    /// <summary>
    /// The coins are spent only after ownership is checked. The dialog shown on any failure is the
    /// insufficient-funds one.
    /// </summary>
    public void OnInstantUnlock()
    {
        if (User.IsWeaponUnlocked(Type) && !User.isWeaponOwned(Type) && User.SpendCoins(info.UnlockPrice))
        {
            User.BuyWeapon(Type);
            User.Save(true);
            // OnEquip charges EquipPrice as a second payment after ownership is saved. If that
            // charge fails the weapon stays owned, the funds dialog appears, and Refresh still
            // redraws the card.
            OnEquip();
            Refresh();
        }
        else
        {
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("INSUFFICIENT_FUNDS_TITLE"), Localization.Localize("INSUFFICIENT_FUNDS_DESCRIPTION"), delegate ()
            {
                CGame.popupLayer.ShowShopPopupGUI();
            }, delegate ()
            {

            }, Localization.Localize("SHOP"), Localization.Localize("back"), DialogGUI.eDialogType.coins);
        }
    }

	/// <summary>
	/// Same guarded ad flow as OnVideoEquip, but a finished video grants ownership instead of
	/// equipping.
	/// </summary>
	public void OnFreeUnlock(){
		if (PluginManager.ads.IsVideoAdAvailable() && !User.watchingvideo) {
			User.watchingvideo = true;
			PluginManager.ads.ShowVideoAd();
			PluginManager.ads.OnVideoFinished += OnVideoFinished;
			PluginManager.ads.OnVideoCancelled += OnVideoCancelled;
		}
	}

	void OnVideoFinished(){
		User.watchingvideo = false;
		// Ownership is granted with no coin check and saved at once. Refresh then redraws the
		// card, which now shows the free equip button if the weapon is not equipped.
		User.BuyWeapon(Type);
		User.Save(true);
		Refresh();
		PluginManager.ads.OnVideoFinished -= OnVideoFinished;
		PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;
	}

	void OnVideoCancelled()
	{
		// A cancelled video grants nothing and only frees the flag and handlers.
		User.watchingvideo = false;
		PluginManager.ads.OnVideoFinished -= OnVideoFinished;
		PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;
	}

}
