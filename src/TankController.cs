/*
 * Drives an enemy tank built on EnemyController. Each frame it turns toward its target on the
 * ground plane and eases its speed up or down, moving itself unless it belongs to a convoy. It
 * also advances the wheel and track animation counters, keeps a looping FMOD movement sound in
 * step with the sound setting, and destroys itself when its life runs out or it tips over.
 * AttackHeli and SetShootTarget switch the rocket shooter on and off. KillTank swaps in the wreck,
 * spawns soldiers, confirms the kill to the player's weapons aimed at it, and reports to the game
 * manager.
 */
using System;
using System.Collections;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class TankController : EnemyController
{
    [Serializable]
    public class wheel
    {
        public Material[] frameMaterial;

        public int materialID;
    }
    
    public wheel wheelControl;

    public RocketShooter rocketShooter;

    public wheel cPControl;

    /// <summary>
    /// Step counters for the wheel and track animations, advanced from the frameC and frameCp
    /// accumulators in Update.
    /// </summary>
    private int wIdx;

    private int cpIdx;

    private float frameC;

    private float frameCp;

    private float cpOffset;

    public float speed;

    private Vector3 mPos;

    private Vector3 tPos;

    private Quaternion nR;

    private bool attackStarted;
    
    private FMOD.Studio.EventInstance audio_movement;
    private FMOD.Studio.ParameterInstance audio_movement_distance;


    protected override void Awake()
    {
        base.Awake();
    }

    public int coinNum = 3;

    protected override void Start()
    {
        // Coins are created against the wreck object, which KillTank later detaches and shows.
        GameManager.CreateCoins(coinNum, this.destroyed.transform);

        base.Start();
        this.tr = base.transform;
        this.InitVoices();
    }

    protected override void Update()
    {
        base.Update();
        // Cleared every frame and set again only for convoy members with a nonzero go.
        this.goForward = false;
        if (!this.isKilled)
        {
            if (!this.stationary)
            {
                if (this.go != 0f && CGame.gameManager.isHeliAlive && this.target)
                {
                    this.tPos = new Vector3(this.target.transform.position.x, 0f, this.target.transform.position.z);
                    this.mPos = new Vector3(this.tr.position.x, 0f, this.tr.position.z);
                    // Y is zeroed on both points so the tank turns only about the vertical axis.
                    this.nR = Quaternion.LookRotation(this.tPos - this.mPos);
                    this.tr.rotation = Quaternion.Slerp(this.tr.rotation, this.nR, Time.deltaTime);
                    // Speed rises by 1 per second while driving and falls by 2 per second
                    // otherwise.
                    this.speed += Time.deltaTime;
                    this.actualSpeed = speed;
                }
                else
                {
                    this.speed -= Time.deltaTime * 2f;
                    this.actualSpeed = speed;
                }
                // The clamped value is written back to speed as well, so speed stays within 0..2.
                // From rest the tank needs 2 seconds to reach 2, and 1 second to stop.
                this.actualSpeed = speed = Mathf.Clamp(this.speed, 0f, 2f);

                if (this.myConvoj)
                {
                    // Convoy members don't move themselves; goForward reports the intent instead.
                    this.goForward = this.go != 0f;
                }
                else
                {
                    // go scales the motion and sets its sign, so a negative go backs the tank up.
                    this.tr.Translate(Vector3.forward * Time.deltaTime * this.speed * this.go);
                }
                this.frameC += Time.deltaTime * this.speed;
                this.frameCp += Time.deltaTime * this.speed;
                // Wheel frames step every 0.3 of accumulated speed-time and track frames every
                // 0.15, so the tracks animate twice as fast. At speed 2 the wheel index steps
                // about every 0.15 seconds.
                if (this.frameC > 0.3f)
                {
                    this.wIdx++;
                    this.frameC = 0f;
                }
                if (this.frameCp > 0.15f)
                {
                    this.cpIdx++;
                    this.frameCp = 0f;
                }
            }
            if (!this.isKilled)
            {
                // The movement sound is created or released as the user's sound setting changes.
                if (User.IsSoundEnabled)
                {
                    if (this.audio_movement == null)
                    {
                        InitVoices();
                    }
                }
                else if (this.audio_movement != null)
                {
                    DestroyVoices();
                }
            }
            // A dot product below 0.1 means the tank's up axis is more than about 84 degrees from
            // vertical.
            if (this.life <= 0f || Vector3.Dot(this.tr.up, Vector3.up) < 0.1f)
            {
                this.KillTank();
            }

            // KillTank above nulls the event, so a tank killed this frame skips these updates.
            if (audio_movement != null)
            {
                var _3dattributes = RuntimeUtils.To3DAttributes(gameObject);
                audio_movement.set3DAttributes(_3dattributes);
            }
            
            if (audio_movement_distance != null)
            {
                // The Distance parameter gets the distance to the main camera, clamped to 0..20.
                audio_movement_distance.setValue(Mathf.Clamp(Vector3.Distance(tr.position, CGame.mainCamera.position), 0, 20));
            }
        }
    }

    /// <summary>
    /// Waits half a second first when the tank is more than 15 units from z = 0.
    /// </summary>
    public override IEnumerator AttackHeli(bool attack)
    {
        if (Mathf.Abs(base.transform.position.z) > 15f)
        {
            yield return new WaitForSeconds(0.5f);
        }
        if (attack)
        {
            // attackStarted makes repeated attack requests activate the rocket shooter only once.
            if (!this.attackStarted)
            {
                if (this.rocketShooter != null)
                {
                    this.rocketShooter.Activate(true);
                }
                this.attackStarted = true;
            }
        }
        else
        {
            this.attackStarted = false;
            if (this.rocketShooter != null)
            {
                this.rocketShooter.Activate(false);
            }
            // Tanks outside a convoy stop, while convoy members keep their go.
            this.go = (this.myConvoj ? this.go : 0f);
            // Nothing follows this wait, so it only delays the end of the coroutine.
            yield return new WaitForSeconds(5f);
        }
        yield break;
    }

    private void OnDisable()
    {
        DestroyVoices();
    }

    private void KillTank()
    {
        if (!this.isKilled)
        {
            Logger.Log(this.gameObject.name + " killed!");
            this.alive.SetActive(false);
            // The wreck is unparented so it stays visible after this object is deactivated below.
            this.destroyed.transform.parent = null;
            this.destroyed.SetActive(true);
            this.isKilled = true;
            
            DestroyVoices();
            
            // Non-player tanks leave two enemy soldiers, each placed within one unit of the wreck
            // on each horizontal axis.
            if (base.gameObject.tag != "Player")
            {
                Vietcong vietcong = (Vietcong)UnityEngine.Object.Instantiate(Storage.Instance.p_enemy_soldier);
                vietcong.transform.position = this.destroyed.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
                vietcong = (Vietcong)UnityEngine.Object.Instantiate(Storage.Instance.p_enemy_soldier);
                vietcong.transform.position = this.destroyed.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
            }
            else
            {
                Logger.Log("SPAWN FRIENDLIES");
            }
            SoundManager.Instance.PlayExplosion(tr, 35f);
            this.target = null;
            
            
            if (this.rocketShooter != null)
            {
                this.rocketShooter.SetTarget(null);
                this.rocketShooter.Activate(false);
            }
            this.SetShootTarget(null, float.MaxValue);
            // Every weapon list is scanned, and each weapon aimed at this tank gets KillConfirm.
            for (int j = 0; j < CGame.gameManager.mainWeapons.Count; j++)
            {
                if (CGame.gameManager.mainWeapons[j].target == this.tr)
                {
                    CGame.gameManager.mainWeapons[j].KillConfirm();
                }
            }
            for (int k = 0; k < CGame.gameManager.wingInnerWeapons.Count; k++)
            {
                if (CGame.gameManager.wingInnerWeapons[k].target == this.tr)
                {
                    CGame.gameManager.wingInnerWeapons[k].KillConfirm();
                }
            }
            for (int l = 0; l < CGame.gameManager.wingMiddleWeapons.Count; l++)
            {
                if (CGame.gameManager.wingMiddleWeapons[l].target == this.tr)
                {
                    CGame.gameManager.wingMiddleWeapons[l].KillConfirm();
                }
            }
            for (int m = 0; m < CGame.gameManager.wingOuterWeapons.Count; m++)
            {
                if (CGame.gameManager.wingOuterWeapons[m].target == this.tr)
                {
                    CGame.gameManager.wingOuterWeapons[m].KillConfirm();
                }
            }
            // Deactivating runs OnDisable, whose DestroyVoices does nothing here because the event
            // is already null.
            base.gameObject.SetActive(false);
            CGame.gameManager.radar.Remove(base.gameObject.transform);
            CGame.gameManager.EnemyDestroyed(this);
        }
    }

    private void InitVoices()
    {
        audio_movement = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Vehicle_Movement_03);
        if (audio_movement != null)
        {
            audio_movement.start();
            // Keeps a handle to the Distance parameter, which Update sets every frame.
            audio_movement.getParameter("Distance", out audio_movement_distance);
        }
    }

    private void DestroyVoices()
    {
        if (audio_movement != null)
        {
            audio_movement.stop(STOP_MODE.IMMEDIATE);
            audio_movement.release();
            // Nulling both handles is what the null checks in Update and any second call rely on.
            audio_movement = null;
            audio_movement_distance = null;
        }
    }


    public override bool SetTarget(GameObject target, float d, GameObject shootTarget = null)
    {
        if (base.SetTarget(target, d, shootTarget))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// If the base accepts the target and there is no rocket shooter, the attack is stopped and
    /// false is returned. Otherwise the shooter gets the target, and the attack starts for a target
    /// or stops for null.
    /// </summary>
    public override bool SetShootTarget(GameObject target, float d)
    {
        if (base.SetShootTarget(target, d))
        {
            if (this.rocketShooter == null)
            {
                StartCoroutine(this.AttackHeli(false));
                return false;
            }
            this.rocketShooter.SetTarget(target);
            if (target == null)
            {
                StartCoroutine(this.AttackHeli(false));
            }
            else
            {
                StartCoroutine(this.AttackHeli(true));
            }
            return true;
        }
        return false;
    }
}
