/*
 * Runs one helicopter mission. Init loads the mission for the active scene, spawns the helicopter,
 * its rope and its weapons, gathers the soldiers, cargo or enemies that count toward the goal, and
 * places dogtags. Update turns touch, keyboard or controller input into the xF/yF inputs and a
 * goal facing. FixedUpdate turns those into Rigidbody forces and a yaw spring, and LateUpdate
 * tests the win and loss rules of the mission mode. ChangeState switches into play, failure or
 * success; the last two update saved progress and open a popup after a second. Save, Reset and
 * LoadCheckpoint restore counters and the helicopter at checkPoint, while InitVoices/InitMusic and
 * DestroyVoices/DestroyMusic own the FMOD events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using FMOD.Studio;
using FMODUnity;
using Supersonic;

/// <summary>
/// Checkpoint support comes through the SaveableObject base. The Save and Reset overrides near the
/// end call the base version first, then snapshot or restore this class's own counters.
/// </summary>
public class GameManager : SaveableObject
{
	/// <summary>
	/// Selects how keyboard input and MoveHeli act. With Tap, keyboard input exists only on the
	/// frame a key goes down and MoveHeli applies impulses. With Hold, input lasts while keys are
	/// held and MoveHeli applies continuous forces. Controller input makes the same calls in both
	/// modes.
	/// </summary>
	[System.Serializable]
	public enum cMode { Tap, Hold };

	/// <summary>
	/// Cause of a failed mission. ChangeState copies it into the failed Result and the analytics
	/// event, so it has to be set before State turns failed. In this class, LateUpdate sets the
	/// friendly-buildings and friendly-convoy causes right before calling
	/// ChangeState(eState.failed).
	/// </summary>
	public enum eDeathType
	{
		none = 0,
		crash = 1,
		shotDown = 2,
		hostages = 3,
		collideWithTank = 4,
		collideWithJeep = 5,
		tree = 6,
		water = 7,
		convoyleft = 8,
		FriendlyConvoyDestroyed = 9,
		FriendlyBuildingsDestroyed = 10
	};

	/// <summary>
	/// Input, physics and mission checks run only while this is inprogress, and FixedUpdate also
	/// runs a hover routine while it is failed. Assign it through ChangeState, because a direct
	/// write skips the HUD, convoy and result side effects.
	/// </summary>
	[HideInInspector]
	public eState State = eState.waitToStart;
	public cMode control;
    public Mission mission;
    [System.NonSerialized]
    public Helicopter helicopter;
    /// <summary>
    /// Rope prefabs are picked by index. ChangeHelicopter uses index 1 for Sokol, Hind and Apache
    /// and index 0 for other types, and CreateRopeCollector uses index 3, so fast-rope missions
    /// need at least four entries.
    /// </summary>
    public List<GameObject> ropePrefabs;
    [System.NonSerialized]
    public GameObject rope;

    /// <summary>
    /// Update clamps the wind speed to plus or minus this value. At 1000, a flag animation runs at
    /// speed 2 and the storm effect is shifted by one unit.
    /// </summary>
    public float maxWindSpeed = 1000;
    /// <summary>
    /// These bound the random delay before each later wind flip. Init schedules the first flip 3 to
    /// 5 seconds after start, whatever these values are.
    /// </summary>
    public float minWindChangeTime = 3f;
    public float maxWindChangeTime = 5f;
    /// <summary>
    /// Scales how fast windSpeed follows windAcceleration. Each frame adds acceleration × deltaTime
    /// × this value, so an acceleration of 150 at 0.02 s per frame with a value of 3 adds 9 per
    /// frame.
    /// </summary>
    public float WindTurnSpeed = 3f;

    [Space(8)]
    public List<Transform> dogtagPlaces = new List<Transform>();
    /// <summary>
    /// Indexes of the spots still open on this level. Init filters out the found ones, trims the
    /// rest at random and spawns a dogtag on each one left.
    /// </summary>
    private List<int> currentDogtagPlaces = new List<int>();
    /// <summary>
    /// Holds each live projectile registered through AddAmmo. CheckMusic treats a non-empty list as
    /// combat and raises the music's Attack parameter.
    /// </summary>
    [System.NonSerialized]
    public List<Ammo> ammos = new List<Ammo>();
    /// <summary>
    /// Subsets of ammos holding only enemy shots and enemy rockets. AddAmmo and RemoveAmmo keep
    /// them in step with ammos.
    /// </summary>
    public List<Ammo> enemyAmmos = new List<Ammo>();
    public List<Ammo> enemyRocketAmmos = new List<Ammo>();

    /// <summary>
    /// Height plus 5, recomputed in FixedUpdate and used as the divisor of yForce.
    /// </summary>
    public float elevation;
    public float altitude;
    /// <summary>
    /// Lift multiplier for player input, set in FixedUpdate as (15 / elevation)² clamped to 0..1.
    /// At height 0 the ratio is 3, squared 9, clamped to 1. At height 25 it is 0.5, giving 0.25.
    /// Input lift therefore fades above height 10, where the ratio reaches 1.
    /// </summary>
    public float yForce;

    /// <summary>
    /// Number of soldiers or cargo currently carried. LateUpdate refreshes it from the helicopter
    /// every tenth frame, and Save/Reset carry it over a checkpoint.
    /// </summary>
    public int onHeli;
    /// <summary>
    /// Delivered soldiers or cargo. In Escort, Init starts it at the total of friendly convoy
    /// members, and each friendly jeep loss subtracts one.
    /// </summary>
    public int saved;
    /// <summary>
    /// Enemies counted toward the goal. SearchAndDestroy, PrecisionStrike and Escort complete once
    /// it equals enemies.Length, while AttackSupply recomputes it from convoy kills.
    /// </summary>
    public int destroyed;
    /// <summary>
    /// Current hit points. Update and AddHealth hold it in 0..maxHealth, and ChangeHelicopter and
    /// LoadCheckpoint reset it to full.
    /// </summary>
    public float health;
    [Header("environment")]
    public ThunderManager thunder;
    [SerializeField]
    private float windSpeed;
    [SerializeField]
    private float windAcceleration;
    public GameObject[] flag;
    public Transform[] flagPos;
    private ParticleSystem rain;
    /// <summary>
    /// Checkpoint reloads in this mission. LoadCheckpoint increments it, and success grants the
    /// third star and reward bit 4 only while it is still 0.
    /// </summary>
    public int continues;

    /// <summary>
    /// Cached helicopter transform, Rigidbody and playable child transform. ChangeHelicopter
    /// refreshes them whenever it builds a new helicopter, and FixedUpdate rotates rT about Y to
    /// show the facing.
    /// </summary>
    private Transform hT;
    private Rigidbody hR;
    private Transform rT;

    private Vector3 hV;

    /// <summary>
    /// Mission clock. It grows only during play with no wait popup or checkpoint panel open, and it
    /// feeds the success time, the time star and the leaderboard score.
    /// </summary>
    private float elapsedTime;
    GameObject[] soldiers;
    EnemyController[] enemies;

    /// <summary>
    /// Input source chosen in Init. Android and iOS use 0 for touch, or 2 when a controller is
    /// connected; any other platform uses 1 for keyboard.
    /// </summary>
    private int deviceID = 0;
    /// <summary>
    /// Copies of the helicopter's tuning values, taken in ChangeHelicopter so the physics step
    /// reads them locally.
    /// </summary>
    private float liftForce;
    private float torqueForce;
    private float proTorqueForce;
    private float maxRot;
    private float maxDeTorque;
    /// <summary>
    /// Input written by Update and read by FixedUpdate and landed. xF is -1, 0 or 1, and the force
    /// along x is -xF × liftForce, so 1 moves the helicopter toward -x. yF is 0, yForce for one
    /// input, or 1.5 × yForce when both sides are pressed.
    /// </summary>
    private float xF;
    private float yF;

    /// <summary>
    /// changeWind is set once Time.time passes windTime, which holds the time of the next wind
    /// flip.
    /// </summary>
    private bool changeWind;
    private float windTime;
    public float maxHealth;
    /// <summary>
    /// HUD prefab. InitHUD instantiates it into hud and caches its Canvas in hudCanvas, which
    /// ShowHud toggles, so ShowHud cannot run before InitHUD.
    /// </summary>
    public HUD p_HUD;
    [System.NonSerialized]
    public HUD hud;
    private Canvas hudCanvas;

    /// <summary>
    /// FMOD event and parameter handles. The events come from SoundManager and each use checks them
    /// for null. The music event's Attack parameter moves between 1 for calm and 6 for combat, and
    /// lastIngameMusicState mirrors which one is set.
    /// </summary>
    FMOD.Studio.EventInstance audio_music;
    FMOD.Studio.ParameterInstance audio_music_param;
    FMOD.Studio.EventInstance audio_ambient;
    FMOD.Studio.ParameterInstance audio_ambient_thunder;
    FMOD.Studio.ParameterInstance audio_ambient_flames;
    
    FMOD.Studio.EventInstance audio_warfare;
    FMOD.Studio.ParameterInstance audio_warfare_distance;
    FMOD.Studio.ParameterInstance audio_warfare_intensity;

    FMOD.Studio.EventInstance audio_military_radio_bg;
    FMOD.Studio.ParameterInstance audio_military_radio_bg_intensity;

    /// <summary>
    /// Enables the input forces in FixedUpdate and MoveHeli, and the failed-state hover. Init,
    /// ContinueGame and LoadCheckpoint set it true.
    /// </summary>
    public bool isHeliAlive = false;
    /// <summary>
    /// Written by InSafeZone together with currentSafeZone.
    /// </summary>
    public bool isInSafeZone = false;
    [System.NonSerialized]
    public eDeathType deathType = eDeathType.none;
    /// <summary>
    /// When true, ContinueGame and LoadCheckpoint keep the HUD hidden on resume. It is static, so
    /// the setting outlives this instance.
    /// </summary>
    [System.NonSerialized]
    public static bool disableHUD = false;
    public bool isInTunnel = false;
    /// <summary>
    /// Counts as landed when there is no horizontal input, yF is at most 1 and speed is under 0.1.
    /// Near the ground yForce is 1, so a two-input climb gives yF 1.5 and reads as not landed even
    /// before the helicopter moves.
    /// </summary>
    public bool landed
    {
        get
        {
            return yF <= 1f && xF == 0f && hR.velocity.magnitude < 0.1f;
        }
    }
    /// <summary>
    /// True only when landed inside a SafeZone tagged BaseZone. Every success transition in
    /// LateUpdate requires it, so meeting the objective alone does not end the mission there.
    /// </summary>
    public bool isInBaseZone
    {
        get
        {
            return currentSafeZone && currentSafeZone.tag == "BaseZone" && landed;
        }
    }

    /// <summary>
    /// Seconds since the last alarm. Init starts it at 100 so the first PlayAlarmSound plays at
    /// once; later calls play only after 10 more seconds.
    /// </summary>
    float alarmTime;
    public enum eState { waitToStart, inprogress, failed, success };

    /// <summary>
    /// musicCheckTime counts seconds since the last music-state switch. lastIngameMusicState is 1
    /// or 6 and mirrors the Attack parameter.
    /// </summary>
    float musicCheckTime = 0f;
    int lastIngameMusicState;

    /// <summary>
    /// When set, AddHealth returns before changing health, which blocks healing as well as damage
    /// passed through it.
    /// </summary>
    [System.NonSerialized]
    public static bool infiniteLives = false;

    /// <summary>
    /// Coins picked up during this mission. Success adds them to the completion reward, and
    /// Save/Reset restore them at a checkpoint.
    /// </summary>
    int collectedCoins;
    public int CollectedCoins
    {
        get { return collectedCoins; }
        set { collectedCoins = value; }
    }

    /// <summary>
    /// Target defended in CloseAirSupport. Its health is the HUD counter, and LateUpdate fails the
    /// mission when it reaches 0.
    /// </summary>
    public TargetOjectContainer toBeDefended;

    /// <summary>
    /// Index of the enemy convoy currently active. Convoys are activated one after another, so
    /// earlier indexes are finished; Save/Reset keep it across a checkpoint.
    /// </summary>
    int next_EnemyConvoy = 0;
    /// <summary>
    /// Enemy convoys. Init deactivates them, and ChangeState and LateUpdate switch them on in
    /// order.
    /// </summary>
    public ConvoyManager[] enemiConvoys;
    /// <summary>
    /// Convoys that must survive in Escort or be destroyed in AttackSupply. Their member total
    /// becomes the HUD goal.
    /// </summary>
    public ConvoyManager[] targetConvoys;
    public Transform cargoStartPoint;
    /// <summary>
    /// Build-mode cargo. Build succeeds once this list is empty and the helicopter is landed at
    /// base. Reset rebuilds it from the checkpoint copy with only the first entry active.
    /// </summary>
    public List<GameObject> cargos;
    /// <summary>
    /// Parent object of each Build cargo, collected in Init.
    /// </summary>
    private List<GameObject> buildingSites = new List<GameObject>();
    /// <summary>
    /// Every SafeZone present when Init runs. UpdateRadarMode highlights the BaseZone ones, and
    /// GetCheckpointPosition searches them.
    /// </summary>
    SafeZone[] safeZones;
    public Radar radar;

    /// <summary>
    /// allcheckp counts Checkpoint-tagged zones flagged isCheckpoint. touchedcheckp starts at 0,
    /// and AllCheckpointAchi compares the two.
    /// </summary>
    public int allcheckp;
    public int touchedcheckp;
    /// <summary>
    /// Zone the helicopter is in, set by InSafeZone. isInBaseZone reads its tag.
    /// </summary>
    SafeZone currentSafeZone;

    /// <summary>
    /// The four weapon-list properties forward to the helicopter. They throw while helicopter is
    /// null, and a setter replaces the helicopter's own list.
    /// </summary>
    public List<HeliWeapon> mainWeapons
    {
        get
        {
            return helicopter.mainWeapons;
        }
        set
        {
            helicopter.mainWeapons = value;
        }
    }
    public List<HeliWeapon> wingInnerWeapons
    {
        get
        {
            return helicopter.wingInnerWeapons;
        }

        set
        {
            helicopter.wingInnerWeapons = value;
        }
    }
    public List<HeliWeapon> wingMiddleWeapons
    {
        get
        {
            return helicopter.wingMiddleWeapons;
        }

        set
        {
            helicopter.wingMiddleWeapons = value;
        }
    }
    public List<HeliWeapon> wingOuterWeapons
    {
        get
        {
            return helicopter.wingOuterWeapons;
        }

        set
        {
            helicopter.wingOuterWeapons = value;
        }
    }

    /// <summary>
    /// Both lifecycle hooks only forward to the base class. No mission setup happens until Init is
    /// called.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Sets up the mission and must run before play. It builds the HUD, which ShowHud, ChangeState
    /// and Update rely on, and fills soldiers or enemies, which the completion checks read.
    /// ChangeHelicopter runs before InitHUD, so the HUD capacity is set later in this method.
    /// </summary>
    public void Init()
    {
        User.gamestartend = true;

        // Only objects tagged Checkpoint whose SafeZone has isCheckpoint set are counted. Each
        // such object needs a SafeZone component; otherwise GetComponent yields null and the
        // property read throws.
        allcheckp = 0;
        GameObject[] checkpget = GameObject.FindGameObjectsWithTag("Checkpoint");
        foreach (GameObject i in checkpget)
        {
            if (i.GetComponent<SafeZone>().isCheckpoint == true)
            {
                allcheckp++;
            }
        }
        safeZones = FindObjectsOfType<SafeZone>();
        touchedcheckp = 0;

        // Resets the per-mission timers so the first alarm plays at once and the music starts
        // calm.
        alarmTime = 100f;
        musicCheckTime = 0f;
        lastIngameMusicState = 1;
        // The mission comes from the active scene's build index, so the scene order in the build
        // decides which mission data loads.
        mission = GameSettings.GetMission(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        
        // Audio starts before the helicopter is built, so the helicopter part of InitVoices is
        // skipped here unless a helicopter already exists.
        InitVoices();
        InitMusic();
        // ChangeState has no case for waitToStart, so this only sets State and does not touch the
        // HUD, which does not exist yet.
        ChangeState(eState.waitToStart);

        // Mobile builds use touch unless a controller is connected; every other platform is
        // treated as keyboard.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (ControlManager.IsControllerConnected)
            {
                deviceID = 2;
            }
            else
            {
                deviceID = 0;
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (ControlManager.IsControllerConnected)
            {
                deviceID = 2;
            }
            else
            {
                deviceID = 0;
            }
        }
        else
        {
            deviceID = 1;
        }

        float w = Screen.width;
        float h = Screen.height;
        float r = w / h;
        // Multi-touch is needed because the two-finger climb reads two touches.
        Input.multiTouchEnabled = true;

        // Outside the tutorial, the helicopter is the last unlocked one whose purpose matches the
        // mission (attack or cargo), and it becomes the user's active type. The tutorial flies the
        // Hind.
        if (!CGame.Instance.IsTutorial)
        {
            HelicopterInfo helicopterInfo = GameSettings.SelectLastUnlockedHeliOfType(mission.IsAttackMission() ? HelicopterInfo.ePurpose.Attack : HelicopterInfo.ePurpose.Cargo);
            User.ActHelicopterType = helicopterInfo.Type;
            ChangeHelicopter(helicopterInfo.Type);
        }
        else
        {
            ChangeHelicopter(HelicopterInfo.eType.Hind);
        }
        
        // The first matching branch wins. Build is handled before the later branches that also
        // name it. Escort takes the SearchAndDestroy branch, so it gets the expanded enemy list
        // and leaves toBeDefended unset.
        if (mission.Mode == Mission.eMissionMode.Convoj)
        {
            soldiers = GameObject.FindGameObjectsWithTag("Soldier");
        }
        else if (mission.Mode == Mission.eMissionMode.Soldier || mission.Mode == Mission.eMissionMode.Deploy || mission.Mode == Mission.eMissionMode.DeployFastRope)
        {
            soldiers = GameObject.FindGameObjectsWithTag("Soldier");
        }
        else if (mission.Mode == Mission.eMissionMode.Build)
        {
            // Build fills soldiers with the cargo objects, so the HUD goal equals the cargo count.
            // Enemy convoys stay hidden until ChangeState(inprogress) activates the first one.
            soldiers = new GameObject[cargos.Count];
            for (int i = 0; i < cargos.Count; i++)
            {
                soldiers[i] = cargos[i];
                buildingSites.Add(cargos[i].transform.parent.gameObject);
            }
            for (int i = 0; i < enemiConvoys.Length; i++)
            {
                enemiConvoys[i].gameObject.SetActive(false);
            }
        }
        else if (mission.Mode == Mission.eMissionMode.Cargo)
        {
            soldiers = GameObject.FindGameObjectsWithTag("Cargo");
        }
        else if (mission.Mode == Mission.eMissionMode.SearchAndDestroy || mission.Mode == Mission.eMissionMode.Escort || mission.Mode == Mission.eMissionMode.Build)
        {
            // Builds the list that the destroyed counter is compared with. Each EnemyConvoyManager
            // contributes its members once per respawn, then every EnemyController found in the
            // scene is added. A convoy with 3 members and respawnCount 2 adds 6 entries. The
            // convoys are then deactivated until play starts.
            enemies = GameObject.FindObjectsOfType<EnemyController>();
            List<GameObject> enemyList = new List<GameObject>();
            for (int i = 0; i < enemiConvoys.Length; i++)
            {
                EnemyConvoyManager enemyConvoy = enemiConvoys[i] as EnemyConvoyManager;
                if (enemyConvoy)
                {
                    for (int j = 0; j < enemyConvoy.respawnCount; j++)
                    {
                        for (int k = 0; k < enemyConvoy.members.Length; k++)
                        {
                            enemyList.Add(enemyConvoy.members[k]);
                        }
                    }
                }
                enemiConvoys[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < enemies.Length; i++)
            {
                enemyList.Add(enemies[i].gameObject);
            }
            enemies = new EnemyController[enemyList.Count];
            for (int i = 0; i < enemies.Length; i++)
            {
                // Each entry must carry an EnemyController; otherwise the slot holds null.
                enemies[i] = enemyList[i].GetComponent<EnemyController>();
            }
            enemyList.Clear();
        }
        else if (mission.Mode == Mission.eMissionMode.PrecisionStrike)
        {
            // PrecisionStrike counts only enemies flagged mustBeDestroyed. With none, enemies
            // becomes null, the HUD goal is 0 and the destroyed-count completion test cannot pass.
            enemies = GameObject.FindObjectsOfType<EnemyController>();
            List<EnemyController> enemyList = new List<EnemyController>();
            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i].mustBeDestroyed)
                {
                    enemyList.Add(enemies[i]);
                }
            }
            if (enemyList.Count > 0)
            {
                enemies = new EnemyController[enemyList.Count];
                for (int i = 0; i < enemyList.Count; i++)
                {
                    enemies[i] = enemyList[i];
                }
            }
            else
            {
                enemies = null;
            }
            for (int i = 0; i < enemiConvoys.Length; i++)
            {
                enemiConvoys[i].gameObject.SetActive(false);
            }
            enemyList.Clear();
        }
        else if (mission.Mode == Mission.eMissionMode.CloseAirSupport || mission.Mode == Mission.eMissionMode.Escort || mission.Mode == Mission.eMissionMode.AttackSupply)
        {
            // CloseAirSupport and AttackSupply record the enemies and the defended target, and
            // hide the enemy convoys until play starts.
            enemies = GameObject.FindObjectsOfType<EnemyController>();
            toBeDefended = FindObjectOfType<TargetOjectContainer>();
            for (int i = 0; i < enemiConvoys.Length; i++)
            {
                enemiConvoys[i].gameObject.SetActive(false);
            }
        }

        // The HUD is created here and kept hidden. In this class, ContinueGame and LoadCheckpoint
        // show it again.
        InitHUD();
        ShowHud(false);

        radar = hud.gameObject.GetComponentInChildren<Radar>();

        // Sets the HUD goal per mode. Transport modes count soldiers or cargo, and strike modes
        // count targets. CloseAirSupport shows the defended target's health, and the convoy modes
        // count convoy members.
        switch (mission.Mode)
        {
            case Mission.eMissionMode.Soldier:
            case Mission.eMissionMode.Cargo:
            case Mission.eMissionMode.Convoj:
            case Mission.eMissionMode.Deploy:
            case Mission.eMissionMode.Build:
            case Mission.eMissionMode.DeployFastRope:
                hud.SetSavedMax(soldiers == null ? 0 : soldiers.Length);
                break;
            case Mission.eMissionMode.SearchAndDestroy:
                hud.SetSavedMax(enemies == null ? 0 : enemies.Length);
                break;
            case Mission.eMissionMode.PrecisionStrike:
                int count = 0;
                for (int i = 0; enemies != null && i < enemies.Length; i++)
                {
                    if (enemies[i].mustBeDestroyed)
                    {
                        count++;
                    }
                }
                hud.SetSavedMax(count);
                break;
            case Mission.eMissionMode.CloseAirSupport:
                // This health value is provisional; ChangeState(inprogress) replaces the maximum
                // with the target's full health.
                hud.SetSavedMax((int)toBeDefended.GetHealth());
                break;
            case Mission.eMissionMode.Escort:
            case Mission.eMissionMode.AttackSupply:
                // Convoy members are summed and the convoys hidden until ChangeState(inprogress)
                // shows them; AttackSupply also marks them as wanted enemies. Escort starts saved
                // at the full member count, so with 2 convoys of 3 the HUD opens at 6 of 6.
                int convoyCount = 0;
                for (int i = 0; i < targetConvoys.Length; i++)
                {
                    convoyCount += targetConvoys[i].members.Length;
                    targetConvoys[i].gameObject.SetActive(false);
                    if (mission.Mode == Mission.eMissionMode.AttackSupply)
                    {
                        targetConvoys[i].SetRelation(eRelation.eR_WantedEnemy);
                    }
                }
                hud.SetSavedMax(enemies == null ? 0 : convoyCount);
                if (mission.Mode == Mission.eMissionMode.Escort)
                {
                    saved = convoyCount;
                    hud.SetSavedAct(saved);
                }
                break;
        }
        // Carrying capacity shown on the HUD: 4 for fast-rope, 1 for Build and Cargo, otherwise
        // the helicopter's slot count.
        hud.SetHeliMax(mission.Mode == Mission.eMissionMode.DeployFastRope ? 4 : mission.Mode == Mission.eMissionMode.Build || mission.Mode == Mission.eMissionMode.Cargo ? 1 : helicopter.Info.Slots);

        isHeliAlive = true;
        hud.SetHeliAct(0);

        xF = 0f;
        yF = 0f;

        // The storm effect rides on the main camera, 2 units up and 5 ahead, and the first wind
        // flip comes 3 to 5 seconds later.
        if (thunder)
        {
            thunder.transform.parent = CGame.mainCamera.transform;
            thunder.transform.localPosition = new Vector3(0, 2, 5);
            windTime = Time.time + Random.Range(3f, 5f);
        }

        if (User.IsJustLevelUp)
        {
        } 

        // Collects the spot indexes already found on this level from the first dogtagData entry
        // for it.
        List<int> actLevelNodbogtagPlaces = new List<int>();
        foreach (DogtagData data in User.dogtagData)
        {
            if (data.level == mission.Level)
            {
                foreach (int i in data.places)
                    actLevelNodbogtagPlaces.Add(i);
                break;
            }
        }

        // Open spots are the indexes of dogtagPlaces that are not in the found list.
        for (int i = 0; i < dogtagPlaces.Count; i++)
        {
            bool found = false;
            for (int j = 0; j < actLevelNodbogtagPlaces.Count; j++)
            {
                if (actLevelNodbogtagPlaces[j] == i)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                currentDogtagPlaces.Add(i);
        }

        // Trimming aims at five dogtags per level, counting found ones. The loop runs from 5 -
        // found up to the open count, removing one random open spot per pass. With 10 spots and 2
        // found, 8 are open; passes 3..7 remove 5, leaving 3 to spawn. With 6 found and 4 open,
        // passes -1..3 empty the list and the last pass finds nothing to remove.
        int max;
        int min;
        // When the stored preference equals the compared value, found spots are ignored and min
        // equals max. The loop then removes nothing and a dogtag spawns on every spot.
        if(PlayerPrefs.GetInt("S_A_D", 0) == 548)
        {
            actLevelNodbogtagPlaces = new List<int>();
            min = dogtagPlaces.Count;
            max = dogtagPlaces.Count;
            currentDogtagPlaces = new List<int>();
            for (int i = 0; i < dogtagPlaces.Count; i++)
                currentDogtagPlaces.Add(i);
        }
        else
        {
            min = 5;
            max = currentDogtagPlaces.Count;
        }

        for (int i = min - actLevelNodbogtagPlaces.Count; i < max; i++)
        {
            // Random.Range with int arguments excludes the upper bound and returns 0 for an empty
            // list, which the count check then skips.
            int rnd = Random.Range(0, currentDogtagPlaces.Count);
            if (currentDogtagPlaces.Count > rnd)
                currentDogtagPlaces.RemoveAt(rnd);
        }

        for (int i = 0; i < currentDogtagPlaces.Count; i++)
        {
            // Each dogtag is parented to its spot at zero offset and records its spot index and
            // the mission level.
            Dogtag d = Instantiate(Storage.Instance.p_dogtag);
            d.transform.parent = dogtagPlaces[currentDogtagPlaces[i]].transform;
            d.transform.localPosition = new Vector3(0, 0, 0);
            d.placeIndex = currentDogtagPlaces[i];
            d.levelIndex = mission.Level;
        }

        radar = hud.gameObject.GetComponentInChildren<Radar>();

        // Levels below 2 are stored as 2.
        User.LastLevelPlayed = mission.Level < 2 ? 2 : mission.Level;
    }

    /// <summary>
    /// Instantiates the HUD under this object without keeping its world position, and caches its
    /// Canvas for ShowHud before calling the HUD's own Init.
    /// </summary>
    void InitHUD()
    {
        hud = Instantiate<HUD>(p_HUD);
        hud.transform.SetParent(transform, false);
        hudCanvas = hud.GetComponent<Canvas>();
        hud.Init();
    }

    /// <summary>
    /// Hides or shows the HUD by toggling its Canvas component only, so the HUD's scripts keep
    /// running while it is hidden.
    /// </summary>
    public void ShowHud(bool show)
    {
        hudCanvas.enabled = show;
    }

    public SafeZone GetCurrentSafeZone()
    {
        return currentSafeZone;
    }

    /// <summary>
    /// Facing is kept in quarter turns. X is the current value and goalX the target, and
    /// FixedUpdate sets the model's yaw to (X - 2) × -90 degrees: 2 is 0°, 3 is -90°, 1 is 90° and
    /// 0 is 180°. A validDirection of -1 allows any facing. Otherwise Update reverts any change of
    /// goalX to a different value.
    /// </summary>
    float goalX = 2;
    float validDirection = -1;
    float X = 2;

    public float GetHeliGoalDirection()
    {
        return goalX;
    }

    /// <summary>
    /// True only for the Update in which goalX changed.
    /// </summary>
    bool directionChanged = false;
    public bool GetDirectionChanged()
    {
        return directionChanged;
    }

    public void SetValidDirection(float value)
    {
        validDirection = value;
    }

    public float GetValidDirection()
    {
        return validDirection;
    }

    /// <summary>
    /// Input and timers run only during play with no popup open. The audio positioning after that
    /// block runs in every state once unableControl has run out.
    /// </summary>
    void Update()
    {
        // unableControl counts down only during play, and while it is positive the whole Update
        // returns early. LoadCheckpoint sets it to 5, so the first five frames after a reload
        // ignore input and skip the audio updates.
        if (State == eState.inprogress)
        {
            unableControl--;
        }
        if (unableControl > 0)
        {
            return;
        }

        // An open wait popup or an active checkpoint panel freezes input, the mission clock and
        // the music checks.
        if (!CGame.popupLayer.IsWaitGUIOpen())
        {
            if (State == eState.inprogress)
            {
                if (CGame.popupLayer.checkpointGUI == null || !CGame.popupLayer.checkpointGUI.Panel.activeInHierarchy)
                {
                    if (Tutorial.isInputEnabled)
                    {
                        // Touch input. One finger on the right half gives xF -1 plus lift, moving
                        // toward +x; on the left half it gives xF 1, moving toward -x. Two fingers
                        // on opposite halves climb straight at 1.5 × yForce. Two fingers on the
                        // same half match neither branch, so xF and yF keep last frame's values.
                        // Only the first two touches are read.
                        if (deviceID == 0)//touch
                        {
                            if (Input.touchCount == 0)
                            {
                                xF = 0f;
                                yF = 0f;
                            }
                            else if (Input.touchCount == 1)
                            {
                                if (Input.GetTouch(0).position.x > Screen.width / 2f)
                                {
                                    xF = -1f;
                                    yF = yForce;
                                }
                                else
                                {
                                    xF = 1f;
                                    yF = yForce;
                                }
                            }
                            else if (Input.touchCount >= 2)
                            {
                                if (Input.GetTouch(0).position.x > Screen.width / 2f && Input.GetTouch(1).position.x <= Screen.width / 2f)
                                {
                                    xF = 0f;
                                    yF = yForce * 1.5f;
                                }
                                else if (Input.GetTouch(1).position.x > Screen.width / 2f && Input.GetTouch(0).position.x <= Screen.width / 2f)
                                {
                                    xF = 0f;
                                    yF = yForce * 1.5f;
                                }
                            }
                        }
                        else if (deviceID == 1)//keyboard
                        {
                            // Keyboard Tap mode reads GetKeyDown, which is true only on the frame
                            // the key goes down. Each press therefore gives input for one frame,
                            // and the climb needs both Control keys pressed on the same frame.
                            if (control == cMode.Tap)
                            {
                                if (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.RightControl))
                                {
                                    xF = 0f;
                                    yF = yForce * 1.5f;
                                }
                                else if (Input.GetKeyDown(KeyCode.LeftControl))
                                {
                                    xF = 1f;
                                    yF = yForce;
                                }
                                else if (Input.GetKeyDown(KeyCode.RightControl))
                                {
                                    xF = -1f;
                                    yF = yForce;
                                }
                                else
                                {
                                    xF = 0f;
                                    yF = 0f;
                                }
                            }
                            else if (control == cMode.Hold)
                            {
                                // Hold mode reads GetKey, so input lasts while a Control key is
                                // down.
                                if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightControl))
                                {
                                    xF = 0f;
                                    yF = yForce * 1.5f;
                                }
                                else if (Input.GetKey(KeyCode.LeftControl))
                                {
                                    xF = 1f;
                                    yF = yForce;
                                }
                                else if (Input.GetKey(KeyCode.RightControl))
                                {
                                    xF = -1f;
                                    yF = yForce;
                                }
                                else
                                {
                                    xF = 0f;
                                    yF = 0f;
                                }
                            }
                        }
                        else if (deviceID == 2)//controller
                        {
                            // Both controller branches make identical calls, so the control mode
                            // does not change controller input.
                            if (control == cMode.Tap)
                            {
                                if (ControlManager.GetButton(ControlManager.eControlButton.LEFT, true) && ControlManager.GetButton(ControlManager.eControlButton.RIGHT, true))
                                {
                                    xF = 0f;
                                    yF = yForce * 1.5f;
                                }
                                else if (ControlManager.GetButton(ControlManager.eControlButton.LEFT, true))
                                {
                                    xF = 1f;
                                    yF = yForce;
                                }
                                else if (ControlManager.GetButton(ControlManager.eControlButton.RIGHT, true))
                                {
                                    xF = -1f;
                                    yF = yForce;
                                }
                                else
                                {
                                    xF = 0f;
                                    yF = 0f;
                                }
                            }
                            else if (control == cMode.Hold)
                            {
                                if (ControlManager.GetButton(ControlManager.eControlButton.LEFT, true) && ControlManager.GetButton(ControlManager.eControlButton.RIGHT, true))
                                {
                                    xF = 0f;
                                    yF = yForce * 1.5f;
                                }
                                else if (ControlManager.GetButton(ControlManager.eControlButton.LEFT, true))
                                {
                                    xF = 1f;
                                    yF = yForce;
                                }
                                else if (ControlManager.GetButton(ControlManager.eControlButton.RIGHT, true))
                                {
                                    xF = -1f;
                                    yF = yForce;
                                }
                                else
                                {
                                    xF = 0f;
                                    yF = 0f;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With tutorial input disabled, the helicopter gets no input forces.
                        xF = 0f;
                        yF = 0f;
                    }
                    // Keeps health within 0..maxHealth each frame, even if another script wrote it
                    // directly.
                    health = Mathf.Clamp(health, 0, maxHealth);

                    // Wind runs only when a storm effect is set. When the timer expires, the
                    // acceleration flips sign with a new size of 100 to 200 and the next flip is
                    // scheduled. Repeated flips make windSpeed swing back and forth within
                    // ±maxWindSpeed.
                    if (thunder)
                    {
                        if (Time.time > windTime)
                        {
                            changeWind = true;
                        }
                        if (changeWind)
                        {
                            changeWind = false;
                            windAcceleration = (windAcceleration > 0f ? -Random.Range(100f, 200f) : Random.Range(100f, 200f));
                            windTime = Time.time + Random.Range(minWindChangeTime, maxWindChangeTime);
                            Logger.Log("windAcceleration: " + windAcceleration);
                        }
                        
                        windSpeed += windAcceleration * Time.deltaTime * WindTurnSpeed;

                        windSpeed = Mathf.Clamp(windSpeed, -maxWindSpeed, maxWindSpeed);

                        // Each flag needs an Animation with a wave clip. Its speed is 1 plus
                        // |windSpeed| / 1000, so 1 in calm air and 2 at 1000.
                        foreach (GameObject f in flag)
                        {
                            f.GetComponent<Animation>()["wave"].speed = Mathf.Abs(windSpeed * 0.001f) + 1;
                        }
                        // Flag holders turn toward yaw 0 for positive wind and -180 for negative.
                        // The interpolation factor is deltaTime × |windAcceleration| / 100, so
                        // roughly 1 to 2 per second.
                        foreach (Transform f in flagPos)
                        {
                            f.localEulerAngles = new Vector3(f.localEulerAngles.x, Mathf.LerpAngle(f.localEulerAngles.y, 90 * Mathf.Sign(windSpeed) - 90, Time.deltaTime * (Mathf.Abs(windAcceleration) * 0.01f)), f.localEulerAngles.z);
                        }
                        // Rain stops below height 0 and restarts above it; at exactly 0 it is left
                        // as is.
                        if(helicopter.transform.position.y < 0 && !thunder.rain.isStopped)
                            thunder.rain.Stop();
                        else if(helicopter.transform.position.y > 0 && thunder.rain.isStopped)
                            thunder.rain.Play();
                    }

                    // HUD life and time refresh here. elapsedseconds keeps the last whole second
                    // sent, and the control hints are hidden once 5 seconds have passed.
                    if (hud != null)
                    {
                        hud.SetLife(LifeRatio());
                        if (elapsedTime != elapsedseconds)
                        {
                            hud.SetTime(elapsedTime);
                            elapsedseconds = (int)elapsedTime;
                        }
                        if (elapsedTime >= 5)
                        {
                            hud.HideControlButtons();
                        }
                    }
                    // The clocks advance after the HUD update, so the displayed time is one frame
                    // behind. The alarm and music timers count only during active play.
                    elapsedTime += Time.deltaTime;
                    alarmTime += Time.deltaTime;
                    musicCheckTime += Time.deltaTime;
                    CheckMusic();
                    // CloseAirSupport shows the defended target's current health as its counter.
                    if (mission.Mode == Mission.eMissionMode.CloseAirSupport)
                    {
                        hud.SetSavedAct((int)toBeDefended.GetHealth());
                    }
                }
            }
        }

        // Snapshot of the facing before this frame's swipes and keys, used to undo changes that
        // validDirection forbids.
        float lastGoalX = goalX;
        float lastX = X;
        
        // The ambience and warfare events follow the camera position. The warfare Distance
        // parameter is the helicopter-to-camera distance clamped to 0..20.
        if (audio_warfare != null)
            audio_warfare.set3DAttributes(CGame.mainCamera.transform.gameObject.To3DAttributes());

        if (audio_ambient != null)
            audio_ambient.set3DAttributes(CGame.mainCamera.transform.gameObject.To3DAttributes());

        if (audio_warfare_distance != null)
            audio_warfare_distance.setValue(Mathf.Clamp( Vector3.Distance(helicopter.transform.position, CGame.mainCamera.transform.position), 0, 20));

        // A swipe must cover an eighth of the screen width, which is 240 pixels on a 1920-wide
        // screen.
        float swipeThreshold = Screen.width * 0.125f;

        if (!CGame.popupLayer.IsWaitGUIOpen() && State == eState.inprogress)
        {
            if (CGame.popupLayer.checkpointGUI == null || !CGame.popupLayer.checkpointGUI.Panel.activeInHierarchy)
            {
                // Each screen half keeps its own anchor, set when a touch begins there. For each
                // touch, the larger axis of this frame's movement decides whether its offset from
                // the anchor counts as horizontal or vertical. Once the offset reaches the
                // threshold, the anchor moves to the finger, so one long drag can trigger several
                // swipes. first and second keep the largest horizontal and vertical offsets.
                if (Input.touchCount > 0)
                {
                    float first = 0;

                    float second = 0;
                    for (int i = 0; i < Input.touches.Length; i++)
                    {
                        bool leftHalf = Input.touches[i].position.x < Screen.width * 0.5f;
                        if (Input.touches[i].phase == TouchPhase.Began)
                        {
                            if (leftHalf)
                                firstTouchLeft = Input.touches[i].position;
                            else
                                firstTouchRight = Input.touches[i].position;
                        }

                        if (Mathf.Abs(Input.touches[i].deltaPosition.x) > Mathf.Abs(Input.touches[i].deltaPosition.y))
                        {
                            float d = leftHalf ? (Input.touches[i].position.x - firstTouchLeft.x) : (Input.touches[i].position.x - firstTouchRight.x);
                            if (Mathf.Abs(d) >= swipeThreshold)
                            {
                                if (leftHalf)
                                    firstTouchLeft.x = Input.touches[i].position.x;
                                else
                                    firstTouchRight.x = Input.touches[i].position.x;
                            }
                            if (Mathf.Abs(first) < Mathf.Abs(d))
                            {
                                first = d;
                            }
                        }
                        else
                        {
                            float d = leftHalf ? (Input.touches[i].position.y - firstTouchLeft.y) : (Input.touches[i].position.y - firstTouchRight.y);
                            if (Mathf.Abs(d) >= swipeThreshold)
                            {
                                if (leftHalf)
                                    firstTouchLeft.y = Input.touches[i].position.y;
                                else
                                    firstTouchRight.y = Input.touches[i].position.y;
                            }
                            if (Mathf.Abs(second) < Mathf.Abs(d))
                            {
                                second = d;
                            }
                        }
                    }
                    // The dominant axis wins: right swipes aim at 3, left at 1, up at 0 and down
                    // at 2. Before a turn, X is shifted by 4 so the spring takes the short way;
                    // from X 0, a right swipe makes X 4, a 90° turn instead of 270°. turningHalf
                    // is half the remaining distance, where FixedUpdate starts damping.
                    if (Mathf.Abs(first) > Mathf.Abs(second))
                    {
                        if (first > swipeThreshold)
                        {
                            goalX = 3;
                            if (X < 1)
                            {
                                X += 4;
                            }
                            turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                        }
                        if (first < -swipeThreshold)
                        {
                            goalX = 1;
                            if (X > 3)
                            {
                                X -= 4;
                            }
                            turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                        }
                    }
                    else
                    {
                        if (second > swipeThreshold)
                        {
                            goalX = 0;
                            if (X > 2)
                            {
                                X -= 4;
                            }
                            turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                        }
                        if (second < -swipeThreshold)
                        {
                            goalX = 2;
                            turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                        }
                    }
                }
                // Key releases set the same targets as swipes, with the same shift-by-4 wrapping:
                // Left Shift 1, Right Shift 3, Left Alt 2 and Space 0.
                if (Input.GetKeyUp(KeyCode.LeftShift))
                {
                    goalX = 1;
                    if (X > 3)
                    {
                        X -= 4;
                    }
                    turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                }
                if (Input.GetKeyUp(KeyCode.RightShift))
                {
                    goalX = 3;
                    if (X < 1)
                    {
                        X += 4;
                    }
                    turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                }
                if (Input.GetKeyUp(KeyCode.LeftAlt))
                {
                    goalX = 2;
                    turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                }
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    goalX = 0;
                    if (X > 2)
                    {
                        X -= 4;
                    }
                    turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                }
            }
        }

        // A locked direction reverts both goalX and X to their values from before this frame.
        if (validDirection > -1 && goalX != validDirection)
        {
            goalX = lastGoalX;
            X = lastX;
        }

        // Compares against the snapshot, so a change reverted above does not count.
        directionChanged = lastGoalX != goalX;
    }

    /// <summary>
    /// Anchors for swipes on the left and right screen halves.
    /// </summary>
    private Vector3 firstTouchLeft;
    private Vector3 firstTouchRight;

    /// <summary>
    /// Whole seconds last sent to the HUD clock.
    /// </summary>
    private int elapsedseconds = 0;

    /// <summary>
    /// Tilt-based lift. The signed roll angle, as a fraction of maxRot clamped to ±1, maps to ±90°,
    /// and its sine gives a sideways force. With maxRot 30 and roll 15 the angle is 45°, a push of
    /// 0.71 × liftForce toward -x. The vertical part of the up vector times yF × 6 × liftForce adds
    /// climb. The last force scales vertical velocity by (drag - 1) × mass, opposing vertical
    /// motion while drag is below 1.
    /// </summary>
    void AddForce() 
    {
        Vector3 F = hR.transform.up;
        float rotZ = Util.AngleDiffFromZero(hT.localEulerAngles.z);
        float normRotZ = Mathf.Clamp(rotZ / maxRot, -1, 1) * 90 * Mathf.Deg2Rad;
        Vector3 liftFwd = new Vector3(Mathf.Sin(normRotZ), 0, 0);
        liftFwd *= -1f * liftForce;
        hR.AddForce(liftFwd, ForceMode.Force);
        F.x = 0;
        F.z = 0;
        hR.AddForce(F * yF * 6 * liftForce, ForceMode.Force);
        hR.AddForce(Vector3.up * hR.velocity.y * (-1f + hR.drag) * hR.mass);
        // With input, horizontal velocity is damped the same way when it does not point where the
        // input force pushes (-xF), which speeds up reversals. Mathf.Sign returns 1 for 0.
        if (xF != 0)
        {
            if (-Mathf.Sign(xF) != Mathf.Sign(hR.velocity.x))
                hR.AddForce(Vector3.right * hR.velocity.x * (-1f + hR.drag) * hR.mass);
        }

    }

    /// <summary>
    /// Interstitial counter kept in PlayerPrefs, so the every-third cadence survives restarts. Each
    /// write saves at once.
    /// </summary>
    private int InterstitialNumber
    {
        get
        {
            return PlayerPrefs.GetInt("InterNum", 0);
        }
        set
        {
            PlayerPrefs.SetInt("InterNum", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Each call bumps the counter. An ad is attempted when an ads plugin exists and either anyway
    /// is set, or the user is past level 4, not premium, and at a counter multiple of 3 (3, 6, 9…).
    /// If no ad is ready, one is cached for later. Otherwise, until User.initinter is set,
    /// interstitials are initialised with the configured key and the device advertiser id.
    /// </summary>
    public void ShowInterstitial(bool anyway = false)
    {
        InterstitialNumber++;
        if ((User.ActLevel > 4 && !User.IsPremium() && InterstitialNumber % 3 == 0 || anyway) && PluginManager.ads != null)
        {
            if (PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic))
            {
                Logger.Log("interstitial show");
                PluginManager.ads.ShowFullscreenAd();
            }
            else
            {
                Logger.Log("interstitial unavaialable");
                PluginManager.ads.CacheFullscreenAd();
            }
            
        }
        else
        {
            if (!User.initinter)
            {
                if (PluginManager.ads != null)
                {
                    Supersonic.Agent.initInterstitial("YOUR_SUPERSONIC_APP_KEY", Supersonic.Agent.getAdvertiserId());
                }
            }
        }
    }

    /// <summary>
    /// Physics step. While alive during play it applies input forces, then wind, lift scaling, the
    /// facing spring and the axis locks; a failed mission switches to a hover routine.
    /// </summary>
    void FixedUpdate()
    {
        DT = Time.fixedDeltaTime;

        if (State == eState.inprogress)
        {
            if (isHeliAlive)
            {
                // Pro control applies proTorqueForce with no self-levelling. Other levels add a
                // levelling torque, except in a two-input climb where yF is 1.5 × yForce. The
                // torque grows linearly with roll up to maxDeTorque at maxRot, so roll 15 with
                // maxRot 30 gives half of maxDeTorque against the tilt.
                if (User.ControlDifficulty == eControl.pro)
                {
                    hR.AddTorque(Vector3.forward * xF * proTorqueForce);
                }
                else
                {
                    hR.AddTorque(Vector3.forward * xF * torqueForce);
                    if (yF < yForce * 1.1f)
                    {
                        float rot = Util.AngleDiffFromZero(hT.localEulerAngles.z);
                        hR.AddTorque(Vector3.back * Mathf.Sign(rot) * Mathf.Lerp(0f, maxDeTorque, Mathf.Abs(rot) / maxRot));
                    }
                }
                // Direct input force of -xF × liftForce sideways and yF × liftForce up, applied at
                // every control level.
                hR.AddForce(new Vector3(-xF * liftForce, yF * liftForce, 0));
                // In tunnels on amateur control, a non-climb input doubles the direct force and
                // adds extra levelling instead of the tilt lift. A two-input climb still uses the
                // tilt lift.
                if (isInTunnel && User.ControlDifficulty == eControl.amateur)
                {
                    if (yF < yForce * 1.1f)
                    {
                        hR.AddForce(new Vector3(-xF * liftForce, yF * liftForce * 2, 0));
                        float rot = Util.AngleDiffFromZero(hT.localEulerAngles.z);
                        hR.AddTorque(Vector3.back * Mathf.Sign(rot) * Mathf.Lerp(0f, maxDeTorque, Mathf.Abs(rot) / maxRot));
                    }
                    else
                    {
                        AddForce();
                    }

                }
                else
                {
                    AddForce();
                }
            }

            // The wind force grows with height and is zero at or below height 0.
            if (thunder)
                hR.AddForce(Vector3.right * windSpeed * Mathf.Clamp(hT.position.y, 0, float.MaxValue));

            // elevation and yForce are updated after this step's forces, so the lift multiplier
            // Update reads next frame reflects the current height.
            elevation = hT.position.y + 5;
            altitude = helicopter.altitude + 5;
            yForce = 15f / elevation;
            yForce = Mathf.Clamp(yForce * yForce, 0f, 1f);

            // Facing changes only while airborne.
            if (!landed)
            {
                // After takeoff, the first horizontal speed above 1 turns the helicopter to face
                // its travel. goalX becomes sign(vx) + 2, so 3 for +x and 1 for -x, and an X of 0
                // is shifted to 4 when the goal is 3. takeOff stays false until LateUpdate sees
                // the helicopter landed again.
                if (takeOff && autoTurn)
                {
                    if (Mathf.Abs(hR.velocity.x) > 1f)
                    {
                        goalX = Mathf.Sign(hR.velocity.x) + 2;
                        if (goalX - X > 2)
                        {
                            X += 4;
                        }
                        turningHalf = Mathf.Abs(goalX - X) * 0.5f;
                        takeOff = false;
                    }
                }

                // A damped spring drives X to goalX. Speed gains 2.5 per second squared toward the
                // goal. Inside the last half of the turn it also loses (last distance - distance)
                // × 2.5, braking in proportion to how fast the gap shrinks. For X 2 with goal 3
                // and turningHalf 0.5, braking starts once X passes 2.5.
                float distance = goalX - X;

                if (distance != 0)
                {
                    float dir = Mathf.Sign(distance);
                    turningSpeed += turningAcc * dir * DT;
                    if (Mathf.Abs(distance) < turningHalf)
                    {
                        turningSpeed += -(turningDelta - distance) * turningDamp;
                    }
                    X += turningSpeed * DT;
                    rT.localEulerAngles = new Vector3(0, (X - 2) * -90, 0);
                }
                turningDelta = distance;
            }

            //left right
            float r = hR.transform.rotation.eulerAngles.y;
            // The game is played in the x–y plane. Yaw and pitch are measured as signed radians
            // and pushed back to 0 by torques scaled with the inertia tensor; the pitch torque is
            // also divided by the step (50× at 0.02 s). Finally z is pinned to 0.
            if (r > 180)
                r -= 360;
            r *= Mathf.Deg2Rad;
            hR.AddTorque(hR.transform.up * -r * hR.inertiaTensor.y);

            //front back
            r = hR.transform.rotation.eulerAngles.x;
            if (r > 180)
                r -= 360;
            r *= Mathf.Deg2Rad;
            hR.AddTorque(hR.transform.right * -r * hR.inertiaTensor.x / DT);

            hT.position = new Vector3(hT.position.x, hT.position.y, 0);
        }

        // After failure, a wreck still in the air hovers at failedHeight with a levelling torque.
        // Under default gravity the upward force is (failedHeight - y + 9.81) × mass, which
        // cancels gravity and pulls back toward the recorded height. One unit low gives 10.81 ×
        // mass.
        if (State == eState.failed && !helicopter.isLanded && isHeliAlive)
        {
            float rot = Util.AngleDiffFromZero(hT.localEulerAngles.z);
            hR.AddTorque(Vector3.back * Mathf.Sign(rot) * Mathf.Lerp(0f, maxDeTorque, Mathf.Abs(rot) / maxRot));
            float forceY = failedHeight - helicopter.transform.position.y - Physics.gravity.y;
            hR.AddForce(new Vector3(0, forceY * hR.mass, 0));
        }
    }

    /// <summary>
    /// When false, the automatic turn after takeoff is skipped.
    /// </summary>
    bool autoTurn = true;

    public void SetAutoTurn(bool value)
    {
        autoTurn = value;
    }

    /// <summary>
    /// Spring constants in quarter turns: acceleration toward the goal and the damping gain.
    /// </summary>
    float turningAcc = 2.5f;
    float turningDamp = 2.5f;
    float turningSpeed;
    float turningDelta;
    /// <summary>
    /// Remaining distance below which damping applies; it is set to half the gap whenever a new
    /// goal is chosen.
    /// </summary>
    float turningHalf;

    /// <summary>
    /// Fixed time step cached at the start of each FixedUpdate.
    /// </summary>
    private float DT = 0;

    /// <summary>
    /// Armed while landed; it enables the automatic turn on the next takeoff.
    /// </summary>
    bool takeOff = true;

    /// <summary>
    /// Set once IsMissionCompleted has ticked its timer this frame and cleared in LateUpdate, so
    /// several calls in one frame tick the delay only once.
    /// </summary>
    int frame = 0;

    /// <summary>
    /// Adds a 2-second delay to the raw completion test. While the test holds, the timer drops by
    /// one frame's time per frame, and the method returns true once the timer reaches 0. On each
    /// such true return it plays the soldier success voice for non-attack missions.
    /// </summary>
    public bool IsMissionCompleted()
    {
        bool completed = isMissionCompleted();
        if (completed)
        {
            if (frame == 0)
            {
                frame = 1;
                missionCompleteTimer -= Time.deltaTime;
            }
            if (missionCompleteTimer <= 0)
            {
                if (!mission.IsAttackMission() && isHeliAlive)
                    SoundManager.Instance.PlaySoldierSuccess();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Raw completion test per mode; it is false outside play and ignores landing. LateUpdate adds
    /// the base-zone requirement before calling ChangeState(success). Tutorial transport missions
    /// also need 3 destroyed enemies.
    /// </summary>
    private bool isMissionCompleted()
    {
        if (State == eState.inprogress)
        {
            switch (mission.Mode)
            {
                case Mission.eMissionMode.SearchAndDestroy:
                case Mission.eMissionMode.PrecisionStrike:
                    if (enemies != null && destroyed == enemies.Length)
                    {
                        return true;
                    }
                    break;
                case Mission.eMissionMode.CloseAirSupport:
                    return missionComplete;
                case Mission.eMissionMode.Escort:
                    return missionComplete;
                case Mission.eMissionMode.AttackSupply:
                    return missionComplete;
                case Mission.eMissionMode.Deploy:
                case Mission.eMissionMode.DeployFastRope:
                    if (soldiers != null && saved == soldiers.Length)
                    {
                        return true;
                    }
                    break;
                case Mission.eMissionMode.Build:
                    if (cargos != null && cargos.Count == 0)
                    {
                        return true;
                    }
                    break;
                default:
                    if (soldiers != null)
                    {
                        if (CGame.Instance.IsTutorial)
                        {
                            if (saved == soldiers.Length && destroyedEnemies >= 3)
                                return true;
                        }
                        else
                        {
                            if (saved == soldiers.Length)
                                return true;
                        }
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Switches the radar between targets and landing zone. When the delayed completion result
    /// changes, base zones are highlighted or unhighlighted and the mode follows. Otherwise,
    /// transport modes show the landing zone when the hold is full or when carried plus saved
    /// covers everyone (6 soldiers, 4 saved, 2 aboard), and alternate while some are aboard. Build
    /// shows the landing zone with one cargo aboard and targets with none.
    /// </summary>
    void UpdateRadarMode()
    {
        if (missionCompleted != CGame.gameManager.IsMissionCompleted())
        {
            missionCompleted = CGame.gameManager.IsMissionCompleted();
            for (int i = 0; i < safeZones.Length; i++)
            {
                if (safeZones[i].tag == "BaseZone")
                    radar.HighLight(safeZones[i].transform, missionCompleted);
            }
            if (missionCompleted)
            {
                radar.radarMode = eRadarMode.eRM_ShowLandingZone;
            }
            else
            {
                radar.radarMode = eRadarMode.eRM_ShowTargets;
            }
        }
        else if (!missionCompleted)
        {
            if (mission.Mode == Mission.eMissionMode.Deploy || mission.Mode == Mission.eMissionMode.DeployFastRope || mission.Mode == Mission.eMissionMode.Soldier || mission.Mode == Mission.eMissionMode.Cargo)
            {
                radar.radarMode = eRadarMode.eRM_ShowTargets;
                int onhelisoldier = helicopter.NumberOfSoldiersAndCargoCarried();
                int cap = helicopter.NumberOfSoldiersOrCargoCapacity();
                if (cap == onhelisoldier)
                {
                    radar.radarMode = eRadarMode.eRM_ShowLandingZone;
                }
                else if (soldiers.Length == onhelisoldier + saved)
                {
                    radar.radarMode = eRadarMode.eRM_ShowLandingZone;
                }
                else if (onhelisoldier > 0)
                {
                    radar.radarMode = eRadarMode.eRM_Alternating;
                }
            }
            if (mission.Mode == Mission.eMissionMode.Build)
            {
                radar.radarMode = eRadarMode.eRM_ShowTargets;
                int onhelicargo = helicopter.NumberOfSoldiersAndCargoCarried();
                if (onhelicargo == 1)
                {
                    radar.radarMode = eRadarMode.eRM_ShowLandingZone;
                }
                else if (soldiers.Length == onhelicargo + saved)
                {
                    radar.radarMode = eRadarMode.eRM_ShowLandingZone;
                }
                if (onhelicargo == 0)
                {
                    radar.radarMode = eRadarMode.eRM_ShowTargets;
                }
            }
        }
    }

    /// <summary>
    /// Counts LateUpdate calls for the ten-frame HUD refresh.
    /// </summary>
    int frames = 0;

    /// <summary>
    /// Marks this level once touched checkpoints equal all checkpoints, including when there are
    /// none. It then reports the achievement if every stored level entry is true; an empty list
    /// counts as all true. User.allcheckpoints must have an entry at mission.Level.
    /// </summary>
    public void AllCheckpointAchi()
    {
        bool achi = true;
        if (touchedcheckp == allcheckp)
        {
            User.allcheckpoints[mission.Level] = true;
        }
        for (int i = 0; i < User.allcheckpoints.Count; i++)
        {
            if (User.allcheckpoints[i] == false)
            {
                achi = false;
            }
        }
        if (achi)
        {
            if (PluginManager.social != null)
            {
                PluginManager.social.ReportAchievement(eAchievement.LandOnEveryCheckpoint, 100f);
            }
        }
    }

    /// <summary>
    /// Runs the per-mode win and loss rules, the wind visuals and the carried-count refresh, all
    /// only during play. takeOff is re-armed in any state.
    /// </summary>
    void LateUpdate()
    {
        frames++;

        frame = 0;

        if (State == eState.inprogress)
        {
            //update the mission state          
            switch (mission.Mode)
            {
                case Mission.eMissionMode.SearchAndDestroy:
                case Mission.eMissionMode.PrecisionStrike:
                    if (enemies != null)
                    {
                        if (destroyed == enemies.Length && isInBaseZone)
                        {
                            ChangeState(eState.success);
                        }

                        // Convoys run in sequence. When the active one is dead and another
                        // follows, it is switched off and the next switched on; the last one stays
                        // active when dead.
                        if (enemiConvoys.Length > 0 && !enemiConvoys[next_EnemyConvoy].IsAlive())
                        {
                            if (enemiConvoys.Length - 1 > next_EnemyConvoy)
                            {
                                enemiConvoys[next_EnemyConvoy].gameObject.SetActive(false);
                                enemiConvoys[++next_EnemyConvoy].gameObject.SetActive(true);
                            }
                        }
                    }
                    break;
                case Mission.eMissionMode.CloseAirSupport:
                    // In CloseAirSupport, the death of the last convoy completes the objective,
                    // which still needs a base landing. The defended target reaching 0 health
                    // fails the mission. enemiConvoys must not be empty here.
                    if (!enemiConvoys[next_EnemyConvoy].IsAlive())
                    {
                        if (enemiConvoys.Length - 1 > next_EnemyConvoy)
                        {
                            enemiConvoys[next_EnemyConvoy].gameObject.SetActive(false);
                            enemiConvoys[++next_EnemyConvoy].gameObject.SetActive(true);
                        }
                        else
                        {
                            missionComplete = true;
                        }
                    }
                    if (toBeDefended.GetHealth() <= 0)
                    {
                        CGame.gameManager.deathType = eDeathType.FriendlyBuildingsDestroyed;
                        ChangeState(eState.failed);
                    }
                    if (missionComplete && isInBaseZone)
                    {
                        ChangeState(eState.success);
                    }
                    break;
                // In Escort, any dead friendly convoy fails the mission, and dead enemy convoys
                // respawn. The objective completes when destroyed equals enemies.Length; after
                // that only the base landing is checked.
                case Mission.eMissionMode.Escort:
                    if (!missionComplete)
                    {
                        for (int i = 0; i < targetConvoys.Length; i++)
                        {
                            if (!targetConvoys[i].IsAlive())
                            {
                                CGame.gameManager.deathType = eDeathType.FriendlyConvoyDestroyed;
                                ChangeState(eState.failed);
                            }
                        }
                        for (int i = 0; i < enemiConvoys.Length; i++)
                        {
                            if (!enemiConvoys[i].IsAlive())
                            {
                                enemiConvoys[i].RespawnNewMembers();
                            }
                        }
                        if (destroyed == enemies.Length)
                        {
                            missionComplete = true;
                        }
                    }
                    else if (isInBaseZone)
                    {
                        ChangeState(eState.success);
                    }
                    break;
                // In AttackSupply, the flag ends true only when no target convoy is alive, and
                // that completes the objective.
                case Mission.eMissionMode.AttackSupply:
                    if (!missionComplete)
                    {
                        bool alive = true;
                        for (int i = 0; i < targetConvoys.Length; i++)
                        {
                            if (targetConvoys[i].IsAlive())
                                alive = false;
                        }
                        missionComplete = alive;
                    }
                    else if (isInBaseZone)
                    {
                        ChangeState(eState.success);
                    }
                    break;
                // Deploy modes need every soldier delivered plus a base landing.
                case Mission.eMissionMode.Deploy:
                case Mission.eMissionMode.DeployFastRope:
                    if (soldiers != null && saved == soldiers.Length && isInBaseZone)
                    {
                        ChangeState(eState.success);
                    }
                    break;
                case Mission.eMissionMode.Build:
                    if (cargos != null && cargos.Count == 0 && isInBaseZone)
                    {
                        ChangeState(eState.success);
                    }
                    if (enemiConvoys.Length>0 && !enemiConvoys[next_EnemyConvoy].IsAlive())
                    {
                        if (enemiConvoys.Length - 1 > next_EnemyConvoy)
                        { 
                            enemiConvoys[next_EnemyConvoy].gameObject.SetActive(false);
                            enemiConvoys[++next_EnemyConvoy].gameObject.SetActive(true);
                        }
                    }
                    break;
                // Soldier, Cargo, Convoj and any other mode need every soldier or cargo saved and
                // a base landing. The tutorial also needs 3 destroyed enemies.
                default:
                    if (soldiers != null)
                    {
                        if (CGame.Instance.IsTutorial)
                        {
                            if (saved == soldiers.Length && isInBaseZone && destroyedEnemies >= 3)
                                ChangeState(eState.success);
                        }
                        else
                        {
                            if (saved == soldiers.Length && isInBaseZone)
                                ChangeState(eState.success);
                        }
                    }
                    break;
            }

            // The storm effect follows the wind. It is shifted by -windSpeed / 1000 on x and
            // tilted by windSpeed / 10 degrees, about z normally or as yaw for a sand storm, so up
            // to ±100° at full wind.
            if (thunder)
            {
                thunder.transform.localPosition = new Vector3(-windSpeed * 0.001f, thunder.transform.localPosition.y, thunder.transform.localPosition.z);
                if (!thunder.sand)
                    thunder.transform.localRotation = Quaternion.Euler(0, 0, windSpeed * 0.1f);
                else
                    thunder.transform.rotation = Quaternion.Euler(0, windSpeed * 0.1f, 0);
            }

            myTimer += Time.deltaTime;

            // The carried count is polled every tenth frame to keep the HUD current without
            // querying the helicopter each frame.
            if (frames >= 10)
            {
                onHeli = helicopter.NumberOfSoldiersAndCargoCarried();
                hud.SetHeliAct(onHeli);
                frames = 0;
            }

            UpdateRadarMode();
        }

        // Once the automatic turn has cleared takeOff, it turns true again on the first frame the
        // helicopter is landed.
        if (!takeOff)
            takeOff = landed;
    }

    float myTimer = 0f;

    /// <summary>
    /// Delay before IsMissionCompleted reports true; Reset puts it back to 2.
    /// </summary>
    float missionCompleteTimer = 2f;

    /// <summary>
    /// Last completion state the radar was set for; UpdateRadarMode acts only when it changes.
    /// </summary>
    bool missionCompleted = false;

    /// <summary>
    /// Objective flag for CloseAirSupport, Escort and AttackSupply. LateUpdate sets it, and
    /// Save/Reset carry it across checkpoints.
    /// </summary>
    public bool missionComplete = false;

    /// <summary>
    /// Height at the moment of failure, which the failed-state hover holds.
    /// </summary>
    private float failedHeight;

    /// <summary>
    /// Entering sets the current zone; leaving any zone clears it, whichever zone it was.
    /// </summary>
    public void InSafeZone(bool i, SafeZone s)
    {
        isInSafeZone = i;
        if (i)
        {
            currentSafeZone = s;
        }
        else
        {
            currentSafeZone = null;
        }
    }

    public void InBaseZone(bool i)
    {

    }

    /// <summary>
    /// Releasing the FMOD events here stops them from playing on after the manager is disabled.
    /// </summary>
    void OnDisable()
    {
        DestroyVoices();

        DestroyMusic();
    }

    /// <summary>
    /// Negative values deal damage. The result is clamped to 0..maxHealth, and infiniteLives blocks
    /// both directions.
    /// </summary>
    public void AddHealth(float plus)
    {
        if (infiniteLives)
            return;
        health = Mathf.Clamp(health + plus, 0, maxHealth);
    }

    /// <summary>
    /// Fraction of health left for the HUD bar, 0 to 1 once health is clamped.
    /// </summary>
    public float LifeRatio()
    {
        return health / maxHealth;
    }

    /// <summary>
    /// Each projectile goes into ammos and, by type, also into the enemy shot or rocket list. Null
    /// is ignored.
    /// </summary>
    public void AddAmmo(Ammo ammo)
    {
        if (ammo != null)
        {
            ammos.Add(ammo);

            if (ammo.type == WeaponInfo.eType.Enemy_Shot)
                enemyAmmos.Add(ammo);

            if (ammo.type == WeaponInfo.eType.Enemy_Rocket)
                enemyRocketAmmos.Add(ammo);
        }
    }

    /// <summary>
    /// Removes the projectile from each list that holds it. Lists without it are left unchanged, so
    /// repeated calls do nothing more.
    /// </summary>
    public void RemoveAmmo(Ammo ammo)
    {
        if (ammos.Contains(ammo))
        {
            ammos.Remove(ammo);
        }

        if (enemyAmmos.Contains(ammo))
        {
            enemyAmmos.Remove(ammo);
        }

        if (enemyRocketAmmos.Contains(ammo))
        {
            enemyRocketAmmos.Remove(ammo);
        }
    }

    /// <summary>
    /// Snapshot of one rope segment's world position and rotation.
    /// </summary>
    private class RopeSave
    {
        public Transform _object;
        public Vector3 position;
        public Quaternion rotation;
    }

    /// <summary>
    /// Snapshots of the current rope's children, which ResetRopes writes back after a checkpoint.
    /// </summary>
    List<RopeSave> ropes = new List<RopeSave>();

    /// <summary>
    /// Clears the list first, so it holds the children of the last rope passed in.
    /// </summary>
    private void CreateRopeSave(Transform t)
    {
        ropes.Clear();
        for (int i = 0; i < t.childCount; i++)
        {
            RopeSave r = new RopeSave();
            r._object = t.GetChild(i);
            r.position = r._object.position;
            r.rotation = r._object.rotation;
            ropes.Add(r);
        }
    }

    /// <summary>
    /// Refreshes the stored poses from the live segments, skipping destroyed ones.
    /// </summary>
    private void SaveRopes()
    {
        for (int i = 0; i < ropes.Count; i++)
        {
            if (ropes[i]._object)
            {
                ropes[i].position = ropes[i]._object.position;
                ropes[i].rotation = ropes[i]._object.rotation;
            }
        }
    }

    /// <summary>
    /// Puts rope segments back in their stored pose but at the helicopter's current x, so the rope
    /// hangs under it. Fast-rope missions are skipped.
    /// </summary>
    private void ResetRopes()
    {
        if (mission.Mode != Mission.eMissionMode.DeployFastRope)
        {
            for (int i = 0; i < ropes.Count; i++)
            {
                if (ropes[i]._object)
                {
                    Vector3 t = ropes[i].position;
                    t.x = helicopter.transform.position.x;
                    ropes[i]._object.position = t;
                    ropes[i]._object.rotation = ropes[i].rotation;
                }
            }
        }
    }

    /// <summary>
    /// Builds the two fast-rope lines from prefab 3, with hook sides set to 1 and -1. Each hook
    /// reuses the helicopter's existing soldier collector, straightened, or loads a new
    /// RopeCollector from Resources. The hook model takes the collector's tag, and the collector is
    /// attached at the hook's origin.
    /// </summary>
    private void CreateRopeCollector()
    {
        int i = 3;
        rope = Instantiate(ropePrefabs[i], helicopter.transform.position - helicopter.transform.up * 0.8f, transform.rotation) as GameObject;
        helicopter.ropeSoldier1 = rope;
        Transform hookT = rope.transform.FindChild("hook").FindChild("hookModel");
        hookT.parent.GetComponent<CargoCollector>().SetSide(1);
        GameObject pref = null;
        if (helicopter.ropeSoldierCollector1 == null)
        {
            pref = Instantiate(Resources.Load("RopeCollector")) as GameObject;
        }
        else
        {
            pref = helicopter.ropeSoldierCollector1.gameObject;
            pref.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        hookT.transform.tag = pref.transform.tag;
        pref.transform.parent = hookT;
        pref.transform.localPosition = Vector3.zero;
        helicopter.ropeSoldierCollector1 = pref.GetComponent<SoldierCollector>();
        CreateRopeSave(rope.transform);
        rope = Instantiate(ropePrefabs[i], helicopter.transform.position - helicopter.transform.up * 0.8f, transform.rotation) as GameObject;
        helicopter.ropeSoldier2 = rope;
        hookT = rope.transform.FindChild("hook").FindChild("hookModel");
        hookT.parent.GetComponent<CargoCollector>().SetSide(-1);
        if (helicopter.ropeSoldierCollector2 == null)
        {
            pref = Instantiate(Resources.Load("RopeCollector")) as GameObject;
        }
        else
        {
            pref = helicopter.ropeSoldierCollector2.gameObject;
            pref.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        hookT.transform.tag = pref.transform.tag;
        pref.transform.parent = hookT;
        pref.transform.localPosition = Vector3.zero;
        helicopter.ropeSoldierCollector2 = pref.GetComponent<SoldierCollector>();
        CreateRopeSave(rope.transform);
    }

    /// <summary>
    /// Reuses the current helicopter when its type matches, moving it to the start point (0,1,0),
    /// or after a failure to checkPoint x and y. A different type goes through ChangeHelicopter.
    /// </summary>
    public void ResetHelicopterForStart(HelicopterInfo.eType type)
    {
        if (helicopter != null && helicopter.Type == type)
        {
            helicopter.transform.position = new Vector3(0f, 1f, 0f);
            helicopter.transform.rotation = transform.rotation;
            if (this.State == eState.failed)
            {
                helicopter.transform.position = new Vector3(checkPoint.x, checkPoint.y, helicopter.transform.position.z);
            }
            helicopter.transform.parent = transform;
        }
        else
        {
            ChangeHelicopter(type);
        }
    }

    /// <summary>
    /// Replaces the helicopter and everything tied to it: rope, cached physics values, full health,
    /// camera parameters and weapon loadout. Asking for the current type returns at once without
    /// any of this.
    /// </summary>
    public void ChangeHelicopter(HelicopterInfo.eType type)
    {
        if (helicopter != null && type == helicopter.Type)
        {
            return;
        }
        if (helicopter != null)
        {
            // The wreck object is destroyed separately only when it has been detached. Otherwise
            // it is a child, and destroying the helicopter takes it along.
            if (helicopter.destroyed.transform.parent == null)
                Destroy(helicopter.destroyed.gameObject);
            Destroy(helicopter.gameObject);
            helicopter = null;
        }

        // New helicopters spawn under this object at (0,1,0), or at checkPoint x and y after a
        // failure. eType.None leaves no helicopter, which falls through to the Sokol retry below.
        if (type != HelicopterInfo.eType.None)
        {
            helicopter = Instantiate(Storage.Instance.GetHelicopterPrefab(type), new Vector3(0f, 1f, 0f), transform.rotation) as Helicopter;
            if (this.State == eState.failed)
            {
                helicopter.transform.position = new Vector3(checkPoint.x, checkPoint.y, helicopter.transform.position.z);
            }
            helicopter.transform.parent = transform;
        }

        // If no helicopter results, the method retries with the Sokol.
        if (helicopter == null)
        {
            type = HelicopterInfo.eType.Sokol;
            ChangeHelicopter(HelicopterInfo.eType.Sokol);
            return;
        }

        // The old rope is destroyed and rebuilt for cargo, build and fast-rope missions. Cargo and
        // Build get a single hook rope, from prefab 1 for Sokol, Hind and Apache or prefab 0
        // otherwise. Fast-rope missions get two lines for non-attack helicopters.
        if (rope != null)
        {
            Destroy(rope.gameObject);
            rope = null;
        }
        if (mission.Mode == Mission.eMissionMode.Cargo || mission.Mode == Mission.eMissionMode.Build || mission.Mode == Mission.eMissionMode.DeployFastRope)
        {
            int index = 0;
            switch (helicopter.Type)
            {
                case HelicopterInfo.eType.Sokol:
                    index = 1;
                    break;
                case HelicopterInfo.eType.Hind:
                    index = 1;
                    break;
                case HelicopterInfo.eType.Apache:
                    index = 1;
                    break;
                default:
                    break;
            }
            if (mission.Mode != Mission.eMissionMode.DeployFastRope)
            {
                rope = Instantiate(ropePrefabs[index], helicopter.transform.position - helicopter.transform.up * 0.8f, transform.rotation) as GameObject;
                helicopter.cargoCollector = rope.transform.Find("hook").GetComponent<CargoCollector>();
                CreateRopeSave(rope.transform);
            }
            else
            {
                if (helicopter.Info.Purpose != HelicopterInfo.ePurpose.Attack)
                    CreateRopeCollector();
            }
        }
        // The caches and tuning values must be refreshed here because FixedUpdate and AddForce
        // read them every step.
        hT = helicopter.transform;
        hR = helicopter.GetComponent<Rigidbody>();
        rT = helicopter.playable.transform;
        liftForce = helicopter.liftForce;
        torqueForce = helicopter.torqueForce;
        proTorqueForce = helicopter.proTorqueForce;
        maxRot = helicopter.maxRot;
        maxDeTorque = helicopter.maxDeTorque;
        maxHealth = helicopter.maxHealth;
        health = maxHealth;
        CGame.cameraManager.SetHelicopterParams();

        // Outside the tutorial, the user's chosen weapons are mounted: the main slot takes the
        // nose choice on attack helicopters and the door choice otherwise. The tutorial uses a
        // fixed loadout.
        if (!CGame.Instance.IsTutorial)
        {
            if (helicopter.Purpose == HelicopterInfo.ePurpose.Attack)
            {
                ChangeWeapon(User.ActMainWeaponType);
            }
            else
            {
                ChangeWeapon(User.ActDoorWeaponType);
            }
            
            ChangeWingInnerWeapon(User.ActWingInnerWeaponType);
            ChangeWingMiddleWeapon(User.ActWingMiddleWeaponType);
            ChangeWingOuterWeapon(User.ActWingOuterWeaponType);
        }
        else
        {
            if (helicopter.Purpose == HelicopterInfo.ePurpose.Attack)
            {
                ChangeWeapon(WeaponInfo.eType.M60);
            }
            else
            {
                ChangeWeapon(WeaponInfo.eType.MinimiDoorMounted);
            }

            ChangeWingInnerWeapon(WeaponInfo.eType.None);
            ChangeWingMiddleWeapon(WeaponInfo.eType.Gunpod);
            ChangeWingOuterWeapon(WeaponInfo.eType.Rocket);
        }

        // Non-attack helicopters set the HUD capacity to what they can carry, once a HUD exists.
        if (CGame.gameManager.hud && helicopter.Purpose != HelicopterInfo.ePurpose.Attack)
        {
            int heliMax = helicopter.NumberOfSoldiersOrCargoCapacity();
            CGame.gameManager.hud.SetHeliMax(heliMax);
        }
    }

    /// <summary>
    /// Rebuilds the main weapons. It destroys the mounted ones, then places one of the chosen type
    /// at each mount unless the type is None or is locked outside the tutorial. Cargo helicopters
    /// point door guns by mount index and give them a rest rotation of (30,0,0); attack helicopters
    /// use (0,180,180). RefreshAmmo runs afterwards unless the list is null.
    /// </summary>
    public void ChangeWeapon(WeaponInfo.eType type)
    {
        if (helicopter.MainWeaponPositions.Length > 0)
        {
            if (mainWeapons == null)
                return;
            foreach (HeliWeapon weapon in mainWeapons)
            {
                if (weapon != null)
                    Destroy(weapon.gameObject);
            }
            mainWeapons.Clear();
            Vector3 rot = new Vector3(0, -90, 0);
            Vector3 attackRot = new Vector3(0, 180, 180);
            if (type != WeaponInfo.eType.None)
            {
                if (User.IsWeaponUnlocked(type) || CGame.Instance.IsTutorial)
                {
                    WeaponInfo info = GameSettings.GetWeaponInfo(type);
                    for (int i = 0; i < helicopter.MainWeaponPositions.Length; i++)
                    {
                        // Even mounts get yaw -90 and odd mounts yaw 90, so mounts 0 and 1 face
                        // opposite doors.
                        Vector3 r = helicopter.Purpose == HelicopterInfo.ePurpose.Cargo ? (i % 2 == 0 ? rot : rot + new Vector3(0, 180, 0)) : attackRot;
                        HeliWeapon weapon = Instantiate(Storage.Instance.GetWeaponPrefab(type), helicopter.transform.position + helicopter.MainWeaponPositions[i], Quaternion.Euler(r)) as HeliWeapon;
                        weapon.transform.parent = helicopter.playable.transform;
                        weapon.transform.localPosition = helicopter.MainWeaponPositions[i];
                        weapon.transform.localRotation = Quaternion.Euler(r);
                        weapon.originalRotation = helicopter.Purpose == HelicopterInfo.ePurpose.Cargo ? new Vector3(30, 0, 0) : r;
                        weapon.heli = helicopter;
                        weapon.slot = helicopter.Purpose == HelicopterInfo.ePurpose.Attack ? WeaponCard.eWeaponSlot.Nose : WeaponCard.eWeaponSlot.Door;
                        mainWeapons.Add(weapon);
                    }
                }
            }
        }
        helicopter.RefreshAmmo();
    }

    /// <summary>
    /// Same rebuild for the inner wing mounts, with each weapon at rotation (0,180,180) and tagged
    /// with the WingInner slot.
    /// </summary>
    public void ChangeWingInnerWeapon(WeaponInfo.eType type)
    {
        if (helicopter.WingInnerWeaponPositions.Length > 0)
        {
            if (wingInnerWeapons == null)
                return;
            foreach (HeliWeapon weapon in wingInnerWeapons)
            {
                if (weapon != null)
                    Destroy(weapon.gameObject);
            }
            wingInnerWeapons.Clear();
            if (type != WeaponInfo.eType.None)
            {
                if (User.IsWeaponUnlocked(type) || CGame.Instance.IsTutorial)
                {
                    WeaponInfo info = GameSettings.GetWeaponInfo(type);
                    for (int i = 0; i < helicopter.WingInnerWeaponPositions.Length; i++)
                    {
                        var rot = new Vector3(0, 180, 180);
                        HeliWeapon weapon = Instantiate(Storage.Instance.GetWeaponPrefab(type), helicopter.transform.position + helicopter.WingInnerWeaponPositions[i], Quaternion.Euler(rot)) as HeliWeapon;
                        weapon.transform.parent = helicopter.playable.transform;
                        weapon.transform.localPosition = helicopter.WingInnerWeaponPositions[i];
                        weapon.transform.localRotation = Quaternion.Euler(rot);
                        weapon.heli = helicopter;
                        weapon.slot = WeaponCard.eWeaponSlot.WingInner;
                        wingInnerWeapons.Add(weapon);
                    }
                }
            }
        }
        helicopter.RefreshAmmo();
    }

    /// <summary>
    /// Same rebuild for the middle wing mounts, tagged WingMiddle.
    /// </summary>
    public void ChangeWingMiddleWeapon(WeaponInfo.eType type)
    {
        if (helicopter.WingMiddleWeaponPositions.Length > 0)
        {
            if (wingMiddleWeapons == null)
                return;
            foreach (HeliWeapon weapon in wingMiddleWeapons)
            {
                if (weapon != null)
                    Destroy(weapon.gameObject);
            }
            wingMiddleWeapons.Clear();
            if (type != WeaponInfo.eType.None)
            {
                if (User.IsWeaponUnlocked(type) || CGame.Instance.IsTutorial)
                {
                    WeaponInfo info = GameSettings.GetWeaponInfo(type);
                    for (int i = 0; i < helicopter.WingMiddleWeaponPositions.Length; i++)
                    {
                        var rot = new Vector3(0, 180, 180);
                        HeliWeapon weapon = Instantiate(Storage.Instance.GetWeaponPrefab(type), helicopter.transform.position + helicopter.WingMiddleWeaponPositions[i], Quaternion.Euler(rot)) as HeliWeapon;
                        weapon.transform.parent = helicopter.playable.transform;
                        weapon.transform.localPosition = helicopter.WingMiddleWeaponPositions[i];
                        weapon.transform.localRotation = Quaternion.Euler(rot);
                        weapon.heli = helicopter;
                        weapon.slot = WeaponCard.eWeaponSlot.WingMiddle;
                        wingMiddleWeapons.Add(weapon);
                    }
                }
            }
        }
        helicopter.RefreshAmmo();
    }

    /// <summary>
    /// Same rebuild for the outer wing mounts, tagged WingOuter.
    /// </summary>
    public void ChangeWingOuterWeapon(WeaponInfo.eType type)
    {
        if (helicopter.WingOuterWeaponPositions.Length > 0)
        {
            if (wingOuterWeapons == null)
                return;
            foreach (HeliWeapon weapon in wingOuterWeapons)
            {
                if (weapon != null)
                    Destroy(weapon.gameObject);
            }
            wingOuterWeapons.Clear();
            if (type != WeaponInfo.eType.None)
            {
                if (User.IsWeaponUnlocked(type) || CGame.Instance.IsTutorial)
                {
                    WeaponInfo info = GameSettings.GetWeaponInfo(type);
                    for (int i = 0; i < helicopter.WingOuterWeaponPositions.Length; i++)
                    {
                        var rot = new Vector3(0, 180, 180);
                        HeliWeapon weapon = Instantiate(Storage.Instance.GetWeaponPrefab(type), helicopter.transform.position + helicopter.WingOuterWeaponPositions[i], Quaternion.Euler(rot)) as HeliWeapon;
                        weapon.transform.parent = helicopter.playable.transform;
                        weapon.transform.localPosition = helicopter.WingOuterWeaponPositions[i];
                        weapon.transform.localRotation = Quaternion.Euler(rot);
                        weapon.heli = helicopter;
                        weapon.slot = WeaponCard.eWeaponSlot.WingOuter;
                        wingOuterWeapons.Add(weapon);
                    }
                }
            }
        }
        helicopter.RefreshAmmo();
    }

    /// <summary>
    /// Applies the user's audio settings. Music is created only if missing and destroyed when
    /// switched off. Ambience and voices are always torn down, and rebuilt when sound is on.
    /// </summary>
    public void RefreshMusic()
    {
        if(User.IsMusicEnabled)
        {
            if (audio_music == null)
                InitMusic();
        }
        else
        {
            DestroyMusic();
        }

        if(User.IsSoundEnabled)
        {
            DestroyVoices();
            InitVoices();
        }
        else
        {
            DestroyVoices();
        }
    }

    /// <summary>
    /// Starts ambience and battle sounds for the mission. Day ambience sets its Flames parameter
    /// from isInflames, storm ambience resets its Thunder parameter to 0, and sunset has neither.
    /// The warfare loop takes the mission's intensity. Radio chatter starts 3 seconds later if the
    /// manager still exists, sound is on and none is playing.
    /// </summary>
    void InitVoices()
    {
        audio_ambient_thunder = null;
        audio_ambient_flames = null;
        switch (mission.AmbientType)
        {
            case Mission.eAmbient.Day: audio_ambient = SoundManager.Instance.GetEvent(SoundManager.eSoundType.AMB_JungleDay);
                if (audio_ambient != null)
                {
                    audio_ambient.getParameter("Flames", out audio_ambient_flames);
                    if (audio_ambient_flames != null)
                    {
                        audio_ambient_flames.setValue(isInflames ? 1 : 0);
                    }
                }
                    break;
            case Mission.eAmbient.Sunset: audio_ambient = SoundManager.Instance.GetEvent(SoundManager.eSoundType.AMB_JungleSunset); break;
            case Mission.eAmbient.Storm: audio_ambient = SoundManager.Instance.GetEvent(SoundManager.eSoundType.AMB_JungleRain);
                if (audio_ambient != null)
                {
                    audio_ambient.getParameter("Thunder", out audio_ambient_thunder);
                    audio_ambient_thunder.setValue(0);
                }
                    break;
            default: audio_ambient = SoundManager.Instance.GetEvent(SoundManager.eSoundType.AMB_JungleDay); break;
        }

        if (audio_ambient != null)
        {
            audio_ambient.start();
        }

        audio_warfare = SoundManager.Instance.GetEvent(SoundManager.eSoundType.AMB_Warfare);
        if (audio_warfare != null)
        {
            audio_warfare.start();
            audio_warfare.getParameter("Distance", out audio_warfare_distance);
            audio_warfare.getParameter("Intensity", out audio_warfare_intensity);
            
            audio_warfare_intensity.setValue(mission.WarfareIntensity);
        }

        // The null check on the radio field keeps repeated calls within the delay from starting a
        // second chatter event.
        Util.CallWithDelay(() =>
        {
            if (CGame.gameManager != null && User.IsSoundEnabled)
            {
                if (audio_military_radio_bg == null)
                {
                    audio_military_radio_bg = SoundManager.Instance.GetEvent(SoundManager.eSoundType.MilitaryRadioBG);
                    if (audio_military_radio_bg != null)
                    {
                        audio_military_radio_bg.start();
                        audio_military_radio_bg.getParameter("Intensity", out audio_military_radio_bg_intensity);
                        audio_military_radio_bg_intensity.setValue(mission.MilitaryIntensity);
                    }
                }
            }
        }, 3f);

        if (helicopter != null)
        {
            helicopter.InitVoices();
        }
    }
      
    /// <summary>
    /// Each event is paused, stopped at once, released and nulled, so a later InitVoices starts
    /// fresh. The helicopter's own voices are destroyed too.
    /// </summary>
    void DestroyVoices()
    {
        if (audio_ambient != null)
        {
            audio_ambient.setPaused(true);
            audio_ambient.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_ambient.release();
            audio_ambient = null;
        }

        if (audio_warfare != null)
        {
            audio_warfare.setPaused(true);
            audio_warfare.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_warfare.release();
            audio_warfare = null;
        }

        if (audio_military_radio_bg != null)
        {
            audio_military_radio_bg.setPaused(true);
            audio_military_radio_bg.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_military_radio_bg.release();
            audio_military_radio_bg = null;
        }

        if (helicopter != null)
        {
            helicopter.DestroyVoices();
        }
    }

    /// <summary>
    /// Starts the music for the theme number given. Values outside the three themes leave the music
    /// field as it was.
    /// </summary>
    public void SwitchMusicTrack(int track)
    {
        switch ((Mission.eMusicTheme)track)
        {
            case Mission.eMusicTheme.Desert: audio_music = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Music_Ingame_Desert); break;
            case Mission.eMusicTheme.Taiga: audio_music = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Music_Ingame_Tajga); break;
            case Mission.eMusicTheme.Autumn: audio_music = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Music_Ingame_Skandinav); break;
            default: break;
        }

        if (audio_music != null)
        {
            audio_music.start();
            audio_music.getParameter("Attack", out audio_music_param);
            audio_music_param.setValue(1);
            lastIngameMusicState = 1;
        }
    }

    /// <summary>
    /// If music is enabled, picks the in-game track from the mission's theme and starts it in the
    /// calm state.
    /// </summary>
    public void InitMusic()
    {
        if (User.IsMusicEnabled)
        {
            switch (mission.MusicTheme)
            {
                case Mission.eMusicTheme.Desert:
                    audio_music = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Music_Ingame_Desert);
                    break;
                case Mission.eMusicTheme.Taiga:
                    audio_music = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Music_Ingame_Tajga);
                    break;
                case Mission.eMusicTheme.Autumn:
                    audio_music = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Music_Ingame_Skandinav);
                    break;
                default:
                    break;
            }

            if (audio_music != null)
            {
                audio_music.start();
                audio_music.getParameter("Attack", out audio_music_param);
                audio_music_param.setValue(1);
                lastIngameMusicState = 1;
            }
        }
    }

    /// <summary>
    /// Combat music. Once a second has passed since the last switch, live projectiles raise Attack
    /// to 6. After 15 seconds at 6 with no projectiles at a check, it drops back to 1. A fight that
    /// ends 3 s after the switch to 6 keeps combat music for 12 more seconds.
    /// </summary>
    public void CheckMusic()
    {
        if (musicCheckTime >= 1f && audio_music != null)
        {
            if (ammos.Count > 0)
            {
                if (lastIngameMusicState == 1)
                {
                    audio_music_param.setValue(6);
                    lastIngameMusicState = 6;
                    musicCheckTime = 0f;
                }
            }
            else if (lastIngameMusicState == 6)
            {
                if (musicCheckTime >= 15f)
                {
                    audio_music_param.setValue(1);
                    lastIngameMusicState = 1;
                    musicCheckTime = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Stops the music event at once and releases it.
    /// </summary>
    public void DestroyMusic()
    {
        if (audio_music != null)
        {
            audio_music.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_music.release();
            audio_music = null;
        }
    }

    /// <summary>
    /// Alarms play only during play, at most once per 10 seconds.
    /// </summary>
    public void PlayAlarmSound()
    {
        if (State == eState.inprogress)
        {
            if (alarmTime > 10f)
            {
                alarmTime = 0f;
                SoundManager.Instance.PlayAlarm();
            }
        }
    }

    /// <summary>
    /// The thunder parameter peaks at 6 and drops back to 0 after 2 seconds.
    /// </summary>
    public void PlayThunderSound()
    {
        if (audio_ambient_thunder != null)
        {
            audio_ambient_thunder.setValue(6);
            Util.CallWithDelay(() => { StopThunderSound(); }, 2f);
        }
    }

    public void StopThunderSound()
    {
        if (audio_ambient_thunder != null)
        {
            audio_ambient_thunder.setValue(0);
        }
    }

    /// <summary>
    /// Cave flag. Entering or leaving refreshes the reverb of the rotor and of every mounted
    /// weapon, so the four weapon lists must be non-null.
    /// </summary>
    public bool isInCave;

    public void EnterCave()
    {
        isInCave = true;
        if (helicopter != null)
        {
            helicopter.UpdateRotorReverb();
        }
        for (int i = 0; i < mainWeapons.Count; i++)
        {
            mainWeapons[i].UpdateShootReverb();
        }
        for (int i = 0; i < wingInnerWeapons.Count; i++)
        {
            wingInnerWeapons[i].UpdateShootReverb();
        }
        for (int i = 0; i < wingMiddleWeapons.Count; i++)
        {
            wingMiddleWeapons[i].UpdateShootReverb();
        }
        for (int i = 0; i < wingOuterWeapons.Count; i++)
        {
            wingOuterWeapons[i].UpdateShootReverb();
        }
    }

    public void ExitCave()
    {
        isInCave = false;
        if (helicopter != null)
        {
            helicopter.UpdateRotorReverb();
        }
        for (int i = 0; i < mainWeapons.Count; i++)
        {
            mainWeapons[i].UpdateShootReverb();
        }
        for (int i = 0; i < wingInnerWeapons.Count; i++)
        {
            wingInnerWeapons[i].UpdateShootReverb();
        }
        for (int i = 0; i < wingMiddleWeapons.Count; i++)
        {
            wingMiddleWeapons[i].UpdateShootReverb();
        }
        for (int i = 0; i < wingOuterWeapons.Count; i++)
        {
            wingOuterWeapons[i].UpdateShootReverb();
        }
    }

    /// <summary>
    /// Read only when InitVoices builds day ambience, so changes take effect at the next
    /// InitVoices.
    /// </summary>
    public bool isInflames = false;

    public void EnterFlames()
    {
        isInflames = true;
    }

    public void ExitFlames()
    {
        isInflames = false;
    }

    #region Save & Load

    /// <summary>
    /// Resumes after a continue. It rebuilds the helicopter only when the active type differs, sets
    /// the facing to X 0 (yaw 180°) and switches to play. It shows the HUD unless disabled, puts
    /// the camera 3 units behind the helicopter, and restarts the music and the carried counter.
    /// </summary>
    public void ContinueGame()
    {
        ChangeHelicopter(User.ActHelicopterType);
        goalX = 0f;
        X = 0f;
        isHeliAlive = true;
        ChangeState(eState.inprogress);
        CGame.gameManager.ShowHud(!disableHUD);
        CGame.cameraManager.mCamera.transform.position = helicopter.transform.position + new Vector3(0, 0, -3);
        CGame.cameraManager.tP = Vector3.zero;
        CGame.cameraManager.ResetTarget();
        StartGame();
        InitMusic();
        CGame.gameManager.hud.CollectAmmoTypes();
        CGame.gameManager.hud.SetHeliAct(0);
        onHeli = 0;
    }

    /// <summary>
    /// Frames of ignored input after a reload.
    /// </summary>
    int unableControl = 0;

    /// <summary>
    /// Checkpoint snapshot, written by Save and read by Reset.
    /// </summary>
    private float saved_elapsedTime;
    private int saved_saved;
    private int saved_destroyed;
    private int saved_next_EnemyConvoy;
    private int saved_onHeli;
    /// <summary>
    /// Respawn point. Reloads use its x and y and keep the helicopter's z.
    /// </summary>
    public Vector3 checkPoint;
    private List<GameObject> saved_cargos;
    private bool saved_MissionComplete;
    [HideInInspector]
    public bool HasSavedOnCheckpoint;
    private int saved_coins;
    private int saved_user_csoins;
    private int saved_heliCaveID;

    /// <summary>
    /// Rebuilds the helicopter at checkPoint after a crash. It reactivates the helicopter and
    /// re-attaches the wreck, restores full health and parts, stops the Rigidbody, and resets
    /// weapons, fast ropes and facing to 2. It then shows the HUD and restarts camera, music and
    /// voices. continues goes up, costing the no-continue star.
    /// </summary>
    public void LoadCheckpoint()
    {
        unableControl = 5;
        continues++;
        helicopter.gameObject.SetActive(true);
        helicopter.destroyed.SetActive(false);
        helicopter.destroyed.transform.parent = helicopter.transform;
        helicopter.playable.SetActive(true);
        helicopter.playable.transform.localPosition = Vector3.zero;
        helicopter.playable.transform.localRotation = Quaternion.Euler(0, 0, 0);
        helicopter.transform.position = new Vector3(checkPoint.x, checkPoint.y, helicopter.transform.position.z);
        helicopter.transform.parent = transform;
        health = helicopter.maxHealth;
        helicopter.SetIsKilled(false);
        helicopter.ResetParts();
        hR.Sleep();
        hR.transform.rotation = Quaternion.Euler(0, 0, 0);
        helicopter.ResetWeapons();
        helicopter.velocity = 0f;
        if (mission.Mode == Mission.eMissionMode.DeployFastRope)
        {
            if (helicopter.Info.Purpose != HelicopterInfo.ePurpose.Attack)
                CreateRopeCollector();
        }
        SaveableObject.SavedAmmo();
        goalX = 2;
        X = 2;
        xF = 0;
        yF = 0;

        isHeliAlive = true;
        CGame.gameManager.ShowHud(!disableHUD);
        CGame.cameraManager.mCamera.transform.position = helicopter.transform.position + new Vector3(0, 5, -5);
        CGame.cameraManager.tP = helicopter.transform.position;
        CGame.cameraManager.ResetTarget();
        CGame.cameraManager.ResetValues();
        StartGame();
        InitMusic();
        helicopter.InitVoices();
        hud.CollectAmmoTypes();
        Cargo.Xs.Clear();
    }

    /// <summary>
    /// Spawns coinNum coin prefabs from Resources at the parent's origin; zero or less spawns
    /// nothing.
    /// </summary>
    public static void CreateCoins(int coinNum, Transform _parent)
    {
        if (coinNum > 0)
        {
            GameObject coinPrefab = Resources.Load("coin") as GameObject;
            for (int i = 0; i < coinNum; i++)
            {
                GameObject coin = Instantiate<GameObject>(coinPrefab);
                coin.transform.parent = _parent;
                coin.transform.localRotation = Quaternion.Euler(0, 0, 0);
                coin.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Pickup feedback. The first passenger switches the music to combat, and pickups while not
    /// landed add to the user's airborne pickup tally.
    /// </summary>
    public void SoldierOnHeli()
    {
        hud.SetHeliAct(onHeli);
        CGame.cameraManager.ResetTarget();
        SoundManager.Instance.PlayGUISoldierPickUp();
        if (onHeli == 1 && audio_music_param != null)
        {
            audio_music_param.setValue(6);
        }
        if (!helicopter.isLanded)
        {
            User.PickedUpSoldiersWithoutLanding++;
        }

    }

    /// <summary>
    /// Same HUD and music update for cargo, without the pickup sound and tally.
    /// </summary>
    public void CargoOnHeli()
    {
        hud.SetHeliAct(onHeli);
        CGame.cameraManager.ResetTarget();
        if (onHeli == 1 && audio_music_param != null)
        {
            audio_music_param.setValue(6);
        }

    }

    /// <summary>
    /// A delivery. saved goes up, the HUD updates, and the music calms once nobody is aboard. The
    /// transport achievement gets 1 each time. Another achievement is reported when saved is one
    /// below the total and the soldier collector is empty.
    /// </summary>
    public void SoldierSaved(Soldier s)
    {
        saved++;
        hud.SetHeliAct(onHeli);
        hud.SetSavedAct(saved);
        if (onHeli == 0 && audio_music_param != null)
        {
            audio_music_param.setValue(1);
        }
        if (PluginManager.social != null)
        {
            PluginManager.social.ReportAchievement(eAchievement.Transport200Soldiers, 1);
        }
        if (saved == soldiers.Length - 1 && helicopter.soldierCollector.isEmpty && PluginManager.social != null)
        {
            PluginManager.social.ReportAchievement(eAchievement.Bunda, 100);
        }
        User.SavedSoldiers++;
    }

    /// <summary>
    /// Cargo delivery, with the same counting and music handling but no achievements.
    /// </summary>
    public void CargoSaved()
    {
        saved++;
        hud.SetHeliAct(onHeli);
        hud.SetSavedAct(saved);
        if (onHeli == 0 && audio_music_param != null)
        {
            audio_music_param.setValue(1);
        }
    }

	/// <summary>
	/// The getter sums the helicopter's main weapon ammo. The setter ignores the assigned value
	/// and, when the total is non-zero, removes one round from the first non-empty weapon, so [0,
	/// 5, 3] becomes [0, 4, 3].
	/// </summary>
	public static int CargoHeliCombinedAmmo
	{
		get { return GetCombinedAmmo(); }
		set
		{
			if (GetCombinedAmmo() != 0)
			{
				SetCombinedAmmo();
			}
		}
	}

	static int GetCombinedAmmo()
	{
		int combinedAmmo = 0;
		for (int i = 0; i < CGame.gameManager.helicopter.mainWeapons.Count; i++)
		{
			combinedAmmo += CGame.gameManager.helicopter.mainWeapons[i].CurrentAmmo;
		}
		return combinedAmmo;
	}

	static void SetCombinedAmmo()
	{
		for (int i = 0; i < CGame.gameManager.helicopter.mainWeapons.Count; i++)
		{
			if (CGame.gameManager.helicopter.mainWeapons[i].CurrentAmmo != 0)
			{
				CGame.gameManager.helicopter.mainWeapons[i].CurrentAmmo -= 1;
				break;
			}
		}
	}

	/// <summary>
	/// Counts a destroyed enemy per mode. SearchAndDestroy shows the count unless the enemy is
	/// tagged Player. CloseAirSupport and Escort count every kill but show it only for
	/// Player-tagged ones. PrecisionStrike counts flagged targets, and AttackSupply recomputes from
	/// convoy kills. destroyedEnemies rises in every mode.
	/// </summary>
	public void EnemyDestroyed(EnemyController c)
	{
		if (mission.Mode == Mission.eMissionMode.SearchAndDestroy)
		{
			destroyed++;
			if (c.tag != "Player")
			{
				hud.SetSavedAct(destroyed);
			}
		}
		else if (mission.Mode == Mission.eMissionMode.CloseAirSupport || mission.Mode == Mission.eMissionMode.Escort)
		{
			destroyed++;

			if (c.tag == "Player")
			{
				hud.SetSavedAct(destroyed);
			}
		}
		else if (mission.Mode == Mission.eMissionMode.PrecisionStrike)
		{
			if (c.mustBeDestroyed)
			{
				destroyed++;
				if (!CGame.Instance.IsTutorial)
					hud.SetSavedAct(destroyed);
			}
		}
		else if (mission.Mode == Mission.eMissionMode.AttackSupply)
		{
			int convoyDestroyed = 0;
			for (int i = 0; i < targetConvoys.Length; i++)
			{
				convoyDestroyed += targetConvoys[i].GetKilledMemberCount();
			}
			destroyed = convoyDestroyed;
			hud.SetSavedAct(convoyDestroyed);
		}
		CGame.cameraManager.RemoveEnemy(c.transform);
		destroyedEnemies++;
	}
	
    /// <summary>
    /// Convoy vehicles. AttackSupply counts each as destroyed, and in Escort a Player-tagged one is
    /// a friendly loss that lowers saved.
    /// </summary>
    public void EnemyDestroyed(JeepConvoy c)
	{
		if (mission.Mode == Mission.eMissionMode.AttackSupply)
		{
			destroyed++;
			hud.SetSavedAct(destroyed);
		}

		if (mission.Mode == Mission.eMissionMode.Escort && c.tag == "Player")
		{
			saved -= 1;
			hud.SetSavedAct(saved);
		}
        CGame.cameraManager.RemoveEnemy(c.transform);
	}
    #endregion

    #region Vehicle Weapons

    void ContinueFromLastCheckpoint()
    {
    }

    /// <summary>
    /// Finds the first SafeZone within 5 units of t (squared distance under 25) and writes its
    /// position. position is left unchanged when none is near.
    /// </summary>
    public bool GetCheckpointPosition(Transform t, ref Vector3 position)
    {
        for (int i = 0; i < safeZones.Length; i++)
        {
            if ((t.position - safeZones[i].transform.position).sqrMagnitude < 5 * 5)
            { 
                position = safeZones[i].transform.position;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// After the base snapshot, records counters, coins, the cargo list and the helicopter's cave
    /// id. The cargo list is a new list sharing the same objects.
    /// </summary>
    protected override void Save()
    {
        base.Save();
        saved_elapsedTime = elapsedTime;
        saved_saved = saved;
        saved_destroyed = destroyed;
        saved_next_EnemyConvoy = next_EnemyConvoy;
        saved_onHeli = onHeli;
        saved_MissionComplete = missionComplete;
        saved_coins = CGame.gameManager.CollectedCoins;
        saved_user_csoins = User.coins;
        saved_cargos = new List<GameObject>();
        for (int i = 0; i < cargos.Count; i++)
        {
            saved_cargos.Add(cargos[i]);
        }
        saved_heliCaveID = helicopter.caveID;
    }

    /// <summary>
    /// Restores the snapshot. Counters and coins go back, and cargo is rebuilt with every entry and
    /// its zones hidden, then only the first cargo and its zones are shown. Ropes are repositioned,
    /// the completion delay resets to 2 s, and ChangeState(inprogress) refreshes the HUD and
    /// convoys.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        elapsedTime = saved_elapsedTime;
        saved = saved_saved;
        destroyed = saved_destroyed;
        next_EnemyConvoy = saved_next_EnemyConvoy;
        onHeli = saved_onHeli;
        missionComplete = saved_MissionComplete;
        CGame.gameManager.CollectedCoins = saved_coins;
        User.coins = saved_user_csoins;
        cargos = new List<GameObject>();
        for (int i = 0; i < saved_cargos.Count; i++)
        {
            cargos.Add(saved_cargos[i]);
            saved_cargos[i].SetActive(false);
            Cargo cargo = saved_cargos[i].GetComponent<Cargo>();
            if (cargo)
            {
                for (int j = 0; j < cargo.safeZones.Count; j++)
                {
                    cargo.safeZones[j].gameObject.SetActive(false);
                }
            }
        }
        if (cargos.Count > 0)
        {
            cargos[0].SetActive(true);
            Cargo firstCargo = saved_cargos[0].GetComponent<Cargo>();
            if (firstCargo)
            {
                for (int j = 0; j < firstCargo.safeZones.Count; j++)
                {
                    firstCargo.safeZones[j].gameObject.SetActive(true);
                }
            }
        }
        ResetRopes();
        missionCompleteTimer = 2f;
        helicopter.caveID = saved_heliCaveID;
        ChangeState(eState.inprogress);
    }

    #endregion

    #region Buildings

    /// <summary>
    /// Orders each soldier that is not yet seated to go to the helicopter.
    /// </summary>
    public void SendAllSoldiersToHeli()
    {
        for (int i = 0; i < soldiers.Length; i++)
        {
            if (!soldiers[i].GetComponent<Soldier>().takePlace)
            {
                soldiers[i].GetComponent<Soldier>().GoToHeli(true);
            }
        }
    }

    #endregion

    #region Logic

    /// <summary>
    /// The state switch with all its side effects. Call it once per transition, because failed and
    /// success start a coroutine and register results on every call.
    /// </summary>
    public void ChangeState(eState newState)
    {
        State = newState;
        switch (State)
        {
            // Entering play activates the current enemy convoy for CloseAirSupport, the strike
            // modes and Build, and shows the convoys for Escort and AttackSupply. It sets the HUD
            // counters, and in Build shows only the first cargo with its first zone.
            case eState.inprogress:
                hud.SetSavedAct(saved);
                if (mission.Mode == Mission.eMissionMode.CloseAirSupport && enemiConvoys.Length > next_EnemyConvoy)
                {
                    enemiConvoys[next_EnemyConvoy].gameObject.SetActive(true);
                }
                if (mission.Mode == Mission.eMissionMode.SearchAndDestroy || mission.Mode == Mission.eMissionMode.PrecisionStrike)
                {
                    if (enemiConvoys.Length > next_EnemyConvoy)
                    {
                        enemiConvoys[next_EnemyConvoy].gameObject.SetActive(true);
                    }
                }
                if (mission.Mode == Mission.eMissionMode.SearchAndDestroy || mission.Mode == Mission.eMissionMode.PrecisionStrike || mission.Mode == Mission.eMissionMode.AttackSupply)
                {
                    hud.SetSavedAct(destroyed);
                }
                if (mission.Mode == Mission.eMissionMode.Build)
                {
                    if (enemiConvoys.Length > 0)
                        enemiConvoys[next_EnemyConvoy].gameObject.SetActive(true);
                }
                if (mission.Mode == Mission.eMissionMode.CloseAirSupport)
                {
                    hud.SetSavedMax((int)toBeDefended.GetFullHealth());
                }
                if (mission.Mode == Mission.eMissionMode.AttackSupply || mission.Mode == Mission.eMissionMode.Escort)
                {
                    for (int i = 0; i < targetConvoys.Length; i++)
                    {
                        targetConvoys[i].gameObject.SetActive(true);
                        if (mission.Mode == Mission.eMissionMode.AttackSupply)
                        {
                            targetConvoys[i].SetRelation(eRelation.eR_WantedEnemy);
                        }
                    }
                }
                if (mission.Mode == Mission.eMissionMode.Build)
                {
                    if (cargos.Count > 0)
                    {
                        cargos[0].SetActive(true);
                        cargos[0].GetComponent<Cargo>().safeZones[0].SetActive(true);
                        for (int i = 1; i < cargos.Count; i++)
                        {
                            cargos[i].SetActive(false);
                            cargos[i].GetComponent<Cargo>().safeZones[0].SetActive(false);
                        }
                    }
                }
                hud.CollectAmmoTypes();
                hud.SetHeliAct(onHeli);
                hud.UpdateCoins();
                break;
            // Failure closes the tutorial popup, records the height for the hover, hides the HUD
            // and clears the no-respawn flag. It logs analytics with deathType, stops the music
            // and opens the failure popup a second later. Failing in the tutorial earns an
            // achievement.
            case eState.failed:

                if (CGame.popupLayer.IsTutorialOpen())
                {
                    CGame.popupLayer.CloseTutorialGUI();
                }

                failedHeight = helicopter.transform.position.y;
                ShowHud(false);
                Result failedResult = new Result();
                failedResult.mission = mission;
                failedResult.deathType = deathType;
                ironbirdachi = false;
                User.gamestartend = true;
                UserAnalytics.MissionFailedEvent(mission.AppLevel, failedResult.deathType);
                DestroyMusic();
                StartCoroutine(ShowMissionFailed(failedResult));
                if (CGame.gameManager.mission.AppLevel == CGame.eApplicationLevel.tutorial)
                {
                    if (PluginManager.social != null)
                    {
                        PluginManager.social.ReportAchievement(eAchievement.DestroyHeliInTutorial, 100);
                    }
                }
                break;
            // Success stars: 1 base, +1 for finishing within TimeLimit, +1 for no continues. For
            // example, 80 s against a 90 s limit after one reload gives 2.
            case eState.success:
                if (CGame.popupLayer.IsTutorialOpen())
                {
                    CGame.popupLayer.CloseTutorialGUI();
                }

                UserAnalytics.MissionSuccessEvent(mission.AppLevel);
                ShowHud(false);
                Result result = new Result();
                result.mission = mission;
                result.ElapsedTime = elapsedTime;
                result.rewardStars = 1;
                if (result.ElapsedTime <= mission.TimeLimit)
                {
                    result.rewardStars++;
                }
                if (continues == 0)
                {
                    result.rewardStars++;
                }

                // Progress advances only when this mission is the user's current frontier level.
                if (mission.Level == User.ActLevel)
                {
                    User.ActLevel++;
                    User.LastLevelPlayed = User.ActLevel;
                }
                // Mission rewards are bit flags: 1 completed, 2 within time, 4 without continues.
                // Bit 1 already set marks this run as a replay. Tutorials set none of them.
                bool completedBefore = (User.Missionrewards[mission.Level] & 1) == 1;
                result.completedBefore = completedBefore;
                if (mission.AppLevel != CGame.eApplicationLevel.tutorial)
                {
                    User.Missionrewards[mission.Level] |= 1;
                    User.CurrentMissionrewards = 1;

                    if (result.ElapsedTime <= mission.TimeLimit)
                    {
                        User.Missionrewards[mission.Level] |= 2;
                        User.CurrentMissionrewards |= 2;
                    }
                    if (continues == 0)
                    {
                        User.Missionrewards[mission.Level] |= 4;
                        User.CurrentMissionrewards |= 4;
                    }
                }
                User.CompleteMission(mission.Level, result.ElapsedTime);
                // Replays scale the completion reward by MissionRewardMultiplier, and collected
                // coins are added on top. The tutorial pays collected coins only.
                var rewardCoin = (int)(mission.RewardComplete * (completedBefore ? CGame.Instance.MissionRewardMultiplier : 1));
                if (mission.AppLevel != CGame.eApplicationLevel.tutorial)
                {
                    result.coins = rewardCoin;
                    User.RegisterCoin((int)(collectedCoins + mission.RewardComplete * (completedBefore ? CGame.Instance.MissionRewardMultiplier : 1)));
                }
                else
                {
                    result.coins = 0;
                    User.RegisterCoin(collectedCoins);
                }

                User.Save(true);
                result.BestTime = User.GetMissionTime(mission.Level);
                User.gamestartend = true;
                User.CheckStarAchi();

                if(helicopter.Purpose == HelicopterInfo.ePurpose.Cargo)
                    if (!(mission.Mode == Mission.eMissionMode.Build || mission.Mode == Mission.eMissionMode.Cargo || mission.Mode == Mission.eMissionMode.Deploy || mission.Mode == Mission.eMissionMode.DeployFastRope || mission.Mode == Mission.eMissionMode.Soldier))
                        if(PluginManager.social != null)
                            PluginManager.social.ReportAchievement(eAchievement.CompleteAttackWithCargo, 100);
                
                // The no-respawn achievement is checked on the last mission; any failure clears
                // ironbirdachi.
                if (mission.Level == GameSettings.Missions.Count)
                {
                    if (ironbirdachi == true)
                    {
                        if (PluginManager.social != null)
                        {
                            PluginManager.social.ReportAchievement(eAchievement.CompleteLastMissionWithoutRespawn, 100);
                        }
                    }
                }

                hud.EmptyAmmoAchi();

                DestroyMusic();
                // The leaderboard is chosen by matching the app level's enum name to an
                // eLeaderboard name. The score is the time in milliseconds, so 83.5 s submits
                // 83500.
                if (PluginManager.social != null && mission.AppLevel != CGame.eApplicationLevel.tutorial)
                {
                    string level = System.Enum.GetName(typeof(CGame.eApplicationLevel), mission.AppLevel);
                    if (System.Enum.IsDefined(typeof(eLeaderboard), level))
                    {
                        PluginManager.social.SubmitScore((eLeaderboard)System.Enum.Parse(typeof(eLeaderboard), level), System.Convert.ToInt64(result.ElapsedTime * 1000));
                    }
                }
                if (mission.AppLevel == CGame.eApplicationLevel.tutorial)
                {
                    StartCoroutine(ShowTutorialSuccessGUI(result));
                }
                else
                {
                    User.nextRateAsk--;
                    StartCoroutine(ShowMissionCompleted(result));
                }
                break;
        }
    }

    /// <summary>
    /// Each of the three result popups opens one second after the state change.
    /// </summary>
    IEnumerator ShowTutorialSuccessGUI(Result r)
    {
        yield return new WaitForSeconds(1f);
        CGame.popupLayer.ShowTutorialSuccessGUI(r);
    }

    IEnumerator ShowMissionCompleted(Result r)
    {
        yield return new WaitForSeconds(1f);
        CGame.popupLayer.ShowMissionCompletedGUI(r);
    }

    IEnumerator ShowMissionFailed(Result r)
    {
        yield return new WaitForSeconds(1f);
        CGame.popupLayer.ShowMissionFailedGUI(r);
        // After a failure, a notification prompt also appears when the user was asked before and
        // has no lives left.
        if (User.askedForNotification && User.Lifes < 1)
        {
            CGame.popupLayer.ShowNotificationGUI();
        }
    }

    public void StartGame()
    {
        
    }

    /// <summary>
    /// Direct control. Tap applies one-off impulses; Hold applies continuous forces five times
    /// larger per call. With x 1 and y 1 in Tap mode, this gives a roll impulse of 0.05, a world
    /// push of (-0.5, 0.5) and 3 along the helicopter's up.
    /// </summary>
    public void MoveHeli(float x, float y)
    {
        if (isHeliAlive)
        {
            if (control == cMode.Tap)
            {
                hR.AddTorque(Vector3.forward * x * 0.05f, ForceMode.Impulse);
                hR.AddForce(new Vector3(-x * 0.5f, y * 0.5f, 0), ForceMode.Impulse);
                hR.AddRelativeForce(Vector3.up * y * 3, ForceMode.Impulse);
            }
            else if (control == cMode.Hold)
            {
                hR.AddTorque(Vector3.forward * x * 0.25f, ForceMode.Force);
                hR.AddForce(new Vector3(-x * 2.5f, y * 2.5f, 0), ForceMode.Force);
                hR.AddRelativeForce(Vector3.up * y * 15, ForceMode.Force);
            }
        }
    }

    #endregion

    #region Achievment

    /// <summary>
    /// Enemies destroyed this run in any mode; tutorial success needs at least 3.
    /// </summary>
    [HideInInspector]
    public int destroyedEnemies = 0;
    /// <summary>
    /// True until a failure. On the last mission it grants the no-respawn achievement.
    /// </summary>
    public bool ironbirdachi = true;

    #endregion
}
