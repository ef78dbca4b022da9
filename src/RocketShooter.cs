/*
 * Controls a rocket turret that turns toward a target and fires rockets it takes from ammoBox.
 * While it is active and the helicopter is alive, Update turns the base around the vertical axis
 * only and pitches rocketHolder within a clamped range. Once rateOfFire seconds have passed since
 * the last timer reset, Update starts the Shoot coroutine. Shoot raycasts along the holder and
 * fires only if the first hit is tagged Player. The isShooting flag keeps Shoot coroutines from
 * overlapping, and timer sets the time of the next attempt.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

using System.Collections;

public class RocketShooter : MonoBehaviour
{
    /// <summary>
    /// rotationSpeed scales how fast the turret turns. rateOfFire is the number of seconds between
    /// shot attempts, counted from timer.
    /// </summary>
    public float rotationSpeed = 5f,
                 rateOfFire;
    
    public Transform rocketHolder,
                     ammoBox;

    /// <summary>
    /// The Time.time that the next shot attempt is measured from.
    /// </summary>
    public float timer;
    
    public bool targetLocked;
    public FMOD.Studio.EventInstance audio_shot;
    public FMOD.Studio.ParameterInstance audio_shot_distance;
    public FMOD.Studio.ParameterInstance audio_shot_reverb;
    private Transform tr;
    private Vector3 mXPos,
                    tXPos,
                    mYPos,
                    tYPos;
    private Quaternion nXR,
                       nYR;
    private bool isActive;
    private GameObject[] rockets;
    private GameObject nextRocket;
    
    private LineRenderer rHLine;
    private bool isShooting;
    
    private GameObject target;
    /// <summary>
    /// The layer mask for the raycast. It is built on the first shot, and a value of 0 means it has
    /// not been built yet.
    /// </summary>
    private int layer;

    private void Start()
    {       
        tr = transform;
        // Starting the timer at load makes the first shot wait a full rateOfFire.
        timer = Time.time;
        rHLine = rocketHolder.GetComponent<LineRenderer>();

        // The line renderer on rocketHolder acts as the aiming line. It stays hidden until a shot
        // is attempted.
        if (rHLine != null)
            rHLine.enabled = false;

        isShooting = false;
    }

    private void Update()
    {       
        if (isActive && CGame.gameManager != null && CGame.gameManager.isHeliAlive && target)
        {
            // A shot can be started every frame past the interval; isShooting inside Shoot blocks
            // overlapping runs.
            if (Time.time > timer + rateOfFire)
            {
                StartCoroutine(Shoot());
            }
            
            tYPos = new Vector3(target.transform.position.x, 0f, target.transform.position.z);
            mYPos = new Vector3(tr.position.x, 0f, tr.position.z);
            nYR = Quaternion.LookRotation(tYPos - mYPos);

            // Turns toward the target on the ground plane, then removes any pitch and roll, so the
            // base only yaws.
            tr.rotation = Quaternion.Slerp(tr.rotation, nYR, Time.deltaTime * rotationSpeed);
            tr.localEulerAngles = new Vector3(0f, tr.localEulerAngles.y, 0f);

            rocketHolder.LookAt(target.transform);
            // The holder's pitch is kept between 300 and 360 degrees, that is, from level up to 60
            // degrees upward, and it never rolls or yaws.
            rocketHolder.localEulerAngles = new Vector3(ClampAngle(rocketHolder.localEulerAngles.x, 300f, 360f), 0f, 0f);            
        }

        // Hides the aiming line once the helicopter dies.
        if (CGame.gameManager != null && !CGame.gameManager.isHeliAlive && rHLine != null && rHLine.enabled)
            rHLine.enabled = false;

        if (audio_shot != null)
            audio_shot.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));

        if (audio_shot_distance != null)
            audio_shot_distance.setValue(Mathf.Clamp(Vector3.Distance(tr.position, CGame.mainCamera.position), 0f, 20f));

        // Releases the shot sound when there is no game manager or the game has ended in failure
        // or success.
        if (CGame.gameManager == null || CGame.gameManager.State == GameManager.eState.failed 
                                      || CGame.gameManager.State == GameManager.eState.success)
            DestroyAudioShot();
    }

    /// <summary>
    /// Converts angles near zero into signed values so the clamp works across the 360 wrap. With
    /// min 300 and max 360: 350 becomes -10, stays in [-60, 0] and returns 350; 20 clamps to 0; 280
    /// becomes -80, clamps to -60 and returns 300.
    /// </summary>
    float ClampAngle(float angle, float min, float max)
    {
        if (angle < 90f || angle > 270f)
        {
            if (angle > 180f) angle -= 360f;
            if (max > 180f) max -= 360f;
            if (min > 180f) min -= 360f;
        }
      
        angle = Mathf.Clamp(angle, min, max);
        if (angle < 0f) angle += 360f;
      
        return angle;
    }

    /// <summary>
    /// Turns shooting on or off. Turning it on resets timer, so the first shot waits a full
    /// rateOfFire.
    /// </summary>
    public void Activate(bool i)
    {
        isActive = i;

        if (i)            
        {
            timer = Time.time;

            // The FMOD event is created once and kept when the turret is switched off. It is
            // released only by DestroyAudioShot.
            if (audio_shot == null)
            {
                audio_shot = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Enemy_Rocket);

                if (audio_shot != null)
                {
                    audio_shot.getParameter("Distance", out audio_shot_distance);
                    audio_shot.getParameter("Reverb", out audio_shot_reverb);
                }
            }
        }
        else
        {
            // Switching off stops the sound but keeps the event instance for later reuse.
            if (rHLine != null)
                rHLine.enabled = false;

            if (audio_shot != null)
                audio_shot.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    void DestroyAudioShot()
    {
        if (audio_shot != null)
        {
            audio_shot.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_shot.release();
            audio_shot = null;
        }
    }

    /// <summary>
    /// If the object is deactivated while Shoot is waiting, the coroutine ends without reaching its
    /// last line, so isShooting is cleared here.
    /// </summary>
    void OnDisable()
    {
        DestroyAudioShot();
        timer = Time.time;
        isShooting = false;
    }

    private IEnumerator Shoot()
    {
        if (!isShooting)
        {
            // Ground and Player layers are combined, so terrain blocks the line of sight.
            if (layer == 0)
            {
                layer = (int)CGame.gameManager.helicopter.groundLayer
                    | LayerMask.GetMask("Player");
            }

            isShooting = true;

            if (rHLine != null)
                rHLine.enabled = true;

            RaycastHit hit = new RaycastHit();

            // The ray reaches at most 300 units along the holder's forward axis.
            if (Physics.Raycast(rocketHolder.position, rocketHolder.forward, out hit, 300f, layer))
            {
                if (hit.transform.tag == "Player")
                {
                    int rocketCount = ammoBox.childCount;

                    // With no rocket left, timer is not reset, so another attempt follows as soon
                    // as Update runs again.
                    if (rocketCount > 0)
                    {
                        nextRocket = ammoBox.GetChild(0).gameObject;

                        // The aiming line stays visible for this half second before the rocket
                        // launches.
                        yield return new WaitForSeconds(0.5f);

                        if (audio_shot != null && User.IsSoundEnabled)
                        {
                            audio_shot.start();

                            // Sets the reverb parameter to 1 in a cave and to 0 elsewhere.
                            if (audio_shot_reverb != null)
                                audio_shot_reverb.setValue(CGame.gameManager != null && CGame.gameManager.isInCave ? 1 : 0);
                        }
                            

                        if (CGame.gameManager != null)
                            CGame.gameManager.PlayAlarmSound();

                        Ammo rocketAmmo = nextRocket.GetComponent<Ammo>();
                        if (rocketAmmo != null)
                        {
                            // The rocket follows the target only when targetLocked is set.
                            if (targetLocked && target != null)
                                rocketAmmo.SetTarget(target.transform);
                        }

                        nextRocket.SetActive(true);

                        if (rHLine != null)
                            rHLine.enabled = false;

                        timer = Time.time;
                    }
                }
                else
                {
                    // A blocked ray moves the timer back one second. The next attempt then comes
                    // rateOfFire minus 1 seconds later; for example, 2 s when rateOfFire is 3.
                    timer = Time.time - 1f;
                    if (rHLine != null)
                        rHLine.enabled = false;
                }
            }
            else
            {
                timer = Time.time - 1f;
                if (rHLine != null)
                    rHLine.enabled = false;
            }

            isShooting = false;
        }
    }

    public void SetTarget(GameObject target)
    {
        this.target = target;
    }

    /// <summary>
    /// Restarts the shot interval and clears a stuck isShooting flag.
    /// </summary>
    public void ResetWeapon()
    {
        timer = Time.time;
        isShooting = false;
    }
} // RocketShooter
