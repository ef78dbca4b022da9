/*
 * Drives one auto-aiming helicopter gun. Trigger enter and exit events fill a list with enemy
 * transforms that are in the helicopter's cave. Each Update drops inactive entries, sorts the rest
 * by distance and, once the fire interval has passed, picks the nearest one with a clear raycast.
 * It then turns the barrel toward that target and fires. Shoot activates the first pooled child
 * under ammoBox, flashes the muzzle mesh and decrements both the helicopter's per-type ammo and
 * CurrentAmmo. A looping FMOD shoot event is created, positioned and paused with the pause GUI,
 * and it is released when sound is turned off; SaveAmmos and ResetWeapon snapshot and restore ammo
 * for a restart.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System;
using FMOD.Studio;
using FMODUnity;

public class HeliWeapon : MonoBehaviour {
    public WeaponInfo.eType Type;
#region AMMO AND RATE
    [System.NonSerialized]
    public WeaponCard.eWeaponSlot slot;
    [Space(4)]
    public GameObject ammo;
    public Transform ammoBox;
    /// <summary>
    /// Entered as shots per second; Start inverts it in place into seconds between shots, so 4
    /// becomes 0.25.
    /// </summary>
    public float rateOfFire;
    public int MaxAmmo { get; set; }
#endregion
#region REACTOR ATTACK RANGE
    /// <summary>
    /// Start copies this into the radius of an attached SphereCollider, so the trigger volume that
    /// feeds targets matches the range.
    /// </summary>
    public float fireDistance;
    /// <summary>
    /// Half-width in degrees of the random spread that Shoot applies to each projectile's local x
    /// and y rotation.
    /// </summary>
    public float fireCone;
#endregion
#region VECTORS AND TARGETS
    [Space(4)]
    public Transform otherTransform;
    public Transform target;
    public Transform muzzleMesh;
#endregion
	
#region AUDIO
	/// <summary>
	/// Null while sound is disabled; Update creates or releases it to follow User.IsSoundEnabled.
	/// </summary>
	private EventInstance audio_shoot;
	private FMOD.Studio.ParameterInstance audio_shoot_distance;
	private FMOD.Studio.ParameterInstance audio_shoot_reverb;
#endregion

    [HideInInspector]
    public WeaponInfo Info;
    
    public bool attacking = false;
    private Transform tr;
    private GameObject gO;
    [NonSerialized]
    public Helicopter heli;
    
    /// <summary>
    /// Time of the last shot, or a scheduled offset after the first shot; the target search runs
    /// only once Time.time passes timer + rateOfFire.
    /// </summary>
    private float timer;
    /// <summary>
    /// Slerp speed factor: set to 4 while idle and clamped to 10..20 while attacking, so the first
    /// attacking frame jumps straight to 10.
    /// </summary>
    private float rotSpeed;
    /// <summary>
    /// firstShot makes the first Shoot of an engagement only arm a 0.1 s delay; secondShot marks
    /// the following real shot, which restarts the looping gun sound.
    /// </summary>
    private bool firstShot, secondShot;
    
    [System.NonSerialized]
    public Vector3 originalRotation;
    private float cameraDistance;
    private Ray ray;
    private bool defaultanglesetup;
    private bool shoot_paused;
    
    /// <summary>
    /// Targets currently in range, kept up to date by trigger events; List.Add allows the same
    /// transform twice and Remove drops only the first copy.
    /// </summary>
    private List<Transform> availableTargets = new List<Transform>();
    
    public int CurrentAmmo { get; set; }

    /// <summary>
    /// Launch speed used only by the Grenade trajectory solver.
    /// </summary>
    private float projectileSpeed = 5.0f;
    
    void Awake() {
        // Info is looked up in Awake so that it exists before Start reads Info.Ammo.
        Info = GameSettings.GetWeaponInfo(Type);
    }
    // Use this for initialization
    void Start() {
        SphereCollider sphere = gameObject.GetComponent<SphereCollider>();
        if(sphere != null){
            sphere.radius = fireDistance;
        }

        tr = (otherTransform != null) ? otherTransform : this.transform;
        gO = this.gameObject;

        rateOfFire = 1f/rateOfFire;
        timer = Time.time + rateOfFire;

        firstShot = true;
        
        // Hidden until the Muzzle coroutine shows it for one flash.
        muzzleMesh.GetComponent<Renderer>().enabled = false;
        
        // Default rest pose; the Cargo check below overrides it with zero angles.
        tr.localEulerAngles = new Vector3(0, 180, 180);
        
        InitVoices();
        
        // Makes sure the freshly created loop is not playing before any target appears.
        StopAudioShoot();
        
        // korrekció, hogy az helikopter rotorja jusson vissza a helyére
        if(heli != null && heli.Purpose == HelicopterInfo.ePurpose.Cargo){
            tr.localEulerAngles = Vector3.zero;
        }
      
        // init ammo
        MaxAmmo = Info.Ammo;
        // Tutorial weapons start empty while MaxAmmo still holds the full capacity.
        if(CGame.Instance.IsTutorial) {
            CurrentAmmo = 0;
        } else {
            CurrentAmmo = MaxAmmo;
        }
        // Baseline that ResetWeapon restores unless SaveAmmos moves it.
        ammoHadAtLastReset = CurrentAmmo;
    }

    // ezzel mentjuk el, hogy ha újra kell indítani a játékot, akkor mi volt startoláskor
    private int ammoHadAtLastReset = 0;
    /// <summary>
    /// Requires heli to be set; until this runs, all_ammo stays 0 and ResetWeapon would set the
    /// helicopter's stock for this type to 0.
    /// </summary>
    public void SaveAmmos() {
        ammoHadAtLastReset = CurrentAmmo;
        all_ammo = heli.ammo[Type];
    }

    private int all_ammo;
    /// <summary>
    /// Also clears the target list and the current target, so aiming starts fresh after a restart.
    /// </summary>
    public void ResetWeapon() {
        CurrentAmmo = ammoHadAtLastReset;
        heli.ammo[Type] = all_ammo;
        availableTargets.Clear();
        target = null;
    }

    // Update is called once per frame
    void Update() {
        // Stepping i back rechecks the element that shifted into the removed slot.
        for(int i = 0; i < availableTargets.Count; i++) {
            if(!availableTargets[i].gameObject.activeInHierarchy) {
                availableTargets.RemoveAt(i);
                i--;
            }
        }
        if(availableTargets.Count > 0) {
            Vector3 pos = transform.position;
            // Nearest first, so the search below tries closer targets before farther ones.
            availableTargets.Sort((t1, t2) => {
                return Vector3.Distance(t1.position, pos).CompareTo(Vector3.Distance(t2.position, pos));
            });
            // Only the transition from idle to attacking re-arms the first-shot delay.
            if(!attacking) {
                firstShot = true;
            }
            attacking = true;
        }
        else {
            // Stops the loop once, on the frame the last target leaves.
            if(attacking) StopAudioShoot();
            attacking = false;
        }
        
        if(attacking) {
            rotSpeed += Time.deltaTime;
            
            rotSpeed = Mathf.Clamp(rotSpeed, 10.0f, 20.0f);
            
            bool hasATarget = false;
            
            // The search and any shot happen only after this interval, which limits the fire rate.
            if(Time.time > timer + rateOfFire) {
                for(int i = 0; i < availableTargets.Count; i++) {
                    ray = new Ray(gameObject.transform.position, availableTargets[i].transform.position - gameObject.transform.position);
                
                    // -0.5 hogy ne üsse el maga a környezetet es helyette a célpontot
                    if(!Physics.Raycast(ray, Mathf.Max(Vector3.Distance(availableTargets[i].transform.position, gameObject.transform.position) - 0.5f, 0.0f), 512)) {
                        target = availableTargets[i];
                        hasATarget = true;
                        break;
                    }
                
                }
            }
            // The Purpose check reads the game manager's helicopter, not heli; a negative ammo
            // count falls through both branches.
            if(heli.ammo[Type] > 0 && CGame.gameManager.helicopter.Purpose != HelicopterInfo.ePurpose.Cargo) {
                if(target != null && availableTargets.Contains(target)) {
                    bool isRotatedToTarget = false;
                    
                    // Each frame it turns the fraction deltaTime*rotSpeed of the way, about 17% at
                    // 60 fps with rotSpeed 10.
                    tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(target.position - tr.position, -Vector3.up), Time.deltaTime * rotSpeed);
                    isRotatedToTarget = true;
                    
                    tr.localEulerAngles = new Vector3(ClampAngle(tr.localEulerAngles.x, -40.0f, 80.0f), tr.localEulerAngles.y, tr.localEulerAngles.z);
                    
                    // Shoot runs only on frames where the gated search just found a clear line.
                    if(hasATarget && isRotatedToTarget){
                        Shoot();
                    }
                }
            }
            else if(heli.ammo[Type] == 0) {
                StopAudioShoot();
                if(!SoundManager.Instance.IsPlayingOutOfAmmo()) SoundManager.Instance.PlayOutOfAmmo();
            }
            
            // Cargo helicopters aim and fire whenever ammo is nonzero, while the non-Cargo branch
            // above requires it to be positive.
            if(CGame.gameManager.helicopter.Purpose == HelicopterInfo.ePurpose.Cargo) {
                if(heli.ammo[Type] != 0){
                    if(target != null && availableTargets.Contains(target)){
                    bool isRotatedToTarget = false;
                    tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(target.position - tr.position, -Vector3.up), Time.deltaTime * rotSpeed);
                    isRotatedToTarget = true;
                    tr.localEulerAngles = new Vector3(ClampAngle(tr.localEulerAngles.x, -40.0f, 80.0f), tr.localEulerAngles.y, tr.localEulerAngles.z);
                    if(hasATarget && isRotatedToTarget){
                        Shoot();
                    }
                    }
                }
                else if(heli.ammo[Type] == 0) {
                    if(!SoundManager.Instance.IsPlayingOutOfAmmo()) SoundManager.Instance.PlayOutOfAmmo();
                }
            }
        }
        else{
            rotSpeed = 4.0f;
            
            if(Type == WeaponInfo.eType.Rocket || Type == WeaponInfo.eType.Gunpod || Type == WeaponInfo.eType.GunpodGatling || Type == WeaponInfo.eType.TOW) {
                // With t of 1, Slerp returns the end value, so the angles snap to zero.
                tr.localEulerAngles = Vector3.Slerp(tr.localEulerAngles, new Vector3(0, 0, 0), 1);
            }
            else {
                tr.localEulerAngles = originalRotation;
            }
        }
        
        if(User.IsSoundEnabled) {
            if(audio_shoot == null) InitVoices();
        }
        else {
            if(audio_shoot != null) DestroyVoices();
        }
	
        if(audio_shoot != null) {
            // The event follows the gun's world position every frame.
            FMOD.ATTRIBUTES_3D _3DAtts = RuntimeUtils.To3DAttributes(gameObject);
            audio_shoot.set3DAttributes(_3DAtts);
        }
		
        if(audio_shoot_distance != null) {
            // The camera distance is clamped to 0..20 before it feeds the Distance parameter.
            cameraDistance = Vector3.Distance(tr.position, CGame.mainCamera.transform.position);
            audio_shoot_distance.setValue(Mathf.Clamp(cameraDistance, 0.0f, 20.0f));
        }
		
        if(audio_shoot != null) {               
            bool paused = true;
            // Starts as true; getPaused overwrites it with the event's real state.
            audio_shoot.getPaused(ref paused);
			
            // Keeps the loop's paused state in step with the pause GUI.
            if(CGame.popupLayer.HasPauseGUI()) {
                if(!paused) {
                    audio_shoot.setPaused(true);
                }
            }
            else {
                if(paused) {
                    audio_shoot.setPaused(false);
                }
            }
        }
    }
    
    /// <summary>
    /// A tagged collider is added only when its EnemyController or JeepConvoy has the same caveID
    /// as the helicopter; colliders with neither component are ignored.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Tank" || other.gameObject.tag == "Jeep" || other.gameObject.tag == "Convoy" || other.gameObject.tag == "Cage") {
            EnemyController enemy = other.gameObject.GetComponent<EnemyController>();
            if(enemy) {
                if(enemy.caveID == CGame.gameManager.helicopter.caveID) {
                    availableTargets.Add(other.transform);
                }
            }
            else {
                JeepConvoy cc = other.GetComponent<JeepConvoy>();
                if(cc == null) {
                    return;
                }
                if(cc.caveID == CGame.gameManager.helicopter.caveID) {
                    availableTargets.Add(other.transform);
                }
            }
        }
    }
    
    void OnTriggerExit(Collider other) {
        if(other.gameObject.tag == "Tank" || other.gameObject.tag == "Jeep" || other.gameObject.tag == "Convoy" || other.gameObject.tag == "Cage") {
            availableTargets.Remove(other.transform);
        }
    }
    
    /// <summary>
    /// Lets other code drop a target, for example once it is destroyed.
    /// </summary>
    public void RemoveTarget(Transform t) {
        availableTargets.Remove(t);
    }
    
    /// <summary>
    /// Does nothing when ammoBox has no children. The first call only moves timer to now+0.1, so
    /// the next search waits until now+0.1+rateOfFire.
    /// </summary>
    void Shoot() {
        int childCount = ammoBox.childCount;
        if(childCount > 0) {
            if(firstShot) {
                firstShot = false;
                
                timer = Time.time + 0.1f;
                secondShot = true;
                return;
            }
            else {
                // Launchers play a positional one-shot for each shot; the other guns instead
                // restart their loop on the second shot.
                if(Type == WeaponInfo.eType.TOW) {
                    SoundManager.Instance.PlayOneShot(SoundManager.eSoundType.MissileLaunch, tr.position);
                } else if(Type == WeaponInfo.eType.Rocket) {
                    SoundManager.Instance.PlayOneShot(SoundManager.eSoundType.Rocket_Shoot, tr.position);
                } else if(Type == WeaponInfo.eType.GrenadeLauncherDoorMounted || Type == WeaponInfo.eType.GrenadeLauncherNose) {
                    SoundManager.Instance.PlayOneShot(SoundManager.eSoundType.GrenadeLaunch, tr.position);
                } else {
                    // Ez csak hangok játszanak le azokra az ágyúkra, amelyek soundlejátszása a kód részéről folyamatosan
                    // van, azaz nem a forgatási animáció automatikusan folyamatosan játssza le a loopolt hangot.
                    // tehát erre játszódik le csak hang:
                    // m60,minigun (és utóbbi kettő door-mounted változata)
            
                    // futtatjuk a start() kóddal a loopot
                    if(secondShot) {
                        secondShot = false;
                        
                        if(attacking && audio_shoot != null) {
                            StopAudioShoot();
                            if(User.IsSoundEnabled)
                                audio_shoot.start();
                        }
                    }

                }
            }
            
            ammo = ammoBox.GetChild(0).gameObject;
            // With fireCone 2, each of x and y is drawn from -2..2 degrees.
            ammo.transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(-fireCone, fireCone), UnityEngine.Random.Range(-fireCone, fireCone), 0);
            ammo.SetActive(true);
            
            // a lövésnél, ha szükségesek továbbdobjuk a megcélzott objektumot, amire lőtt
            if(Type == WeaponInfo.eType.TOW) {
                // Only TOW ammo receives the target; other types fly along their spread direction.
                ammo.GetComponent<Ammo>().SetTarget(target);
            }

            // Restarts the interval measured in Update.
            timer = Time.time;
            
            // starting muzzle coroutine
            StartCoroutine(Muzzle());

            // Both counters drop together; SaveAmmos and ResetWeapon keep them paired.
            heli.ammo[Type]--;
            CurrentAmmo--;
        }
    }
    
    /// <summary>
    /// Gives a random 0..90 degree roll and shows the mesh for 0.05 s.
    /// </summary>
    IEnumerator Muzzle() {
        muzzleMesh.localEulerAngles = new Vector3(muzzleMesh.localEulerAngles.x, muzzleMesh.localEulerAngles.y, UnityEngine.Random.Range(0f, 90f));
        
        muzzleMesh.GetComponent<Renderer>().enabled = true;
        yield return new WaitForSeconds(0.05f);
        muzzleMesh.GetComponent<Renderer>().enabled = false;
    }
    
    /// <summary>
    /// Used for pitch. Angles below 90 or above 270 are moved into -180..180 before clamping, then
    /// wrapped back into 0..360. For example, 300 becomes -60, is clamped to -40 and returns 320,
    /// while 100 skips the conversion and is clamped to 80.
    /// </summary>
    float ClampAngle(float angle, float min, float max) {
        if(angle < 90 || angle > 270) { // lower quadrant
            if(angle > 180) angle -= 360;  // switch to (-180,180)
            if(max > 180) max -= 360;
            if(min > 180) min -= 360;
        }
        angle = Mathf.Clamp(angle, min, max);
        if(angle < 0) angle += 360; // stay within (0,360)
        
        return angle;
    }
    
    /// <summary>
    /// Ends the engagement as if no target were in range and re-arms the first-shot delay.
    /// </summary>
    public void KillConfirm() {
        attacking = false;
        target = null;
        firstShot = true;
        StopAudioShoot();

        // a targetelést is megszűntetjük
        CGame.cameraManager.ResetTarget();
    }
    
	public void StopAudioShoot() {
		if(audio_shoot != null) audio_shoot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}
	
	/// <summary>
	/// Releases the sound event and hides the muzzle mesh when the weapon is disabled.
	/// </summary>
	void OnDisable() {
		DestroyVoices();
        StopCoroutine(Muzzle());
		
		muzzleMesh.GetComponent<Renderer>().enabled = false;
	}
    
    // reverb van apró hanghibák
    public void UpdateShootReverb() {
        // Reverb is 1 inside a cave and 0 otherwise, or when there is no game manager.
        if(audio_shoot_reverb != null) 
            audio_shoot_reverb.setValue(CGame.gameManager != null && CGame.gameManager.isInCave ? 1.0f : 0.0f);
    }
    
    private void InitVoices() {
        
        // Gunpod shares the M60 sound and GunpodGatling the minigun sound; other types only log
        // and leave audio_shoot as it was.
        switch(Type) {
        case WeaponInfo.eType.M60:
        case WeaponInfo.eType.M60DoorMounted:
        case WeaponInfo.eType.Gunpod:
        case WeaponInfo.eType.MinimiDoorMounted:
            audio_shoot = SoundManager.Instance.GetEvent(SoundManager.eSoundType.M60_Shoot);
			break;
        case WeaponInfo.eType.Minigun:
        case WeaponInfo.eType.MinigunDoorMounted:
        case WeaponInfo.eType.GunpodGatling:
            audio_shoot = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Minigun_Shoot);
            break;
        case WeaponInfo.eType.TOW:
            audio_shoot = SoundManager.Instance.GetEvent(SoundManager.eSoundType.MissileLaunch);
            break;
        case WeaponInfo.eType.Rocket:
            audio_shoot = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Rocket_Shoot);
            break;
        case WeaponInfo.eType.GrenadeLauncherNose:
        case WeaponInfo.eType.GrenadeLauncherDoorMounted:
            audio_shoot = SoundManager.Instance.GetEvent(SoundManager.eSoundType.GrenadeLaunch);
            break;
        default:
            Logger.Log("FALSE SOUND SETUP");
            break;
        }
        
        if(audio_shoot != null) {
            // The Distance and Reverb handles are taken once per created event.
            audio_shoot.getParameter("Distance", out audio_shoot_distance);
            audio_shoot.getParameter("Reverb", out audio_shoot_reverb);
            UpdateShootReverb();
        }
    }
    
    // One of the things I'm doing wrong is to initialize/ destroy AudioEvents too often.
    // This creates "Could not Create Event" errors in Console.
    private void DestroyVoices() {
        // Only the event is released; Update recreates it on the next frame while sound stays
        // enabled.
        if(audio_shoot != null) {
            StopAudioShoot();
            audio_shoot.release();
            audio_shoot = null;
            
            // Do NOT release ParamenterInstance!?
        }
    }
    
    /// <summary>
    /// Returns the lower launch angle in degrees that reaches the target at projectileSpeed, or 0
    /// when it is out of reach. With v=5, level ground, x=2 and g=9.81, the value under the root is
    /// about 240, its root is about 15.5 and atan(9.5/19.62) gives about 25.8°.
    /// </summary>
    float Grenade() {
        Vector3 targetPos = target.transform.position;
        Vector3 sourcePos = tr.position;
        
        float y = targetPos.y - sourcePos.y;
        targetPos.y = sourcePos.y = 0;
        float x = (targetPos - sourcePos).magnitude;
        float v2 = projectileSpeed * projectileSpeed,
            v4 = v2 * v2,
            g = -Physics.gravity.y;
        float underSqr = v4 -g * (g * (x * x) + 2 * y * v2);
        if(underSqr < 0) {
            Logger.Log("No Solution");
            return 0;
        }
        float underSqrt = Mathf.Sqrt(underSqr);
        // g is the gravity's size; angle2 takes the − root, the lower of the two angles, whose
        // tangent is (v² − √disc)/(g·x).
        float angle1 = Mathf.Atan((v2 + underSqrt) / (g * x)),
            angle2 = Mathf.Atan((v2 - underSqrt) / (g * x));
        return angle2 * Mathf.Rad2Deg;
    }
}
