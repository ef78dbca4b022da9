/*
 * Runs a step-by-step helicopter tutorial as a state machine. SetState records the current step,
 * stores that step's per-frame handler in UpdateMethod, and sets up the valid swipe direction, the
 * time scale goal and HUD highlights for it. Update calls the handler each frame, eases the game's
 * time scale toward the goal set through SetGoalTimeScale, and counts mouse releases in
 * TouchCount. Handlers read touch halves through UpdateInputHold or mouse releases, toggle the
 * static isInputEnabled flag, and call SetState once the helicopter's altitude, tilt, position,
 * cargo or kill count meets the step's goal. Start must run first to save settings and enter
 * TakeOff1, and OnDestroy restores them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour 
{
	public static Tutorial instance;
	
    /// <summary>
    /// Angle in radians that TurnAroundMethodUp advances by 2 per scaled second to spin the up
    /// vector of targetIndicator.
    /// </summary>
    private float degrees;
	/// <summary>
	/// The highlight border shown now. Each switch turns the previous border off unless it is the
	/// same object, so at most one tracked border stays lit.
	/// </summary>
	private GameObject highLight;

	private delegate void UpdateDelegate();
	/// <summary>
	/// Per-step handler that Update calls every frame. Only SetState assigns it, and Start's first
	/// SetState call sets it before the first Update.
	/// </summary>
	private UpdateDelegate UpdateMethod;

	/// <summary>
	/// Declaration order matters: SetState and Update compare states with &gt; and &gt;=, so
	/// auto-turn (after RotateInfo), the soldier collector (PickUp onward) and radar mode handling
	/// (Destroy onward) depend on where a value sits in this list.
	/// </summary>
	public enum eTutorialState
	{
		TakeOff1,
		Land1,
        Land2,
        TakeOff2,
        RotateLeft,
        GoLeft,
        Restore,
        RotateRight,
        RotateInfo,
        LeftHUD,
        CheckpointMenu,
        Radar1,
        PickUp,
        RotateInfo2,
        Destroy,
        Tilt,
        Land3,
        Rescue,
        TakeOff3,
        RotateUp,
        RotateDown,
        EndMission
    }
	
	public enum eDirection
	{
		Left,
		Right,
		Under
	}
	public static bool goBackToMenu = false;
    public eTutorialState currentState;
    
	public EnemyController turnupTutorialObject;
	public Transform targetIndicator;
    public SafeZone tutorialSafeZone;
	public SafeZone tutorialBaseZone;
	public GameObject CPButton;
	public GameObject AmmoButton;
	public GameObject AmmoIndicator;
	/// <summary>
	/// Update moves currentTimeScale toward goalTimeScale at scalingTime units per real second.
	/// With duration 1, a change from 1 to 0 takes one second.
	/// </summary>
	private float goalTimeScale = 1;
	private float currentTimeScale = 1;
	private float scalingTime = 1;

    public GameObject[] TakeOffButtons;
    [HideInInspector]
    public GameObject cargo_capacity;
    
	private SphereCollider soldierTrigger;
    
    private Vector3 defaultDescPos;
    
    /// <summary>
    /// Physics step captured in Start. The coroutines multiply it by Time.timeScale so physics
    /// keeps pace with slowed time, and OnDestroy writes it back.
    /// </summary>
    private float fixedDeltaTime;
    public float OriginalFixedDeltaTime { get { return fixedDeltaTime; } }

	/// <summary>
	/// Control difficulty the player had before Start forced amateur; OnDestroy puts it back.
	/// </summary>
	private eControl contDiff;

	/// <summary>
	/// Static, so it outlives this object; OnDestroy sets it back to true so a later scene does not
	/// start with input blocked.
	/// </summary>
	public static bool isInputEnabled = true;
	public bool leftInputHeld = false;
	public bool rightInputHeld = false;
	private bool isLand2Tapped = false;
	private float land2timer = 0.0f;
	private bool checkpoint_opened = false;
	private bool checkpoint_done = false;
	private bool icons_done = false;
	private bool ammo_help_done = false;
	private bool ignore_touch = false;
	private float deg;

	/// <summary>
	/// ammo_step starts at -1 so the first CheckpointMethod call counts as a click and shows step 0
	/// without waiting for the player.
	/// </summary>
	private float ammo_help_time = 10000000.0f;
	private float ammo_help_timer = 0.0f;
	private int ammo_step = -1;
	/// <summary>
	/// Number of extra clicks ShowEnemy swallows before it accepts one; wait_for_touch_time is the
	/// real-time delay before any click counts.
	/// </summary>
	private int wait_touch = 0;
	private float wait_for_touch_time = 1;
	
	private int leftHUD_step = 0;
	/// <summary>
	/// One-second real-time pause before LeftHUDMethod reacts. It is never reset, so the pause
	/// applies only the first time.
	/// </summary>
	private float wait_hud_timer = 1.0f;

	/// <summary>
	/// Starts at -1 so the first release in Radar1 moves it to step 0.
	/// </summary>
	private int radar1_step = -1;
	
	private float travelAltitude = 0.0f;

	/// <summary>
	/// Real seconds PickUpMethod counts down before it sets the time scale goal back to 1.
	/// </summary>
	private float restoreTimer = 2.0f;
	
	private bool rotateLeftDone = false;
		
	private bool saved = false;

	private float counter = 4;
	private float wait_for_turn = 1;
	/// <summary>
	/// Set in the rotate handlers and read by LookInDirection and LookInDirection2, which do
	/// nothing until an earlier step has set it true.
	/// </summary>
	private bool lookingInDirection = false;
	private bool directionChanged = false;
    
    private bool upDirectionOK = false;
    
    private bool downDirectionOK = false;

	/// <summary>
	/// Transform the highlight follows: a radar icon in the RotateInfo steps, the nearest enemy
	/// after the rotate-down or unload step, and then a wanted enemy in ShowEnemy.
	/// </summary>
	private Transform closest;
	
	/// <summary>
	/// show_step counts enemies already introduced by ShowEnemy (two at most), and show is true
	/// while the current one is in range and being explained.
	/// </summary>
	private int show_step = 0;
	public Vector3 SoldiersPosition = new Vector3();
	public Vector3 EnemyPosition = new Vector3();
	public Vector3 BasePosition = new Vector3();
	private bool show = false;
	
	/// <summary>
	/// Releases that must happen before Radar1Method reacts. LeftHUD sets it to 1, TouchCount
	/// lowers it on each release, and entering Radar1 clears it.
	/// </summary>
	private int touch_down = 0;
	
	private float touch_timer = 0;
	private GameObject rad;
	
	/// <summary>
	/// Sets up a step. Shared settings come first, then the switch overrides them for the chosen
	/// step, so the case-specific time scale goal of 0 wins over the default 1 set here.
	/// </summary>
	private void SetState(eTutorialState state)
	{
		currentState = state;

		// Every step starts with time running at normal speed. Cases that want the game paused
		// until the player acts set the goal back to 0 below.
		SetGoalTimeScale(1);

		CGame.gameManager.SetAutoTurn((state > eTutorialState.RotateInfo));

		// turn on soldier magnetic field after Radar pointer
		CGame.gameManager.helicopter.soldierCollector.gameObject.SetActive(state >= eTutorialState.PickUp);
		// defaultDescPos.x holds float.MaxValue as a "not yet captured" marker. Start sets the
		// marker after its own SetState call, so the description's home position is recorded on a
		// later state change once the GUI exists, and FitDescription(null) returns the text there.
		if(CGame.popupLayer.tutorialGUI && defaultDescPos.x == float.MaxValue)
			defaultDescPos = CGame.popupLayer.tutorialGUI.Description.transform.position;
		switch(state)
		{
		    case eTutorialState.TakeOff1:		      
				UpdateMethod = TakeOffMethod;
			    // Locks sideways drift while the player learns to climb and descend. Land2Method
			    // releases the lock once the helicopter has landed.
			    CGame.gameManager.helicopter.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionX;
			    CGame.gameManager.SetValidDirection(2.0f);
                    SetGoalTimeScale(0);
                    break;
		        
		    case eTutorialState.Land1:
			    UpdateMethod = Land1Method;
				break;
		        
		    case eTutorialState.Land2:
			    UpdateMethod = Land2Method;
                SetGoalTimeScale(0);
                break;
		        
		    case eTutorialState.CheckpointMenu:
                UpdateMethod = CheckpointMethod;
                // Hides the take-off buttons; CheckpointMethod shows them again only once the main
                // weapon has ammo.
                foreach(var but in TakeOffButtons)
                    but.SetActive(false);
		        break;
		        
		    case eTutorialState.TakeOff2:
			    UpdateMethod = TakeOff2Method;
                CGame.gameManager.SetValidDirection(2.0f);
                break;

            case eTutorialState.TakeOff3:
                UpdateMethod = TakeOff3Method;
                CGame.gameManager.SetValidDirection(2.0f);
                break;
	
		    case eTutorialState.Radar1:
			    UpdateMethod = Radar1Method;
                touch_down = 0;
                CGame.gameManager.SetValidDirection(-1);
                SetGoalTimeScale(0);
                break;

		    case eTutorialState.Tilt:
			    UpdateMethod = TiltMethod;
				break;
		        
		    case eTutorialState.GoLeft:
			    UpdateMethod = GoLeftMethod;
				break;
		        
		    case eTutorialState.Restore:
			    UpdateMethod = RestoreMethod;
                SetGoalTimeScale(0);
                break;
		        
		    case eTutorialState.PickUp:
                UpdateMethod = PickUpMethod;
				break;
		       
		    case eTutorialState.LeftHUD:
                touch_down = 1;
		            UpdateMethod = LeftHUDMethod;
		            CGame.gameManager.radar.HighLight(tutorialSafeZone.transform, false);
                // FindObjectsOfTypeAll also returns inactive objects, so the GUI is found even
                // while hidden. Indexing [0] throws if no TutorialGUI exists at all.
                CGame.popupLayer.tutorialGUI = Resources.FindObjectsOfTypeAll(typeof(TutorialGUI))[0] as TutorialGUI;
                break;

            case eTutorialState.Rescue:
	            UpdateMethod = RescueMethod;
			    break;
		        
	        case eTutorialState.RotateRight:
			    UpdateMethod = TurnAroundMethodRight;
                CGame.gameManager.SetValidDirection(3);
                SetGoalTimeScale(0);
                break;
		        
	        case eTutorialState.RotateLeft:
			    UpdateMethod = TurnAroundMethodLeft;
                CGame.gameManager.SetValidDirection(1);
                SetGoalTimeScale(0);
                break;

            case eTutorialState.RotateUp:
                UpdateMethod = TurnAroundMethodUp;
                CGame.gameManager.SetValidDirection(0);
                SetGoalTimeScale(0);
                break;

            case eTutorialState.RotateDown:
                UpdateMethod = TurnAroundMethodDown;
                CGame.gameManager.SetValidDirection(2);
                SetGoalTimeScale(0);
                break;

            case eTutorialState.RotateInfo:
			    UpdateMethod = LookInDirection;
                // Marks the safe zone on the radar and places the border over its radar icon.
                // LookInDirection then keeps the border on closest every frame.
                CGame.gameManager.radar.HighLight(tutorialSafeZone.transform, true);
                CGame.gameManager.SetValidDirection(-1);
                if (highLight != null && highLight != CGame.popupLayer.tutorialGUI.border)
                    highLight.SetActive(false);
                highLight = CGame.popupLayer.tutorialGUI.border;
		        highLight.transform.localScale = new Vector3(1, 1, 1);
                if (!highLight.activeInHierarchy)
                    highLight.SetActive(true);
                closest = CGame.gameManager.hud.radar.GetRadarObject(tutorialSafeZone.transform).transform;
		        highLight.transform.position = closest.position;
		        break;
		        
	        case eTutorialState.RotateInfo2:
                CGame.gameManager.radar.HighLight(tutorialSafeZone.transform, false);
                UpdateMethod = LookInDirection2;
                CGame.gameManager.SetValidDirection(-1);
                if (highLight && highLight != CGame.popupLayer.tutorialGUI.border)
                    highLight.SetActive(false);
                highLight = CGame.popupLayer.tutorialGUI.border;
		        highLight.transform.localScale = new Vector3(1, 1, 1);
                if (!highLight.activeInHierarchy)
                    highLight.SetActive(true);
                // Same setup as RotateInfo, but the border tracks the base zone's radar icon, and
                // the safe zone's radar mark is switched off.
                closest = CGame.gameManager.hud.radar.GetRadarObject(tutorialBaseZone.transform).transform;
		        highLight.transform.position = closest.position;
				break;
		        
		    case eTutorialState.Destroy:
			    UpdateMethod = DestroyEnemies;
				break;
		        
		    case eTutorialState.EndMission:
			    UpdateMethod = CompleteTutorial;
				break;
		}
	}
	
	void Start()
	{
	    // Saves the player's control difficulty and forces amateur handling for the tutorial;
	    // OnDestroy restores it.
	    contDiff = User.ControlDifficulty;
		User.ControlDifficulty = eControl.amateur;
		
        fixedDeltaTime = Time.fixedDeltaTime;
        
		SetState(eTutorialState.TakeOff1);
		
		CGame.gameManager.hud.ShowWeaponEmpty(false);
		CGame.gameManager.helicopter.soldierCollector.gameObject.SetActive(false);
	    // Takes the SphereCollider of the first awake trigger of type Soldiers. PickUpMethod later
	    // widens its radius to 15; if none matches, the field stays null.
	    for(int i = 0; i < CGame.gameManager.helicopter.awakeTriggers.Count; i++)
	        if(CGame.gameManager.helicopter.awakeTriggers[i].awakeType == AwakeTrigger.tType.Soldiers)
	        {
	            soldierTrigger = CGame.gameManager.helicopter.awakeTriggers[i].GetComponent<SphereCollider>();
	            break;
	        }
        defaultDescPos.x = float.MaxValue;
	}

	void OnDestroy()
	{
	    User.ControlDifficulty = contDiff;
        Time.fixedDeltaTime = fixedDeltaTime;

		isInputEnabled = true;
	}

	public void SetGoalTimeScale(float value, float duration = 1)
	{
		goalTimeScale = value;
		scalingTime = 1f / duration;
	}

	void Update() 
	{
		 // While the helicopter is dead, this re-enters Rescue every frame, so the goal time scale
		 // keeps being reset to 1. It runs before UpdateMethod, so the Rescue handler runs in the
		 // same frame.
		 if(!CGame.gameManager.isHeliAlive)
		 	SetState(eTutorialState.Rescue);
		
	     UpdateMethod();
            
        if(CGame.popupLayer.tutorialGUI == null)
            CGame.popupLayer.tutorialGUI = Resources.FindObjectsOfTypeAll(typeof(TutorialGUI))[0] as TutorialGUI;

	    // After the Destroy step, with nothing on board, the radar points to the landing zone once
	    // exactly three enemies are down. Otherwise it shows targets and keeps the mission in
	    // precision strike mode.
	    if(currentState >= eTutorialState.Destroy && CGame.gameManager.helicopter.NumberOfSoldiersAndCargoCarried() == 0)
        {
		    if(CGame.gameManager.destroyedEnemies == 3)
		    {
		        CGame.gameManager.radar.radarMode = eRadarMode.eRM_ShowLandingZone;
		    
		    } else
            {
                CGame.gameManager.radar.radarMode = eRadarMode.eRM_ShowTargets;
                CGame.gameManager.mission.Mode = Mission.eMissionMode.PrecisionStrike;
            }
        }

		// Time scale handling in Tutorial
		if(CGame.popupLayer.HasPauseGUI())	currentTimeScale = 0;

		if(goalTimeScale != currentTimeScale)
		{
			// The step uses unscaled time so easing still advances at time scale 0. Example: goal
			// 0, current 0.01, scalingTime 1 and a 0.016 s frame give -0.006. The difference
			// changes sign, so the value snaps to 0 rather than overshooting.
			float sign = Mathf.Sign(goalTimeScale-currentTimeScale);
			currentTimeScale += sign*Time.unscaledDeltaTime*scalingTime;
			if(Mathf.Sign(goalTimeScale-currentTimeScale)!=sign)
				currentTimeScale = goalTimeScale;
			TimeScaling.TimeScale(currentTimeScale);
		}
		TouchCount();
	}

	/// <summary>
	/// Turns touches into left/right holds by screen half. Example: on a 1000 px wide screen,
	/// touches at x=100 and x=900 set both flags. One touch clears the other side. With three or
	/// more touches, only the first is read and the other side keeps its old value. With no
	/// touches, both clear. Mouse input is not read here.
	/// </summary>
	void UpdateInputHold()
	{
		if(Input.touchCount >= 1)
		{
            Logger.Log("touch count: " + Input.touchCount);
			if(Input.touches[0].position.x < Screen.width/2.0f)
			{
				leftInputHeld = true;
				if(Input.touchCount == 1)
					rightInputHeld = false;
			}
			else
			{
				rightInputHeld = true;
                if (Input.touchCount == 1)
					leftInputHeld = false;
			}
            
            if(Input.touchCount == 2)
            {
                if(Input.touches[1].position.x < Screen.width/2.0f)
                    leftInputHeld = true;
                else
                    rightInputHeld = true;
            }
		}
		else
		{
			leftInputHeld = false;
			rightInputHeld = false;
		}
	}
	
	/// <summary>
	/// Lerps Time.timeScale down to `to` over `duration` real seconds. t advances by deltaTime
	/// divided by timeScale, which is roughly unscaled time. Any value at or below `to` is set to
	/// `to`, and fixedDeltaTime is rescaled each frame to match.
	/// </summary>
	public IEnumerator LerpTimescale(float to, float duration)
	{
	    float t = 0.0f;
        float from = Time.timeScale;
        while (t < duration)
        {
		    Time.timeScale = Mathf.Lerp(from, to, t / duration);
			if(Time.timeScale <= to)
				Time.timeScale = to;
            
            Time.fixedDeltaTime = fixedDeltaTime*Time.timeScale;
            
			yield return 0;
			t += Time.deltaTime * (1 / Time.timeScale);
		}
        
		Time.timeScale = to;
        Time.fixedDeltaTime = fixedDeltaTime*Time.timeScale;
	}
	
	/// <summary>
	/// TakeOff1: holding both halves closes the instruction popup and lets time run. Otherwise the
	/// popup is shown again and input is blocked. Climbing above a local height of 15 moves to
	/// Land1.
	/// </summary>
	private void TakeOffMethod()
	{
		UpdateInputHold();
		if(leftInputHeld && rightInputHeld)
		{
            if (CGame.popupLayer.IsTutorialOpen())
            {
                CGame.popupLayer.CloseTutorialGUI();
                isInputEnabled = true;
                StopAllCoroutines();
				SetGoalTimeScale(1);
            }
        }
        else if (!CGame.popupLayer.IsTutorialOpen() && !CGame.popupLayer.HasPauseGUI())
        {
            CGame.popupLayer.ShowTutorialGUI( Localization.Localize( "TUTORIAL_title_1" ),  Localization.Localize( "TUTORIAL_desc_1" ), 1, 1);
            isInputEnabled = false;
            StopAllCoroutines();
        }

	    
	    if(CGame.gameManager.helicopter.transform.localPosition.y > 15)
        {
            SetState(eTutorialState.Land1);
            if(!CGame.popupLayer.HasPauseGUI())
            {
				CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_2"),  Localization.Localize("TUTORIAL_desc_2"), 0, 0);
            }
            isInputEnabled = true;
		}
	}
	
	private void Land1Method()
	{
		UpdateInputHold();
	    
	    if(CGame.popupLayer.tutorialGUI == null)
	        CGame.popupLayer.tutorialGUI = Resources.FindObjectsOfTypeAll(typeof(TutorialGUI))[0] as TutorialGUI;
	    
	    
		// Exactly one side held blocks input, so the player must hold both sides or neither to
		// control descent. Landing below height 10 moves to Land2.
		if(leftInputHeld ^ rightInputHeld)
        {
            if(isInputEnabled)
                isInputEnabled = false;
        }
		else
		{
		    if(!isInputEnabled)
		    {
			    // Restores input and ends running time coroutines when the player goes back to
			    // both or neither side held.
			    if(!isInputEnabled)
			    {
				    isInputEnabled = true;
				    StopAllCoroutines();
			    }
		    }
		}
	    
		if(CGame.gameManager.helicopter.transform.localPosition.y < 10)
		{
			SetState(eTutorialState.Land2);
			if(!CGame.popupLayer.HasPauseGUI())
            { 
    			CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_3"),  Localization.Localize("TUTORIAL_desc_3"), 2, 2);
            }
            StopAllCoroutines();
		    isInputEnabled = true;
		}
	}
	
	private void Land2Method()
	{
		UpdateInputHold();
        
        // Wraps every 0.4 real seconds.
        land2timer += Time.unscaledDeltaTime;
	    if(land2timer > 0.4f)
	        land2timer = 0.0f;
            
		if(leftInputHeld && rightInputHeld)
		{
            isInputEnabled = true;
	       
	        // Stops coroutines and restores the time goal only on the first two-finger hold of
	        // this step, tracked by isLand2Tapped.
	        if (!isLand2Tapped)
			{
				StopAllCoroutines();
				SetGoalTimeScale(1);
			}
	        isLand2Tapped = true;
        }
		else 
        {
			isInputEnabled = false;
		}
	    
		if(CGame.gameManager.helicopter.isLanded)
		{
			SetState(eTutorialState.TakeOff2);
			if(!CGame.popupLayer.HasPauseGUI())
            {
				CGame.popupLayer.ShowTutorialGUI( Localization.Localize("TUTORIAL_title_4"),  " ", 1, 1);
            }
            isInputEnabled = true;
            // Clears only the X position lock set in TakeOff1; other constraint bits are kept by
            // the bitwise AND with the inverse.
            CGame.gameManager.helicopter.GetComponent<Rigidbody>().constraints &= ~RigidbodyConstraints.FreezePositionX;

		}
		
	}
	
	/// <summary>
	/// Public hook that ends the checkpoint step. CheckpointMethod sees checkpoint_done on its next
	/// call, closes both GUIs and moves to Radar1.
	/// </summary>
	public void CheckpointDone()
	{
	    checkpoint_done = true;
	    ammo_help_timer = ammo_help_time;
	    wait_touch = 1;
	    CGame.popupLayer.tutorialGUI.Description.text = Localization.Localize( "TUTORIAL_desc_17" );
	    
	    ammo_help_timer = ammo_help_time;
	    ammo_step++;
	}

	private void CheckpointMethod()
	{	
        // ammo_step == -1 only on the first call, which forces step 0 to show at once. After that,
        // each mouse release advances one step.
        bool click = (Input.GetMouseButtonUp(0) || ammo_step == -1);
        if(click == true) 
            ammo_step++;
        
		// Step bodies run only on the frame of the advancing click, so text and highlights are set
		// once. Trace: first call goes -1→0 (weapons border), a release gives 1 (weapon-empty
		// HUD), another gives 2 (checkpoint GUI opens and ammo_step jumps to 3).
		if(ammo_step == 0 && click)
        {
			CGame.popupLayer.tutorialGUI.Description.text = Localization.Localize( "TUTORIAL_desc_14" );
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border_weapons)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border_weapons;
            if(!highLight.activeInHierarchy)
                highLight.SetActive(true);
            isInputEnabled = false;
            FitDescription(CGame.popupLayer.tutorialGUI.border_weapons, TextAnchor.MiddleRight);
        }
        else if(ammo_step == 1 && click)
        {
			CGame.popupLayer.tutorialGUI.Description.text =  Localization.Localize( "TUTORIAL_desc_15" );	
            isInputEnabled = false;
            CGame.gameManager.hud.ShowWeaponEmpty(true);
        }
        else if(ammo_step == 2 && click)
        {
            CGame.popupLayer.tutorialGUI.Description.text = "";
            if(!checkpoint_opened)
            {
                CGame.popupLayer.ShowCheckpointGUI(tutorialSafeZone);
                checkpoint_opened = true;

                ammo_step++;
                if(highLight)
                    highLight.SetActive(false);
            }
        }
        
        // While the checkpoint GUI is up and not finished, a click shows the hand pointer under
        // the checkpoint GUI's AmmoPanel money button. This holds only while CPButton is inactive
        // in the hierarchy. Take-off buttons appear only when the first main weapon has ammo.
        if(!checkpoint_done && ammo_step >= 2)
        {
    	    if(!CPButton.activeInHierarchy)
            {
                if(click)
                    CGame.popupLayer.checkpointGUI.transform.FindChild("lightgray").FindChild("AmmoPanel").FindChild("Money.Button").FindChild("hand").gameObject.SetActive(true);
                foreach(var but in TakeOffButtons)
                    but.SetActive(CGame.gameManager.helicopter.mainWeapons[0].CurrentAmmo > 0);
            }
        }
        
        if(checkpoint_done)
        {
        	CGame.popupLayer.CloseCheckpointGUI(false);
            CGame.popupLayer.CloseTutorialGUI();
            StopAllCoroutines();
            isInputEnabled = false;

            leftInputHeld = rightInputHeld = false;
            SetState(eTutorialState.Radar1);
			FitDescription(null);
        }
	}
	
	/// <summary>
	/// Places the description text: with an object, at its child named TextHolder (which must
	/// exist) with the given alignment; with null, back at the position captured in SetState,
	/// top-centred.
	/// </summary>
	private void FitDescription(GameObject o, TextAnchor align = TextAnchor.MiddleLeft)
	{
		if(!o)
		{
			CGame.popupLayer.tutorialGUI.Description.transform.position = defaultDescPos;
			CGame.popupLayer.tutorialGUI.Description.alignment = TextAnchor.UpperCenter;
			return;
		}
		CGame.popupLayer.tutorialGUI.Description.transform.position = o.transform.FindChild("TextHolder").position;
		CGame.popupLayer.tutorialGUI.Description.alignment = align;
	}
	
	/// <summary>
	/// Walks the left HUD panels one mouse release at a time: capacity, money, time and mission
	/// borders with their texts. The fifth release moves to CheckpointMenu. Input stays blocked
	/// during this step.
	/// </summary>
	private void LeftHUDMethod()
	{
        isInputEnabled = false;

		if(wait_hud_timer > 0)
		{
			wait_hud_timer -= Time.unscaledDeltaTime;
			return;
		}
		
		bool click = Input.GetMouseButtonUp(0);
        
        if(click)
            leftHUD_step++;
        // This branch runs every frame while the step is 0; the calls repeat harmlessly because
        // the highlight switch checks for the same object.
        if(leftHUD_step == 0)
		{
			CGame.popupLayer.tutorialGUI.Description.text =  Localization.Localize( "TUTORIAL_desc_18" );
			
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border_capacity)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border_capacity;

			if(!highLight.activeInHierarchy)
				highLight.SetActive(true);
			FitDescription(CGame.popupLayer.tutorialGUI.border_capacity);
		}
		else if(leftHUD_step == 1)
		{
			CGame.popupLayer.tutorialGUI.Description.text =  Localization.Localize( "TUTORIAL_desc_19" );
			
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border_money)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border_money;

			if(!highLight.activeInHierarchy)
				highLight.SetActive(true);
			FitDescription(CGame.popupLayer.tutorialGUI.border_money);
		}	
		else if(leftHUD_step == 2)
		{
			CGame.popupLayer.tutorialGUI.Description.text =  Localization.Localize( "TUTORIAL_desc_20" );
			
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border_time)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border_time;

			if(!highLight.activeInHierarchy)
				highLight.SetActive(true);
			FitDescription(CGame.popupLayer.tutorialGUI.border_time);
		}	
		else if(leftHUD_step == 3)
		{
			CGame.popupLayer.tutorialGUI.Description.text =  Localization.Localize( "TUTORIAL_desc_21" );
			
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border_mission)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border_mission;

			if(!highLight.activeInHierarchy)
				highLight.SetActive(true);
			FitDescription(CGame.popupLayer.tutorialGUI.border_mission);
		}
		else
        {    
        	SetState(eTutorialState.CheckpointMenu);
            if(!CGame.popupLayer.HasPauseGUI())
            { 
				CGame.popupLayer.ShowTutorialGUI(" ", " ", -1, -1);
            }
            isInputEnabled = true;
        }
	}
	
	private void Radar1Method()
	{
        // Waits until TouchCount has used up the releases counted in touch_down.
        if(touch_down > 0) return;

		bool click = Input.GetMouseButtonUp(0);
        
        if(click == true)
            radar1_step++;
        // Each click advances one panel: radar border, then an enlarged border over the radar's
        // leftarrow child, then a border on the first friendly radar icon. The fourth click opens
        // PickUp.
        if(radar1_step == 0 && click)
		{
			CGame.popupLayer.tutorialGUI.Description.text =  "";
			CGame.popupLayer.tutorialGUI.Title.text =  Localization.Localize( "TUTORIAL_desc_22" );
			CGame.popupLayer.tutorialGUI.Title.alignment = TextAnchor.MiddleCenter;
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border_radar)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border_radar;
			if(!highLight.activeInHierarchy)
				highLight.SetActive(true);
		}
		else if(radar1_step == 1 && click)
		{
			CGame.popupLayer.tutorialGUI.Description.text =  Localization.Localize( "TUTORIAL_desc_23" );
			
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border;
		    highLight.transform.position = CGame.gameManager.hud.radar.transform.FindChild("leftarrow").position;
			highLight.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);

			if(!highLight.activeInHierarchy)
				highLight.SetActive(true);
		}
        else if(radar1_step == 2 && click)
        {
			CGame.popupLayer.tutorialGUI.Description.text =  Localization.Localize( "TUTORIAL_desc_24" );
			
			if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border)
				highLight.SetActive(false);
			highLight = CGame.popupLayer.tutorialGUI.border;
		    highLight.transform.position = CGame.gameManager.hud.radar.GetFirstHighlighted(eRelation.eR_Friendly).transform.position;
		    highLight.transform.localScale = new Vector3(1, 1, 1);
			
            if(!highLight.activeInHierarchy)
				highLight.SetActive(true);
		} 
		else if(click)
        {
			CGame.popupLayer.tutorialGUI.Description.text =  "";
            
            SetState(eTutorialState.PickUp);
            if(!CGame.popupLayer.HasPauseGUI())
            {
                CGame.popupLayer.ShowTutorialGUI( Localization.Localize( "TUTORIAL_title_8" ),  Localization.Localize( "TUTORIAL_desc_8" ), -1, -1);
            }
            
            if(CGame.popupLayer.tutorialGUI == null)
                CGame.popupLayer.tutorialGUI = Resources.FindObjectsOfTypeAll(typeof(TutorialGUI))[0] as TutorialGUI;
            
            StopAllCoroutines();
            isInputEnabled = false;
			
			CGame.popupLayer.tutorialGUI.Title.alignment = TextAnchor.LowerCenter;
		}

		
	}
	
	/// <summary>
	/// TakeOff2: input works only while both sides are held. Passing height 2.5 moves to
	/// RotateLeft.
	/// </summary>
	private void TakeOff2Method()
	{
		UpdateInputHold();
		if(leftInputHeld && rightInputHeld)
        {
            isInputEnabled = true;
        }
		else
        {
            isInputEnabled = false;
        }
	    
	    if(CGame.gameManager.helicopter.transform.localPosition.y > 2.5f)
	    {
	        if(highLight)
		        highLight.SetActive(false);
	        
	        // StartCoroutine runs WaitForSwipe up to its first yield now, before SetState, so its
	        // first loop check still sees TakeOff2's valid direction.
	        StartCoroutine(WaitForSwipe());
		    SetState(eTutorialState.RotateLeft);
            if(!CGame.popupLayer.HasPauseGUI())
            {
				CGame.popupLayer.ShowTutorialGUI( Localization.Localize( "TUTORIAL_title_10" ),  Localization.Localize( "TUTORIAL_desc_10_b" ), -3, 0);
            }
            
	        rotateLeftDone = true;
	    }	
	}

	private void TakeOff3Method()
	{
		UpdateInputHold();
		if(leftInputHeld && rightInputHeld)
        {
            isInputEnabled = true;
        }
		else
        {
            isInputEnabled = false;
        }
	    
	    if(CGame.gameManager.helicopter.transform.localPosition.y > 2.5f)
	    {
	        StartCoroutine(WaitForSwipe());
            if(!CGame.popupLayer.HasPauseGUI())
            {
				CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_10"),  Localization.Localize("TUTORIAL_desc_10_c"), -4, 0);
            }
            SetState(eTutorialState.RotateUp);
            // Activates the target that TurnAroundMethodUp waits for to be killed.
            turnupTutorialObject.gameObject.SetActive(true);
	    }
	}

	/// <summary>
	/// Tilt: only a left-only hold enables input, and coroutines are stopped only when that state
	/// flips.
	/// </summary>
	void TiltMethod()
	{
		UpdateInputHold();
		if(leftInputHeld && !rightInputHeld)
        {
            if(!isInputEnabled)
                StopAllCoroutines();
            isInputEnabled = true;
        }
		else
        {
            if(isInputEnabled)
                StopAllCoroutines();
            isInputEnabled = false;
        }
	    
	    // localEulerAngles are in the 0–360 range, so a tilt between 30 and 200 degrees counts as
	    // tilted. Y is then frozen and the current height is stored in travelAltitude.
	    if(CGame.gameManager.helicopter.transform.localEulerAngles.z > 30 && CGame.gameManager.helicopter.transform.localEulerAngles.z < 200)
	    {
		    CGame.gameManager.helicopter.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionY;
		    SetState(eTutorialState.GoLeft);
            if(!CGame.popupLayer.HasPauseGUI())
            {
				CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_6"),  Localization.Localize("TUTORIAL_desc_6"), 1, 1);
            }

            StopAllCoroutines();
            isInputEnabled = false;
		    
		    travelAltitude = CGame.gameManager.helicopter.transform.position.y;
		}
	}
	
	/// <summary>
	/// GoLeft: holding only the left side lets time run; anything else eases time toward a
	/// standstill. Goals change only when the hold state flips. Flying left past local x -50 moves
	/// to Restore.
	/// </summary>
	void GoLeftMethod()
	{
		UpdateInputHold();
		if(leftInputHeld && !rightInputHeld)
        {
            if(!isInputEnabled)
            {
                StopAllCoroutines();
				SetGoalTimeScale(1);
            }
            isInputEnabled = true;
        }
		else
        {
            if(isInputEnabled)
            {
                StopAllCoroutines();
                SetGoalTimeScale(0);
            }

            isInputEnabled = false;
        }
	    
	    if(CGame.gameManager.helicopter.transform.localPosition.x < -50)
	    {
		    SetState(eTutorialState.Restore);
            if(!CGame.popupLayer.HasPauseGUI())
            { 
				CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_7"),  Localization.Localize("TUTORIAL_desc_7"), 0, 1);
            }
            
            isInputEnabled = false;
            StopAllCoroutines();
	    }
	}
	
	/// <summary>
	/// Restore: holding only the right side lets time run. A roll under 10 or over 260 degrees
	/// counts as level again and moves to RotateRight.
	/// </summary>
	void RestoreMethod()
	{
		UpdateInputHold();
		if(!leftInputHeld && rightInputHeld)
        {
            if(!isInputEnabled)
            {
                StopAllCoroutines();
				SetGoalTimeScale(1);
            }
            isInputEnabled = true;
        }
		else
        {
            if(isInputEnabled)
            {
                StopAllCoroutines();
                SetGoalTimeScale(0);
            }

            isInputEnabled = false;
        }
	    
	    if(CGame.gameManager.helicopter.transform.localEulerAngles.z < 10 || CGame.gameManager.helicopter.transform.localEulerAngles.z > 260)
	    {
            if(!CGame.popupLayer.HasPauseGUI())
            { 
				CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_10"),  Localization.Localize("TUTORIAL_desc_10"), 0, -3);
            }
		    SetState(eTutorialState.RotateRight);
	        // Started after SetState, so WaitForSwipe checks against RotateRight's valid
	        // direction.
	        StartCoroutine(WaitForSwipe());
	    }
	}
	
	/// <summary>
	/// Slows time to 0.001 over 0.65 real seconds, then waits wait*0.001 scaled seconds. At that
	/// scale, the default 2 gives about 2 real seconds. It then re-enables input and lerps time
	/// back to 1 over 3 real seconds.
	/// </summary>
	public IEnumerator WaitBeforWipeInfoMethod(float wait = 2)
	{
		yield return StartCoroutine(LerpTimescale(0.001f, 0.65f));
		yield return new WaitForSeconds(wait*0.001f);
        
		isInputEnabled = true;
		
		var duration = 3.0f;
	    var t = 0.0f;
	    float from = Time.timeScale;
	    float to = 1.0f;
	    
        while (t < duration)
        {
		    Time.timeScale = Mathf.Lerp(from, to, t / duration);
            
            Time.fixedDeltaTime = fixedDeltaTime*Time.timeScale;
            
			yield return 0;
			t += Time.deltaTime * (1 / Time.timeScale);
		}
		UpdateInputHold();
	    
		Time.timeScale = to;
        Time.fixedDeltaTime = fixedDeltaTime*Time.timeScale;
	}
    
	/// <summary>
	/// Enables input and waits until the game manager reports a direction change, until the goal
	/// direction matches the valid one, or until the valid direction is -1; any one ends the wait.
	/// It then refreshes the hold flags.
	/// </summary>
	public IEnumerator WaitForSwipe()
	{
		isInputEnabled = true;
	    while(!CGame.gameManager.GetDirectionChanged() &&
	        CGame.gameManager.GetHeliGoalDirection() != CGame.gameManager.GetValidDirection() && 
	        CGame.gameManager.GetValidDirection() != -1)
	        yield return 0;
		UpdateInputHold();
	}
    
	/// <summary>
	/// Waits 0.002 scaled seconds at the current time scale, then enables input and lerps time to 1
	/// over one real second, keeping the physics step in proportion.
	/// </summary>
	public IEnumerator WaitBeforPickupMethod()
	{
		yield return new WaitForSeconds(0.002f);
        
		isInputEnabled = true;
		
		var duration = 1.0f;
	    var t = 0.0f;
	    float from = Time.timeScale;
	    float to = 1.0f;
	    
        while (t < duration)
        {
		    Time.timeScale = Mathf.Lerp(from, to, t / duration);
            
            Time.fixedDeltaTime = fixedDeltaTime*Time.timeScale;
            
			yield return 0;
			t += Time.deltaTime * (1 / Time.timeScale);
		}
		UpdateInputHold();
	    
		Time.timeScale = to;
        Time.fixedDeltaTime = fixedDeltaTime*Time.timeScale;
	}
    

	/// <summary>
	/// PickUp: after the restore timer runs out, time is set back to normal. Once rescued soldiers
	/// plus those on board reach 4, RotateInfo2 begins and the soldier trigger grows to radius 15.
	/// </summary>
	void PickUpMethod()
	{
		isInputEnabled = true;
		UpdateInputHold();
	    restoreTimer -= Time.unscaledDeltaTime;
	    if(restoreTimer < 0)
			SetGoalTimeScale(1);
	    
	    if(CGame.gameManager.saved + CGame.gameManager.helicopter.NumberOfSoldiersAndCargoCarried() == 4)
	    {
            if(!CGame.popupLayer.HasPauseGUI())
            {
                CGame.popupLayer.ShowTutorialGUI( string.Empty,  Localization.Localize( "TUTORIAL_desc_11_b" ), -1, -1);
            }
            SetState(eTutorialState.RotateInfo2);
            soldierTrigger.radius = 15;
        }

        // Runs after any state change in this call, so the border follows the first friendly radar
        // icon every frame of this step.
        highLight.transform.position = CGame.gameManager.hud.radar.GetFirstHighlighted(eRelation.eR_Friendly).transform.position;
	}
	
	void RescueMethod()
	{
		isInputEnabled = true;
		UpdateInputHold();
	}
	
	void TurnAroundMethodRight()
	{
		isInputEnabled = true;
		UpdateInputHold();
		
		// Latches the direction change, because the game manager's flag may only be true on some
		// frames.
		if(!directionChanged)
			directionChanged = CGame.gameManager.GetDirectionChanged();
		
		if(directionChanged)
		{
			CGame.popupLayer.CloseTutorialGUI();
            if(!CGame.popupLayer.HasPauseGUI())
            {
                CGame.popupLayer.ShowTutorialGUI(string.Empty, Localization.Localize("TUTORIAL_desc_11_c"), -1, -1);
            }
            // The counter is reset to 6 when entering RotateInfo.
            SetState(eTutorialState.RotateInfo);
            counter = 6;
		} 
		
	}
	
	/// <summary>
	/// RotateLeft: once a direction change is reported, time resumes and the popup closes. One
	/// scaled second later (wait_for_turn), GoLeft begins. wait_for_turn is not reset afterwards.
	/// </summary>
	void TurnAroundMethodLeft()
	{
		isInputEnabled = true;
		UpdateInputHold();
		
        counter -= Time.unscaledDeltaTime;
        
	    if(CGame.gameManager.GetDirectionChanged())
	    {
            lookingInDirection = true;
            SetGoalTimeScale(1);
            CGame.popupLayer.CloseTutorialGUI();
        }
	    
        if(lookingInDirection)
        {
            if(wait_for_turn <= 0)
            {
                SetState(eTutorialState.GoLeft);
                counter = 4;
                if(!CGame.popupLayer.HasPauseGUI())
                {
					CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_6"), Localization.Localize("TUTORIAL_desc_6"), 1, 0);
                }
            }
            
            wait_for_turn -= Time.deltaTime;
        }
	}
	
	/// <summary>
	/// Up vector for targetIndicator; Sin and Cos of the same angle make it unit length.
	/// </summary>
	private Vector3 UP = new Vector3();
	/// <summary>
	/// RotateUp: spins the target indicator while waiting for the player's swipe. The swipe-up
	/// image hides and time resumes once a change is seen. After turnupTutorialObject is killed,
	/// RotateDown begins.
	/// </summary>
	void TurnAroundMethodUp()
	{
		UP.x = Mathf.Sin(degrees);
		UP.y = Mathf.Cos(degrees);
		degrees += Time.deltaTime * 2;
		
		targetIndicator.transform.rotation = Quaternion.LookRotation((targetIndicator.transform.position - CGame.gameManager.helicopter.transform.position).normalized, UP.normalized);
		
		isInputEnabled = true;
		UpdateInputHold();
		
		counter -= Time.unscaledDeltaTime;
        
	    if(!upDirectionOK)
        {
            upDirectionOK = CGame.gameManager.GetDirectionChanged();
            if(upDirectionOK)
            {
	            CGame.popupLayer.tutorialGUI.SwipeupImage.SetActive(false);
				SetGoalTimeScale(1);
            }
        }
        if(upDirectionOK && turnupTutorialObject.IsKilled())
        {
            lookingInDirection = true;
            // With the valid direction at -1, the WaitForSwipe started next ends on its first
            // check without yielding. SetState(RotateDown) then sets the new valid direction.
            CGame.gameManager.SetValidDirection(-1);
            lookingInDirection = true;
            StartCoroutine(WaitForSwipe());
            if(!CGame.popupLayer.HasPauseGUI())
            {
				CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_10"), Localization.Localize("TUTORIAL_desc_10_d"), 0, -4);
            }
            SetState(eTutorialState.RotateDown);
            
        }
	}
	
	void TurnAroundMethodDown()
	{
		isInputEnabled = true;
		UpdateInputHold();
		
		
		
		counter -= Time.unscaledDeltaTime;
        
	    if(!downDirectionOK)
            downDirectionOK = CGame.gameManager.GetDirectionChanged();
        // On the latched change, Destroy begins: enemies are highlighted on the radar, the child
        // named enemies is activated, and closest becomes the child with the smallest horizontal
        // distance. Example: helicopter at x=0, enemies at x=-40 and x=25 gives the one at 25.
        if(downDirectionOK)
        {
            lookingInDirection = true;
			SetGoalTimeScale(1);
            CGame.gameManager.SetValidDirection(-1);
		    if(!CGame.popupLayer.HasPauseGUI())
		    {
		        CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_12"), Localization.Localize("TUTORIAL_desc_12"), -1, -1);
		    }
            SetState(eTutorialState.Destroy);
            counter = 4;
            CGame.gameManager.hud.radar.HighlightEnemies();
            CGame.gameManager.hud.radar.radarMode = eRadarMode.eRM_ShowTargets;
            Transform enemies = this.gameObject.transform.FindChild("enemies");
	        enemies.gameObject.SetActive(true);
            // Upper bound for the search; a child 10000 or more units away on x is never chosen.
            float cDistance = 10000;
            for(int i = 0; i < enemies.childCount; i++)
            {
                float distance = System.Math.Abs(enemies.GetChild(i).transform.position.x-CGame.gameManager.helicopter.transform.position.x);
                if(distance < cDistance)
                {
                    cDistance = distance;
                    closest = enemies.GetChild(i).transform;
                }
            }
        }
	}
	
	/// <summary>
	/// RotateInfo: input stays on. Once the helicopter is in tutorialSafeZone, LeftHUD begins. The
	/// border keeps tracking the safe zone's radar icon.
	/// </summary>
	void LookInDirection()
	{
		isInputEnabled = true;
		UpdateInputHold();
		if(lookingInDirection)
		{
            counter -= Time.deltaTime;
            if(CGame.gameManager.GetCurrentSafeZone() == tutorialSafeZone)
            {
                SetState(eTutorialState.LeftHUD);
                CGame.popupLayer.CloseTutorialGUI();
            }
		
		    highLight.transform.position = closest.position;
		}
	}
	
    void LookInDirection2()
    {
        // Blocks input while in the base zone, so the helicopter stays parked while it unloads.
        isInputEnabled = !CGame.gameManager.isInBaseZone;
        UpdateInputHold();
        if(lookingInDirection)
        {
            counter -= Time.deltaTime;
            
            // Zero carried means the soldiers were dropped at the base. Destroy is set up exactly
            // as in TurnAroundMethodDown, and the border is hidden.
            if(CGame.gameManager.helicopter.NumberOfSoldiersAndCargoCarried() == 0)
            {
                isInputEnabled = true;
                if(!CGame.popupLayer.HasPauseGUI())
                {
                    CGame.popupLayer.ShowTutorialGUI(Localization.Localize("TUTORIAL_title_12"), Localization.Localize("TUTORIAL_desc_12"), -1, -1);
                }
                SetState(eTutorialState.Destroy);
                counter = 4;
                CGame.gameManager.hud.radar.HighlightEnemies();
                CGame.gameManager.hud.radar.radarMode = eRadarMode.eRM_ShowTargets;
                Transform enemies = this.gameObject.transform.FindChild("enemies");
	            enemies.gameObject.SetActive(true);
                float cDistance = 10000;
                for(int i = 0; i < enemies.childCount; i++)
                {
                    float distance = System.Math.Abs(enemies.GetChild(i).transform.position.x-CGame.gameManager.helicopter.transform.position.x);
                    if(distance < cDistance)
                    {
                        cDistance = distance;
                        closest = enemies.GetChild(i).transform;
                    }
                }
                if(highLight)
                    highLight.SetActive(false);
                }
		
		    highLight.transform.position = closest.position;
		}
    }

	/// <summary>
	/// Introduces up to two enemies. When closest is within 30 units on x and has a radar icon, it
	/// shows a text, lights the border on that icon and slows time. After a one-second delay, two
	/// clicks move on to the first wanted enemy and let time run again.
	/// </summary>
	void ShowEnemy()
	{
	    rad = CGame.gameManager.radar.GetRadarObject(closest);
	    if(show_step > 1)
	        return;
	    // Example: enemy at x=20, helicopter at x=0 gives distance 20, under 30, so it is shown.
	    // Leaving that range clears show.
	    if(closest && System.Math.Abs(closest.position.x-CGame.gameManager.helicopter.transform.position.x) < 30)
	    {
		    if(rad)
		    {
		        if(!show)
		        {
                    CGame.popupLayer.tutorialGUI.Description.text = show_step == 0 ? Localization.Localize("TUTORIAL_desc_12_b") : Localization.Localize("TUTORIAL_desc_12_c");
		            
                    wait_touch = 1;
                    CGame.popupLayer.tutorialGUI.Title.gameObject.SetActive(false);
		            
		            if(highLight != null && highLight != CGame.popupLayer.tutorialGUI.border)
			            highLight.SetActive(false);
		            highLight = CGame.popupLayer.tutorialGUI.border;
                    highLight.transform.localScale = new Vector3(1, 1, 1);
		            if(!highLight.activeInHierarchy)
			            highLight.SetActive(true);
                }
		        
		        // Starts the one-second click delay only on the frame the enemy first appears.
		        if(!show)
		            wait_for_touch_time = 1;
			    show = true;
		    }
		}
		else
			show = false;
        bool click = Input.GetMouseButtonUp(0);
        if(wait_for_touch_time > 0)
            click = false;
		wait_for_touch_time -= Time.unscaledDeltaTime;
        
        // Time slow
		if(show  && click)
		{
            // wait_touch is 1 when an enemy is shown, so the first accepted click only counts it
            // down and the second advances.
            if(wait_touch == 0)
            {
				closest = CGame.gameManager.radar.GetFirstGameObjectByRelation(eRelation.eR_WantedEnemy).transform;
			    show = false;
                show_step++;
                wait_for_touch_time = 1;
                
				SetGoalTimeScale(1);
                if(highLight)
                    highLight.SetActive(false);
			}
			else
                wait_touch--;
		} else if (show)
			SetGoalTimeScale(0);
		highLight.transform.position = CGame.gameManager.hud.radar.GetRadarObject(closest).transform.position;
	}
	
	/// <summary>
	/// Destroy: runs the enemy introduction every frame. Once at least three enemies are destroyed,
	/// the mission returns to soldier mode and EndMission begins with the description hidden.
	/// </summary>
	void DestroyEnemies()
	{
	    counter -= Time.deltaTime;
	    
	    ShowEnemy();
	    
		isInputEnabled = true;
		UpdateInputHold();
	    if(CGame.gameManager.destroyedEnemies >= 3)
        {
            CGame.gameManager.mission.Mode = Mission.eMissionMode.Soldier; // Back to normal
            if(!CGame.popupLayer.HasPauseGUI())
            {
                CGame.popupLayer.ShowTutorialGUI(string.Empty, string.Empty, -1, -1);
            }
            SetState(eTutorialState.EndMission);
            CGame.popupLayer.tutorialGUI.Description.gameObject.SetActive(false);
        }
	}
	
	void CompleteTutorial()
	{
		isInputEnabled = true;
		UpdateInputHold();
		// Writes the TUTORIAL_PLAYED flag once, guarded by saved, when all four soldiers are saved
		// and three enemies are destroyed.
		if(CGame.gameManager.saved == 4 && CGame.gameManager.destroyedEnemies >= 3)
        {
            if(!saved)
                PlayerPrefs.SetInt("TUTORIAL_PLAYED", 1);
	        saved = true;
        }
		
	}
	
	private eDirection WhereAreSoldiers()
	{
		return eDirection.Under;
	}
	

	/// <summary>
	/// Runs after UpdateMethod in Update, so a state handler sees a release before it is counted
	/// here. touch_timer starts at 0, so releases count at once, and touch_down never drops below
	/// 0.
	/// </summary>
	void TouchCount()
	{
		touch_timer -= Time.deltaTime;
        if(touch_timer < 0)
            touch_down -= Input.GetMouseButtonUp(0) ? 1 : 0;
        
       if(touch_down < 0)
           touch_down = 0;
	}
	
}
