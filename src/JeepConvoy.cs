/*
 * Moves a convoy vehicle along the ConvoyManager waypoints using rigidbody forces, and steers it
 * toward a soldier target when the vehicle has one. Update chooses where to steer and raises
 * goForward, and FixedUpdate turns that flag into forces. SoldierCapturer fills in target, and the
 * SoldierCollector decides whether that target is still followed. Touching a waypoint moves the
 * vehicle to the next index, and a waypoint the manager does not know calls Stop, which decides
 * the mission outcome. Save and Reset record and restore movement, damage and which model is
 * showing, so SaveableObject can rewind the vehicle.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using FMOD.Studio;

public class JeepConvoy : SaveableObject
{
    public EnemyMG enemyMG;
    public SoldierCollector collector;
    public SoldierCapturer soldierTrigger;
    public Transform target;  
    /// <summary>
    /// actualSpeed is the forward speed that FixedUpdate drives toward, never above maxSpeed.
    /// Projectile hits subtract from life.
    /// </summary>
    public float actualSpeed, maxSpeed = 1.5f, life;
    public bool randomRotate;
    public GameObject alive, destroyed;

    private Transform tr;
    private ConvoyManager cM;
    private Transform targetTr;
    private int wpIdx,
                wIdx,
                cpIdx;
    private float frameC,
                  frameCp,
                  cpOffset;
    private Material[] newMats;
    
    private Vector3 mPos,
                    tPos;
    private Quaternion nR;
    
    private bool attackStarted,
                 go,
                 isKilled;

    private FMOD.Studio.EventInstance audio_movement;
    private FMOD.Studio.ParameterInstance audio_movement_distance;

    public void SetConvoj(ConvoyManager o)
    {
        myConvoj = o;
    }

    protected override void Awake()
    {
        base.Awake();

        body = GetComponent<Rigidbody>();
        // Looks up the manager by the root object path "/ConvoyManager", which must exist in the
        // scene.
        cM = GameObject.Find("/ConvoyManager").GetComponent<ConvoyManager>();
        SetConvoj(cM);
        collider = GetComponent<Collider>();
    }

    public void AddDamage(float value)
    {
        life += value;
    }

    protected override void Start()
    {
        base.Start();

        tr = transform;

        // When randomRotate is set, only the yaw is randomised and the tilt is kept.
        if (randomRotate)
            tr.eulerAngles = new Vector3(tr.eulerAngles.x, Random.Range(0f, 360f), tr.eulerAngles.z);

        go = true;
        wpIdx = 0;
        // The vehicle starts by heading for waypoint 0.
        targetTr = cM.waypoints[wpIdx];
        
        InitVoices();

        CGame.gameManager.radar.Add(gameObject, RadarRelation());
    }

    /// <summary>
    /// A non-Player tag shows as an enemy on the radar. A Player-tagged vehicle shows as friendly
    /// in Escort missions and neutral in any other mode.
    /// </summary>
    eRelation RadarRelation()
    {
        if (tag != "Player")
            return eRelation.eR_Enemy;
        return CGame.gameManager.mission.Mode == Mission.eMissionMode.Escort ? eRelation.eR_Friendly : eRelation.eR_Neutral;
    }

    private Rigidbody body;
    private bool goForward;
    private int stuck;
    /// <summary>
    /// Works in three parts: it measures forward and sideways speed, pushes the rear of the vehicle
    /// toward the wanted forward speed, and cancels sideways drift.
    /// </summary>
    void FixedUpdate()
    {
        if (goForward)
        {
            var velX = Vector3.Dot(body.velocity, tr.forward);
            var velS = Vector3.Dot(body.velocity, tr.right);

            // Counts consecutive physics steps in which forward speed is under 0.01, and resets
            // the count once the vehicle moves.
            if (velX < 0.01f)
                stuck++;
            else
                stuck = 0;

            // The force is mass times the speed gap divided by the step time, which closes the gap
            // in one step. For example, mass 1000, target 1.5, current 0.5 and a step of 0.02 give
            // 50000 along forward.
            var speedDif = actualSpeed - velX;
            //http://blogs.unity3d.com/2012/11/28/tanks-physx-style-2/

            //Move Forwards
            body.AddForceAtPosition(tr.forward * (speedDif * body.mass / Time.fixedDeltaTime), tr.position - tr.forward);

            // Cancels the whole sideways velocity in one step, so the vehicle does not slide.
            body.AddForce(tr.right * (-velS * body.mass / Time.fixedDeltaTime));

            // While stuck, a force twice the pull of gravity on the body's mass pushes upward
            // through its position.
            if (stuck > 0)
            {
                body.AddForceAtPosition(-Physics.gravity * (body.mass * 2f), tr.position);
            }
        }
    }

    void Update()
    {
        // Cleared every frame, so FixedUpdate stops pushing whenever the game is not in progress
        // or the vehicle has stopped or died.
        goForward = false;
        if (go && !isKilled)
        {
            if (CGame.gameManager.State == GameManager.eState.inprogress)
            {
                // A vehicle with a collector chases a soldier only while the collector is not
                // full. Otherwise it goes back to the current waypoint.
                if (collector)
                {
                    if (target && !collector.isFull)
                    {
                        targetTr = target;
                    }
                    else
                    {
                        targetTr = cM.waypoints[wpIdx];
                    }
                }
                else
                {
                    if (target)
                    {
                        targetTr = target;
                    }
                    else
                    {
                        targetTr = cM.waypoints[wpIdx];
                    }
                }

                tPos = new Vector3(targetTr.position.x, 0f, targetTr.position.z);
                mPos = new Vector3(tr.position.x, 0f, tr.position.z);
                nR = Quaternion.LookRotation(tPos - mPos);

                // The turn rate scales with actualSpeed.
                tr.rotation = Quaternion.Slerp(tr.rotation, nR, Time.deltaTime * actualSpeed);
                // Speed rises by 1 per second up to maxSpeed. With the default 1.5 it reaches full
                // speed after 1.5 s.
                actualSpeed += Time.deltaTime;
                actualSpeed = Mathf.Clamp(actualSpeed, 0f, maxSpeed);

                goForward = true;

                // Tilt past about 60 degrees from upright (a dot product below 0.5) destroys the
                // vehicle, as running out of life does.
                if (life <= 0f || Vector3.Dot(tr.up, Vector3.up) < 0.5f)
                    KillJeep();
            }

            if (!isKilled)
            {
                if (User.IsSoundEnabled)
                {
                    if (audio_movement == null)
                        InitVoices();
                }
                else if (audio_movement != null)
                    DestroyVoices();
            }

            if (audio_movement != null)
            {
                FMOD.ATTRIBUTES_3D attributes = RuntimeUtils.To3DAttributes(gameObject);

                audio_movement.set3DAttributes(attributes);
            }
            if (audio_movement_distance != null)
            {
                audio_movement_distance.setValue(Mathf.Clamp(Vector3.Distance(tr.position, CGame.mainCamera.position), 0f, 20f));
            }
        }

        // Sends a stop request every frame once the helicopter is dead.
        if (CGame.gameManager.helicopter.IsKilled())
            StartCoroutine(AttackHeli(false));
    }


    public IEnumerator AttackHeli(bool attack)
    {
        // A vehicle more than 15 units from z = 0 waits half a second before the gun state
        // changes.
        if (Mathf.Abs(transform.position.z) > 15f)
            yield return new WaitForSeconds(0.5f);

        if (enemyMG)
        {
            if (attack)
            {
                // The gun is aimed at the helicopter only on the first start request. After that,
                // attackStarted blocks further starts until a stop request clears it.
                if (!attackStarted)
                {
                    enemyMG.Activate(true);
                    Debug.Log("attack started");
                    enemyMG.SetTarget(CGame.gameManager.helicopter.gameObject);
                    attackStarted = true;
                }
            }
            else
            {
                attackStarted = false;
                Debug.Log("attack stopped");
                enemyMG.Activate(false);
                enemyMG.SetTarget(null);
                yield return new WaitForSeconds(5f);
            }
        }
    }


    void OnTriggerEnter(Collider other)
    {
        // The projectile's Ammo damage is subtracted from life. A hit can arrive as a trigger or
        // as a collision.
        if (other.gameObject.tag == "Projectile")
        {
            Ammo ammo = other.gameObject.GetComponent<Ammo>();
            life -= ammo.damage;
        }

        if (other.CompareTag("Waypoint"))
        {
            // Only waypoints that belong to this vehicle's manager are acted on.
            if (myConvoj && myConvoj.HasWaypoint(other.gameObject))
            {
                // The manager returns the touched waypoint's index, or -1. For example, touching
                // waypoint 2 makes wpIdx 3, so the vehicle heads for the next one.
                wpIdx = cM.CheckWPIdx(other.transform);
                if (wpIdx != -1)
                {                    
                    wpIdx++;                    
                }
                else
                    Stop();
            }
        }                
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "Projectile")
        {
            Ammo ammo = other.collider.gameObject.GetComponent<Ammo>();
            life -= ammo.damage;
        }
    }

    void OnDisable()
    {
        DestroyVoices();
    }

    private void KillJeep()
    {
        if (!isKilled)
        {
            Logger.Log(gameObject.name + " killed!");

            // A collector gives up its soldiers at the wreck and is switched off, together with
            // its trigger, only when the manager's SpawnNewConvoy returns true.
            if (collector && cM.SpawnNewConvoy())
            {
                StartCoroutine(collector.EmptySlots(tr));
                collector.gameObject.SetActive(false);
                soldierTrigger.gameObject.SetActive(false);
            }

            // Two soldier prefabs appear within one unit of the wreck unless the vehicle is tagged
            // Player.
            if (gameObject.tag != "Player")
            {
                var soldier = (Vietcong)Instantiate(Storage.Instance.p_enemy_soldier);
                soldier.transform.position = destroyed.transform.position
                        + new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));

                soldier = (Vietcong)Instantiate(Storage.Instance.p_enemy_soldier);
                soldier.transform.position = destroyed.transform.position
                        + new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
            }
            else
            {
                Logger.Log("SPAWN FRIENDLIES");
            }

            alive.SetActive(false);
            // Detaching the wreck keeps it visible after this object is deactivated further down.
            destroyed.transform.parent = null;
            destroyed.SetActive(true);

            isKilled = true;

            DestroyVoices();
            SoundManager.Instance.PlayExplosion(tr, 25f);

            // Every helicopter weapon in the four lists that is aimed at this vehicle gets
            // KillConfirm.
            for (int i = 0; i < CGame.gameManager.mainWeapons.Count; i++)
                if (CGame.gameManager.mainWeapons[i].target == tr)
                    CGame.gameManager.mainWeapons[i].KillConfirm();
            for (int i = 0; i < CGame.gameManager.wingInnerWeapons.Count; i++)
                if (CGame.gameManager.wingInnerWeapons[i].target == tr)
                    CGame.gameManager.wingInnerWeapons[i].KillConfirm();
            for (int i = 0; i < CGame.gameManager.wingMiddleWeapons.Count; i++)
                if (CGame.gameManager.wingMiddleWeapons[i].target == tr)
                    CGame.gameManager.wingMiddleWeapons[i].KillConfirm();
            for (int i = 0; i < CGame.gameManager.wingOuterWeapons.Count; i++)
                if (CGame.gameManager.wingOuterWeapons[i].target == tr)
                    CGame.gameManager.wingOuterWeapons[i].KillConfirm();

            // Reports progress toward the achievement when a social plugin is present.
            if (PluginManager.social != null)
                PluginManager.social.ReportAchievement(eAchievement.Desrtoy50OfEveryEnemy, 1f);

            gameObject.SetActive(false);
            CGame.gameManager.radar.Remove(gameObject.transform);

            CGame.gameManager.EnemyDestroyed(this);
        }
    }

    /// <summary>
    /// Stops the vehicle for good and settles the mission by game state and mission mode.
    /// </summary>
    private void Stop()
    {
        go = false;

        // Reaching the end with soldiers still held fails the mission as a hostage death.
        if (collector && !collector.isEmpty && CGame.gameManager.State == GameManager.eState.inprogress)
        {
            CGame.gameManager.deathType = GameManager.eDeathType.hostages;
            CGame.gameManager.ChangeState(GameManager.eState.failed);
        }

        // In Escort mode, arrival completes the mission.
        if (CGame.gameManager.State == GameManager.eState.inprogress
            && CGame.gameManager.mission.Mode == Mission.eMissionMode.Escort)
        {
            CGame.gameManager.missionComplete = true;
        }

        // In AttackSupply mode, a convoy that gets through fails the mission.
        if (CGame.gameManager.State == GameManager.eState.inprogress
            && CGame.gameManager.mission.Mode == Mission.eMissionMode.AttackSupply)
        {
            CGame.gameManager.deathType = GameManager.eDeathType.convoyleft;
            CGame.gameManager.ChangeState(GameManager.eState.failed);
        }
    }


    private void InitVoices()
    {
        // Unlike a stationary jeep, a convoy vehicle always asks for an engine sound.
        audio_movement = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Vehicle_Movement_02);
        if (audio_movement != null)
        {
            audio_movement.start();
            audio_movement.getParameter("Distance", out audio_movement_distance);
        }
    }

    private void DestroyVoices()
    {
        if (audio_movement != null)
        {
            audio_movement.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_movement.release();
            audio_movement = null;
            audio_movement_distance = null;
        }
    }

    public bool IsKilled()
    {
        return isKilled;
    }

    private ConvoyManager myConvoj;

    new Collider collider;

    public int caveID;

    private int saved_wpIdx;
    private float saved_speed;
    private Transform saved_target;
    private bool saved_go;
    /// <summary>
    /// Records state from inherited and local fields so Reset can restore this exact moment.
    /// </summary>
    protected override void Save()
    {
        base.Save();

        saved_active = this.gameObject.activeInHierarchy;
        savedKilled = isKilled;
        saved_go = go;
        savedTransformPosition = transform.position;
        savedTransformRotation = transform.rotation;
        savedLocalPosition1 = alive.transform.localPosition;
        savedLocalRotation1 = alive.transform.localRotation;
        savedLocalPosition2 = destroyed.transform.localPosition;
        savedLocalRotation2 = destroyed.transform.localRotation;

        // The wreck is detached on death, so a dead vehicle's parent is read from the destroyed
        // model instead of the alive one.
        if (!savedKilled)
            savedParent = alive.transform.parent;
        else
            savedParent = destroyed.transform.parent;

        savedLife = life;
        saved_wpIdx = wpIdx;
        saved_speed = actualSpeed;
        saved_target = target;
    }

    protected override void Reset()
    {
        base.Reset();

        isKilled = savedKilled;
        go = saved_go;
        transform.position = savedTransformPosition;
        transform.rotation = savedTransformRotation;

        // Shows the model that matches the saved death state and puts both models back under the
        // saved parent.
        if (!savedKilled)
        {
            gameObject.SetActive(true);
            alive.SetActive(true);
            destroyed.SetActive(false);
            alive.transform.parent = savedParent;
            destroyed.transform.parent = savedParent;
        }
        else
        {
            gameObject.SetActive(false);
            alive.SetActive(false);
            destroyed.SetActive(true);
            destroyed.transform.parent = savedParent;
        }
        
        alive.transform.localPosition = savedLocalPosition1;
        alive.transform.localRotation = savedLocalRotation1;
        destroyed.transform.localPosition = savedLocalPosition2;
        destroyed.transform.localRotation = savedLocalRotation2;

        life = savedLife;
        wpIdx = saved_wpIdx;

        // When restored, the radar shows the convoy as at Start.
        if (!isKilled && saved_active)            
            CGame.gameManager.radar.Add(gameObject, RadarRelation());
        else
            CGame.gameManager.radar.Remove(gameObject.transform);

        // Speed and target are restored last, so the vehicle carries on from the saved point.
        actualSpeed = saved_speed;
        target = saved_target;
    }
}
