using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_5
using UnityEngine.SceneManagement;
#endif

public class Helicopter : MonoBehaviour
{
	public HelicopterInfo.eType Type;
	public HelicopterInfo.ePurpose Purpose;

	public Transform rotorMain;
	public Transform rotorSecondary;

	public float velocity;
	public float altitude;

	public Vector3[] MainWeaponPositions;
	public Vector3[] WingInnerWeaponPositions = new Vector3[2]{Vector3.right, Vector3.left};
	public Vector3[] WingMiddleWeaponPositions = new Vector3[2]{Vector3.right, Vector3.left};
	public Vector3[] WingOuterWeaponPositions = new Vector3[2]{Vector3.right, Vector3.left};

	public float liftForce;
	public float torqueForce;
	public float proTorqueForce;
	public float maxRot;
	public float maxDeTorque;
	
	public GameObject playable, destroyed;
	public Transform destroyed_transform;
	public Transform[] destroyed_rigidbodies;

	public SoldierCollector soldierCollector;
	public SoldierCollector ropeSoldierCollector1, ropeSoldierCollector2;
	public GameObject ropeSoldier1, ropeSoldier2;
	public CargoCollector cargoCollector;
	public ParticleSystem dust, smoke, treeHit;
	private Color dustColor;
	public LayerMask groundLayer;

	public float maxHealth;

	public List<AwakeTrigger> awakeTriggers;

	[HideInInspector]
	public bool isLanded = true;
	public int caveID;

	private float extraLift;
	private bool asleep;
	private Transform tr;
	private Rigidbody r;
	private bool isKilled;
	private int levelN;

	public HelicopterInfo Info;

	private FMOD.Studio.EventInstance	rotorSound;
	private FMOD.Studio.ParameterInstance rotorDistance;
	private FMOD.Studio.ParameterInstance rotorSpeed;
	private FMOD.Studio.ParameterInstance rotorReverb;

	[NonSerialized]
	public List<HeliWeapon> mainWeapons = new List<HeliWeapon>();
	[NonSerialized]
	public List<HeliWeapon> wingInnerWeapons = new List<HeliWeapon>();
	[NonSerialized]
	public List<HeliWeapon> wingMiddleWeapons = new List<HeliWeapon>();
	[NonSerialized]
	public List<HeliWeapon> wingOuterWeapons = new List<HeliWeapon>();

	public GameObject glass;

	[Space(8f)]
	public Animation LandingGear;
	public string anim_wheels_out;
	public string anim_wheels_in;
	private string last_wheel_anim;
	private GameObject enemyCollector;

	[HideInInspector]
	public Dictionary<WeaponInfo.eType, int> ammo = new Dictionary<WeaponInfo.eType, int>
	{
		{WeaponInfo.eType.None, 0},
		{WeaponInfo.eType.M60, 0},
		{WeaponInfo.eType.Rocket, 0},
		{WeaponInfo.eType.Minigun, 0},
		{WeaponInfo.eType.Enemy_Shot, 0},
		{WeaponInfo.eType.Enemy_Rocket, 0},
		{WeaponInfo.eType.TOW, 0},
		{WeaponInfo.eType.M60DoorMounted, 0},
		{WeaponInfo.eType.MinigunDoorMounted, 0},
		{WeaponInfo.eType.MinimiDoorMounted, 0},
		{WeaponInfo.eType.GrenadeLauncherNose, 0},
		{WeaponInfo.eType.Gunpod, 0},
		{WeaponInfo.eType.GunpodGatling, 0},
		{WeaponInfo.eType.GrenadeLauncherDoorMounted, 0},
	};

	private float cameraDistance;

	[HideInInspector]
	public RaycastHit hit = new RaycastHit();
	bool oncheckpoint, hit_by_rocket;
	Vector3 hitForce;

	private bool buddhaChecked;

	private float _lastTreeHit = -1f;
	private int rotateCounter, actualRotation;
	private Vector3 actualEulerAngle = Vector3.zero;
	private bool justTurned;

	public new Rigidbody rigidbody { get { return r; } }

	void Awake()
	{
		Info = GameSettings.GetHelicopterInfo(Type);
		this.last_wheel_anim = this.anim_wheels_out;

		GameObject enemyCollectorObject = new GameObject("EnemyCollector");
		EnemyCollector newCollector = enemyCollectorObject.AddComponent<EnemyCollector>();
		Rigidbody newRigidbody = enemyCollectorObject.AddComponent<Rigidbody>();
		newRigidbody.isKinematic = true;
		newRigidbody.useGravity = false;
		newCollector.SetHelicopter(base.transform);
		enemyCollectorObject.transform.localPosition = Vector3.zero;
		SphereCollider sphereCollider = enemyCollectorObject.AddComponent<SphereCollider>();
		sphereCollider.radius = 30f;
		sphereCollider.isTrigger = true;
		this.enemyCollector = enemyCollectorObject;
	}

	public void SetIsKilled(bool value)
	{
		isKilled = value;
	}

	public void ResetWeapons()
	{
		for (int i = 0; i < mainWeapons.Count; i++){
			mainWeapons[i].ResetWeapon();
		}
		for (int i = 0; i < wingInnerWeapons.Count; i++){
			wingInnerWeapons[i].ResetWeapon();
		}
		for (int i = 0; i < wingMiddleWeapons.Count; i++){
			wingMiddleWeapons[i].ResetWeapon();
		}
		for (int i = 0; i < wingOuterWeapons.Count; i++){
			wingOuterWeapons[i].ResetWeapon();
		}
	}

	public void RemoveTarget(Transform t)
	{
		for (int i = 0; i < mainWeapons.Count; i++){
			mainWeapons[i].RemoveTarget(t);
		}
		for (int i = 0; i < wingInnerWeapons.Count; i++){
			wingInnerWeapons[i].RemoveTarget(t);
		}
		for (int i = 0; i < wingMiddleWeapons.Count; i++){
			wingMiddleWeapons[i].RemoveTarget(t);
		}
		for (int i = 0; i < wingOuterWeapons.Count; i++){
			wingOuterWeapons[i].RemoveTarget(t);
		}
	}

	void Start()
	{
		if (CGame.IsSlowDevice())
		{
			dust.gameObject.SetActive(false);
			smoke.gameObject.SetActive(false);
			treeHit.gameObject.SetActive(false);
			Destroy(glass);
		}

		extraLift = 1f;
#if UNITY_5
		levelN = SceneManager.GetActiveScene().buildIndex;
#else
		levelN = Application.loadedLevel;
#endif

		tr = transform;
		r = GetComponent<Rigidbody>();
		if (levelN != 0 && CGame.gameManager.mission.Mode != Mission.eMissionMode.DeployFastRope) {
			if (soldierCollector != null)
				soldierCollector.gameObject.SetActive(true);
		} else {
			if (soldierCollector != null)
				soldierCollector.gameObject.SetActive(false);
		}
		isKilled = false;

		dustColor = dust.startColor;

		InitVoices();

		//Clone of parts to used in reset function and delete clones on destroy
		List<Rigidbody> destroyed_childs = new List<Rigidbody>();
		this.destroyed.transform.GetComponentsInChildren<Rigidbody>(true, destroyed_childs);
		destroyed_rigidbodies = new Transform[destroyed_childs.Count];
		for(int i = 0; i < destroyed_childs.Count; i++)
		{
			destroyed_rigidbodies[i] = new GameObject("transform_temp").transform;
			destroyed_rigidbodies[i].gameObject.SetActive(false);
			destroyed_rigidbodies[i].localPosition = destroyed_childs[i].transform.localPosition;
			destroyed_rigidbodies[i].localRotation = destroyed_childs[i].transform.localRotation;
		}

		destroyed_transform = new GameObject("destroyed_temp").transform;
		destroyed_transform.gameObject.SetActive(false);
		destroyed_transform.localRotation = destroyed.transform.localRotation;
		destroyed_transform.localPosition = destroyed.transform.localPosition;
	}

	void OnDestroy()
	{
		if (destroyed_transform != null)
			Destroy(destroyed_transform.gameObject);
		for(int i = 0; i < destroyed_rigidbodies.Length; i++)
		{
			if (destroyed_rigidbodies[i] != null)
				Destroy(destroyed_rigidbodies[i].gameObject);
		}

		if (enemyCollector) {
			Destroy (enemyCollector);
		}
	}

	public void ResetParts()
	{
		List<Rigidbody> destroyed_childs = new List<Rigidbody>();
		this.destroyed.transform.GetComponentsInChildren<Rigidbody>(true, destroyed_childs);
		for(int i = 0; i < destroyed_childs.Count; i++)
		{
			destroyed_childs[i].transform.localPosition = destroyed_rigidbodies[i].localPosition;
			destroyed_childs[i].transform.localRotation = destroyed_rigidbodies[i].localRotation;
			destroyed_childs[i].Sleep();
			destroyed_childs[i].transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}

		destroyed.transform.localPosition = destroyed_transform.localPosition;
		destroyed.transform.localRotation = destroyed_transform.localRotation;
	}

	void Update()
	{
		velocity = rigidbody.velocity.magnitude;

		if (rotorSound != null)
		{
			FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
			rotorSound.set3DAttributes(attributes);

			if (rotorSpeed != null)
			{
				rotorSpeed.setValue(Mathf.Clamp(velocity * 0.1f, 0f, 1f));
			}

			cameraDistance = Vector3.Distance(tr.position, CGame.mainCamera.position);

			if (rotorDistance != null)
			{
				rotorDistance.setValue(Mathf.Clamp(cameraDistance, 0f, 20f));
			}
		}

		rotorMain.Rotate(Vector3.up * (Time.deltaTime * (velocity * 100f + 1000f)));
		rotorSecondary.Rotate(Vector3.up * (Time.deltaTime * (-velocity * 100f - 1000f)));

		if(altitude < 1f && velocity <= 0.3f && Vector3.Dot(tr.up, Vector3.up) < 0.5f)
		{
			KillHeli(GameManager.eDeathType.crash);
		}
		
		if(Physics.Raycast(tr.position + new Vector3(0,10000,0), -Vector3.up, out hit, float.MaxValue, groundLayer))
		{
			if (hit.point.y < tr.position.y) {
				CGame.gameManager.isInTunnel = false;
			} else {
				CGame.gameManager.isInTunnel = true;
			}


			if (hit.point.y < tr.position.y || Physics.Raycast(tr.position, -Vector3.up, out hit, 300f, groundLayer)) {
				altitude = Vector3.Distance(transform.position, hit.point);
				if (altitude < 8f) {
					if (transform.position.y > -500f) {
						dust.enableEmission = true;
						dust.emissionRate = (150f - 18.5f * altitude);
					} else {
						dust.enableEmission = false;
					}
				} else {
					dust.enableEmission = false;
				}
				dust.transform.position = hit.point;
				dust.transform.eulerAngles = new Vector3(270f, 0, 0);

				if(hit.transform.gameObject.tag == "Ground")
				{
					dust.startColor = dustColor;
				}
				else
				{
					dust.startColor = new Color(1,1,1,1);
				}
			}else{
				dust.enableEmission = false;
			}
		}
		else
		{
			dust.enableEmission = false;
		}

		if (LandingGear != null)
		{
			if (altitude < 3f && last_wheel_anim != anim_wheels_out) {
				LandingGear.CrossFade (anim_wheels_out, 0.1f);
				last_wheel_anim = anim_wheels_out;
			} else if (altitude >= 3f && last_wheel_anim != anim_wheels_in) {
				LandingGear.CrossFade (anim_wheels_in, 0.1f);
				last_wheel_anim = anim_wheels_in;
			}
		}
	}

	void FixedUpdate()
	{
		r.AddRelativeForce(Vector3.up * 0.5f * liftForce, ForceMode.Force);
		if (hit_by_rocket)
		{
			r.AddForceAtPosition(hitForce * r.mass * 50f, (transform.position - hitForce));
			hit_by_rocket = false;
		}
	}

	void LateUpdate()
	{
		if(levelN != 0)
		{
			float remainingLifeRatio = 1f - CGame.gameManager.LifeRatio();
			smoke.startSize = remainingLifeRatio;
			smoke.emissionRate = remainingLifeRatio * 20f;

			CheckRotation();
			CheckTreeHit();
			CheckBuddha();
		}
	}

	void OnCollisionEnter(Collision other)
	{
		if(other.gameObject.tag == "Ground" && levelN != 0)
		{
			if(velocity > 3f)
			{
				if (oncheckpoint) {
					float damage = (velocity) * -2f;
					CGame.gameManager.AddHealth(damage);
				} else {
					float damage = (velocity * velocity) * -2f;
					CGame.gameManager.AddHealth(damage);
				}
			}

			if(CGame.gameManager.health <= 0f)
			{
				KillHeli(GameManager.eDeathType.crash);
			}

			isLanded = true;
		}
		else if(other.gameObject.tag == "Tank")
		{
			KillHeli(GameManager.eDeathType.collideWithTank);
		}
		else if(other.gameObject.tag == "Jeep")
		{
			KillHeli(GameManager.eDeathType.collideWithJeep);
		}
		else if(other.gameObject.tag == "Projectile")
		{
			Ammo ammo = other.gameObject.GetComponent<Ammo>();
			if (ammo.type != WeaponInfo.eType.Enemy_Rocket)
			{
				SoundManager.Instance.PlayOneShot(SoundManager.eSoundType.BulletHit, tr.position);
			}

			if (CGame.gameManager.health <= 0f)
			{
				KillHeli(GameManager.eDeathType.shotDown);
			}

			ammo.StartCoroutine(ammo.Deactivate());

			Logger.Log("Projectile Hit!");
		}
	}

	void OnCollisionExit(Collision other)
	{
		if(other.gameObject.tag == "Ground" && levelN != 0)
		{
			isLanded = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Projectile")
		{
			Ammo ammo = other.gameObject.GetComponent<Ammo>();
			
			CGame.gameManager.AddHealth(-ammo.damage);
			
			if(ammo.type != WeaponInfo.eType.Enemy_Rocket)
			{
				SoundManager.Instance.PlayOneShot(SoundManager.eSoundType.BulletHit, tr.position);
			}
			else
			{
				hit_by_rocket = true;
				hitForce = (transform.position - ammo.transform.position).normalized;
			}

			if (CGame.gameManager.health <= 0f)
			{
				KillHeli(GameManager.eDeathType.shotDown);
			}

			ammo.StartCoroutine(ammo.Deactivate());
		}

		if (other.gameObject.tag == "Checkpoint" || other.gameObject.tag == "BaseZone")
		{
			Logger.Log("Checkpoint Hit!");
			oncheckpoint = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Checkpoint" || other.gameObject.tag == "BaseZone")
		{
			oncheckpoint = false;
		}
	}

	void OnDisable()
	{
		DestroyVoices();
	}

	private void KillHeli(GameManager.eDeathType deathType) {
		if(!isKilled && CGame.gameManager.State == GameManager.eState.inprogress && !GameManager.infiniteLives) {
			destroyed.transform.parent = null;
			destroyed.SetActive(true);

			if (CGame.gameManager.mission.Mode != Mission.eMissionMode.Cargo && CGame.gameManager.mission.Mode != Mission.eMissionMode.Build && CGame.gameManager.mission.Mode != Mission.eMissionMode.DeployFastRope) {
				if(soldierCollector) {
					for (int i = 0; i < soldierCollector.slots.Length; i++) {
						if (soldierCollector.slots[i].position.childCount > 0) {
							Soldier s = soldierCollector.slots[i].position.GetChild(0).GetComponent<Soldier>();
							s.Eject();
							s.transform.parent = GameObject.Find("map").transform.FindChild("entities");
						}
					}
				}
			} else if (CGame.gameManager.mission.Mode == Mission.eMissionMode.Cargo || CGame.gameManager.mission.Mode == Mission.eMissionMode.Build) {
				if (CGame.gameManager.onHeli > 0) {
					CargoCollector cc = GameObject.Find("hook").GetComponent<CargoCollector>();
					cc.DetachOnDeath(destroyed.transform.position);
				}
			} else if (CGame.gameManager.mission.Mode == Mission.eMissionMode.DeployFastRope) {
				
				ropeSoldierCollector1.DropSoldiers();
				ropeSoldierCollector2.DropSoldiers();

				if (ropeSoldier1) {
					ropeSoldierCollector1.transform.parent = null;
					Destroy(ropeSoldier1);
					ropeSoldier1 = null;
				}
					
				if (ropeSoldier2) {
					ropeSoldierCollector2.transform.parent = null;
					Destroy(ropeSoldier2);
					ropeSoldier2 = null;
				}

				for (int i = 0; i < transform.childCount; i++) {
					if (transform.GetChild(i).name == "HeliJoint") {
						Destroy(transform.GetChild(i).gameObject);
					}
				}
			}

			foreach (HeliWeapon wing_weapon in wingInnerWeapons)
			{
				wing_weapon.StopAudioShoot();
			}
			foreach (HeliWeapon wing_weapon in wingMiddleWeapons)
			{
				wing_weapon.StopAudioShoot();
			}
			foreach (HeliWeapon wing_weapon in wingOuterWeapons)
			{
				wing_weapon.StopAudioShoot();
			}
			foreach (HeliWeapon weapon in mainWeapons)
			{
				weapon.StopAudioShoot();
			}

			SoundManager.Instance.PlayExplosion(tr, 5f);

			CGame.gameManager.deathType = deathType;
			CGame.gameManager.ChangeState(GameManager.eState.failed);
			isKilled = true;
			tr.eulerAngles = Vector3.zero;
			gameObject.SetActive(false);
		}
	}

	public void SaveAmmos()
    {
        for(int i = 0; i < mainWeapons.Count; i ++)
        {
			mainWeapons[i].SaveAmmos();
        }
		for (int i = 0; i < wingInnerWeapons.Count; i++)
		{
			wingInnerWeapons[i].SaveAmmos();
		}
		for (int i = 0; i < wingMiddleWeapons.Count; i++)
		{
			wingMiddleWeapons[i].SaveAmmos();
		}
		for (int i = 0; i < wingOuterWeapons.Count; i++)
		{
			wingOuterWeapons[i].SaveAmmos();
		}
	}

	public void AddHealth(float extraHealth, GameManager.eDeathType deathType) {
		CGame.gameManager.AddHealth (extraHealth);
		if (CGame.gameManager.health <= 0f)
		{
			KillHeli(deathType);
		}
	}

	public bool HasFullHealth() {
		return CGame.gameManager.health >= maxHealth;
	}

	public bool HasFullWeapons() {
		for (int i = 0; i < mainWeapons.Count; i++) {
			if (mainWeapons[i].MaxAmmo > mainWeapons[i].CurrentAmmo) {
				return false;
			}
		}
		for (int i = 0; i < wingInnerWeapons.Count; i++) {
			if (wingInnerWeapons[i].MaxAmmo > wingInnerWeapons[i].CurrentAmmo) {
				return false;
			}
		}
		for (int i = 0; i < wingMiddleWeapons.Count; i++) {
			if (wingMiddleWeapons[i].MaxAmmo > wingMiddleWeapons[i].CurrentAmmo) {
				return false;
			}
		}
		for (int i = 0; i < wingOuterWeapons.Count; i++) {
			if (wingOuterWeapons[i].MaxAmmo > wingOuterWeapons[i].CurrentAmmo) {
				return false;
			}
		}
		return true;
	}

	public void TreeHit()
	{
		_lastTreeHit = 0f;
		treeHit.Play();
		SoundManager.Instance.PlaySoldierCollision();
	}

	public void SetAwakeTriggersEnabled(bool enabled)
	{
		if (awakeTriggers != null)
		{
			foreach (var awakeTrigger in awakeTriggers)
			{
				awakeTrigger.gameObject.SetActive(enabled);
			}
		}
	}

	public void InitVoices()
	{
		if (rotorSound == null)
		{
			switch (Type)
			{
				case HelicopterInfo.eType.None:
				case HelicopterInfo.eType.Sokol:
				case HelicopterInfo.eType.Ninja:
					rotorSound = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Chopper_01);
					break;
				case HelicopterInfo.eType.Cobra:
				case HelicopterInfo.eType.NH90:
				case HelicopterInfo.eType.WZ10:
					rotorSound = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Chopper_02);
					break;
				case HelicopterInfo.eType.Stallion:
				case HelicopterInfo.eType.Apache:
				case HelicopterInfo.eType.Halo:
					rotorSound = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Chopper_03);
					break;
				case HelicopterInfo.eType.Hind:
					rotorSound = SoundManager.Instance.GetEvent(SoundManager.eSoundType.Chopper_04);
					break;
			}
			if (rotorSound != null)
			{
				rotorSound.start();
				rotorSound.getParameter("speed", out rotorSpeed);
				rotorSound.getParameter("Distance", out rotorDistance);
				rotorSound.getParameter("Reverb", out rotorReverb);
				UpdateRotorReverb();
			}
		}
	}

	public void DestroyVoices()
	{
		if (rotorSound != null)
		{
			rotorSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			rotorSound.release();
			rotorSound = null;
			rotorSpeed = null;
			rotorDistance = null;
		}
	}

	public int NumberOfSoldiersAndCargoCarried() {
		int soldierNumber = 0;
		if(soldierCollector) {
			for (int i = 0; i < soldierCollector.slots.Length; i++) {
				soldierNumber += soldierCollector.slots[i].isTaken ? 1 : 0;
			}
		}

		if(ropeSoldierCollector1) {
			for (int i = 0; i < ropeSoldierCollector1.slots.Length; i++) {
				soldierNumber += ropeSoldierCollector1.slots[i].isTaken ? 1 : 0;
			}
		}

		if(ropeSoldierCollector2) {
			for (int i = 0; i < ropeSoldierCollector2.slots.Length; i++) {
				soldierNumber += ropeSoldierCollector2.slots[i].isTaken ? 1 : 0;
			}
		}

		if(cargoCollector) {
			soldierNumber += cargoCollector.IsTaken() ? 1 : 0;
		}
		return soldierNumber;
	}

	public int NumberOfSoldiersOrCargoCapacity() {
		int soldierNumber = 0;

		if(cargoCollector) {
			return 1;
		}

		if(ropeSoldierCollector1) {
			soldierNumber += ropeSoldierCollector1.slots.Length;
		}

		if(ropeSoldierCollector2) {
			soldierNumber += ropeSoldierCollector2.slots.Length;
		}

		if (soldierNumber > 0) {
			return soldierNumber;
		}

		if(soldierCollector) {
			soldierNumber += soldierCollector.slots.Length;
		}

		return soldierNumber;
	}

	public void NumberOfWeapons() {
		int weaponNumber = 0;
		for (int i = 0; i < MainWeaponPositions.Length; i++) {
			weaponNumber++;
		}
		for (int i = 0; i < WingInnerWeaponPositions.Length; i++) {
			weaponNumber++;
		}
		for (int i = 0; i < WingMiddleWeaponPositions.Length; i++) {
			weaponNumber++;
		}
		for (int i = 0; i < WingOuterWeaponPositions.Length; i++) {
			weaponNumber++;
		}
	}

	public bool IsKilled()
	{
		return isKilled;
	}

	public void CheckBuddha()
	{
		if (CGame.gameManager.State == GameManager.eState.inprogress && !buddhaChecked)
		{
			if ((levelN == 6 && this.transform.position.x >= 60f)
				|| (levelN == 12 && this.transform.position.x >= 180f))
			{
				buddhaChecked = true;
			}
		}
	}

	private void CheckTreeHit()
	{
		if (CGame.gameManager.State == GameManager.eState.inprogress && _lastTreeHit >= 0f)
		{
			_lastTreeHit += Time.deltaTime;
			if (_lastTreeHit > 5f)
			{
				_lastTreeHit = -1f;

			}
		}
	}

	private void CheckRotation()
	{
		justTurned = false;
		if (CGame.gameManager.State == GameManager.eState.inprogress && Info.Type == HelicopterInfo.eType.Sokol)
		{
			actualEulerAngle = tr.eulerAngles;

			switch (actualRotation)
			{
				case 0:
					if (actualEulerAngle.z > 90f && actualEulerAngle.z < 180f)
						actualRotation = 90;
					if (actualEulerAngle.z > 180f && actualEulerAngle.z < 270f)
						actualRotation = 270;
					break;
				case 90:
					if (actualEulerAngle.z > 180f && actualEulerAngle.z < 270f)
						actualRotation = 180;
					if (actualEulerAngle.z > 270f && actualEulerAngle.z < 360f) {
						rotateCounter++;
						actualRotation = 0;
						justTurned = true;
					}
					break;
				case 180:
					if (actualEulerAngle.z > 270f && actualEulerAngle.z < 360f)
						actualRotation = 270;
					if (actualEulerAngle.z > 0f && actualEulerAngle.z < 90f)
						actualRotation = 90;
					break;
				case 270:
					if (actualEulerAngle.z > 0f && actualEulerAngle.z < 90f) {
						rotateCounter++;
						actualRotation = 0;
						justTurned = true;
					}
					if (actualEulerAngle.z > 90f && actualEulerAngle.z < 180f)
						actualRotation = 180;
					break;
			}
		}
	}

	public void UpdateRotorReverb()
	{
		if (rotorReverb != null)
		{
			rotorReverb.setValue(CGame.gameManager != null && CGame.gameManager.isInCave ? 1 : 0);
		}
	}

	public void RefreshAmmo()
    {
		foreach (WeaponInfo.eType eType in Enum.GetValues(typeof(WeaponInfo.eType)))
			ammo[eType] = 0;

		for (int i = 0; i < mainWeapons.Count; i++)
			ammo[mainWeapons[i].Type] += mainWeapons[i].Info.Ammo;

		for (int i = 0; i < wingInnerWeapons.Count; i++)
			ammo[wingInnerWeapons[i].Type] += wingInnerWeapons[i].Info.Ammo;

		for (int i = 0; i < wingMiddleWeapons.Count; i++)
			ammo[wingMiddleWeapons[i].Type] += wingMiddleWeapons[i].Info.Ammo;

		for (int i = 0; i < wingOuterWeapons.Count; i++)
			ammo[wingOuterWeapons[i].Type] += wingOuterWeapons[i].Info.Ammo;
	}
}
