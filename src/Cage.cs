/*
 * A destructible cage that holds soldiers and registers on the radar as an enemy. Projectiles
 * entering its trigger subtract their damage from life, and at zero or below Kill runs once: the
 * collector releases its soldiers, the intact model is swapped for a detached wreck, weapons aimed
 * at the cage confirm the kill, and the cage is deactivated. Save and Reset snapshot and restore
 * its pose, life, killed state and collector state so the cage can be rewound to a saved point.
 */
using UnityEngine;

public class Cage : SaveableObject {
	public SoldierCollector collector;
	public float life = 0.0f;
	public GameObject alive;
	public GameObject destroyed;

	Transform tr;

	bool isKilled;
	bool saved_collector_active;

	protected override void Start ()
	{
		base.Start();
		
		tr = transform;
		isKilled = false;
		
		CGame.gameManager.radar.Add(gameObject, eRelation.eR_Enemy);
	}

	protected override void Awake ()
	{
		base.Awake();
	}
	
	void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Projectile")
        {
            Ammo ammo = other.gameObject.GetComponent<Ammo>();

			// Hits keep subtracting after life reaches zero, but Kill's isKilled guard makes the
			// destruction happen only once.
			life -= ammo.damage;
			
			if(life <= 0)
            {
				Kill();
			}
		}
	}

	void Kill() {

		if(!isKilled)
        {
			// The coroutine is started before the collector and the cage objects are switched off.
			StartCoroutine(collector.EmptySlots(tr));

			collector.gameObject.SetActive(false);
			alive.SetActive(false);

			// Detaching the wreck keeps it in the scene after the cage object is deactivated a few
			// lines below.
			destroyed.transform.parent = null;
			destroyed.SetActive(true);

            isKilled = true;

			// Each of the four weapon lists is scanned, and every weapon aimed at this transform
			// gets KillConfirm.
			for(int i = 0; i < CGame.gameManager.mainWeapons.Count; i++) {
				if(CGame.gameManager.mainWeapons[i].target == tr) {
					CGame.gameManager.mainWeapons[i].KillConfirm();
				}
			}
			for(int i = 0; i < CGame.gameManager.wingInnerWeapons.Count; i++) {
				if(CGame.gameManager.wingInnerWeapons[i].target == tr) {
					CGame.gameManager.wingInnerWeapons[i].KillConfirm();
				}
			}
			for(int i = 0; i < CGame.gameManager.wingMiddleWeapons.Count; i++) {
				if(CGame.gameManager.wingMiddleWeapons[i].target == tr) {
					CGame.gameManager.wingMiddleWeapons[i].KillConfirm();
				}
			}
			for(int i = 0; i < CGame.gameManager.wingOuterWeapons.Count; i++) {
				if(CGame.gameManager.wingOuterWeapons[i].target == tr) {
					CGame.gameManager.wingOuterWeapons[i].KillConfirm();
				}
			}

            gameObject.SetActive(false);			
		}
	}

	/// SAVE AND RESTORE

	protected override void Save ()
	{
		base.Save();

		saved_active = gameObject.activeInHierarchy;
		savedKilled = isKilled;

        savedTransformPosition = transform.position;
        savedTransformRotation = transform.rotation;

		savedLocalPosition1 = alive.transform.localPosition;
		savedLocalRotation1 = alive.transform.localRotation;
		savedLocalPosition2 = destroyed.transform.localPosition;
		savedLocalRotation2 = destroyed.transform.localRotation;

		// Only the parent of the part that is visible in the current state is kept, and Reset
		// gives it back to that part.
		if(!savedKilled)
        {
			savedParent = alive.transform.parent;
		}
        else
        {
			savedParent = destroyed.transform.parent;
		}

		savedLife = life;
		saved_collector_active = collector.gameObject.activeInHierarchy;
	}

	protected override void Reset ()
	{
		base.Reset ();

		isKilled = savedKilled;
        
		transform.position = savedTransformPosition;
        transform.rotation = savedTransformRotation;

		// An intact cage reactivates with the wreck hidden; a killed cage stays inactive with only
		// its wreck shown.
		if(!savedKilled) 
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

		// The radar entry is rebuilt from the restored state, added for a live and active cage,
		// removed otherwise.
		if(!isKilled && saved_active)
        {
			CGame.gameManager.radar.Add(gameObject, eRelation.eR_Enemy);
		}
        else
        {
			CGame.gameManager.radar.Remove(gameObject.transform);
        }

		collector.gameObject.SetActive(saved_collector_active);
	}
}
