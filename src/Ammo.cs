/*
 * Drives a pooled projectile. On enable it detaches from its launcher and flies forward,
 * optionally steering toward a target. On impact or when its life runs out it runs Deactivate,
 * which hides it, plays effects, returns it to its launcher at its starting local pose and
 * disables the object. The game manager is told about the projectile in OnEnable and Deactivate.
 * Enemy rockets carry an FMOD event that follows them in Update and is released in OnDisable.
 * Trigger hits can damage a TargetObject directly and, when areaDamageRadius is positive, damage
 * nearby tanks, jeeps and convoys with falloff.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ammo : MonoBehaviour
{
    public WeaponInfo.eType type;
    public float speed;
    public float life;
    public float damage;
    public bool rotate;
    public float areaDamageRadius = 0;

    public HitEffect hitParticle;
    public ParticleSystem myParticle;

    private Transform tr;
    private Transform pTr;
    private float startTime;

    private Vector3 startPos;

    private bool isActive;

    private Renderer r;
    private Collider bc;
    private Collider bc2;

    //Sound
    private FMOD.Studio.EventInstance audio_rocket_sound;
    private Coroutine rotateRoutine;

    Vector3 defaultScale;

    Transform target;
    public float rotationSpeed = 0.1f;
    private float areaRate;

    void Awake()
    {
        tr = transform;
        defaultScale = tr.localScale;
        // The launcher parent is recorded before detaching so Deactivate can return the projectile
        // to it; startPos below is the local offset under that parent.
        pTr = tr.parent;
        r = GetComponent<Renderer>();
        bc = GetComponent<CapsuleCollider>();
        if (bc == null)
            bc = GetComponent<BoxCollider>();
        bc.isTrigger = true;

        startPos = tr.localPosition;
        tr.parent = null;

        isActive = true;

        // Squared radius, compared with squared distances in AreaDamage so no square root is
        // needed.
        areaRate = areaDamageRadius * areaDamageRadius;
    }

    void OnEnable()
    {
        if (CGame.gameManager != null)
        {
            CGame.gameManager.AddAmmo(this);
        }

        startTime = Time.time;
        tr.parent = null;
        tr.localScale = defaultScale;
        isActive = true;
        if (myParticle)
        {
            myParticle.Play();
        }
        r.enabled = true;

        // Only enemy rockets fetch a sound event, and only when none is currently held.
        if (audio_rocket_sound == null && type == WeaponInfo.eType.Enemy_Rocket)
        {
            audio_rocket_sound = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Enemy_Rocket);
        }
        if (audio_rocket_sound != null && User.IsSoundEnabled)
        {
            audio_rocket_sound.start();
        }

        if (type == WeaponInfo.eType.GrenadeLauncherNose)
        {
            // Nose grenades pitch 90 degrees around X over 4 seconds. The handle is kept so an
            // impact can stop the turn.
            rotateRoutine = StartCoroutine(this.RotateObject(transform.rotation, Quaternion.Euler(transform.rotation.eulerAngles + Vector3.right * 90), 4f));
        }
    }

    void Update()
    {
        if (audio_rocket_sound != null)
        {
            audio_rocket_sound.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
        }

        if (isActive)
        {
            if (rotate)
            {
                tr.Rotate(Vector3.forward * Time.deltaTime * 300);
            }
            // Once life seconds have passed, Deactivate starts. It clears isActive before its
            // first yield, so it is not started again on later frames.
            if (Time.time > startTime + life)
            {
                StartCoroutine(Deactivate());
            }


            if (target != null)
            {
                Vector3 dirToTarget = target.position - tr.position;

                Quaternion qDir = Quaternion.LookRotation(dirToTarget);
                tr.Translate(Vector3.forward * Time.deltaTime * speed);
                // Moves forward along the current heading, then turns toward the target by a
                // fraction Time.deltaTime * rotationSpeed of the remaining angle. With the default
                // 0.1 at 60 fps that is about 0.17% per frame, so the path curves gently.
                tr.rotation = Quaternion.Slerp(tr.rotation, qDir, Time.deltaTime * rotationSpeed);
            }
            else
            {
                tr.Translate(Vector3.forward * Time.deltaTime * speed);
            }
        }
    }

    IEnumerator RotateObject(Quaternion startRot, Quaternion endRot, float rotateTime)
    {
        float i = 0;
        // i runs from 0 to 1 over rotateTime seconds, and SmoothStep eases the start and end of
        // the turn. For example, rotateTime 4 gives rate 0.25, so i reaches 1 after 4 seconds.
        float rate = 1 / rotateTime;
        while (i < 1)
        {
            i += Time.deltaTime * rate;
            gameObject.transform.rotation = Quaternion.Lerp(startRot, endRot, Mathf.SmoothStep(0f, 1f, i));
            yield return null;
        }
    }

    /// <summary>
    /// The FMOD instance is released and nulled on disable; OnEnable fetches a new one.
    /// </summary>
    void OnDisable()
    {
        if (audio_rocket_sound != null)
        {
            audio_rocket_sound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_rocket_sound.release();
            audio_rocket_sound = null;
        }
    }

    public IEnumerator Deactivate()
    {
        if (CGame.gameManager != null)
        {
            CGame.gameManager.RemoveAmmo(this);
        }

        if (audio_rocket_sound != null)
        {
            audio_rocket_sound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        // Cleared before the first yield, so Update stops moving the projectile and OnTriggerEnter
        // ignores hits during the 3-second wait.
        isActive = false;
        if (hitParticle)
        {
            hitParticle.Play();
        }
        r.enabled = false;
        bc.enabled = false;
        if (bc2)
        {
            bc2.enabled = false;
        }
        if (myParticle)
        {
            myParticle.Stop();
            // Waits for the trail particles to fade before the reset. Without myParticle the reset
            // happens in the same frame.
            yield return new WaitForSeconds(3);
        }

        // Puts the projectile back under its launcher at the local position captured in Awake with
        // zero local rotation. It then re-enables the colliders for the next use and disables the
        // object, which runs OnDisable.
        tr.parent = pTr;
        tr.localPosition = startPos;
        tr.localEulerAngles = new Vector3(0, 0, 0);
        bc.enabled = true;
        if (bc2)
        {
            bc2.enabled = true;
        }
        gameObject.SetActive(false);
    }
    void OnCollisionEnter(Collision other)
    {
        // Only Ground or Player tags end the projectile here. For enemy rockets, only hitting the
        // helicopter object itself subtracts damage through the game manager; other Player-tagged
        // objects only get the explosion call with 55 instead of 45.
        if (other.gameObject.tag == "Ground" || other.gameObject.tag == "Player")
        {
            if (type == WeaponInfo.eType.Enemy_Rocket)
            {
                if (other.gameObject.tag == "Player")
                {
                    SoundManager.Instance.PlayExplosion(other.transform, 55);
                    if (other.gameObject == CGame.gameManager.helicopter.gameObject)
                    {
                        CGame.gameManager.AddHealth(-damage);
                    }
                }
                else
                {
                    SoundManager.Instance.PlayExplosion(other.transform, 45);
                }
            }
            StartCoroutine(Deactivate());
            // Stops the nose-grenade turn so it does not keep rotating the object while it waits
            // to reset.
            if (rotateRoutine != null) StopCoroutine(rotateRoutine);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Trigger events can arrive on the same physics step after a deactivation, or while a
        // trail fades, so both activeSelf and isActive are checked.
        if (gameObject.activeSelf && isActive)
        {
            // Ground, Player, Tank or Jeep end the projectile; explosive ammo types also play an
            // explosion.
            if (other.CompareTag("Ground") || other.CompareTag("Player") || other.CompareTag("Tank") || other.CompareTag("Jeep"))
            {
                if (type == WeaponInfo.eType.Enemy_Rocket || type == WeaponInfo.eType.Rocket || type == WeaponInfo.eType.TOW || type == WeaponInfo.eType.GrenadeLauncherNose || type == WeaponInfo.eType.GrenadeLauncherDoorMounted)
                {
                    if (other.CompareTag("Player"))
                        SoundManager.Instance.PlayExplosion(other.transform, 55);
                    else
                        SoundManager.Instance.PlayExplosion(other.transform, 45);
                }
                StartCoroutine(Deactivate());
                if (rotateRoutine != null) StopCoroutine(rotateRoutine);

                if (areaDamageRadius > 0)
                {
                    // The collider that was hit is skipped inside AreaDamage.
                    AreaDamage(transform.position, other);
                }
            }

            // Direct damage applies to any TargetObject whatever its tag, and on its own it does
            // not end the projectile.
            if (other.gameObject.GetComponent<TargetObject>())
            {
                other.gameObject.GetComponent<TargetObject>().AddHealth(-damage);
            }
        }
    }

    void AreaDamage(Vector3 position, Collider exclude)
    {
        int dynamicEnemyLayerMask = LayerMask.NameToLayer("DynamicEnemy");
        Collider[] hitColliders = Physics.OverlapSphere(position, areaDamageRadius);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (exclude == hitColliders[i])
                continue;
            // Linear falloff on squared distance: rate = 1 - d²/r². For example, radius 10
            // (areaRate 100) and a collider 5 units away gives 1 - 25/100 = 0.75 of damage. At or
            // beyond the radius, rate is 0 and the collider is skipped.
            float rate = 1 - Mathf.Min(1, (transform.position - hitColliders[i].transform.position).sqrMagnitude / areaRate);
            if (rate == 0)
                continue;

            if (hitColliders[i].gameObject.tag == "Tank" || hitColliders[i].gameObject.tag == "Jeep")
            {
                hitColliders[i].gameObject.GetComponent<EnemyController>().AddDamage(-damage * rate);
            }
            if (hitColliders[i].gameObject.tag == "Convoy")
            {
                hitColliders[i].gameObject.GetComponent<JeepConvoy>().AddDamage(-damage * rate);
            }
        }
    }
    /// <summary>
    /// A non-null target makes Update steer toward it; null returns to straight flight.
    /// </summary>
    public void SetTarget(Transform t)
    {
        target = t;
    }
}
