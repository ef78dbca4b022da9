/*
 * Drives one ground enemy: its health, its movement target, its cave visibility and radar entry,
 * and its restore on a checkpoint reset. Within a frame, callers offer targets through SetTarget
 * and SetShootTarget, which keep the nearest offer; LateUpdate then acts on the chosen target and
 * clears the distances for the next frame. Convoy members follow their assigned waypoints,
 * advancing in OnTriggerEnter and pushed by forces in FixedUpdate, while other enemies fall back
 * to the object to be defended. Save records pose, health and waypoint progress, and Reset
 * restores them along with the destroyed model's parts and coins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyController : SaveableObject
{
    public bool stationary = false;
    public bool mustBeDestroyed = false;

    public GameObject alive;
    public GameObject destroyed;
    protected Coin[] myCoins = null;
    public float life = 100;

    protected GameObject target = null;
    protected GameObject shootTarget = null;
    protected bool fireAllowd = true;
    /// <summary>
    /// Nearest target distance offered so far this frame; LateUpdate sets it back to float.MaxValue
    /// so each frame starts a new comparison.
    /// </summary>
    protected float lastTargetDistance = float.MaxValue;
    protected float lastShootTargetDistance = float.MaxValue;

    protected bool goingToWaypoint = false;
    public Transform[] waypoints;
    public int last_wp_index = 0;
    protected ConvoyManager myConvoj;
    protected float go = 0.0f;
    protected bool isKilled = false;
    public bool IsInCave = false;

    /// <summary>
    /// Forward speed, in units per second, that FixedUpdate steers a moving convoy member toward.
    /// </summary>
    const float speed = 1.75f;
    protected float actualSpeed = speed;
    private Rigidbody body;
    protected Transform tr;
    public int caveID;
    private Collider collider;
    /// <summary>
    /// Local poses of the destroyed model's parts, captured in Start and reapplied on Reset.
    /// </summary>
    List<TransformSave> transform_saves = new List<TransformSave>();
    private bool init_material;



    public virtual void SetFireAllowed(bool value)
    {
        fireAllowd = value;
    }


    protected override void Awake()
    {
        base.Awake();

        body = GetComponent<Rigidbody>();

        // A stationary enemy loses its Rigidbody at once, so body stays null and the body checks
        // below skip the physics steps.
        if (stationary)
            DestroyImmediate(body);
        tr = transform;
        collider = GetComponent<Collider>();
    }

    // An enemy the mission needs destroyed shows on radar as wanted.
    eRelation RadarRelation => mustBeDestroyed ? eRelation.eR_WantedEnemy : eRelation.eR_Enemy;

    /// <summary>
    /// Registers on every enable; the check skips registration while no game manager is set, and
    /// Start registers as well.
    /// </summary>
    void OnEnable()
    {
        if (CGame.gameManager)
            CGame.gameManager.radar.Add(gameObject, RadarRelation);
    }

    class TransformSave
    {
        public Transform _object;
        public Vector3 position;
        public Quaternion rotation;
    }

    /// <summary>
    /// Walks the tree depth first, recording each child's local position and rotation; a child
    /// carrying a Coin is skipped together with its whole subtree, because ResetCoins places coins
    /// itself.
    /// </summary>
    private void GetTransforms(Transform parent)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            Transform child = parent.transform.GetChild(i);

            if (child.GetComponent<Coin>() != null) continue;

            TransformSave _ts = new TransformSave();
            _ts._object = parent.transform.GetChild(i);
            _ts.position = _ts._object.localPosition;
            _ts.rotation = _ts._object.localRotation;
            transform_saves.Add(_ts);

            GetTransforms(_ts._object);
        }
    }

    /// <summary>
    /// Puts every coin back under the destroyed model at its local origin with no rotation and
    /// activates it, so coins moved or hidden earlier reappear.
    /// </summary>
    void ResetCoins()
    {
        if (myCoins == null)
            return;

        for (int i = 0; i < myCoins.Length; i++)
        {
            var coin = myCoins[i];
            coin.transform.parent = destroyed.transform;
            coin.transform.localRotation = Quaternion.Euler(0, 0, 0);
            coin.transform.localPosition = Vector3.zero;

            coin.gameObject.SetActive(true);
        }            
    }

    protected override void Start()
    {
        base.Start();
        
        // Passing true also finds coins on inactive objects, which matters because the destroyed
        // model can be hidden while the enemy is alive.
        myCoins = destroyed.transform.GetComponentsInChildren<Coin>(true);

        CGame.gameManager.radar.Add(gameObject, RadarRelation);

        GetTransforms(destroyed.transform);

        var tr = transform;
        RaycastHit hit = new RaycastHit();
        // Casts straight down from 10000 units above against the helicopter's ground layer to find
        // the surface over this enemy.
        if (Physics.Raycast(tr.position + Vector3.up * 10000.0f, -Vector3.up, out hit, float.MaxValue, CGame.gameManager.helicopter.groundLayer))
        {
            // The enemy counts as in a cave when that surface lies more than one unit above it: a
            // hit at y 12 with the enemy at y 5 gives 11 > 5, so true.
            IsInCave = hit.point.y - 1.0f > tr.position.y;
        }        
    }

    protected virtual void Update()
    {
        // Convoy members check for mission failure and set their collider friction to zero once;
        // other enemies enter the next branch only when the collider state disagrees with sharing
        // the helicopter's cave, since the chained comparison groups as (caveID == helicopter
        // caveID) != collider.enabled.
        if (myConvoj)
        {
            // In supply attack mode, a member standing at its last waypoint fails the mission when
            // members do not stop in order; the cast requires the manager to be an
            // EnemyConvoyManager.
            if (CGame.gameManager.State == GameManager.eState.inprogress && 
                CGame.gameManager.mission.Mode == Mission.eMissionMode.AttackSupply && waypointidx == last_wp_index - 1 &&
                !((EnemyConvoyManager)myConvoj).stopInOrder)
            {
                CGame.gameManager.deathType = GameManager.eDeathType.convoyleft;
                CGame.gameManager.ChangeState(GameManager.eState.failed);
            }
            if (!init_material)
            {
                init_material = true;
                GetComponent<Collider>().material.staticFriction = 0;
                GetComponent<Collider>().material.dynamicFriction = 0;
                GetComponent<Collider>().material.frictionCombine = PhysicMaterialCombine.Minimum;

            }
        }
        else if (caveID == CGame.gameManager.helicopter.caveID != collider.enabled)
        {
            // refresh collider, trigger state
            collider.enabled = (caveID == CGame.gameManager.helicopter.caveID);
            // Leaving the helicopter's cave freezes the body and removes the enemy from the
            // camera, from its own targets and from the helicopter's target list.
            if (!collider.enabled)
            {
                // inactive -> stop, remove trigger
                if (body)
                {
                    body.Sleep();
                    body.constraints = RigidbodyConstraints.FreezeAll;
                }                    
                CGame.cameraManager.RemoveEnemy(transform);
                SetTarget(null, float.MaxValue);
                SetShootTarget(null, float.MaxValue);
                StartCoroutine(AttackHeli(false));
                CGame.gameManager.helicopter.RemoveTarget(transform);
            }
            else
            {
                // active -> collider refresh
                if (body)
                    body.constraints = RigidbodyConstraints.None;
            }                
        }

        if (CGame.gameManager.helicopter.IsKilled())
        {
            SetShootTarget(null, float.MaxValue);
            StartCoroutine(AttackHeli(false));
        }
    }

    /// <summary>
    /// An offer of the helicopter is refused across caves. Any other offer wins only when nearer
    /// than the best so far this frame, and null always clears: offers at 30 then 20 keep 20, and a
    /// later 25 returns false.
    /// </summary>
    public virtual bool SetTarget(GameObject target, float d, GameObject shootTarget = null)
    {
        if (target == CGame.gameManager.helicopter.gameObject && caveID != CGame.gameManager.helicopter.caveID)
        {
            return false;
        }

        if (d < lastTargetDistance || target == null)
        {
            lastTargetDistance = d;

            this.target = target;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Across caves the offer becomes a clear. While firing is not allowed nothing is taken;
    /// otherwise the same nearest-wins rule as SetTarget updates the distance.
    /// </summary>
    public virtual bool SetShootTarget(GameObject target, float d)
    {
        if (caveID != CGame.gameManager.helicopter.caveID)
        {
            target = null;
            d = float.MaxValue;
        }

        if (fireAllowd == false)
        {
            return false;
        }

        if (d < lastShootTargetDistance || target == null)
        {
            lastShootTargetDistance = d;

            return true;
        }

        return false;
    }

    public void SetGo(float value)
    {
        go = value;
    }

    public virtual IEnumerator AttackHeli(bool attack)
    {
        yield return new WaitForSeconds(0.0f);
    }

    public void AddDamage(float value)
    {
        life += value;
    }

    /// <summary>
    /// A projectile lowers life by its Ammo damage; any object tagged Projectile is expected to
    /// carry an Ammo component.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Projectile")
        {
            Ammo ammo = other.gameObject.GetComponent<Ammo>();
            life -= ammo.damage;
        }

        if (myConvoj)
        {
            // Only waypoints whose grandparent is this member's convoy object count, so waypoints
            // of other convoys are ignored.
            if (other.gameObject.tag == "Waypoint" && other.transform.parent.parent.gameObject == myConvoj.gameObject)
            {
                // Passing waypoint k moves the goal to k+1 at full go, since clamping 100000 to
                // -1..1 yields 1.
                waypointidx++;
                if (waypointidx < last_wp_index)
                {
                    float d = (transform.position - waypoints[waypointidx].position).magnitude;
                    SetTarget(waypoints[waypointidx].gameObject, d);
                    StartCoroutine(AttackHeli(true));
                    SetGo(Mathf.Clamp(100000.0f, -1.0f, 1.0f));
                    goingToWaypoint = true;
                }
                else if (waypointidx == last_wp_index)
                {
                    // On reaching its last index the member steps back one and stops there: with
                    // last_wp_index 4, entering waypoint 3 makes the index 4, then 3 again with go
                    // 0.
                    waypointidx = last_wp_index - 1;
                    float d = (transform.position - waypoints[waypointidx].position).magnitude;
                    SetTarget(waypoints[waypointidx].gameObject, d);
                    StartCoroutine(AttackHeli(true));
                    SetGo(0.0f);
                    goingToWaypoint = true;
                }
                else
                {
                    // Beyond the last index the target is cleared and the member halts.
                    SetTarget(null, float.MaxValue);
                    StartCoroutine(AttackHeli(false));
                    SetGo(0.0f);
                    goingToWaypoint = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs after the Update target offers: drops a target that went inactive, picks a fallback
    /// when none is set, stops on arrival, and resets the distance comparisons.
    /// </summary>
    public void LateUpdate()
    {
        if (target && !target.activeInHierarchy)
            SetTarget(null, float.MaxValue);
        if (!target)
        {
            // A convoy member returns to its current waypoint; any other enemy heads for the
            // object to be defended while it has health, offered at 100000 so any nearer offer
            // next frame replaces it.
            if (myConvoj && waypointidx < waypoints.Length)
            {
                float d = (transform.position - waypoints[waypointidx].position).magnitude;
                SetTarget(waypoints[waypointidx].gameObject, d);
                StartCoroutine(AttackHeli(true));
                SetGo(Mathf.Clamp(100000.0f, -1.0f, 1.0f));
                goingToWaypoint = true;
            }
            else if (CGame.gameManager.toBeDefended && CGame.gameManager.toBeDefended.GetHealth() > 0)
            {
                SetTarget(CGame.gameManager.toBeDefended.gameObject, 100000.0f);
                StartCoroutine(AttackHeli(true));
                SetGo(Mathf.Clamp(100000.0f, -1.0f, 1.0f));
                goingToWaypoint =  false;
            }
        }
        else
        {
            // Within one unit (squared distance at most 1) the target counts as reached and all
            // movement stops.
            if ((target.transform.position - transform.position).sqrMagnitude <= 1.0f)
            {
                SetTarget(null, float.MaxValue);
                StartCoroutine(AttackHeli(false));
                SetGo(0.0f);
                goingToWaypoint =  false;
                goForward = false;
            }
        }

        lastTargetDistance = float.MaxValue;
        lastShootTargetDistance = float.MaxValue;
    }

    protected bool goForward = false;
    int waypointidx = 0;

    int stuck = 0;
    /// <summary>
    /// Only convoy members are moved here; a force of mass times velocity change divided by the
    /// fixed step changes velocity by that amount in one step, so each error is cancelled within a
    /// step.
    /// </summary>
    void FixedUpdate()
    {
        if (!myConvoj)
            return;

        if (goForward)
        {
            // Forward and sideways speed along the body's axes.
            float forwardSpeed = Vector3.Dot(body.velocity, tr.forward);
            float sideSpeed = Vector3.Dot(body.velocity, tr.right);

            if (forwardSpeed < 0.01f)
                stuck++;
            else
                stuck = 0;

            var speedError = actualSpeed - forwardSpeed;
            // With actualSpeed 1.75 and forward speed 0.75 this applies the force for a 1.0 gain;
            // the second force removes all sideways drift.
            body.AddForce(tr.forward * (speedError * body.mass / Time.fixedDeltaTime));
            body.AddForce(tr.right * (-sideSpeed * body.mass / Time.fixedDeltaTime));

            // After a step with almost no forward speed, an upward force of twice the weight is
            // added, leaving a net lift equal to the weight.
            if (stuck > 0)
                body.AddForce(-Physics.gravity * (body.mass * 2.0f));
        }
        else
        {
            // When not driving forward, the whole velocity is cancelled within one step.
            body.AddForce(body.velocity * (-body.mass / Time.fixedDeltaTime));
        }
    }

	public bool IsGoingWaypoint() {
        return goingToWaypoint;
    }

    public void SetConvoj(ConvoyManager value)
    {
        myConvoj = value;
    }

    public bool IsKilled()
    {
        return isKilled;
    }
    /* SAVEABLE OBJECTS */

    int saved_waypointidx;
    int saved_last_wp_index;

    override protected void Save()
    {
        base.Save();
        // save your data
        saved_active = gameObject.activeInHierarchy;
        savedKilled = isKilled;
        savedTransformPosition = transform.position;
        savedTransformRotation = transform.rotation;
        savedLocalPosition1 = alive.transform.localPosition;
        savedLocalRotation1 = alive.transform.localRotation;
        savedLocalPosition2 = destroyed.transform.localPosition;
        savedLocalRotation2 = destroyed.transform.localRotation;

        // The parent recorded is that of whichever model is shown, and Reset puts that parent
        // back.
        if (!savedKilled)
            savedParent = alive.transform.parent;
        else
            savedParent = destroyed.transform.parent;

        savedLife = life;
        saved_waypointidx = waypointidx;
        saved_last_wp_index = last_wp_index;
    }

    /// <summary>
    /// The root pose and visible model are restored first, then local poses of both models and the
    /// destroyed parts, then health, waypoint progress, radar entry and targets.
    /// </summary>
    override protected void Reset()
    {
        base.Reset();
        // reset your data
        isKilled = savedKilled;
        transform.position = savedTransformPosition;
        transform.rotation = savedTransformRotation;

        if (!savedKilled)
        {
            gameObject.SetActive(true);
            alive.SetActive(true);
            destroyed.SetActive(false);
            ResetCoins();
            alive.transform.parent = savedParent;
            destroyed.transform.parent = savedParent;
        }
        else
        {
            // A killed enemy keeps its root inactive and the destroyed model shown at the saved
            // root pose.
            gameObject.SetActive(false);
            alive.SetActive(false);
            destroyed.SetActive(true);
            
            destroyed.transform.parent = savedParent;
            destroyed.transform.position = savedTransformPosition;
            destroyed.transform.rotation = savedTransformRotation;
        }

        alive.transform.localPosition = savedLocalPosition1;
        alive.transform.localRotation = savedLocalRotation1;
        destroyed.transform.localPosition = savedLocalPosition2;
        destroyed.transform.localRotation = savedLocalRotation2;

        // Every recorded part of the destroyed model is put back in place and reactivated.
        for (int i = 0; i < transform_saves.Count; i++)
        {
            transform_saves[i]._object.localPosition = transform_saves[i].position;
            transform_saves[i]._object.localRotation = transform_saves[i].rotation;
            transform_saves[i]._object.gameObject.SetActive(true);
        }

        // Started only when alive and active, because Unity cannot start a coroutine on an
        // inactive object.
        if (!isKilled && gameObject.activeInHierarchy)
            StartCoroutine(AttackHeli(false));
        
        life = savedLife;
        last_wp_index = saved_last_wp_index;
        waypointidx = saved_waypointidx;

        // Alive and active enemies go back on the radar as at start, marked when they must be
        // destroyed; others are removed.
        if (!isKilled && saved_active)
            CGame.gameManager.radar.Add(gameObject, RadarRelation);
        else
            CGame.gameManager.radar.Remove(gameObject.transform);

        ReInit();
    }

    /// <summary>
    /// Clears target and movement state and reloads the rocket weapon, which is found even on an
    /// inactive child.
    /// </summary>
    void ReInit()
    {
        target = null;
        shootTarget = null;
        goingToWaypoint = false;
        go = 0;
        RocketShooter rocketShooter = transform.GetComponentInChildren<RocketShooter>(true);
        if (rocketShooter)
            rocketShooter.ResetWeapon();
    }
}
