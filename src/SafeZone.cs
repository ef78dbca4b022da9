/*
 * A trigger zone where the player helicopter unloads carried soldiers, cargo is delivered, and
 * checkpoints are offered. While a Player-tagged object stays inside, OnTriggerStay starts
 * unloading when the helicopter is low enough, reports the zone to the game manager each frame
 * until unloading starts, and may open the checkpoint popup; OnTriggerExit resets all of that
 * state. calledSave limits the unloading request to once per visit. SetHighlighted and
 * ClearHighlighted share a counter, so several soldiers or cargo pieces aimed at the same zone
 * keep its radar highlight and smoke lit until the last one is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class SafeZone : MonoBehaviour 
{
	/// <summary>
	/// True once the current helicopter has started unloading during this visit; OnTriggerExit
	/// clears it.
	/// </summary>
	public bool savedOnThisCheckpoint
	{
		get { return calledSave; }
	}
	
	private bool calledSave;	
	public bool isCheckpoint;
	public GameObject checkpointSmokes;
	private ParticleSystem ps;
	public bool touched;
    /// <summary>
    /// Number of pending soldiers or cargo that target this zone; highlight and smoke stay on while
    /// it is above zero.
    /// </summary>
    private int highLighted;
    private Helicopter hS;
    private int lastHighlighted;
    private bool allowCheckpoint = true;
    protected virtual void Start()
    {
		calledSave = false;        
		if (isCheckpoint)
			CGame.gameManager.radar.Add(gameObject, eRelation.eR_Neutral);

        // Only a checkpoint zone offers the checkpoint popup; OnTriggerExit resets allowCheckpoint
        // to isCheckpoint as well.
        allowCheckpoint = isCheckpoint;
        if (!isCheckpoint && Mathf.Abs(CGame.gameManager.helicopter.transform.position.x - transform.position.x) <= 15f)
            allowCheckpoint = false;

        
        // Ordinary zones use their child particle system as the marker smoke, hidden until
        // SetHighlighted shows it.
        if (!isCheckpoint)
            if ( (ps = GetComponentInChildren<ParticleSystem>()) != null)
            {
                checkpointSmokes = GetComponentInChildren<ParticleSystem>().gameObject;
                ps.Stop();
                checkpointSmokes.SetActive(false);
            }
	}

	void OnTriggerEnter( Collider other )
	{
		GameObject otherObject = other.gameObject;
		if ( other.transform.parent )
			otherObject = other.transform.parent.gameObject;
		if ( otherObject.tag == "Player" )
		{
        }
	}

    /// <summary>
    /// The respawn point is the zone position offset by the box collider center and raised one
    /// unit. Coins collected since the last checkpoint are added to User.coins and zeroed, so a
    /// later save cannot count them twice.
    /// </summary>
    public void SaveState()
    {//Checkpoint  coins
        Vector3 center = GetComponent<BoxCollider>().center;
        CGame.gameManager.checkPoint = transform.position + center + Vector3.up;
        SaveableObject.SaveObjects();
        CGame.gameManager.helicopter.SaveAmmos();
        User.coins += CGame.gameManager.CollectedCoins;
        CGame.gameManager.CollectedCoins = 0;
    }

	/// <summary>
	/// Colliders may sit on child objects, so the parent is used for the tag test.
	/// </summary>
	void OnTriggerStay( Collider other )
	{
		GameObject otherObject = other.gameObject;
		if ( other.transform.parent )
			otherObject = other.transform.parent.gameObject;
		if ( otherObject.tag == "Player" )
		{
            // Caches the Helicopter of the first Player object seen; cleared on every trigger
            // exit.
            if (hS == null)
            {
                hS = otherObject.GetComponent<Helicopter>();
            }
            // True when the object inside is the game manager's current helicopter; the rope
            // branches below turn it false while handing over rope-carried soldiers.
            bool valid = otherObject == CGame.gameManager.helicopter.gameObject ;
			if ( !calledSave )
			{
				// Unloading only happens in these soldier-carrying mission modes.
				if ( CGame.gameManager.mission.Mode == Mission.eMissionMode.Soldier || 
                    CGame.gameManager.mission.Mode == Mission.eMissionMode.Convoj
                    || CGame.gameManager.mission.Mode == Mission.eMissionMode.Deploy
                    || CGame.gameManager.mission.Mode == Mission.eMissionMode.DeployFastRope
                    || CGame.gameManager.mission.Mode == Mission.eMissionMode.Test )
				{

                    // The helicopter must hover at altitude 1.4 or lower before both collectors
                    // start unloading; calledSave is set only when it is the current helicopter,
                    // so another Player object does not block later frames.
                    if (hS && hS.altitude <= 1.4f)
                    {
                        if ((hS.soldierCollector != null) && (hS.soldierCollector.isActiveAndEnabled))
                        {
                            hS.soldierCollector.StartSave(transform);
                        }
                        if (hS.ropeSoldierCollector1 != null)
                        {
                            hS.ropeSoldierCollector1.StartSave(transform);
                        }
                        calledSave = otherObject == CGame.gameManager.helicopter.gameObject;
                    }
                    else if (!hS)
                    {
                        // nem a heli
                        Helicopter h = CGame.gameManager.helicopter;
                        // A Player object without a Helicopter component makes the current
                        // helicopter's non-empty rope collectors unload here, and valid goes false
                        // so the zone is not reported as entered.
                        if ( h.ropeSoldierCollector1 != null && !h.ropeSoldierCollector1.isEmpty)
                        {
                            h.ropeSoldierCollector1.StartSave(transform);
                            calledSave = otherObject == CGame.gameManager.helicopter.gameObject;
                            valid = false;
                        }
                        if (h.ropeSoldierCollector2 != null && !h.ropeSoldierCollector2.isEmpty)
                        {
                            h.ropeSoldierCollector2.StartSave(transform);
                            calledSave = otherObject == CGame.gameManager.helicopter.gameObject;
                            valid = false;
                        }

                    }
				}

				// Runs each stay frame until calledSave is set; the base flag is raised only for a
				// zone tagged BaseZone.
				CGame.gameManager.InSafeZone(valid, this);
				CGame.gameManager.InBaseZone(valid && transform.tag == "BaseZone");
			}

			if (valid && CGame.gameManager.State == GameManager.eState.inprogress)
			{
                // The checkpoint popup is considered only when no soldiers aboard are due for this
                // zone, as unloading takes priority.
                if (!hS || 
                    hS.soldierCollector == null || 
                    !hS.soldierCollector.isActiveAndEnabled ||  
                    hS.soldierCollector.isEmpty ||
                    !hS.soldierCollector.containsValidSoldiers(this.gameObject))
				{
					// Also needs a landed helicopter, a non-tutorial mission and allowCheckpoint.
					if ((CGame.gameManager.mission.AppLevel != CGame.eApplicationLevel.tutorial) && CGame.gameManager.landed && allowCheckpoint)

					{
                        // Entering the zone named "safeZone" with the mission completed sets
                        // User.gamestartend once; while it is set, the popup branch is skipped
                        // until an exit clears the flag.
                        if (gameObject.name == "safeZone" && CGame.gameManager.IsMissionCompleted() && !User.gamestartend)
                        {
                            User.gamestartend = true;
                        }
                        else if (!User.gamestartend || CGame.gameManager.mission.AppLevel == CGame.eApplicationLevel.tutorial)
                        {
                            CGame.popupLayer.ShowCheckpointGUI(this);
                        }
					}
				}
			}
            // Counts each checkpoint once, on first touch, toward the all-checkpoints achievement;
            // touched is never reset here.
            if (!touched && isCheckpoint )
            {
                CGame.gameManager.touchedcheckp++;
                CGame.gameManager.AllCheckpointAchi();
                touched = true;

            }
		}
		else if ( other.gameObject.tag == "SavedCargo" )
		{
			Cargo c = other.gameObject.GetComponent< Cargo >();
            // Retagging the cargo as Saved makes this branch run only once per piece; then the
            // hook is freed, the joint is removed, and each zone of the cargo drops one highlight.
            if (c && c.IsValidSafeZone(this.gameObject))
            {
                other.gameObject.tag = "Saved";
                GameObject.Find("hook").GetComponent<CargoCollector>().SetFree();
                Destroy(other.GetComponent<FixedJoint>());
                CGame.gameManager.CargoSaved();
                FixObject(other.gameObject);
                List<GameObject> zones = other.gameObject.GetComponent<Cargo>().safeZones;
                for (int i = 0; i < zones.Count; i++)
                {
                    zones[i].GetComponent<SafeZone>().ClearHighlighted();
                }
                CGame.gameManager.radar.HighLight(c.transform, false);
            }
		}
	}

	/// <summary>
	/// hS is cleared when any collider leaves, not only the Player.
	/// </summary>
	void OnTriggerExit( Collider other )
	{
        hS = null;
		GameObject otherObject = other.gameObject;
		if ( other.transform.parent )
			otherObject = other.transform.parent.gameObject;

		if ( otherObject.tag == "Player" )
		{
			// Leaving restores the checkpoint offer for checkpoint zones, cancels unloading and
			// closes the popup, so re-entering starts a fresh visit.
			allowCheckpoint = isCheckpoint;
			Helicopter heli = CGame.gameManager.helicopter;
			if ( heli.soldierCollector != null)
				heli.soldierCollector.CancelSave();
			calledSave = false;
			CGame.gameManager.InSafeZone( false, this );
			CGame.gameManager.InBaseZone( false );            
			CGame.popupLayer.CloseCheckpointGUI(false);
		}
        // Any exit outside the tutorial clears the mission-end flag set in OnTriggerStay.
        if (User.gamestartend && CGame.gameManager.mission.AppLevel != CGame.eApplicationLevel.tutorial)
        {
            User.gamestartend = false;
        }
  
	}

	/// <summary>
	/// Heals the helicopter up to the game manager's maxHealth.
	/// </summary>
	public void AddHealth()
	{
		CGame.gameManager.helicopter.AddHealth( CGame.gameManager.maxHealth, GameManager.eDeathType.none );
	}

	/// <summary>
	/// Refills every weapon in all four weapon lists to MaxAmmo, then refreshes the ammo display.
	/// </summary>
	public void AddAmmo()
	{
		for( int i=0 ; i<CGame.gameManager.helicopter.mainWeapons.Count ; i++ )
		{
			CGame.gameManager.helicopter.mainWeapons[i].CurrentAmmo = CGame.gameManager.helicopter.mainWeapons[i].MaxAmmo;	
		}
		for( int i=0 ; i<CGame.gameManager.helicopter.wingInnerWeapons.Count ; i++ )
		{
			CGame.gameManager.helicopter.wingInnerWeapons[i].CurrentAmmo = CGame.gameManager.helicopter.wingInnerWeapons[i].MaxAmmo;					
		}
		for( int i=0 ; i<CGame.gameManager.helicopter.wingMiddleWeapons.Count ; i++ )
		{
			CGame.gameManager.helicopter.wingMiddleWeapons[i].CurrentAmmo = CGame.gameManager.helicopter.wingMiddleWeapons[i].MaxAmmo;					
		}
		for( int i=0 ; i<CGame.gameManager.helicopter.wingOuterWeapons.Count ; i++ )
		{
			CGame.gameManager.helicopter.wingOuterWeapons[i].CurrentAmmo = CGame.gameManager.helicopter.wingOuterWeapons[i].MaxAmmo;					
		}
		CGame.gameManager.helicopter.RefreshAmmo();
	}
	/// <summary>
	/// Hook for subclasses, called on each delivered cargo object; does nothing here.
	/// </summary>
	protected virtual void FixObject( GameObject o )
	{
	}

    /// <summary>
    /// Each call raises the counter; for example, two seated soldiers aimed here make it 2, and
    /// delivering one leaves the zone lit at 1.
    /// </summary>
    public void SetHighlighted()
    {
        highLighted++;
        CGame.gameManager.radar.Add(this.gameObject, eRelation.eR_Neutral);
        CGame.gameManager.radar.HighLight(transform, true);
        if (checkpointSmokes)
        {
            checkpointSmokes.SetActive(true);
            ps.Play();
        }
    }

    public void ClearHighlighted()
    {
        // Clamped at zero, so extra clears, such as Eject followed by BeSaved, cannot push it
        // negative and delay the next highlight.
        highLighted--;
        if (highLighted < 0)
            highLighted = 0;

        if (highLighted == 0 && checkpointSmokes)
        {            
            ps.Stop();
            // Only ordinary zones leave the radar; checkpoints stay on it from Start.
            if (!isCheckpoint)
                CGame.gameManager.radar.Remove(transform);
        }
        CGame.gameManager.radar.HighLight(transform, highLighted > 0);
    }

    void Update()
    {        
    }
}
