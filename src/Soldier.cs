/*
 * A rescuable soldier whose behaviour is set by flags and played out in Update: it runs to the
 * helicopter (GoToHeli), snaps into a seat (GrabSlot), runs to its safe zone after unloading
 * (BeSaved) and may wave, or falls out again (Eject). Update moves it only while the game is in
 * progress or while it is waving or heading to safety. While aboard it highlights its target safe
 * zones, and it clears them on delivery or ejection. Save and Reset snapshot and restore its state
 * for checkpoint reloads; in DeployFastRope missions Reset drops unsaved soldiers near the
 * checkpoint instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Soldier : SaveableObject
{
    /// <summary>
    /// When set, the soldier neither plays the run animation nor moves toward the helicopter after
    /// being called.
    /// </summary>
    public bool StaticWaitForPickup;
    public bool goToHeli = false;
    public Vector3 lookTarget;
	public bool takePlace = false;
	public bool goToSave = false;
	public bool turnAround = false;
	public bool waver = false;
	public bool waveGoodBye;
    /// <summary>
    /// Drawn in Start from 0 to 1; below 0.1 makes the soldier a waver, about one in ten.
    /// </summary>
    public float waveChance;

	private bool saved;

	public Transform tr;
	public Rigidbody rb;
	public Quaternion nR;
	/// <summary>
	/// Target transform: the seat while boarding, the first child of the safe zone while running to
	/// safety.
	/// </summary>
	public Transform trP;
	public CapsuleCollider cc;
	public Vector3 mSP;
	public Vector3 mHP;
	/// <summary>
	/// Positions flattened to y = 0 so turning toward a target ignores height.
	/// </summary>
	public Vector3 mTr;
	/// <summary>
	/// Shared by seating, waving and the run to safety; reset at each state change.
	/// </summary>
	public float timer;
	public float speed;
	public GameObject flare;
	public AnimationClip[] animRunToHeli;
	public AnimationClip[] animIdle;
	public AnimationClip animRunToSave;
	public AnimationClip animWave;
    public bool isRambo = false;
    private bool isRunning = false;
    private bool useFastPhys = false;
    

	/// <summary>
	/// An empty list accepts any zone in IsValidSafeZone.
	/// </summary>
	public List< GameObject > safeZones;

    /// <summary>
    /// Snapshot written by Save and read back by Reset.
    /// </summary>
    private bool saved_goToHeli;
    private bool saved_takePlace;
    private bool saved_goToSave;
    private bool saved_turnAround;
    private bool saved_waver;
    private bool saved_waveGoodBye;
    private bool saved_isRunning;
    private float saved_timer;
    private bool saved_saved;
    private string saved_tag;
    private bool saved_capsule_collider;
    private bool saved_isKinematic;
    private bool saved_useFastPhys;
    /// <summary>
    /// Filled only in DeployFastRope missions, where the checkpoint position becomes the drop point
    /// on reset.
    /// </summary>
    private bool has_drop_position;
    private Vector3 drop_position;

	protected override void Awake()
    {
        base.Awake();
        // Starts with physics active; GrabSlot and BeSaved later make the body kinematic.
        GetComponent<Rigidbody>().isKinematic = false;
        // ideiglenesen
		enabled = true;
	}
    
	// Use this for initialization
	protected override void Start()
    {
        base.Start();
		tr = transform;
		rb = GetComponent< Rigidbody >();
		goToHeli = false;
		cc = gameObject.GetComponent<CapsuleCollider>();
        
        waveChance = UnityEngine.Random.value;
		if (waveChance < 0.1f) 
			waver = true;
		else
			waver = false;
        
        // Fast physics is forced for this single Update and then restored to its previous value.
        bool saveValue = useFastPhys;
        useFastPhys = true;
        Update();           // magassag correcio miatt
        useFastPhys = saveValue;
                
		// Outside convoy missions the component is disabled right after that first Update; in
		// convoys its visibility disabler is removed so it keeps updating off screen.
		if ( CGame.gameManager.mission.Mode != Mission.eMissionMode.Convoj )
			enabled = false;
        else
        {
            DisableIfNotVisible disabler = this.GetComponentInChildren<DisableIfNotVisible>();
            if (disabler != null)
                Destroy(disabler);
        }

        
		CGame.gameManager.radar.Add( gameObject, eRelation.eR_Friendly );
		CGame.gameManager.radar.HighLight( transform, true );
		//A kiszedett SFZ-kat torolni kell
        for (int i = 0; i < safeZones.Count; i++)
        {
            // Decrementing i after RemoveAt keeps the next element from being skipped; for
            // example, with [A, null, null, B] both nulls are removed.
            if (safeZones[i] == null)
            {
                safeZones.RemoveAt(i);
                i--;
            }
        }
        
	}
   
    public void UseFastPhysics(bool value)
    {
        useFastPhys = value;
    }

	// Update is called once per frame
	void Update()
    {
        // Fast physics drops the soldier onto layer 9 along a 10-unit ray from one unit above. A
        // miss leaves the soldier where it is.
        if (useFastPhys && !takePlace)
        {
            RaycastHit h;
            if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out h, 10f, 1 << 9))
                transform.position = h.point;
        }

        // All movement is gated here; waving and running to safety go on after the game leaves the
        // in-progress state.
        if (CGame.gameManager.State == GameManager.eState.inprogress || waveGoodBye || goToSave)
        {
            
            // isRunning makes each animation switch cross-fade once instead of every frame.
            if (goToHeli && !isRunning)
            {
                isRunning = true;
                if (!StaticWaitForPickup)
                    GetComponent<Animation>().CrossFade(animRunToHeli[UnityEngine.Random.Range(0, animRunToHeli.Length)].name, 0.2f);
            } 
            else if (!goToHeli && isRunning)
			{
				// While seating, the seat animation from GrabSlot is kept, not replaced by idle.
				if (!takePlace) 
				{
					isRunning = false;
					GetComponent< Animation > ().CrossFade (animIdle [UnityEngine.Random.Range (0, animIdle.Length)].name, 0.2f);
				}
			}


            if (goToHeli && !StaticWaitForPickup)
			{
				// Turns on the ground plane toward the helicopter at rate speed and runs forward
				// at 1.5 × speed.
				mHP = new Vector3( CGame.gameManager.helicopter.transform.position.x, 0, CGame.gameManager.helicopter.transform.position.z );
				mTr = new Vector3( tr.position.x, 0, tr.position.z );
				nR = Quaternion.LookRotation( mHP - mTr );
				tr.rotation = Quaternion.Slerp( tr.rotation, nR, Time.deltaTime * speed );
                tr.Translate(Vector3.forward * Time.deltaTime * speed * 1.5f);
            }

			if ( waveGoodBye )
			{
				mHP = new Vector3( CGame.gameManager.helicopter.transform.position.x, 0, CGame.gameManager.helicopter.transform.position.z );
				mTr = new Vector3( tr.position.x, 0, tr.position.z );
				nR = Quaternion.LookRotation( mHP - mTr );
				tr.rotation = Quaternion.Slerp( tr.rotation, nR, Time.deltaTime * 3.0f );
				timer += Time.deltaTime;
				// The limit is redrawn between 1 and 3 s every frame, so the wave ends at a
				// varying time; Wave(false) then sends the soldier running to safety.
				if ( timer > UnityEngine.Random.Range( 1.0f, 3.0f ) )
					Wave( false );
			}
			
			if ( takePlace )
			{
				// Kinematic so physics does not fight the lerp into the seat; after 10 s of
				// seating the lerp stops.
				if ( !GetComponent< Rigidbody >().isKinematic )
					GetComponent< Rigidbody >().isKinematic = true;
				timer += Time.deltaTime;
				tr.position = Vector3.Lerp( tr.position, trP.position, Time.deltaTime * 5.0f ); 
				tr.rotation = Quaternion.Slerp( tr.rotation, trP.rotation, Time.deltaTime * 5.0f );
				if ( timer > 10 )
					takePlace = false;
			}
			
			if ( goToSave )
			{
				mSP = new Vector3( trP.position.x, 0, trP.position.z );
				mTr = new Vector3( tr.position.x, 0, tr.position.z );
				nR = Quaternion.LookRotation( mSP - mTr );
				// Turns toward the zone target at 0.7 × speed and walks at speed; a waver stops
				// after 3 to 5 s via Wave(true), which ends goToSave.
				tr.rotation = Quaternion.Slerp( tr.rotation, nR, Time.deltaTime * 0.7f * speed );
                tr.Translate(Vector3.forward * Time.deltaTime * speed);
				if ( waver )
				{
					timer += Time.deltaTime;
					if ( timer > UnityEngine.Random.Range( 3.0f, 5.0f ) )
						Wave( true );
				}
			}
		}

	}
	
	public void GoToHeli( bool go )
	{
		goToHeli = go;
        if(goToHeli)
        {
            SoundManager.Instance.SoldierOnTheGround();
        }	
	}
	
	/// <summary>
	/// true waves in place facing the helicopter; false runs to safety and ends any further waving.
	/// </summary>
	public void Wave( bool goodBye )
	{
		waveGoodBye = goodBye;
		goToSave = !goodBye;
		timer = 0;
		if ( goodBye )
			GetComponent< Animation >().CrossFade( animWave.name, 0.2f );
		else
		{
			waver = false;
			GetComponent< Animation >().CrossFade( animRunToSave.name, 0.2f );
		}
	}
	
	/// <summary>
	/// Attaches the soldier to seat t at local zero with collider and physics off, and tags it
	/// Saved so unloading can find it; the animation is "pilot" for fast-rope missions, otherwise
	/// stand or sit.
	/// </summary>
	public void GrabSlot( bool standing, Transform t )
	{
		if ( flare )
			flare.SetActive( false );
		goToHeli = false;
		GetComponent<Rigidbody>().isKinematic = true;
        useFastPhys = false;
        cc.enabled = false;
		tr.parent = t;
		trP = t;
		tr.localPosition = Vector3.zero;
		takePlace = true;
        // for zöld nyíl
        for(int i = 0; i < safeZones.Count; i++)
        {
            safeZones[i].GetComponent<SafeZone>().SetHighlighted();
        }
		DisableIfNotVisible disabler = this.GetComponentInChildren<DisableIfNotVisible>();
		Destroy(disabler);
		if ( CGame.gameManager.mission.Mode == Mission.eMissionMode.DeployFastRope )
			GetComponent< Animation >().CrossFade( "pilot", 0.2f );
		else if ( standing )
			GetComponent<Animation>().CrossFade("stand", 0.2f);
		else
			GetComponent<Animation>().CrossFade("sit", 0.2f);
		gameObject.tag = "Saved";
	}
	
	/// <summary>
	/// Uses the first child of t as the run target; the body stays kinematic with fast physics on,
	/// so the ground raycast in Update keeps it on the terrain while it moves.
	/// </summary>
	public void BeSaved( Transform t  )
	{
		timer = 0f;
		cc.enabled = true;
		takePlace = false;
		goToHeli = false;
		tr.parent = null;
		GetComponent<Rigidbody>().isKinematic = true;
        useFastPhys = true;
		goToSave = true;
		trP = t.GetChild(0).transform;

		saved = true;
		GetComponent< Animation >().CrossFade( animRunToSave.name, 0.2f );
        for (int i = 0; i < safeZones.Count; i++)
        {
            safeZones[i].GetComponent<SafeZone>().ClearHighlighted();
        }
        CGame.gameManager.radar.Remove(transform);
	}

	/// <summary>
	/// Undoes seating: physics and collider back on, tagged Soldier again, and one highlight
	/// cleared on each of its zones.
	/// </summary>
	public void Eject()
	{
		timer = 0f;
		cc.enabled = true;
		takePlace = false;
		goToHeli = false;
		tr.parent = null;
		GetComponent<Rigidbody>().isKinematic = false;
        useFastPhys = false;
        goToSave = false;
        trP = null;
		tag = "Soldier";
		GetComponent<Animation>().CrossFade("standHelp", 0.2f);
        for (int i = 0; i < safeZones.Count; i++)
        {
            safeZones[i].GetComponent<SafeZone>().ClearHighlighted();
        }
    }
	/// <summary>
	/// GoToHeli(true) also plays the soldier-on-the-ground sound.
	/// </summary>
	public void SavedFromConvoy()
	{
		timer = 0f;
		cc.enabled = true;
		takePlace = false;
		GoToHeli( true );
		tr.parent = null;
		GetComponent<Rigidbody>().isKinematic = false;
		gameObject.tag = "Soldier";
	}

    /// <summary>
    /// A null or empty zone list accepts every zone; otherwise only listed zones match.
    /// </summary>
    public bool IsValidSafeZone(GameObject zone)
    {
        if (safeZones == null || safeZones.Count == 0)
            return true;
        
        for (int i = 0; i < safeZones.Count; i++)
        {
            if (safeZones[i] == zone)
                return true;
        }
        return false;
    }

    public void ForceSave()
    {
        Save();
    }

    /// <summary>
    /// saved_saved is read from the Saved tag, which GrabSlot sets, not from the saved field.
    /// </summary>
    protected override void Save()
    {
        base.Save();
        saved_active = gameObject.activeInHierarchy;
        savedParent = transform.parent;
        saved_isKinematic = GetComponent<Rigidbody>().isKinematic;
        saved_goToHeli = goToHeli;
        saved_takePlace = takePlace;
        saved_goToSave = goToSave;
        saved_turnAround = turnAround;
        saved_waver = waver;
        saved_waveGoodBye = waveGoodBye;
        saved_useFastPhys = useFastPhys;
        saved_isRunning = isRunning;
        saved_timer = timer;
        saved_saved = this.tag == "Saved";
        saved_tag = tag;
        saved_capsule_collider = GetComponent<CapsuleCollider>().enabled;
        savedTransformPosition = transform.position;
        savedTransformRotation = transform.rotation;
        savedLocalPosition1 = transform.localPosition;
        savedLocalRotation1 = transform.localRotation;

        if(CGame.gameManager.mission.Mode == Mission.eMissionMode.DeployFastRope)
        {
            has_drop_position = CGame.gameManager.GetCheckpointPosition(transform, ref drop_position );
        }
    }

    /// <summary>
    /// takePlace is always cleared rather than restored, so a restored seated soldier stays at its
    /// saved local position without lerping.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        gameObject.SetActive(saved_active);        
        goToHeli = saved_goToHeli;
		takePlace = false;
        useFastPhys = saved_useFastPhys;
		goToSave = saved_goToSave;
		turnAround = saved_turnAround;
		waver = saved_waver;
		waveGoodBye = saved_waveGoodBye;
        isRunning = saved_isRunning;
        timer = saved_timer;
        transform.position = savedTransformPosition;
        transform.rotation = savedTransformRotation;
        // The parent is restored before the local position and rotation, so they apply relative to
        // the saved parent and override the world values set just above.
        transform.parent = savedParent;
        transform.localPosition = savedLocalPosition1;
        transform.localRotation = savedLocalRotation1;
        // Soldiers that are active and not yet heading to safety go back on the radar highlighted;
        // the rest are removed.
        if (saved_active && !goToSave)
        {
            CGame.gameManager.radar.Add(gameObject, eRelation.eR_Friendly);
            CGame.gameManager.radar.HighLight(gameObject.transform, true);
        }
        else
            CGame.gameManager.radar.Remove(gameObject.transform);
        tag = saved_tag;
        GetComponent<CapsuleCollider>().enabled = saved_capsule_collider;        
        GetComponent<Rigidbody>().isKinematic = saved_isKinematic;
        
        // Unsaved fast-rope soldiers are dropped 5 units above the checkpoint with an integer
        // offset of −3 to 2 on x and z, then snapped to layer 9; saved_tag is also set to Soldier
        // so later resets keep them unseated.
        if (CGame.gameManager.mission.Mode == Mission.eMissionMode.DeployFastRope && has_drop_position && !goToSave)
        {
            saved_tag = tag = "Soldier";
            transform.parent = null;
            GetComponent<Collider>().enabled = true;
            transform.position = drop_position + new Vector3(UnityEngine.Random.Range(-3,3), 5, UnityEngine.Random.Range(-3,3));
            RaycastHit h;
            if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out h, 10f, (1 << 9) ))
                transform.position = h.point;
        }
	}
}
