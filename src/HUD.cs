/*
 * Drives the in-mission heads-up display: life bar, animated coin counter, per-weapon-type ammo
 * gauges, objective counters, cargo load and the return-to-base notice. CollectAmmoTypes builds
 * the per-type maximum and current ammo tables from the helicopter's weapon slots and sets
 * `collected`. Until that happens, collectCurrentAmmo returns at once. The UpdateLabels coroutine,
 * started from Awake, OnEnable and CollectAmmoTypes, refreshes gauges and notices every second
 * end-of-frame while the game is in progress. Update eases the coin display toward its target and
 * flashes the life background. Pause and back requests pass through IsTopLayer so they are ignored
 * while a blocking popup is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUD : GUIMenu
{
    public Button btn_pause;
    public Button btn_back;
    /// <summary>
    /// Fill amount is the life fraction set by SetLife; Update also reads it to drive the low-HP
    /// sound and the flashing background.
    /// </summary>
    public Image pb_life;

    /// <summary>
    /// Toggled between white and red by Update while life is at or below 0.25, and reset to white
    /// above that.
    /// </summary>
    public Image bg_life;
    [Space(8)]
    public Color red;
    public Color yellow;
    public Color green;
    [Space(8)]
    public Text coinLabel;
    [HideInInspector]
    public float coins;

    [Space(8)]
    public Image minimi;
    public Image m60;
    public Image minigun;
    public Image grenadedoor;
    public Image gatling;
    public Image chaingun;
    public Image grenade;
    public Image gunpod;
    public Image chaingunGunpod;
    public Image rockets;
    public Image tow;

    [Space(8)]
    public GameObject objective_time;
    public GameObject objective_soldier;
    public GameObject objective_crate;
    public GameObject objective_target;
    public GameObject objective_convoy;
    /// <summary>
    /// Its parent is hidden for Attack-purpose helicopters, and it is handed to the tutorial in
    /// Init.
    /// </summary>
    public GameObject carrying;

    public Text lbl_objective_time;
    public Text lbl_objective_soldier;
    public Text lbl_objective_crate;
    public Text lbl_objective_target;
    public Text lbl_objective_convoy;
    public Text lbl_carrying;
    public Text lbl_returntobase;

    /// <summary>
    /// SetHeliAct shows exactly one of these two, comparing the load with heli_max.
    /// </summary>
    public GameObject cargoEmpty;
    public GameObject cargoFull;

    public Radar radar;

    /// <summary>
    /// Cargo on board and its capacity, set by SetHeliAct and SetHeliMax; saved_act and saved_max
    /// hold objective progress for SetSavedAct.
    /// </summary>
    int heli_act = 0;
    int heli_max = 0;
    int saved_act = 0;
    int saved_max = 0;

    [Space(8)]
    private float _lastLife = -1;							// for minimizing usage of set color
    private float _lastTime = -1;

    /// <summary>
    /// Per weapon type, the ammo summed over every equipped weapon of that type; maxAmmo holds the
    /// matching capacity and always gets the same keys.
    /// </summary>
    Dictionary<WeaponInfo.eType, int> currentAmmo = new Dictionary<WeaponInfo.eType, int>();
    Dictionary<WeaponInfo.eType, int> maxAmmo = new Dictionary<WeaponInfo.eType, int>();
    Dictionary<WeaponInfo.eType, Image> ammoIndicators = new Dictionary<WeaponInfo.eType, Image>();
    List<HeliWeapon> equippedWeapons = new List<HeliWeapon>();

    /// <summary>
    /// Decides whether a gauge that reaches zero shows its empty marker.
    /// </summary>
    bool showWeaponEmpty = true;

    /// <summary>
    /// Returns the live dictionary, so entries a caller changes are seen by the HUD.
    /// </summary>
    public Dictionary<WeaponInfo.eType, int> CurrentAmmo
    {
        get
        {
            return currentAmmo;
        }
    }

    public Dictionary<WeaponInfo.eType, int> MaxAmmo
    {
        get
        {
            return maxAmmo;
        }
    }

    /// <summary>
    /// Clear first because Dictionary.Add throws on a duplicate key. Note gatling is keyed by M60
    /// and chaingun by Minigun.
    /// </summary>
    void Awake()
    {
        ammoIndicators.Clear();

        ammoIndicators.Add(WeaponInfo.eType.MinimiDoorMounted, minimi);
        ammoIndicators.Add(WeaponInfo.eType.M60DoorMounted, m60);
        ammoIndicators.Add(WeaponInfo.eType.MinigunDoorMounted, minigun);
        ammoIndicators.Add(WeaponInfo.eType.M60, gatling);
        ammoIndicators.Add(WeaponInfo.eType.Minigun, chaingun);
        ammoIndicators.Add(WeaponInfo.eType.GrenadeLauncherNose, grenade);
        ammoIndicators.Add(WeaponInfo.eType.Gunpod, gunpod);
        ammoIndicators.Add(WeaponInfo.eType.GunpodGatling, chaingunGunpod);
        ammoIndicators.Add(WeaponInfo.eType.Rocket, rockets);
        ammoIndicators.Add(WeaponInfo.eType.TOW, tow);
        ammoIndicators.Add(WeaponInfo.eType.GrenadeLauncherDoorMounted, grenadedoor);

        // The tables are not yet built at this point, so this returns immediately.
        collectCurrentAmmo();

        StopCoroutine(UpdateLabels());
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateLabels());
        }

        // Starting at the target value means the coin counter does not count up when the HUD
        // appears.
        coins = User.coins + CGame.gameManager.CollectedCoins;
    }

    /// <summary>
    /// Applies only when a gauge next reaches zero with its marker hidden; a marker already shown
    /// stays as it is.
    /// </summary>
    public void ShowWeaponEmpty(bool value)
    {
        showWeaponEmpty = value;
    }

    void collectCurrentAmmo()
    {
        // Gate set at the end of CollectAmmoTypes; before that, currentAmmo and maxAmmo are empty.
        if(!collected)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Zero every present type first, because several weapons of one type add into the same
        // entry. Ints 0..13 are cast to weapon types, and only types already in the table are
        // touched.
        for(int i=0; i< 14; i++)
        {
            if(currentAmmo.ContainsKey((WeaponInfo.eType)i))
            {
                currentAmmo[(WeaponInfo.eType)i] = 0;
            }
        }

        for (int i = 0; i < equippedWeapons.Count; i++)
        {
            if(currentAmmo.ContainsKey(equippedWeapons[i].Type))
            {
                // Example: two Rocket pods holding 10 and 6 rounds sum to 16 for Rocket.
                currentAmmo[equippedWeapons[i].Type] += equippedWeapons[i].CurrentAmmo;
            }
        }

        WeaponInfo.eType key = WeaponInfo.eType.None;
        for (int i = 0; i < 14; i++)
        {
            key = (WeaponInfo.eType)i;
            if (currentAmmo.ContainsKey(key))
            {
                // Fraction left, e.g. 16 of a 38 maximum gives about 0.42.
                ammoIndicators[key].fillAmount = (float)currentAmmo[key] / (float)maxAmmo[key];
                // Above half the colour blends yellow to green, so 0.75 sits midway. At or below
                // half it blends red to yellow, so 0.25 is midway between red and yellow.
                if(ammoIndicators[key].fillAmount > 0.5f)
                {
                    ammoIndicators[key].color = Color.Lerp(yellow, green, (ammoIndicators[key].fillAmount - 0.5f) * 2);
                }
                else
                {
                    ammoIndicators[key].color = Color.Lerp(red, yellow, ammoIndicators[key].fillAmount * 2);
                }

                // Child 0 is the empty marker. It is shown (if showWeaponEmpty allows) when the
                // gauge hits zero, and hidden again once ammo returns. The activeInHierarchy
                // checks avoid repeating SetActive calls every pass.
                if (ammoIndicators[key].fillAmount == 0 && !ammoIndicators[key].transform.GetChild(0).gameObject.activeInHierarchy)
                {
                    ammoIndicators[key].transform.GetChild(0).gameObject.SetActive(showWeaponEmpty);
                }
                else if (ammoIndicators[key].fillAmount != 0 && ammoIndicators[key].transform.GetChild(0).gameObject.activeInHierarchy) {
                    ammoIndicators[key].transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// Reports the no-ammo achievement when every equipped weapon reads zero. With no equipped
    /// weapons at all, isEmpty stays true and it also reports.
    /// </summary>
    public void EmptyAmmoAchi()
    {
        bool isEmpty = true;

        foreach (var w in equippedWeapons)
        {
            if (w.CurrentAmmo > 0)
            {
                isEmpty = false;
            }
        }

        if (isEmpty && PluginManager.social != null)
        {
            PluginManager.social.ReportAchievement(eAchievement.CompleteMissionWithNoAmmo, 100f);
        }
    }

    /// <summary>
    /// Rebuilds all tables from the four slot lists: main, wing inner, middle and outer. Each
    /// weapon adds its configured Ammo to both max and current, so every type starts full. Two
    /// rocket pods of 19 each give max and current 38.
    /// </summary>
    public void CollectAmmoTypes()
    {
        equippedWeapons.Clear();
        maxAmmo.Clear();
        currentAmmo.Clear();

        for (int i = 0; i < CGame.gameManager.helicopter.mainWeapons.Count; i++)
        {
            if (!maxAmmo.ContainsKey(CGame.gameManager.helicopter.mainWeapons[i].Type))
            {
                maxAmmo.Add(CGame.gameManager.helicopter.mainWeapons[i].Type, 0);
            }
            maxAmmo[CGame.gameManager.helicopter.mainWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.mainWeapons[i].Type).Ammo;

            if (!currentAmmo.ContainsKey(CGame.gameManager.helicopter.mainWeapons[i].Type))
            {
                currentAmmo.Add(CGame.gameManager.helicopter.mainWeapons[i].Type, 0);
            }
            currentAmmo[CGame.gameManager.helicopter.mainWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.mainWeapons[i].Type).Ammo;

            equippedWeapons.Add(CGame.gameManager.helicopter.mainWeapons[i]);
        }

        for (int i = 0; i < CGame.gameManager.helicopter.wingInnerWeapons.Count; i++)
        {
            if (!maxAmmo.ContainsKey(CGame.gameManager.helicopter.wingInnerWeapons[i].Type))
            {
                maxAmmo.Add(CGame.gameManager.helicopter.wingInnerWeapons[i].Type, 0);
            }
            maxAmmo[CGame.gameManager.helicopter.wingInnerWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.wingInnerWeapons[i].Type).Ammo;

            if (!currentAmmo.ContainsKey(CGame.gameManager.helicopter.wingInnerWeapons[i].Type))
            {
                currentAmmo.Add(CGame.gameManager.helicopter.wingInnerWeapons[i].Type, 0);
            }
            currentAmmo[CGame.gameManager.helicopter.wingInnerWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.wingInnerWeapons[i].Type).Ammo;

            equippedWeapons.Add(CGame.gameManager.helicopter.wingInnerWeapons[i]);
        }

        for (int i = 0; i < CGame.gameManager.helicopter.wingMiddleWeapons.Count; i++)
        {
            if (!maxAmmo.ContainsKey(CGame.gameManager.helicopter.wingMiddleWeapons[i].Type))
            {
                maxAmmo.Add(CGame.gameManager.helicopter.wingMiddleWeapons[i].Type, 0);
            }
            maxAmmo[CGame.gameManager.helicopter.wingMiddleWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.wingMiddleWeapons[i].Type).Ammo;

            if (!currentAmmo.ContainsKey(CGame.gameManager.helicopter.wingMiddleWeapons[i].Type))
            {
                currentAmmo.Add(CGame.gameManager.helicopter.wingMiddleWeapons[i].Type, 0);
            }
            currentAmmo[CGame.gameManager.helicopter.wingMiddleWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.wingMiddleWeapons[i].Type).Ammo;

            equippedWeapons.Add(CGame.gameManager.helicopter.wingMiddleWeapons[i]);
        }

        for (int i = 0; i < CGame.gameManager.helicopter.wingOuterWeapons.Count; i++)
        {
            if (!maxAmmo.ContainsKey(CGame.gameManager.helicopter.wingOuterWeapons[i].Type))
            {
                maxAmmo.Add(CGame.gameManager.helicopter.wingOuterWeapons[i].Type, 0);
            }
            maxAmmo[CGame.gameManager.helicopter.wingOuterWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.wingOuterWeapons[i].Type).Ammo;

            if (!currentAmmo.ContainsKey(CGame.gameManager.helicopter.wingOuterWeapons[i].Type))
            {
                currentAmmo.Add(CGame.gameManager.helicopter.wingOuterWeapons[i].Type, 0);
            }
            currentAmmo[CGame.gameManager.helicopter.wingOuterWeapons[i].Type] += GameSettings.GetWeaponInfo(CGame.gameManager.helicopter.wingOuterWeapons[i].Type).Ammo;

            equippedWeapons.Add(CGame.gameManager.helicopter.wingOuterWeapons[i]);
        }

        // Hide every slot first, then show only those whose type has a maxAmmo entry.
        minimi.transform.parent.parent.gameObject.SetActive(false);
        m60.transform.parent.parent.gameObject.SetActive(false);
        minigun.transform.parent.parent.gameObject.SetActive(false);
        grenadedoor.transform.parent.parent.gameObject.SetActive(false);
        gatling.transform.parent.parent.gameObject.SetActive(false);
        chaingun.transform.parent.parent.gameObject.SetActive(false);
        grenade.transform.parent.parent.gameObject.SetActive(false);
        gunpod.transform.parent.parent.gameObject.SetActive(false);
        chaingunGunpod.transform.parent.parent.gameObject.SetActive(false);
        rockets.transform.parent.parent.gameObject.SetActive(false);
        tow.transform.parent.parent.gameObject.SetActive(false);

        minimi.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.MinimiDoorMounted));
        m60.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.M60DoorMounted));
        minigun.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.MinigunDoorMounted));
        gatling.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.M60));
        chaingun.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.Minigun));
        grenade.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.GrenadeLauncherNose));
        gunpod.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.Gunpod));
        chaingunGunpod.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.GunpodGatling));
        rockets.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.Rocket));
        tow.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.TOW));
        grenadedoor.transform.parent.parent.gameObject.SetActive(maxAmmo.ContainsKey(WeaponInfo.eType.GrenadeLauncherDoorMounted));

        // The coroutine runs up to its first yield inside StartCoroutine while collected is still
        // false. The gauges therefore first refresh on the loop's next pass.
        if (gameObject.activeInHierarchy)
        {
            StopCoroutine(UpdateLabels());
            StartCoroutine(UpdateLabels());
        }

        collected = true;
    }

    /// <summary>
    /// Unity stops a GameObject's coroutines when it is deactivated, so the label loop is restarted
    /// here on re-enable.
    /// </summary>
    void OnEnable()
    {

        StopCoroutine(UpdateLabels());
        StartCoroutine(UpdateLabels());
    }

    public void Init()
    {
        // The second delegate routes the OK/pause action to OnPause.
        InitOkButtons(null, delegate { OnPause(); });
        InitDogTagGUI(CGame.gameManager.mission);

        if (CGame.gameManager.mission.AppLevel == CGame.eApplicationLevel.tutorial)
        {
        }

        // Hide all objective groups, then the switch shows the one for this mode. Test shows none;
        // Cargo and Build share the crate group; CloseAirSupport uses the convoy group.
        objective_soldier.gameObject.SetActive(false);
        objective_crate.gameObject.SetActive(false);
        objective_target.gameObject.SetActive(false);
        objective_convoy.gameObject.SetActive(false);

        switch (CGame.gameManager.mission.Mode)
        {
            case Mission.eMissionMode.Soldier:
            case Mission.eMissionMode.Deploy:
            case Mission.eMissionMode.DeployFastRope:
                objective_soldier.gameObject.SetActive(true);
                lbl_objective_soldier.text = CGame.gameManager.mission.targetCount.ToString();
                break;
            case Mission.eMissionMode.Cargo:
                objective_crate.gameObject.SetActive(true);
                lbl_objective_crate.text = CGame.gameManager.mission.targetCount.ToString();
                break;
            case Mission.eMissionMode.Convoj:
            case Mission.eMissionMode.CloseAirSupport:
            case Mission.eMissionMode.Escort:
                objective_convoy.gameObject.SetActive(true);
                lbl_objective_convoy.text = CGame.gameManager.mission.targetCount.ToString();
                break;
            case Mission.eMissionMode.SearchAndDestroy:
            case Mission.eMissionMode.PrecisionStrike:
            case Mission.eMissionMode.AttackSupply:
                objective_target.gameObject.SetActive(true);
                lbl_objective_target.text = CGame.gameManager.mission.targetCount.ToString();
                break;
            case Mission.eMissionMode.Build:
                objective_crate.gameObject.SetActive(true);
                lbl_objective_crate.text = CGame.gameManager.mission.targetCount.ToString();
                break;
            case Mission.eMissionMode.Test:
                break;
        }

        // Attack helicopters carry nothing, so the cargo readout is hidden for them.
        carrying.transform.parent.gameObject.SetActive(CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Attack);

        // Resync the counter to the target and print it immediately, so no animation runs from an
        // old value.
        coins = User.coins + CGame.gameManager.CollectedCoins;
        coinLabel.text = ((int)coins).ToString();
        if(CGame.Instance.p_Tutorial)
        {
            CGame.Instance.p_Tutorial.cargo_capacity = carrying;
            CGame.Instance.p_Tutorial.AmmoIndicator = CGame.gameManager.hud.gatling.gameObject;
        }

        // Cached localized string; UpdateLabels compares the label against it.
        txt = Localization.Localize("returntobase");
    }

    Resolution resolution;
    int x;
    void Start()
    {
        resolution = Screen.currentResolution;

        // A quarter of the current screen width, e.g. 1920 gives 480.
        x = resolution.width;

        x = x / 4;
    }

    void InitButtons()
    {
    }


    void InitDogTagGUI(Mission mission)
    {
    }

    public IEnumerator ShowDogTagGUI()
    {
        yield return null;
    }

    /// <summary>
    /// The label denominator is fixed at 4 for DeployFastRope and 1 for Cargo and Build, and is
    /// heli_max otherwise. The empty/full icons always compare with heli_max, so SetHeliMax should
    /// be called first.
    /// </summary>
    public void SetHeliAct(int value)
    {
        heli_act = value;

        if (CGame.gameManager.mission.Mode == Mission.eMissionMode.DeployFastRope)
        {
            lbl_carrying.text = heli_act + "/" + 4;
        }
        else if (CGame.gameManager.mission.Mode == Mission.eMissionMode.Cargo || CGame.gameManager.mission.Mode == Mission.eMissionMode.Build)
        {
            lbl_carrying.text = heli_act + "/" + 1;
        }
        else
        {
            lbl_carrying.text = heli_act + "/" + heli_max;
        }
        // Forces the UI text to rebuild its layout and mesh.
        lbl_carrying.SetAllDirty();


        cargoEmpty.SetActive(heli_act != heli_max);
        cargoFull.SetActive(heli_act == heli_max);
    }

    public void SetHeliMax(int value)
    {
        heli_max = value;
    }

    /// <summary>
    /// Writes progress into the mode's label, and in several modes into lbl_objective_soldier too,
    /// which Init hides for those modes. SetSavedMax should be called before this.
    /// </summary>
    public void SetSavedAct(int value)
    {
        saved_act = value;
        switch (CGame.gameManager.mission.Mode)
        {
            case Mission.eMissionMode.Soldier:
            case Mission.eMissionMode.Deploy:
            case Mission.eMissionMode.DeployFastRope:
				lbl_objective_soldier.text = string.Empty;
				lbl_objective_soldier.text =  saved_act + "/" + saved_max;
                break;
            case Mission.eMissionMode.Cargo:
                lbl_objective_crate.text = lbl_objective_soldier.text = string.Empty;
				lbl_objective_crate.text = lbl_objective_soldier.text = saved_act + "/" + saved_max;
                break;
            case Mission.eMissionMode.Convoj:
            case Mission.eMissionMode.Escort:
                lbl_objective_convoy.text = lbl_objective_soldier.text = string.Empty;
                lbl_objective_convoy.text = lbl_objective_soldier.text = saved_act + "/" + saved_max;
                break;
            case Mission.eMissionMode.SearchAndDestroy:
            case Mission.eMissionMode.PrecisionStrike:
            case Mission.eMissionMode.AttackSupply:
                lbl_objective_target.text = lbl_objective_soldier.text = string.Empty;
				lbl_objective_target.text = lbl_objective_soldier.text = saved_act + "/" + saved_max;
                break;
            case Mission.eMissionMode.CloseAirSupport:
                lbl_objective_convoy.text = lbl_objective_soldier.text = string.Empty;
                // Percent of saved_max, truncated: 3 of 8 gives 37.5, shown as "37 %".
                lbl_objective_convoy.text = lbl_objective_soldier.text = (int)((float)saved_act / (float)saved_max * 100) + " %";
                break;
            case Mission.eMissionMode.Build:
                lbl_objective_crate.text = lbl_objective_soldier.text = string.Empty;
				lbl_objective_crate.text = lbl_objective_soldier.text = saved_act + "/" + saved_max;
                break;
        }

    }

    public void SetSavedMax(int value)
    {
        saved_max = value;
    }

    /// <summary>
    /// Jumps the label to the target. While the animated coins field still differs, Update
    /// overwrites this text on the next frame.
    /// </summary>
    public void UpdateCoins()
    {
        if (coinLabel)
        {
            coinLabel.text = string.Empty;
            coinLabel.text = (User.coins + CGame.gameManager.CollectedCoins).ToString();
        }
    }

    private void RefreshLabels()
    {

    }

    /// <summary>
    /// Skips work when the value is unchanged. Above 0.5 the colour blends yellow to green. Between
    /// 0.25 and 0.5 it blends red to yellow at four times the rate, e.g. 0.375 is midway. At or
    /// below 0.25 it is solid red.
    /// </summary>
    public void SetLife(float value)
    {
        if (_lastLife != value)
        {
            _lastLife = value;

            pb_life.fillAmount = value;

            if (value > 0.5f)
            {
                pb_life.color = Color.Lerp(yellow, green, (value - 0.5f) * 2);
            }
            else if(value > 0.25f) {
                pb_life.color = Color.Lerp(red, yellow, (value - 0.25f) * 4);
            }
            else
            {
                pb_life.color = red;
            }
        }
    }

    /// <summary>
    /// Truncates to whole seconds and pads to two digits: 125.7 gives "02:05". Minutes above 99
    /// print more digits, e.g. 6000 gives "100:00".
    /// </summary>
    public void SetTime(float value)
    {
        int l_minuteCount = ((int)value) / 60;
        int l_secondCount = ((int)value) % 60;

        lbl_objective_time.text = string.Format("{0:00}:{1:00}", l_minuteCount, l_secondCount);
    }

    public void SetIngameInfo(string text)
    {
    }

    public void HideControlButtons()
    {

    }

    /// <summary>
    /// Acts only while the game is in progress and no blocking popup is open; passing 0 freezes
    /// game time.
    /// </summary>
    public void OnPause()
    {
        if (CGame.gameManager.State == GameManager.eState.inprogress)
        {
            if (IsTopLayer())
            {
                OnPause(0.0f);
            }
        }
    }
    
    /// <summary>
    /// Every case that passes the first test also passes the second. The result therefore comes
    /// down to no pause GUI and no mission completed, mission failed or congrat popup.
    /// </summary>
    protected override bool IsTopLayer()
    {
        if (!CGame.popupLayer.HasPauseGUI() &&
            CGame.popupLayer.StartGameGUI != null &&
            !CGame.popupLayer.StartGameGUI.gameObject.activeSelf &&
            CGame.popupLayer.missionCompletedGUI == null &&
            CGame.popupLayer.missionFailedGUI == null &&
            CGame.popupLayer.checkpointGUI == null &&
            CGame.popupLayer.congratPopupGUI == null)
        {
            return true;
        }
        else if (!CGame.popupLayer.HasPauseGUI() &&
                 CGame.popupLayer.missionCompletedGUI == null &&
                 CGame.popupLayer.missionFailedGUI == null &&
                 CGame.popupLayer.congratPopupGUI == null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing if the pause GUI is already open.
    /// </summary>
    public void OnPause(float ts)
    {
        if (!CGame.popupLayer.HasPauseGUI())
        {
            // In the tutorial, pause instead advances an open success popup, or returns to the
            // menu if the helicopter is dead. Both resume time at 1 first.
            if(CGame.Instance.IsTutorial && CGame.popupLayer.IsTutorialSuccessOpen())
            {
                SoundManager.Instance.PlayGUITap();
                Time.timeScale = 1.0f;
                CGame.popupLayer.tutorialSuccessGUI.OnNext();

                return;
            }else if (CGame.Instance.IsTutorial && CGame.popupLayer.p_MissionFailedGUI != null && !CGame.gameManager.isHeliAlive) {
                SoundManager.Instance.PlayGUITap();
                Time.timeScale = 1.0f;
                ControlManager.OnButtonPressed = null;
                ControlManager.ControlManagerUpdateInput = false;
                ControlManager.ResetButtons();
                CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.menu);
               
                return;
            }

            SoundManager.Instance.PlayGUITap();
            CGame.popupLayer.ShowPauseGUI();
            // Clamped into 0..1, so 0 freezes the game and 1.5 becomes 1.
            Time.timeScale = Mathf.Clamp01(ts);
        }
    }

    /// <summary>
    /// Input is cleared and the time scale reset to 1 before leaving, so the menu does not start
    /// frozen after a pause at 0.
    /// </summary>
    public void OnBack()
    {

        if (IsTopLayer())
        {
            ControlManager.OnButtonPressed = null;
            ControlManager.ControlManagerUpdateInput = false;
            ControlManager.ResetButtons();
            SoundManager.Instance.PlayGUIBack();
            Time.timeScale = 1.0f;
            CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.menu);
        }
    }

    void Update()
    {
        // Keeps the base class's per-frame behaviour, which this method would otherwise hide.
        base.Update();

        // Rises at 200 per second and falls at 400, on unscaled time so it runs while paused. The
        // clamp stops overshoot: shown 100, target 150, 0.1 s gives 120.
        if (coins < User.coins + CGame.gameManager.CollectedCoins)
        {
            coins = Mathf.Clamp(coins + Time.unscaledDeltaTime * 200, coins, User.coins + CGame.gameManager.CollectedCoins);
            coinLabel.text = ((int)coins).ToString();
        }
        else if (coins > User.coins + CGame.gameManager.CollectedCoins)
        {
            coins = Mathf.Clamp(coins - Time.unscaledDeltaTime * 400, (User.coins + CGame.gameManager.CollectedCoins), coins);
            coinLabel.text = ((int)coins).ToString();
        }

        // Plays the low-HP sound at or below 0.25 life when not paused and the sound is not
        // already playing. It plays only when life has dropped below the last recorded value;
        // lasthp starts at 3, above any fill, so the first drop triggers.
        if (!SoundManager.Instance.IsPlayingHPLow() && pb_life.fillAmount <= 0.25f && !CGame.popupLayer.HasPauseGUI() && Time.timeScale > 0 && lasthp > pb_life.fillAmount)
        {
            SoundManager.Instance.PlayHPLow();
            lasthp = pb_life.fillAmount;
        }

        if (pb_life.fillAmount <= 0.25f) {
            // Uses scaled delta time, so the flashing holds while timeScale is 0 and toggles
            // roughly every third of a second otherwise.
            t += Time.deltaTime;
            if (t > 0.33f) {
                bg_life.color = bg_life.color == Color.white ? Color.red : Color.white;
                t = 0;
            }
        }else if(bg_life.color != Color.white)
        {
            bg_life.color = Color.white;
            
        }
    }

    /// <summary>
    /// Loops forever, doing one pass every second end-of-frame.
    /// </summary>
    IEnumerator UpdateLabels()
    {
        while (true)
        {
            if (CGame.gameManager.State == GameManager.eState.inprogress)
            {
                collectCurrentAmmo();

                carrying.transform.parent.gameObject.SetActive(CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Attack);
            }

            // Both branches set visibility to the completion state, so the notice is shown only
            // once the mission is completed.
            if (CGame.gameManager.IsMissionCompleted())
            {
                lbl_returntobase.gameObject.SetActive(CGame.gameManager.IsMissionCompleted());
            }
            else
            {
                lbl_returntobase.gameObject.SetActive(CGame.gameManager.IsMissionCompleted());
            }

            // Re-localizes whenever the label text no longer matches the string cached in Init.
            if (txt != lbl_returntobase.text)
            {
                lbl_returntobase.text = Localization.Localize("returntobase");
            }

            lbl_carrying.SetAllDirty();

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
    }

    void OnDestroy()
    {
        // Keeps the base class's cleanup, which this method would otherwise hide.
        base.OnDestroy();

        StopCoroutine(UpdateLabels());
    }

    /// <summary>
    /// Cached localized return-to-base text; lasthp is the life fraction at the last low-HP sound,
    /// and t times the background flash.
    /// </summary>
    string txt = string.Empty;
    float lasthp = 3;
    float t = 0;
    /// <summary>
    /// Set by CollectAmmoTypes; gates collectCurrentAmmo.
    /// </summary>
    bool collected = false;
    bool controlVisible = true;
}
