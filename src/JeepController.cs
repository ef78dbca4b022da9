/*
 * Drives one enemy ground vehicle, inherited from EnemyController, toward its target and removes
 * it from play when it is destroyed. Update turns the jeep toward the target on the ground plane
 * and builds up or bleeds off speed. A convoy-owned jeep only raises the inherited goForward flag
 * each frame; any other jeep moves itself with Translate. KillJeep is the single death path:
 * Update calls it when life runs out or the jeep tips over, and a collision with a Player-tagged
 * object calls it too. SetShootTarget passes targets to the machine gun and starts the AttackHeli
 * coroutine that switches the gun on or off.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using FMOD.Studio;

public class JeepController : EnemyController
{
    public EnemyMG enemyMG;
    public float speed;
    
    private int wIdx,
                cpIdx,
                frameC;
    private float frameCp,
                  cpOffset;
    private Material[] newMats;
    
    private Vector3 mPos,
                    tPos;
    private Quaternion nR;
    
    /// <summary>
    /// Stays true while the machine gun is switched on, so repeated attack requests do not call
    /// Activate(true) again.
    /// </summary>
    private bool attackStarted;
    public int coinNum = 3;
    private FMOD.Studio.EventInstance audio_movement;
    private FMOD.Studio.ParameterInstance audio_movement_distance;

    protected override void Awake()
    {
        base.Awake();

        // Copies the inspector speed into the inherited actualSpeed after base.Awake has run.
        actualSpeed = speed;
    }

    protected override void Start()
    {
        // Creates the coins against the destroyed model's transform before base.Start runs.
        GameManager.CreateCoins(coinNum, destroyed.transform);
        base.Start();
        tr = transform;
        InitVoices();
    }

    protected override void Update()
    {
        base.Update();
        // Cleared every frame, so a convoy jeep moves only in frames where the branch below sets
        // it again.
        goForward = false;
        if (!isKilled)
        {
            // The jeep turns and speeds up only while it has a go factor, the helicopter is alive,
            // a target exists and the jeep is not stationary.
            if (go != 0f && CGame.gameManager.isHeliAlive && target && !stationary)
            {
                tPos = new Vector3(target.transform.position.x, 0f, target.transform.position.z);
                mPos = new Vector3(tr.position.x, 0f, tr.position.z);
                nR = Quaternion.LookRotation(tPos - mPos);
                // The turn rate scales with speed, so a jeep at speed 0 does not turn at all.
                tr.rotation = Quaternion.Slerp(tr.rotation, nR, Time.deltaTime * speed);              
                // Speed rises by 1 per second while chasing and drops by 2 per second otherwise.
                // For example, 1.5 s of chasing from rest gives 1.5, and 0.75 s without a target
                // brings it back to 0.
                speed += Time.deltaTime;
            }
            else
            {
                speed -= Time.deltaTime * 2f;
            }

            if (!stationary)
            {
                // Speed is kept in [0, 2] and copied into actualSpeed, which a convoy uses for its
                // movement.
                actualSpeed = speed = Mathf.Clamp(speed, 0f, 2f);
                if (myConvoj)
                {                    
                    goForward = !(go == 0f);
                }
                else
                {                    
                    // The go factor scales the forward step, so with go at 0 the jeep stays where
                    // it is.
                    tr.Translate(Vector3.forward * Time.deltaTime * speed * go);
                }
            }

            // A dot product below 0.1 means the jeep's up axis is tilted more than about 84
            // degrees from world up.
            if (life <= 0f || Vector3.Dot(tr.up, Vector3.up) < 0.1f)
                KillJeep();
            
            if (!isKilled)
            {
                // Creates or releases the engine sound every frame to follow the user's sound
                // setting.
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
                // Distance from the main camera is clamped to 0..20 before it is passed to the
                // FMOD parameter.
                audio_movement_distance.setValue(Mathf.Clamp(Vector3.Distance(tr.position, CGame.mainCamera.position), 0f, 20f));
            }
        }
    }

    public override IEnumerator AttackHeli(bool attack)
    {
        // A jeep more than 15 units from z = 0 waits half a second before its machine gun state
        // changes.
        if (Mathf.Abs(transform.position.z) > 15f)
            yield return new WaitForSeconds(0.5f);

        if (attack)
        {
            if (!attackStarted)
            {
                if (enemyMG != null)
                    enemyMG.Activate(true);
                attackStarted = true;
            }
        }
        else
        {
            attackStarted = false;
            if (enemyMG != null)
                enemyMG.Activate(false);
            // Only a jeep without a convoy is halted when the attack stops; a convoy jeep keeps
            // its go value.
            go = myConvoj ? go : 0f;
            yield return new WaitForSeconds(5f);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            KillJeep();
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
            alive.SetActive(false);

            // The wreck is detached first, so deactivating this object later leaves the wreck in
            // the scene.
            destroyed.transform.parent = null;
            destroyed.SetActive(true);

            // Set before any further work, so a second call from Update or a collision does
            // nothing.
            isKilled = true;

            // Two soldier prefabs are placed within one unit of the wreck on the x and z axes,
            // unless the jeep is tagged Player.
            if (gameObject.tag != "Player")
            {
                var soldier = (Vietcong) Instantiate(Storage.Instance.p_enemy_soldier);
                soldier.transform.position = destroyed.transform.position + new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));

                soldier = (Vietcong) Instantiate(Storage.Instance.p_enemy_soldier);
                soldier.transform.position = destroyed.transform.position + new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
            }
            else
            {
                Logger.Log("SPAWN FRIENDLIES");
            }

            DestroyVoices();
            // Passes 15 to PlayExplosion for a stationary jeep and 25 for a moving one.
            if (stationary)
            {
                SoundManager.Instance.PlayExplosion(tr, 15f);
            }
            else
            {
                SoundManager.Instance.PlayExplosion(tr, 25f);
            }
            target = null;
            if (enemyMG != null)
            {
                enemyMG.SetTarget(null);
                enemyMG.Activate(false);
            }
            SetShootTarget(null, float.MaxValue);

            // Every helicopter weapon in the four lists that is aimed at this transform gets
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

            gameObject.SetActive(false);

            CGame.gameManager.radar.Remove(gameObject.transform);
            
            CGame.gameManager.EnemyDestroyed(this);
        }
    }


    private void InitVoices()
    {
        // A stationary jeep never gets an engine sound.
        if (!stationary)
        {
            audio_movement = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Vehicle_Movement_01);
            if (audio_movement != null)
            {
                audio_movement.start();
                audio_movement.getParameter("Distance", out audio_movement_distance);
            }
        }
    }

    private void DestroyVoices()
    {
        if (audio_movement != null)
        {
            // Stops, releases and clears both handles, so InitVoices can later create a fresh
            // event.
            audio_movement.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_movement.release();
            audio_movement = null;
            audio_movement_distance = null;
        }
    }

    public override bool SetTarget(GameObject target, float d, GameObject shootTarget = null)
    {
        bool result = base.SetTarget(target, d, shootTarget);

        if (result)
            return true;

        return false;
    }
    
    public override bool SetShootTarget(GameObject target, float d)
    {
        bool result = base.SetShootTarget(target, d);

        // Changes are passed on only when the base class accepts the target. A null target stops
        // the attack and any other target starts it.
        if (result)
        {            
            if (enemyMG != null)
            {
                enemyMG.SetTarget(target);
            }

            if (target == null)            
                StartCoroutine(AttackHeli(false));
            else
                StartCoroutine(AttackHeli(true));

            return true;
        }

        return false;
    }
} // JeepController
