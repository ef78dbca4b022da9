/*
 * Runs the pre-mission screen where the player picks a helicopter and its weapons, buys
 * helicopters and starts the mission. Init builds the screen from the static User state and the
 * current mission: it picks a helicopter, equips the saved weapons, fills the title, description
 * and objective, and shows warnings. Helicopter browsing goes through SelectCopter, which swaps
 * the game manager's helicopter, updates ownership, and then calls RefreshWeaponList and
 * RefreshHeliInfo. The weapon picker opens per slot, and each selection is written to User,
 * applied to the game manager and shown as a preview prefab. OnPlay checks lives, helicopter
 * purpose and weapons before Play spends fuel and starts the game. Awake must run before Init and
 * the picker, and the in-app purchase handlers subscribed in Init are removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Menu behaviour for the mission start screen. currentHeliType is the helicopter on display, which
/// may be locked or unowned, while User.ActHelicopterType changes only to an owned one.
/// </summary>
public class StartGameGUI : GUIMenu
{
    [Space(4.0f)]
    public Text lbl_title              = null;
    public Text lbl_description        = null;
    public Text lbl_gamemode           = null;
    public Button btn_start            = null;

    // choosing weapons
    [Space(8.0f)]
    public GameObject[] doorMountedWeaponButtons;   // Door Mounted
    public GameObject[] noseMountedWeaponButtons;   // Nose Mounted
    public GameObject[] wingMountedWeaponButtons;   // Wing Mounted
    [Space(8.0f)]
    public GameObject  SoldierWeaponsHolder;
    public GameObject  DoorWeaponsHolder;
    public GameObject  NoseWeaponsHolder;
    public GameObject  WingInnerWeaponsHolder;
    public GameObject  WingMiddleWeaponsHolder;
    public GameObject  WingOuterWeaponsHolder;
    [Space(4.0f)]
    public GameObject door_info_holder;
    public GameObject nose_info_holder;
    public GameObject inner_info_holder;
    public GameObject middle_info_holder;    
    public GameObject outer_info_holder;
    
    [Space(8.0f)]
    public GameObject           Main;
    public GameObject           WeaponPicker;
    public RectTransform        WeaponPickerHolder;
    /// <summary>
    /// Filled once in Awake with every WeaponCard under the picker, including inactive ones;
    /// ShowWeaponPicker only toggles and refreshes these cards and never rebuilds the list.
    /// </summary>
    private List<WeaponCard>    weaponCards = new List<WeaponCard>();
    
    // current helicopter
    private HelicopterInfo.eType currentHeliType;
    [Space(8.0f)]
    public Text HelicopterName;
    public Image HelicopterHealth;
    public Image HelicopterHandling;
    public Text HelicopterCapacity;
    public Image helicopterTypeAttack;
    public Image helicopterTypeCargo;
    public Image helicopterTypeMulti;
    public Image slotsSoldier;
    public Image slotsWeapon;
    [Space(8.0f)]
    public GameObject Buy;
    public Text       BuyLabel;
    public GameObject BuyIAP;
    public Text       BuyLabelIAP;
    public GameObject tapToBuy;
    public GameObject Locked;
    public Text       EarlyBuyLabel;
    public Text       LockedLabel;

    [Space(8.0f)]
    public Text  MoneyLabel;
    public Text  TimeLabel;
    public Text  LifesLabel;

    [Space(8.0f)]
    public GameObject objective_time;
    public GameObject objective_soldier;
    public GameObject objective_crate;
    public GameObject objective_target;
    public GameObject objective_convoy;
    
    [Header("Warnings")]
    // warnings
    public GameObject playWarningYellow;      // no weapons equipped
    public GameObject playWarningRed;         // bad helicopter selected
    public GameObject[] newWingWeaponWarnings;
    public GameObject newMainWeaponWarning;
    public GameObject newDoorWeaponWarning;
    public GameObject newHelicopterWarning;

    [Space(8.0f)]
    public Text lbl_objective_time             = null;
    public Text lbl_objective_soldier          = null;
    public Text lbl_objective_crate            = null;
    public Text lbl_objective_target           = null;
    public Text lbl_objective_convoy           = null;

    [HideInInspector]
    public WeaponCard.eWeaponSlot selectedslot;

    /// <summary>
    /// Both start at -1 so the first Update sees a difference from the real coin and life counts
    /// and writes the labels.
    /// </summary>
    private int currentCoins = -1;
    private int currentLifes = -1;
    
    void Awake()
    {
        // gather weapon cards
        weaponCards.AddRange( WeaponPickerHolder.GetComponentsInChildren<WeaponCard>(true));
    }
    

    /// <summary>
    /// Sets up the whole screen for the current mission. It expects Awake to have run, because the
    /// picker relies on weaponCards.
    /// </summary>
    public void Init()
    {
        // Each call adds the handlers again, so calling Init more than once on the same instance
        // would make each purchase event run them more than once. OnDestroy removes them.
        if( PluginManager.iap != null )
        {
            PluginManager.iap.OnPurchaseSuccess     += OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseCancelled   += OnPurchaseCancelled;
            PluginManager.iap.OnPurchaseFailed      += OnPurchaseFailed;
        }

        // Registers this screen with the popup layer.
        CGame.popupLayer.StartGameGUI = this;
        
        // Every "new" badge is hidden first, so only the level-up branch below can turn one on.
        newHelicopterWarning.SetActive( false );
        newMainWeaponWarning.SetActive( false );
        newDoorWeaponWarning.SetActive( false );
        for( int i = 0; i < newWingWeaponWarnings.Length; i++ )
        {
            newWingWeaponWarnings[i].SetActive( false );
        }
        
        // select the last unlocked helicopter for that mission type
        HelicopterInfo unlocked = GameSettings.SelectLastUnlockedHeliOfType( CGame.gameManager.mission.IsAttackMission() ? HelicopterInfo.ePurpose.Attack : HelicopterInfo.ePurpose.Cargo );
        
        // After a level-up, looks up the weapon unlocked by the level just finished. For example,
        // ActLevel 5 looks for the weapon with unlock level 4, and a badge is shown on the slot
        // group that weapon belongs to.
        if( User.IsJustLevelUp )
        {
            // maybe the weapon type in that slot is not unlocked?
            WeaponInfo openWeapon = GameSettings.GetWeaponInfoByUnlockLevel( User.ActLevel - 1 );
            // The null check comes first, so IsWeaponUnlocked is never called with a missing
            // weapon.
            bool weaponIsUnlocked = ( openWeapon != null ) && User.IsWeaponUnlocked( openWeapon.Type );
            
            if( openWeapon != null && weaponIsUnlocked )
            {
                // Nose weapons badge the main slot, door-mounted weapons the door slot, and wing
                // weapons every wing badge. Any other type shows no badge.
                switch( openWeapon.Type )
                {
                    case WeaponInfo.eType.M60:
                    case WeaponInfo.eType.Minigun:
                    case WeaponInfo.eType.GrenadeLauncherNose:
                        newMainWeaponWarning.SetActive( true );
                        break;
                    case WeaponInfo.eType.GrenadeLauncherDoorMounted:
                    case WeaponInfo.eType.M60DoorMounted:
                    case WeaponInfo.eType.MinigunDoorMounted:
                    case WeaponInfo.eType.MinimiDoorMounted:
                        newDoorWeaponWarning.SetActive( true );
                        break;
                    case WeaponInfo.eType.Rocket:
                    case WeaponInfo.eType.TOW:
                    case WeaponInfo.eType.Gunpod:
                    case WeaponInfo.eType.GunpodGatling:
                        for( int i = 0; i < newWingWeaponWarnings.Length; i++ )
                        {
                            newWingWeaponWarnings[i].SetActive( true );
                        }
                        break;
                }
                            
                // if the actual heli is locked, select one!
                if( unlocked == null )
                {
                    // With no unlocked helicopter for the mission's purpose, this falls back to
                    // the last unlocked cargo helicopter and applies it at once through
                    // SelectCopter.
                    unlocked = GameSettings.SelectLastUnlockedHeliOfType( HelicopterInfo.ePurpose.Cargo );

                    if( unlocked != null )
                    {
                        currentHeliType = unlocked.Type;
                        SelectCopter( currentHeliType );
                    }
                }
            }
        }
            
        // Outside the level-up fallback, unlocked comes straight from the purpose-based lookup
        // above.
        currentHeliType = unlocked.Type;
        
        // The flag is cleared and saved here, so the level-up badges appear only on the first Init
        // after a level-up.
        User.IsJustLevelUp  = false;
        User.Save();
        
        // select the heli (because the level up select could have changed the order in unlocked helis!
        if( currentHeliType == HelicopterInfo.eType.None )
            currentHeliType = User.ActHelicopterType;
        
        // Fills the stats, purchase panels and start-button state for the chosen type before the
        // weapons are equipped.
        RefreshHeliInfo( currentHeliType );
        
        // select default weapon if the heli is an attack heli
        if( CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Cargo )
        {
            // The purpose tested here is that of the game manager's current helicopter. Non-cargo
            // helicopters get the saved main weapon plus all three wing weapons, and cargo
            // helicopters get the saved door weapon. Each select call also hides the picker and
            // updates the yellow warning.
            SelectWeapon( User.ActMainWeaponType, CGame.gameManager.helicopter.Purpose );
            SelectWeaponInnerWing( User.ActWingInnerWeaponType );
            SelectWeaponMiddleWing( User.ActWingMiddleWeaponType );
            SelectWeaponOuterWing( User.ActWingOuterWeaponType );
        }
        else SelectWeapon( User.ActDoorWeaponType, CGame.gameManager.helicopter.Purpose );

        
        // define game text
        lbl_title.text  = string.Format( Localization.Localize( "MISSION_TITLE" ), ( CGame.gameManager.mission.Level - 1 ) );
        
        // The visible mission number is Level - 1, and type text is only added from mission 1
        // upward. For example, Level 1 shows mission 0 with an empty description.
        lbl_description.text = string.Empty ;
        
        if( CGame.gameManager.mission.Level - 1 >= 1 )
        {
            // Converts the mode to a localization key. Convoj and Escort share the escort text,
            // and Soldier or any unlisted mode falls back to the evac text.
            switch( CGame.gameManager.mission.Mode )
            {
            case Mission.eMissionMode.Cargo:            
                lbl_description.text += Localization.Localize( "type_cargo" );          
                break;
                
            case Mission.eMissionMode.Convoj:
                lbl_description.text += Localization.Localize( "type_escort" );
                break;
                
            case Mission.eMissionMode.SearchAndDestroy:
                lbl_description.text += Localization.Localize( "type_sd" );
                break;
                
            case Mission.eMissionMode.PrecisionStrike:
                lbl_description.text += Localization.Localize( "type_strike" );
                break;
                
            case Mission.eMissionMode.CloseAirSupport:  
                lbl_description.text += Localization.Localize( "type_cas" );  
                break;
                
            case Mission.eMissionMode.Escort:
                lbl_description.text += Localization.Localize( "type_escort" );
                break;
                
            case Mission.eMissionMode.AttackSupply:
                lbl_description.text += Localization.Localize( "type_attacksupply" );
                break;
                
            case Mission.eMissionMode.Deploy:
                lbl_description.text += Localization.Localize( "type_deploy" );  
                break;

            case Mission.eMissionMode.Build:
                lbl_description.text += Localization.Localize( "type_build" );
                break;

            case Mission.eMissionMode.DeployFastRope:
                lbl_description.text += Localization.Localize( "type_rope" );
                break;

            case Mission.eMissionMode.Soldier:
            default:
                lbl_description.text += Localization.Localize( "type_evac" );           
                break;
            }
        }
        
        // The game mode label is always left empty.
        lbl_gamemode.text = string.Empty ;


        // The cast happens before the division, so fractions are dropped. For example, a TimeLimit
        // of 185.7 becomes 185, giving m = 3 and s = 5, shown as "03:05".
        int m = ( int )CGame.gameManager.mission.TimeLimit / 60;
        int s = ( int )CGame.gameManager.mission.TimeLimit % 60;
        
        lbl_objective_time.text     = string.Format( "{0:00}:{1:00}", m, s );
        // All count objectives are hidden, and the switch below shows at most one. Unlisted modes
        // show only the time objective.
        objective_soldier.gameObject.SetActive( false );
        objective_crate.gameObject.SetActive( false );
        objective_target.gameObject.SetActive( false );
        objective_convoy.gameObject.SetActive( false );
        
        switch( CGame.gameManager.mission.Mode )
        {
        case Mission.eMissionMode.Soldier:
        case Mission.eMissionMode.Deploy:
        case Mission.eMissionMode.DeployFastRope:
            objective_soldier.gameObject.SetActive( true );
            lbl_objective_soldier.text  = CGame.gameManager.mission.targetCount.ToString();
            break;

        case Mission.eMissionMode.Cargo:
            objective_crate.gameObject.SetActive( true );
            lbl_objective_crate.text  = CGame.gameManager.mission.targetCount.ToString();
            break;

        case Mission.eMissionMode.Convoj:
        case Mission.eMissionMode.Escort:
            objective_convoy.gameObject.SetActive( true );
            lbl_objective_convoy.text = CGame.gameManager.mission.targetCount.ToString();
            break;

        // Close air support reuses the convoy icon but shows a fixed percentage instead of
        // targetCount.
        case Mission.eMissionMode.CloseAirSupport:
            objective_convoy.gameObject.SetActive( true );
            lbl_objective_convoy.text = "100%";
            break;
            
        case Mission.eMissionMode.SearchAndDestroy:
        case Mission.eMissionMode.PrecisionStrike:
        case Mission.eMissionMode.AttackSupply:
            objective_target.gameObject.SetActive( true );
            lbl_objective_target.text = CGame.gameManager.mission.targetCount.ToString();
            break;

        // Build reuses the crate icon and shows the crate count, as Cargo does.
        case Mission.eMissionMode.Build:
            objective_crate.gameObject.SetActive( true );
            lbl_objective_crate.text = CGame.gameManager.mission.targetCount.ToString();
            break;
        }
        
        // register button events
        InitOkButtons( null,
                       delegate()
                       {
                            // The back button goes through OnBack, which first closes an open
                            // weapon picker before leaving the screen.
                            OnBack();
                       }
        );
        
        
        // refresh / load all text and data
        RefreshHeliInfo( currentHeliType );
        // Rebuilds all five weapon previews and the slot visibility for the final helicopter
        // choice.
        RefreshWeaponButtons();
        RefreshWeaponList();
        
        // show warning label about bad helicopter and help if something went wrong
        bool attackMission_Cargo    = (GameSettings.GetHelicopterInfo( currentHeliType ).Purpose == HelicopterInfo.ePurpose.Cargo    && CGame.gameManager.mission.IsAttackMission());
        // The warnings are recomputed from currentHeliType's settings, which may differ from the
        // game manager's helicopter if no SelectCopter call happened during Init.
        bool cargoMission_Attack    = (GameSettings.GetHelicopterInfo( currentHeliType ).Purpose == HelicopterInfo.ePurpose.Attack && !CGame.gameManager.mission.IsAttackMission());
        
        // RefreshHeliInfo made the start button interactable only when the shown helicopter is
        // owned.
        bool interactable           = ( btn_start.IsInteractable());
        
        // no weapons
        if( interactable )
        {
            // The yellow warning only appears when starting is possible: it shows when no weapon
            // is fitted or when a cargo helicopter is on an attack mission.
            playWarningYellow.SetActive( !IsWeaponEquipped() || attackMission_Cargo );
        }
        else playWarningYellow.SetActive( false );

        // cargo copter in attack mission
        playWarningRed.SetActive( cargoMission_Attack );
    }

    /// <summary>
    /// Buying a locked helicopter early costs three times its price; for example, a price of 1000
    /// spends 3000 coins. On success it grants the helicopter, makes it active, reselects it to
    /// refresh the UI, and saves.
    /// </summary>
    public void OnBuyHelicpoterEarly()
    {
        if ( User.SpendCoins( GameSettings.GetHelicopterInfo( currentHeliType ).Price * 3 ) )
        {
            User.BuyHelicopter( currentHeliType );
            User.ActHelicopterType = currentHeliType;

            SelectCopter( currentHeliType );
            User.Save();
        }
        else
        {
            // The first callback opens the shop, and the second (back) does nothing.
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("INSUFFICIENT_FUNDS_TITLE"),
                                            Localization.Localize("INSUFFICIENT_FUNDS_DESCRIPTION"),
                                            delegate()
                                            {
                                                CGame.popupLayer.ShowShopPopupGUI();

                                            },
                                            delegate()
                                            {
                                            },
                                            Localization.Localize("SHOP"),
                                            Localization.Localize("back"),
                                            DialogGUI.eDialogType.coins);
        }
    }

    /// <summary>
    /// Same flow as the early purchase, but at the listed price for a helicopter that is already
    /// unlocked.
    /// </summary>
    public void OnBuyHelicopter()
    {
        if ( User.SpendCoins( GameSettings.GetHelicopterInfo( currentHeliType ).Price ) )
        {
            User.BuyHelicopter( currentHeliType );
            User.ActHelicopterType = currentHeliType;

            SelectCopter( currentHeliType );
            User.Save();
        }
        else
        {
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("INSUFFICIENT_FUNDS_TITLE"),
                                            Localization.Localize("INSUFFICIENT_FUNDS_DESCRIPTION"),
                                            delegate()
                                            {
                                                CGame.popupLayer.ShowShopPopupGUI();
                                            },
                                            delegate()
                                            {
                                            },
                                            Localization.Localize("SHOP"),
                                            Localization.Localize("back"),
                                            DialogGUI.eDialogType.coins);
        }
    }


    /// <summary>
    /// Starts the mission: costs one fuel life unless premium fuel is owned, which refills lives to
    /// User.MaxLifes instead.
    /// </summary>
    private void Play()
    {
        // one life less if premium fuel not active
        if ( !User.HasIAP_fuel )
        {
            // The upper clamp bound is the current count, so lives only decrease and never go
            // below zero: 3 becomes 2, and 0 stays 0.
            User.Lifes = Mathf.Clamp( User.Lifes - 1, 0, User.Lifes );
        }
        else
        {
            // With premium fuel, every start refills lives to the maximum instead of spending one.
            User.Lifes = User.MaxLifes;
        }
        
        // Saved before the game starts, so the spent life is stored even if the mission is
        // abandoned.
        User.Save();
        
        UserAnalytics.MissionPlayCounter();
        
        // reset helicopter
        CGame.gameManager.ResetHelicopterForStart( currentHeliType );
        
        // start!
        SoundManager.Instance.PlayGUIStart();

        // The menu closes before the HUD is shown and the state changes to in progress, and
        // StartGame runs last.
        CGame.menuLayer.CloseStartGameGUI();
        CGame.gameManager.ShowHud( !GameManager.disableHUD );
        CGame.gameManager.ChangeState( GameManager.eState.inprogress );
        CGame.gameManager.StartGame();
    }
    
    /// <summary>
    /// Start button handler. It checks in order: lives, an attack helicopter on a non-attack
    /// mission, a cargo helicopter on an attack mission, then missing weapons. Only the first case
    /// that matches runs.
    /// </summary>
    public void OnPlay()
    {
        // With no lives left, the out-of-fuel popup opens and nothing else is checked.
        if ( User.Lifes == 0 )
        {
            CGame.popupLayer.ShowOutOfFuelGUI();
            return;
        }

        // Reads the purpose of the game manager's current helicopter, which SelectCopter keeps in
        // step with the browsed type.
        HelicopterInfo.ePurpose heliPurpose = CGame.gameManager.helicopter.Info.Purpose;

        // attack helicopter selected for a non-attack mission
        if ( heliPurpose == HelicopterInfo.ePurpose.Attack && !CGame.gameManager.mission.IsAttackMission() )
        {
            // This dialog has only a back button (null action and empty label on the other side),
            // so this combination can never start.
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("WARNING_RED"),
                                            Localization.Localize("BAD_HELI_TYPE"), 
                                            null,
                                            delegate()
                                            {
                                            },
                                            string.Empty,
                                            Localization.Localize("back"),
                                            DialogGUI.eDialogType.badhelicopter);
        }
        // cargo helicopter on attack mission
        else if ( heliPurpose == HelicopterInfo.ePurpose.Cargo && CGame.gameManager.mission.IsAttackMission() )
        {
            // A cargo helicopter on an attack mission is only a warning: the START button still
            // calls Play.
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("WARNING"),
                                            Localization.Localize("WRONG_HELI_TYPE"),
                                            delegate()
                                            {},
                                            delegate()
                                            {
                                                Play();
                                            },
                                            Localization.Localize("back"),
                                            Localization.Localize("START"),
                                            DialogGUI.eDialogType.wronghelicopter);
        }
        // no weapons are equipped!
        else if ( !IsWeaponEquipped() )
        {
            // Missing weapons are also a warning; confirming with START calls Play anyway.
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("WARNING"),
                                            Localization.Localize("NO_WEAPONS_EQUIPPED"), 
                                            delegate()
                                            {},
                                            delegate()
                                            {
                                                Play();
                                            },
                                            Localization.Localize("back"),
                                            Localization.Localize("START"),
                                            DialogGUI.eDialogType.noweaponsequipped);
        }
        // all is fine
        else
        {
            // Only this direct path sets the HUD coins, to the user's coins plus the coins
            // collected in the game manager.
            Play();
            
            CGame.gameManager.hud.coins = User.coins + CGame.gameManager.CollectedCoins;
            CGame.gameManager.hud.UpdateCoins();
        }
    }
    
    /// <summary>
    /// Back has two levels: from the weapon picker it returns to the main panel, otherwise it
    /// leaves for mission select.
    /// </summary>
    public void OnBack()
    {
        if ( WeaponPicker.activeInHierarchy )
        {
            Main.SetActive( true );
            WeaponPicker.SetActive( false );
        }
        else
        {
            // The flag is set before switching levels, so the menu opens on mission select.
            User.ShowMissionSelect = true;
            SoundManager.Instance.PlayGUIBack();
            CGame.menuLayer.CloseStartGameGUI();
            CGame.Instance.ChangeApplicationLevel( CGame.eApplicationLevel.menu );
        }
    }
    
    /// <summary>
    /// Shows only the cards for the given slot and sizes the scroll content to fit them.
    /// </summary>
    private void ShowWeaponPicker( WeaponCard.eWeaponSlot slot )
    {
        Main.SetActive( false );
        
        int validEntries = 0;
        for( int i = 0; i < weaponCards.Count; i++ )
        {
            // Slot values 0 and 1 match exactly. Any slot value of 2 or more shows every card
            // whose slot value is above 1, so those slots share one list.
            bool isValid = ( ( ( int )slot < 2 ) ? ( weaponCards[ i ].Slot == slot ) : ( ( int )weaponCards[ i ].Slot > 1 ) );

            weaponCards[ i ].gameObject.SetActive( isValid );
            if ( isValid )
            {
                validEntries ++;
                weaponCards[ i ].Refresh();
            }
        }
        // The content height is the visible card count times 102. For example, 5 cards give 510.
        Vector2 size = WeaponPickerHolder.sizeDelta;
        size.y = validEntries * 102f;	// 102 == unscaled cell size
        WeaponPickerHolder.sizeDelta = size;
        
        WeaponPicker.SetActive( true );
        // Set after activating the picker, so the list always opens scrolled to the top.
        WeaponPicker.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 1.0f;
    }
    
    /// <summary>
    /// Every weapon select method calls this, so picking a weapon also plays the back sound.
    /// </summary>
    public void HideWeaponPicker()
    {
        SoundManager.Instance.PlayGUIBack();
        Main.SetActive( true );
        WeaponPicker.SetActive( false );
    }
    
    /// <summary>
    /// Sets which weapon slot holders are visible for the game manager's helicopter. An unowned
    /// helicopter shows none.
    /// </summary>
    private void RefreshWeaponList()
    {
        if ( !User.isHelicopterOwned( CGame.gameManager.helicopter.Type ) )
        {
            DoorWeaponsHolder.SetActive( false );
            NoseWeaponsHolder.SetActive( false );
            WingInnerWeaponsHolder.SetActive( false );
            WingMiddleWeaponsHolder.SetActive( false );
            WingOuterWeaponsHolder.SetActive( false );
        }
        else
        {
            // The door slot only appears on cargo helicopters once ActLevel is above 3. For
            // example, level 4 shows it and level 3 does not.
            DoorWeaponsHolder.SetActive( CGame.gameManager.helicopter.Purpose == HelicopterInfo.ePurpose.Cargo && User.ActLevel > 3 );
            // Nose and wing slots need a non-cargo purpose (Attack or Multi) and at least one
            // mount position of that kind on the helicopter.
            NoseWeaponsHolder.SetActive( CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Cargo && CGame.gameManager.helicopter.MainWeaponPositions.Length > 0 );
            WingInnerWeaponsHolder.SetActive( CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Cargo && CGame.gameManager.helicopter.WingInnerWeaponPositions.Length > 0 );
            WingMiddleWeaponsHolder.SetActive( CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Cargo && CGame.gameManager.helicopter.WingMiddleWeaponPositions.Length > 0 );
            WingOuterWeaponsHolder.SetActive( CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Cargo && CGame.gameManager.helicopter.WingOuterWeaponPositions.Length > 0 );
        }
    }
    
    /// <summary>
    /// Steps to the next enum value and wraps from Hind back to Sokol. This relies on the types
    /// between them having consecutive integer values.
    /// </summary>
    public void OnNextCopter()
    {
        if ( currentHeliType == HelicopterInfo.eType.Hind )
        {
            currentHeliType = HelicopterInfo.eType.Sokol;
        }
        else
        {
            currentHeliType = ( HelicopterInfo.eType )( ( int )currentHeliType + 1 );
        }
        
        SelectCopter( currentHeliType );

        // Browsing clears the new-helicopter badge.
        newHelicopterWarning.SetActive( false );
    }
    
    /// <summary>
    /// Mirror of OnNextCopter: wraps from Sokol to Hind and steps down by one otherwise.
    /// </summary>
    public void OnPreviousCopter()
    {
       if ( currentHeliType == HelicopterInfo.eType.Sokol )
        {
            currentHeliType = HelicopterInfo.eType.Hind;
        }
        else 
        {
            currentHeliType = ( HelicopterInfo.eType )( ( int )currentHeliType - 1 );
        }
        
        SelectCopter( currentHeliType );
       
        newHelicopterWarning.SetActive( false );
    }

    /// <summary>
    /// Swaps the game manager's helicopter to the type, even a locked one, so the preview and
    /// purpose checks follow the browsed helicopter.
    /// </summary>
    private void SelectCopter( HelicopterInfo.eType type )
    {
        SoundManager.Instance.PlayGUITap();
        
        CGame.gameManager.ChangeHelicopter( type );
        
        // premium helicopter is bought
        if ( User.IsHelicopterUnlocked(type) && type != HelicopterInfo.eType.Hind && CGame.gameManager.helicopter.Info.Price <= 0 && !User.isHelicopterOwned( type ) )
        {
            // Unlocked helicopters with a price of zero or less, other than Hind, are granted for
            // free the first time they are shown.
            User.BuyHelicopter( CGame.gameManager.helicopter.Type );
        }
        
        // owned? select it
        if ( User.IsHelicopterUnlocked( type ) && User.isHelicopterOwned(type) )
        {
            // Only an unlocked, owned helicopter becomes the saved active one, so a locked one can
            // be viewed without changing the user's choice.
            User.ActHelicopterType = type;
        }
        
        // change weapon list! so you can't use an weapon you can't place on the heli...
        RefreshWeaponList();
        
        // stats / lifes
        RefreshHeliInfo( type );
        
        // Saves the ownership and active-type changes made above.
        User.Save();
    }
    
    /// <summary>
    /// Refreshes the stats, purchase panel, start button, warnings and HUD capacity for one
    /// helicopter type.
    /// </summary>
    private void RefreshHeliInfo( HelicopterInfo.eType type )
    {
        HelicopterInfo info = GameSettings.GetHelicopterInfo(type);
        
        bool isUnlocked = User.IsHelicopterUnlocked(type);
        bool isOwned    = User.isHelicopterOwned(type);
                
        HelicopterName.text     = Localization.Localize(info.Name);
        // Bars are scaled by fixed maxima. For example, Health 3 fills 3 / 5 = 0.6, and Handling
        // 0.6 fills 0.6 / 1.2 = 0.5.
        HelicopterHealth.fillAmount     = info.Health / 5f;
        HelicopterHandling.fillAmount   = info.Handling / 1.2f;
        
        if ( info.Purpose == HelicopterInfo.ePurpose.Multi )
        {
            // Among Multi helicopters only Hind writes the capacity text, with overflow enabled so
            // the two counts stay on one line. Other Multi types leave the label as it was.
            if ( info.Type == HelicopterInfo.eType.Hind )
            {
                HelicopterCapacity.horizontalOverflow = HorizontalWrapMode.Overflow;
                HelicopterCapacity.text = "x" + info.Slots + "    x7";
            }
        }
        else
        {
            HelicopterCapacity.horizontalOverflow = HorizontalWrapMode.Wrap;
            HelicopterCapacity.text   = "x" + info.Slots;
        }
        
        MoneyLabel.text    = User.coins.ToString( );
        helicopterTypeAttack.gameObject.SetActive( info.Purpose == HelicopterInfo.ePurpose.Attack );
        helicopterTypeCargo.gameObject.SetActive( info.Purpose == HelicopterInfo.ePurpose.Cargo );
        helicopterTypeMulti.gameObject.SetActive( info.Purpose == HelicopterInfo.ePurpose.Multi );
        // The soldier weapons holder is hidden for every type.
        SoldierWeaponsHolder.SetActive( false );
        
        if( info.Purpose == HelicopterInfo.ePurpose.Multi )
        {
            // Multi helicopters show both slot icons, with the weapon icon moved right so it sits
            // beside the soldier icon.
            slotsSoldier.gameObject.SetActive( true );
            slotsWeapon.gameObject.SetActive( true );
            slotsWeapon.transform.localPosition = new Vector3( 45.0f, 1.8f, 0.0f );
        }
        else
        {
            slotsSoldier.gameObject.SetActive( info.Purpose != HelicopterInfo.ePurpose.Attack );
            slotsWeapon.gameObject.SetActive( info.Purpose == HelicopterInfo.ePurpose.Attack );
            slotsWeapon.transform.localPosition = new Vector3( -3.2f, 1.8f, 0.0f );
        }
        
        
        // All three purchase panels are hidden first, and the chain below turns on at most one.
        Locked.SetActive( false );
        Buy.SetActive( false );
        BuyIAP.SetActive( false );
        
        // premium helicopter is already purchased
        if ( isUnlocked && isOwned && type == HelicopterInfo.eType.Hind && User.hasIAP_PremiumHelicopter )
        {
            Logger.Log( "Hind owned" );
        }
        else if ( !isOwned && info.Price == -1 && type == HelicopterInfo.eType.Hind )
        {
            BuyIAP.SetActive( true );

            if ( PluginManager.iap != null )
            {
				IAPProduct product = PluginManager.iap.GetIAPProduct( eIAP.Hind );
				
                if ( product != null )
                {
                    // The label is currency, a space, then price. The tap hint stays only when
                    // this fits in 8 characters, so "USD 2.99" keeps it and "EUR 12.99" hides it.
                    string price    = product.currency + " " + product.price;
                    BuyLabelIAP.text = price;

                    tapToBuy.SetActive( price.Length <= 8 );
                }
                else 
                {
                    // With no product data, or no purchase plugin at all, the label shows the
                    // localized error text.
                    BuyLabelIAP.text = Localization.Localize( "error" );
                }
            }
            else 
            {
                BuyLabelIAP.text = Localization.Localize( "error" );
            }
        }
        // handle ninja situation, as it is a day one helicopter!
        else if ( isUnlocked && type == HelicopterInfo.eType.Ninja )
        {
            // Ninja is granted as soon as it is unlocked, without spending coins.
            User.BuyHelicopter( type );
        }
        else if( !isUnlocked && !isOwned )
        {
            Locked.SetActive( true );
            // The unlock mission is shown as UnlockLevel - 1, matching the Level - 1 numbering in
            // the title.
            LockedLabel.text = string.Format( Localization.Localize( "COMPLETE_MISSION_TO_UNLOCK" ), ( info.UnlockLevel - 1 ) ); 
            // The early-buy option is only shown when the helicopter has a positive price, and its
            // label shows three times that price.
            EarlyBuyLabel.transform.parent.gameObject.SetActive( info.Price > 0 );
            EarlyBuyLabel.text = ( info.Price * 3 ).ToString();
        }
        else if( !isOwned )
        {
            Buy.SetActive( true );
            // Unlocked but unowned helicopters show their plain coin price.
            BuyLabel.text = info.Price.ToString();
        }
        
        RefreshWeaponButtons();

        // show warning label about bad helicopter and help if something went wrong
        bool attackMission_Cargo = (info.Purpose == HelicopterInfo.ePurpose.Cargo    && CGame.gameManager.mission.IsAttackMission());
        bool cargoMission_Attack = (info.Purpose == HelicopterInfo.ePurpose.Attack   && !CGame.gameManager.mission.IsAttackMission());

        // Only an owned helicopter can start, and the yellow warning depends on this state.
        btn_start.interactable = isOwned;
        if(btn_start.IsInteractable())
        {
            playWarningYellow.SetActive( !IsWeaponEquipped() || attackMission_Cargo );
        }
        else
        {
            playWarningYellow.SetActive( false );
        }
         
        playWarningRed.SetActive( cargoMission_Attack );
        
        // set lifes for gunner
        CGame.gameManager.hud.SetHeliMax( info.Slots );
        CGame.gameManager.hud.SetHeliAct( 0 );
    }
    
    
    /// <summary>
    /// Handler for the slot buttons. The integer from the button becomes the slot, the matching
    /// "new" badge is cleared, and the picker opens.
    /// </summary>
    public void OnWeaponSlot( int slot )
    {
        SoundManager.Instance.PlayGUITap();
        
        selectedslot = ( WeaponCard.eWeaponSlot )slot;
        
        // remove warning notes
        switch( selectedslot )
        {
        case WeaponCard.eWeaponSlot.Nose:
            newMainWeaponWarning.SetActive( false );
            break;
            
        case WeaponCard.eWeaponSlot.Door:
            newDoorWeaponWarning.SetActive( false );
            break;
            
        // All three wing slots share the wing badges, so opening any of them clears every wing
        // badge.
        case WeaponCard.eWeaponSlot.WingInner: 
        case WeaponCard.eWeaponSlot.WingMiddle: 
        case WeaponCard.eWeaponSlot.WingOuter:
            for( int i = 0; i < newWingWeaponWarnings.Length; i++ )
            {
                newWingWeaponWarnings[i].SetActive( false );
            }
            break;
        }
        
        ShowWeaponPicker( selectedslot );
    }
    
    /// <summary>
    /// Stores the wing weapon choice, applies it to the game manager's helicopter and replaces its
    /// preview.
    /// </summary>
    public void SelectWeaponInnerWing(  WeaponInfo.eType type )
    {
        User.ActWingInnerWeaponType = type;
        CGame.gameManager.ChangeWingInnerWeapon( type );
        
        // DestroyImmediate removes the old preview at once, so only the new one is left in the
        // holder. Only the first child is removed, so each holder is expected to hold at most one
        // preview.
        if ( inner_info_holder.transform.childCount > 0 )
            DestroyImmediate( inner_info_holder.transform.GetChild( 0 ).gameObject );
        
        // The prefab is loaded by name from Resources. Types without a mapping load the
        // tap-to-select prefab.
        GameObject imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( type ) ) );
        // The position and scale are reset after parenting, so the preview sits at the holder's
        // origin at unit scale.
        imagePrefab.transform.SetParent( inner_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale = Vector3.one;
        
        HideWeaponPicker();
        // The warning only tracks equipped weapons here; the cargo-on-attack case is not part of
        // it.
        playWarningYellow.SetActive( !IsWeaponEquipped() );
    }

    public void SelectWeaponMiddleWing( WeaponInfo.eType type )
    {
        User.ActWingMiddleWeaponType = type;
        CGame.gameManager.ChangeWingMiddleWeapon( type );
        
        if ( middle_info_holder.transform.childCount > 0 )
            DestroyImmediate( middle_info_holder.transform.GetChild( 0 ).gameObject );
        
        GameObject imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( type ) ) );
        imagePrefab.transform.SetParent( middle_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale = Vector3.one;
        
        HideWeaponPicker();
        playWarningYellow.SetActive( !IsWeaponEquipped() );
    }

    public void SelectWeaponOuterWing( WeaponInfo.eType type )
    {
        User.ActWingOuterWeaponType = type;
        CGame.gameManager.ChangeWingOuterWeapon( type );
        
        if ( outer_info_holder.transform.childCount > 0 )
            DestroyImmediate( outer_info_holder.transform.GetChild( 0 ).gameObject );
        
        GameObject imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( type ) ) );
        imagePrefab.transform.SetParent( outer_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale = Vector3.one;
        
        HideWeaponPicker();
        playWarningYellow.SetActive( !IsWeaponEquipped() );
    }
    
    /// <summary>
    /// Rebuilds all five previews from the User's saved weapon types, whatever the helicopter.
    /// RefreshWeaponList decides which holders are visible.
    /// </summary>
    public void RefreshWeaponButtons()
    {
        if ( door_info_holder.transform.childCount > 0 )
            DestroyImmediate( door_info_holder.transform.GetChild( 0 ).gameObject );
        
        GameObject imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( User.ActDoorWeaponType ) ) );
        imagePrefab.transform.SetParent( door_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale    = Vector3.one;
        
        
        if ( nose_info_holder.transform.childCount > 0 )
            DestroyImmediate( nose_info_holder.transform.GetChild( 0 ).gameObject );
        
        imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( User.ActMainWeaponType ) ) );
        imagePrefab.transform.SetParent( nose_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale = Vector3.one;


        if ( inner_info_holder.transform.childCount > 0 )
            DestroyImmediate( inner_info_holder.transform.GetChild( 0 ).gameObject );
        
        imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( User.ActWingInnerWeaponType ) ) );
        imagePrefab.transform.SetParent( inner_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale = Vector3.one;
        
        
        
        if ( middle_info_holder.transform.childCount > 0 )
            DestroyImmediate( middle_info_holder.transform.GetChild( 0 ).gameObject );
        
        imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( User.ActWingMiddleWeaponType ) ) );
        imagePrefab.transform.SetParent( middle_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale = Vector3.one;
        
        
        
        if ( outer_info_holder.transform.childCount > 0 )
            DestroyImmediate( outer_info_holder.transform.GetChild( 0 ).gameObject );
        
        imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( User.ActWingOuterWeaponType ) ) );
        imagePrefab.transform.SetParent( outer_info_holder.transform );
        imagePrefab.transform.localPosition = Vector3.zero;
        imagePrefab.transform.localScale = Vector3.one;

        playWarningYellow.SetActive( !IsWeaponEquipped() );
    }
    
    /// <summary>
    /// The purpose picks the target slot: non-cargo helicopters store the weapon as the main (nose)
    /// weapon, and cargo helicopters store it as the door weapon. Both paths apply it through
    /// ChangeWeapon.
    /// </summary>
    public void SelectWeapon( WeaponInfo.eType type, HelicopterInfo.ePurpose purpose )
    {
        SoundManager.Instance.PlayGUITap();
        
        if ( purpose != HelicopterInfo.ePurpose.Cargo )
        {
            User.ActMainWeaponType = type;
            CGame.gameManager.ChangeWeapon( type );

            if ( nose_info_holder.transform.childCount > 0 )
                DestroyImmediate( nose_info_holder.transform.GetChild( 0 ).gameObject );
            
            GameObject imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( type ) ) );
            imagePrefab.transform.SetParent( nose_info_holder.transform );
            imagePrefab.transform.localPosition = Vector3.zero;
            imagePrefab.transform.localScale = Vector3.one;
        }
        else
        {
            User.ActDoorWeaponType = type;
            CGame.gameManager.ChangeWeapon( type );

            if ( door_info_holder.transform.childCount > 0 )
                DestroyImmediate( door_info_holder.transform.GetChild( 0 ).gameObject );
            
            GameObject imagePrefab = ( GameObject ) Instantiate( Resources.Load<GameObject>( GetWeaponImagePrefab( type ) ) );
            imagePrefab.transform.SetParent( door_info_holder.transform );
            imagePrefab.transform.localPosition = Vector3.zero;
            imagePrefab.transform.localScale = Vector3.one;
        }
        
        // The purpose check uses the settings for the game manager's helicopter type, not the
        // purpose parameter.
        bool attackMission_Cargo = (GameSettings.GetHelicopterInfo( CGame.gameManager.helicopter.Type ).Purpose == HelicopterInfo.ePurpose.Cargo && CGame.gameManager.mission.IsAttackMission());
        playWarningYellow.SetActive( !IsWeaponEquipped() || attackMission_Cargo );

        // Saves before hiding the picker, so the choice persists.
        User.Save();
        
        HideWeaponPicker();
    }

    /// <summary>
    /// Mission Level 2 (shown as mission 1) always counts as equipped. Otherwise a main weapon or
    /// any wing weapon fitted to the game manager's helicopter is needed. Door weapons are not part
    /// of this check.
    /// </summary>
    private bool IsWeaponEquipped()
    {
        return ( CGame.gameManager.mission.Level == 2
                || CGame.gameManager.helicopter.mainWeapons.Count > 0
                || CGame.gameManager.helicopter.wingInnerWeapons.Count > 0 
                || CGame.gameManager.helicopter.wingMiddleWeapons.Count > 0 
                || CGame.gameManager.helicopter.wingOuterWeapons.Count > 0 );
    }
    
    /// <summary>
    /// Maps a weapon type to the name of its Resources preview prefab.
    /// </summary>
    private string GetWeaponImagePrefab( WeaponInfo.eType type )
    {
        string prefabName = string.Empty;
        
        switch( type )
        {
            case WeaponInfo.eType.M60: prefabName = "weapon_stats_nose_gatling"; break;
            case WeaponInfo.eType.Rocket: prefabName = "weapon_stats_wing_rocket"; break;
            case WeaponInfo.eType.Minigun: prefabName = "weapon_stats_nose_chaingun"; break;
            case WeaponInfo.eType.TOW: prefabName = "weapon_stats_wing_AGrocket"; break;
            case WeaponInfo.eType.M60DoorMounted: prefabName = "weapon_stats_door_m60"; break;
            case WeaponInfo.eType.MinigunDoorMounted: prefabName = "weapon_stats_door_minigun"; break;
            case WeaponInfo.eType.MinimiDoorMounted: prefabName = "weapon_stats_door_gunner"; break;
            case WeaponInfo.eType.GrenadeLauncherNose: prefabName = "weapon_stats_nose_grenade";break;
            case WeaponInfo.eType.Gunpod: prefabName = "weapon_stats_wing_gunpod"; break;
            case WeaponInfo.eType.GunpodGatling: prefabName = "weapon_stats_wing_gatling"; break;
            case WeaponInfo.eType.GrenadeLauncherDoorMounted: prefabName = "weapon_stats_grenade";break;
        
            // None and every unmapped type use the tap-to-select preview.
            default: prefabName = "weapon_taptoselect";break;
            }
        
        return prefabName;
    }
    
    /// <summary>
    /// Logs the purchase and restarts the RefreshAfterBuy countdown.
    /// </summary>
    public void purchaseSuccess( eIAP p )
    {
        Logger.Log( "purchase successful" + p.ToString( ) );

        StopCoroutine( RefreshAfterBuy() );
        StartCoroutine( RefreshAfterBuy() );
    }
    
    public void purchaseFailed( eIAP p, string s )
    {
        Logger.Log( "purchase failed: " + p.ToString() + " " + s );
    }
    
    public void purchaseCancel( eIAP p )
    {
        Logger.Log( "purchase canceled" + p.ToString() );
    }

    /// <summary>
    /// Counts down about one second of unscaled time in two half-second stages, yielding each
    /// frame. Using unscaled time keeps it running even when Time.timeScale is 0.
    /// </summary>
    private IEnumerator RefreshAfterBuy()
    {
        float waitCounter = 1f;
        while( waitCounter > 0.5f )
        {
            waitCounter -= Time.unscaledDeltaTime;
            yield return null;
        }

        while( waitCounter > 0 )
        {
            waitCounter -= Time.unscaledDeltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Runs the base menu update first, then keeps the coin, refill timer and lives labels in step
    /// with User.
    /// </summary>
    private void Update()
    {
        base.Update();
        
        // The coin label is only rewritten when the count changes.
        if ( currentCoins != User.coins )
        {
            currentCoins = User.coins;
            MoneyLabel.text = currentCoins.ToString();
        }
        
        if ( !User.HasIAP_fuel )
        {
            // The refill counter is shown as mm:ss, for example 125 seconds as "02:05". The panel
            // stays visible while the cached life count is below the maximum.
            int m = ( int )TimeManager.Instance.Counter / 60;
            int s = ( int )TimeManager.Instance.Counter % 60;

            TimeLabel.text = string.Format( "{0:00}:{1:00}", m, s );
            TimeLabel.transform.parent.gameObject.SetActive( currentLifes != User.MaxLifes );
        }
        else if ( TimeLabel.transform.parent.gameObject.activeInHierarchy )
        {
            TimeLabel.transform.parent.gameObject.SetActive( false );
        }
        
        if( User.HasIAP_fuel )
        {
            // With premium fuel, a fixed symbol in white replaces the count, and currentLifes is
            // not updated.
            LifesLabel.text = "§";
            LifesLabel.color = Color.white;
        }
        else if( currentLifes != User.Lifes )
        {
            currentLifes = User.Lifes;
            LifesLabel.text = currentLifes + "/" + User.MaxLifes;
            // Zero lives show red, 1 to 3 show yellow, and more show white. For example, "2/5" is
            // yellow.
            LifesLabel.color = currentLifes == 0 ? Color.red : ( currentLifes <= 3 ? Color.yellow : Color.white );
        }
    }
    
    /// <summary>
    /// Logs a shop visit and closes any shop popup before showing it again.
    /// </summary>
    public void OnShop()
    {
        SoundManager.Instance.PlayGUITap();
        
        UserAnalytics.ShopVisitedEvent();

        CGame.popupLayer.CloseShopPopupGUI();
        CGame.popupLayer.ShowShopPopupGUI();
    }
    
    /// <summary>
    /// Starts the Hind store purchase when the store is available, shows a not-available popup
    /// otherwise, and does nothing without a purchase plugin.
    /// </summary>
    public void OnBuyIAP()
    {
        if ( PluginManager.iap != null )
        {
            if ( PluginManager.iap.IsAvailable( ) )
            {
                // buy hind
                PluginManager.iap.PurchaseProduct( eIAP.Hind );
            }
            else
            {
                CGame.popupLayer.ShowStoreNotAvailablePopup();
            }
        }
    }
    
    /// <summary>
    /// Closes the wait popup, then handles only the Hind product: it sets the premium flag, grants
    /// the helicopter and selects it.
    /// </summary>
    private void OnPurchaseSuccess( eIAP item )
    {
        CGame.popupLayer.CloseWaitGUI();
        
        Logger.Log( "Bying item:" + item.ToString( ) );
        
        if ( item == eIAP.Hind )
        {
            User.hasIAP_PremiumHelicopter = true;

            User.BuyHelicopter( HelicopterInfo.eType.Hind );

            // set currently selected helicopter to the hind
            currentHeliType = HelicopterInfo.eType.Hind;
            SelectCopter( HelicopterInfo.eType.Hind );

            CGame.popupLayer.ShowDialogGUI( Localization.Localize( "PURCHASE" ), Localization.Localize("PURCHASE_SUCCESS"), delegate(){}, null, Localization.Localize("OK"), string.Empty, DialogGUI.eDialogType.none );
        }
    }
    
    /// <summary>
    /// Closes the wait popup and shows the cancelled message with a single OK button.
    /// </summary>
    private void OnPurchaseCancelled( eIAP item )
    {
        CGame.popupLayer.CloseWaitGUI();
        
        CGame.popupLayer.ShowDialogGUI( Localization.Localize( "PURCHASE" ), Localization.Localize("PURCHASE_CANCELLED"), delegate(){}, null, Localization.Localize("OK"), string.Empty,DialogGUI.eDialogType.none );
    }
    
    /// <summary>
    /// The store's error text is passed into the localized failure message.
    /// </summary>
    private void OnPurchaseFailed( eIAP item, string error = "" )
    {
        CGame.popupLayer.CloseWaitGUI();
        
        CGame.popupLayer.ShowDialogGUI( Localization.Localize( "PURCHASE" ), string.Format( Localization.Localize("PURCHASE_FAILED"), error ), delegate(){}, null, Localization.Localize("OK"),string.Empty, DialogGUI.eDialogType.none );

    }
    
    
    /// <summary>
    /// Builds a line break followed by the mode text. Unlike Init, Soldier and unlisted modes use
    /// the deploy text here.
    /// </summary>
    private string MissionType()
    {
        int rest = CGame.gameManager.mission.Level - 1;
        
        string text = string.Empty;
        
        text += System.Environment.NewLine;
        
        switch( CGame.gameManager.mission.Mode )
        {
        case Mission.eMissionMode.Cargo:            text += Localization.Localize( "type_cargo" );          break;
        case Mission.eMissionMode.Convoj:           text += Localization.Localize( "type_escort" );         break;
        case Mission.eMissionMode.SearchAndDestroy: text += Localization.Localize( "type_sd" );             break;
        case Mission.eMissionMode.PrecisionStrike:  text += Localization.Localize( "type_strike" );         break;
        case Mission.eMissionMode.CloseAirSupport:  text += Localization.Localize( "type_cas" );            break;
        case Mission.eMissionMode.Escort:           text += Localization.Localize( "type_escort" );         break;
        case Mission.eMissionMode.AttackSupply:     text += Localization.Localize( "type_attacksupply" );   break;
        case Mission.eMissionMode.Deploy:           text += Localization.Localize( "type_deploy" );         break;
        case Mission.eMissionMode.Build:            text += Localization.Localize( "type_build" );          break;
        case Mission.eMissionMode.DeployFastRope:   text += Localization.Localize( "type_rope" );           break;
            
        case Mission.eMissionMode.Soldier:
        default:                                    text += Localization.Localize( "type_deploy" );         break;
        }
        
        // For certain mission numbers (rest = Level - 1), a second type text is appended. For
        // example, Level 8 gives rest 7, which adds the deploy text.
        if( rest == 1 || rest == 7 || rest == 18 )
        {
            text += Localization.Localize( "type_deploy" );
        }
        else if( rest == 3 || rest == 11 || rest == 22 || rest == 24 )
        {
            text += Localization.Localize( "type_evac" );
        }

        return text;
    }

    /// <summary>
    /// Removes the handlers that Init added, so the purchase plugin no longer calls into a
    /// destroyed screen.
    /// </summary>
    private void OnDestroy()
    {
        if( PluginManager.iap != null )
        {
            PluginManager.iap.OnPurchaseSuccess     -= OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseCancelled   -= OnPurchaseCancelled;
            PluginManager.iap.OnPurchaseFailed      -= OnPurchaseFailed;
        }
    }
}
