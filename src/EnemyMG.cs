/*
 * Aims and fires an enemy machine gun at a target while active, and plays its shot sound through
 * FMOD. Activate switches attacking on or off and fetches the sound event lazily. Update turns the
 * gun toward the target, fires on a timer by enabling the first round in the ammo box, and keeps
 * the sound's position and distance parameter current. The sound is stopped during pauses or video
 * and restarted afterwards, and released when the game ends or the gun is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyMG : MonoBehaviour
{
    public float rateOfFire;
    public float fireCone;
    public Transform ammoBox;
    public Transform muzzleMesh;
    public bool isActive = false;

    Transform tr;
    GameObject gO;
    float timer;
    float rotSpeed;
    bool firstShot;
    GameObject ammo;
    Quaternion startRot;

    public FMOD.Studio.EventInstance audio_shot;
    public FMOD.Studio.ParameterInstance audio_shot_distance;
	public FMOD.Studio.ParameterInstance audio_shot_reverb;

    GameObject target = null;

	bool attacking;
    bool activated;

    // Use this for initialization
    void Start()
    {
        tr = transform;
        gO = gameObject;
        // The inspector value is shots per second and becomes seconds between shots here, so 4
        // turns into 0.25; this conversion relies on Start running once.
        rateOfFire = 1.0f / rateOfFire;
        timer = Time.time;
        firstShot = true;
        startRot = tr.localRotation;
        muzzleMesh.GetComponent<Renderer>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive && CGame.gameManager.isHeliAlive && target)
        {
            // Turn speed ramps up while engaged, held between 2 and 20.
            rotSpeed += Time.deltaTime;
            rotSpeed = Mathf.Clamp(rotSpeed, 2, 20);

            if (Time.time > timer + rateOfFire)
                Shoot();

            tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(target.transform.position - tr.position, Vector3.up), Time.deltaTime * rotSpeed);
            // Pitch is limited to between -60 and 30 degrees after each turn.
            tr.localEulerAngles = new Vector3(ClampAngle(tr.localEulerAngles.x, -60, 30), tr.localEulerAngles.y, tr.localEulerAngles.z);
        }
        else
        {
            rotSpeed = 2;
            // Without a target, or while inactive, the gun eases back to its starting local
            // rotation.
            tr.localRotation = Quaternion.Slerp(tr.localRotation, startRot, Time.deltaTime * 10);
        }

        if (audio_shot != null)
            audio_shot.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
        if (audio_shot_distance != null)
            audio_shot_distance.setValue(Mathf.Clamp(Vector3.Distance(tr.position, CGame.mainCamera.position), 0.0f, 20.0f));

        if (CGame.gameManager == null || CGame.gameManager.State == GameManager.eState.failed || CGame.gameManager.State == GameManager.eState.success)
            DestroyAudioShot();

        // Pausing clears activated, so when the pause ends and the gun is still attacking,
        // Activate runs again and restarts the sound.
        if (CGame.popupLayer.HasPauseGUI() || User.watchingvideo)
        {
            if (audio_shot != null)
                audio_shot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            activated = false;
        }
        else if (attacking && !activated)
            Activate(attacking);
    }

    public void Activate(bool i)
    {
        activated = true;
        isActive = i;

        if (i)
        {
            attacking = true;

            timer = Time.time;
            // load audio node
			if (audio_shot == null)
			{
				// The event and its parameters are fetched the first time, or again after
				// DestroyAudioShot has released them.
				audio_shot = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Enemy_Shot);
				if (audio_shot != null)
				{
                    audio_shot.getParameter ("Distance", out audio_shot_distance);
					audio_shot.getParameter ("Reverb", out audio_shot_reverb);
				}
			}

            // set sound
			if (audio_shot != null && User.IsSoundEnabled)
			{
                audio_shot.start();
				if (audio_shot_reverb != null)
					audio_shot_reverb.setValue(CGame.gameManager != null && CGame.gameManager.isInCave ? 1.0f : 0.0f);
			}
            else if (!User.IsSoundEnabled && audio_shot != null)
                audio_shot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            if (audio_shot != null)
                audio_shot.setVolume(1.0f);
        }
        else
        {
            // Stopping does not release the event, so it is reused on the next activation.
            attacking = false;
			// audio node release
			if (audio_shot != null)
				audio_shot.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    void DestroyAudioShot()
    {
		if (audio_shot != null)
		{
            Logger.Log("enemyMG audio_shot stopped " + gameObject.name);
			audio_shot.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audio_shot.release();
            audio_shot = null;
        }
    }

    void OnDisable()
    {
        DestroyAudioShot();
    }

    void Shoot()
    {
        // The first due shot only delays: with a 0.25 s interval, a first attempt at time t
        // schedules the next shot at t + 0.75.
        if (firstShot)
        {
            firstShot = false;
            timer = Time.time + 0.5f;
            return;
        }

        int n = ammoBox.childCount;

        // With an empty ammo box nothing fires and the timer is not reset, so Shoot is tried again
        // every frame.
        if (n > 0)
        {
            ammo = ammoBox.GetChild(0).gameObject;
            // Each round gets a random spread of up to fireCone degrees around its local X and Y
            // axes.
            ammo.transform.localEulerAngles = new Vector3(Random.Range(-fireCone, fireCone), Random.Range(-fireCone, fireCone), 0);
            ammo.SetActive(true);

            timer = Time.time;
            StartCoroutine(Muzzle());
            if (audio_shot != null)
            {
                float volume = 0.0f;
                audio_shot.getVolume(out volume);
                Debug.Log(volume);
            }
        }
    }

    /// <summary>
    /// Shows the muzzle flash with a random roll for 0.05 s.
    /// </summary>
    IEnumerator Muzzle()
    {
        muzzleMesh.localEulerAngles = new Vector3(muzzleMesh.localEulerAngles.x, muzzleMesh.localEulerAngles.y, Random.Range(0f, 90f));
        muzzleMesh.GetComponent<Renderer>().enabled = true;
        yield return new WaitForSeconds(0.05f);
        muzzleMesh.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Euler angles read back in 0..360, so angles near zero are moved to a signed range before
    /// clamping and moved back: 350 becomes -10, stays within -60..30 and returns as 350, 300
    /// becomes -60, and 40 is clamped to 30.
    /// </summary>
    float ClampAngle(float angle, float min, float max)
    {
        if (angle < 90 || angle > 270)
        {
            if (angle > 180)
                angle -= 360;
            if (max > 180)
                max -= 360;
            if (min > 180)
                min -= 360;

        }

        angle = Mathf.Clamp(angle, min, max);
        if (angle < 0)
            angle += 360;
        return angle;
    }

    public void SetTarget(GameObject target)
    {
        this.target = target;
    }
}
