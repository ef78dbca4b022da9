/*
 * Drives the main camera behind the player's helicopter in LateUpdate. Each frame it builds a goal
 * position and look-at point and eases Pos and LookAt towards them with a velocity of SPEED times
 * the gap plus the helicopter's velocity, integrated over the frame time. When the helicopter is
 * airborne, at most 20 high and slower than 10, TargetCamera tries to frame the farthest enemy on
 * the side opposite render_forward by aiming between it and the helicopter and pulling back until
 * both fit. Otherwise CameraUpdate follows the helicopter at a distance that grows with altitude.
 * The enemy list is fed through AddEnemy and RemoveEnemy and emptied by ResetValues.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour { 	

	//-------------------------------------------------------------------------------------------------

	public Transform target = null;
	public LayerMask groundLayer;
	
	public float m_distance = 15.0f;
	public float m_xRotationMin = 10.0f;
	public float m_xRotationMax = 15.0f;
	public float m_yRotationMultiplier = 2.0f;

	public float distance;
	public float elevation;

    public Camera mCamera;
	private Transform camTransform;

	private Vector3 hV; //Helicopter velocity
	private Rigidbody hR; //Helicopter rigidbody
	private Transform hT;//Helicopter transform;
	private Transform rT;//PlayerRotor Transform
    
	public Vector3 tP;
	private Vector3 hV2; 
	private Vector3 currentPos;
	private float HFOV = 72.0f;
	private float extraZoom = 0;
    RaycastHit hit = new RaycastHit();    

	private List<Transform> enemies = new List<Transform>();

	public GameObject CameraObject;

	private Vector3 cam_pos;
	private Vector3 cam_pos_goal;
	private Vector3 cam_dir;
	private Vector3 cam_speed;
	private float SPEED = 0.25f;
	private Vector3 goalPos = new Vector3();
	private Vector3 goalLookAt = new Vector3();
	private Vector3 Pos = new Vector3();
	private Vector3 LookAt = new Vector3();

	private GameObject gomb;

	private float last_helidir = 0f;
	private float render_forward;
	private float TANFOV;
	private float TANHFOV;
	private Vector3 PosV;
	private Vector3 LookV;
	private Vector3 last_hit;
	private bool INIT;
	private float prevY;
	private float elevation_factor;
	private float DT;

	void Start() {

        mCamera = Camera.main;
        camTransform = mCamera.transform;

		SetHelicopterParams();
		distance = 1.0f;
		elevation = 6.0f;
		extraZoom = 0;

		// 0.017453292 converts degrees to radians; TANFOV is the tangent of half the vertical
		// field of view.
		TANFOV = Mathf.Tan (mCamera.fieldOfView*0.017453292f*0.5f);
		HFOV = GetHorizontalFOV ();
		TANHFOV = Mathf.Tan (HFOV*0.017453292f*0.5f);
		// Outside the tutorial the camera eases from its scene position; in the tutorial the first
		// follow frame snaps straight to the goal.
		INIT = !CGame.Instance.IsTutorial;
	}

	/// <summary>
	/// Derives the horizontal field of view from the aspect ratio: 1920x1080 with a 60 degree
	/// vertical view gives 540/0.577 = 935.3, atan2(960, 935.3) = 45.7 degrees, doubled to about
	/// 91.5.
	/// </summary>
	private float GetHorizontalFOV () {
		float verticalHalfView = (UnityEngine.Screen.height*0.5f)/TANFOV;
		return Mathf.Atan2( UnityEngine.Screen.width*0.5f , verticalHalfView)*Mathf.Rad2Deg*2.0f;
	}

	/// <summary>
	/// Casts a ray along the lower edge of the view, from just below goalPos, and returns true when
	/// it hits nothing on the ground layer.
	/// </summary>
	private bool CheckEdge() {
		Vector3 dir = (goalLookAt - goalPos).normalized;
		dir -= camTransform.up*TANFOV;
		dir = dir.normalized;
		float nearScale = TANFOV*mCamera.nearClipPlane;
		if (!Physics.Raycast(goalPos-camTransform.up*nearScale,dir,out hit,float.MaxValue,groundLayer.value)) {//when raycast clears the ground
			return true;
		}    
		else return false;
	}
	private bool TargetCamera () {
		float MAX_X = 0.0f;
		float MAX_Y = 0.0f;
		target = null;
		bool isInTunnel = CGame.gameManager.isInTunnel;

		float helidir = CGame.gameManager.GetHeliGoalDirection ();
		// Direction 1 sets render_forward to 1 and 3 sets -1; other values leave the previous
		// facing as it was.
		if (last_helidir != helidir) {
			if (helidir == 1) {
				render_forward = 1.0f;
			}else if (helidir == 3) {
				render_forward = -1.0f;
			}
		}
		last_helidir = helidir;

		for (int i = 0; i < enemies.Count; i++) {
			//Height
			if (rT.position.y - enemies [i].position.y > elevation) {
				continue;
			}
				if (rT.position.y < enemies [i].position.y) {
					continue;
				}
			//Target front
			float MX = enemies [i].position.x - rT.position.x;
			// Keeps only enemies whose x offset has the sign opposite render_forward; Mathf.Sign
			// of 0 is 1.
			if (-Mathf.Sign (render_forward) != Mathf.Sign (MX)) {
				continue;
			}

			//calculate maximums
			if (Mathf.Abs (MX) > Mathf.Abs (MAX_X)) {
				target = enemies [i];
				MAX_X = MX;
			}
			MX = enemies [i].position.y - rT.position.y;
			if(Mathf.Abs(MX) > MAX_Y) {
				MAX_Y = Mathf.Abs(MX);
			}
		}

		if (!target) {
			return false;
		}

		float cur_elevation = Mathf.Min (CGame.gameManager.helicopter.altitude, 20.0f);
		float elevation_factor = Mathf.Min(cur_elevation/20.0f,1);

		//Fake target
		goalPos = (target.position-hT.position)*0.5f + hT.position;
		goalLookAt = goalPos;
		goalPos.z = hT.position.z;
		if (!isInTunnel) {
			goalPos.y = hT.position.y + 4.0f;
		}else{
			goalPos.y = hT.position.y;
		}
		// Half the span from the helicopter to the aim point plus a 10 unit margin is what the
		// view must cover.
		MAX_X = Mathf.Abs (goalLookAt.x - hR.position.x) + 10.0f;
		float MAX_Z = 21.0f;
		if (MAX_X > MAX_Y) {//How much zoom?


			// Distance needed to fit that half-width; past 21 both points slide towards the
			// helicopter. With MAX_X 30, TANHFOV 1 and the helicopter 20 away: overzoom 9, shift
			// 9*20/30 = 6 towards it, depth clamped to -21.
			float shift = -MAX_X/TANHFOV;
			if(shift < -MAX_Z){
				float XDirection = hT.position.x - goalLookAt.x;
				float AXDirection = Mathf.Abs(XDirection);

				float Overzoom = -MAX_Z-shift;
				float ShiftX = Overzoom*AXDirection/shift;
				goalLookAt.x -= Mathf.Sign(XDirection)*ShiftX;
				goalPos.x -= Mathf.Sign(XDirection)*ShiftX;
			}
			goalPos.z = Mathf.Clamp(-MAX_X/TANHFOV,-MAX_Z,-15.0f);
            
        }else{
			float shift = -MAX_Y/TANFOV;

			if(shift < -MAX_Z){
				float XDirection = hT.position.x - goalLookAt.x;
				float AXDirection = Mathf.Abs(XDirection);
				
				float Overzoom = -MAX_Z-shift;
				float shiftX = Overzoom*AXDirection/shift;
				goalLookAt.x -= Mathf.Sign(XDirection)*shiftX;
				goalPos.x -= Mathf.Sign(XDirection)*shiftX;
			}

			goalPos.z = Mathf.Clamp(-MAX_Y/TANFOV,-MAX_Z,-15.0f);
		}

		if (!isInTunnel) {
			// Lifts the camera by 5/6 per unit pulled back past 15, so at -21 it rises 5.
			goalPos.y += Mathf.Abs (goalPos.z + 15)/6f*5;
		}
		PosV = ((goalPos - Pos)) * SPEED + hV;
		Pos += PosV * DT;
		PosV = Vector3.zero;
		// A second, depth-only step corrects the remaining z gap minus the helicopter's vertical
		// speed.
		PosV.z = (goalPos - Pos).z - hV.y;
		Pos += PosV * DT;
		LookV = ((goalLookAt - LookAt)) * SPEED + hV;
		LookAt += LookV * DT;
		camTransform.position = Pos;
		camTransform.rotation = Quaternion.LookRotation (LookAt - Pos);

		return true;
	}
	private void CameraUpdate () {
		hV = hR.velocity;
		float speed = hR.velocity.magnitude;
		last_hit = hit.point;
		float cur_elevation = Mathf.Min (CGame.gameManager.helicopter.altitude, 20.0f);
		// Above ground level and under 20 altitude, the helicopter's own height, capped at 20,
		// replaces altitude.
		if (hT.position.y >= 0 && CGame.gameManager.helicopter.altitude < 20) {
			cur_elevation = Mathf.Min (hT.position.y, 20.0f);
		}

		// Airborne, at most 20 high and slower than 10 try target framing first; if no enemy
		// qualifies, normal follow runs.
		if (!CGame.gameManager.landed && CGame.gameManager.helicopter.altitude <= 20 && speed <= 10) {
			if (TargetCamera ()) {
				prevY = hT.position.y;
				return;
			}
		}


		float x_factor = Mathf.Min(speed/15.0f,1);
		float y_factor = Mathf.Clamp(hV.y/15.0f,-1,1);
		elevation_factor = Mathf.Min(cur_elevation/20.0f,1);



		prevY = hT.position.y;
		float offsetZ;
		bool includeFlying = CGame.gameManager.isInCave || CGame.gameManager.isInTunnel;
		// Caves and tunnels keep the camera 10 to 25 back, open ground 5 to 25; at half height
		// that is 17.5 and 15.
		if (includeFlying) {
			offsetZ = elevation_factor*15+10;
		}else{
			offsetZ = elevation_factor*20+5;
		}
		float offsetY = 1F;
		goalPos = hT.position - Vector3.forward*offsetZ+Vector3.up*offsetY;
		float turnRotation = -rT.forward.x;
		if (!CGame.gameManager.landed) {
			goalPos.x += Mathf.Sign(hV.x) * x_factor * 1f;
		}else{
			// Landed, the camera sits a fixed 7.5 back and looks straight at the helicopter.
			goalPos = hT.position - Vector3.forward*7.5f+Vector3.up*offsetY;
		}
		if (!CGame.gameManager.landed) {
			goalLookAt = Pos - Vector3.up*(cur_elevation*0.55f);
		}else{
			goalLookAt = hT.position;
		}
		goalLookAt.z = hT.position.z;
		// Climbing or diving at 15 or more lifts both points by 5, less in proportion when slower.
		goalLookAt.y += 5.0f * Mathf.Abs (y_factor);
		goalPos.y += 5.0f * Mathf.Abs (y_factor);
		if (!CGame.gameManager.landed) {
			goalLookAt.x += turnRotation*x_factor*5;
		}

		Vector3 def_forward = camTransform.forward;
		Vector3 def_right = camTransform.right;

		float offset_x = Vector3.Dot (def_forward, hT.position-CGame.mainCamera.position);
		float HTFOV = TANHFOV;
		float TX = (offset_x)*HTFOV;

		// With INIT false the first frame snaps to the goal; every later frame eases towards it.
		if (INIT) {
			PosV = ((goalPos - Pos)) * SPEED + hV;
			Pos += PosV * DT;
			LookV = ((goalLookAt - LookAt)) * SPEED + hV;
			LookAt += LookV * DT;
		} else {
			Pos = goalPos;

			LookAt = goalLookAt;
			INIT = true;
		}

		camTransform.position = Pos;
		camTransform.rotation = Quaternion.LookRotation (LookAt - Pos);
	}
	
	void LateUpdate() {

		DT = Time.deltaTime;

		//THIS CODE RESERVED FOR WHEN GAME STARTS
		if (CGame.gameManager.State == GameManager.eState.waitToStart)
        {
			goalPos = Pos = camTransform.position;
			
			return;
        }

		if (hT != null)
        {
			if (CGame.gameManager.State == GameManager.eState.inprogress) {

				hV = hR.velocity;
				elevation = Mathf.Lerp (elevation, CGame.gameManager.altitude, DT);
				CameraUpdate ();
			} else {
				// Outside play the camera drifts towards a spot 1 up and 5 back from the
				// helicopter.
				camTransform.position = Vector3.Lerp(camTransform.position, hT.position + new Vector3(0f, 1f, -5f), DT * 1f);
			}
        }
	}

	public void SetHelicopterParams ()
	{
		hT = CGame.gameManager.helicopter.transform;
		
		hR = CGame.gameManager.helicopter.GetComponent<Rigidbody>();
		rT = CGame.gameManager.helicopter.playable.transform;
		// Interpolation keeps the rendered helicopter between physics steps smooth for the camera
		// that follows it.
		hR.interpolation = RigidbodyInterpolation.Interpolate;

        hV = hR.velocity;
	}

	public void AddEnemy(Transform t)
	{
	    // Ignores transforms already in the list, so one enemy is never counted twice.
	    if(enemies.IndexOf(t) < 0)
	    {
	        enemies.Add(t);
	    }
	}

	public void RemoveEnemy(Transform t)
	{
	    enemies.Remove(t);
	}

	public void ResetValues()
	{
		Pos = goalPos = camTransform.position;
		LookAt = goalLookAt = CGame.gameManager.helicopter.transform.position;
		// -1 differs from any direction value, so the next TargetCamera call recomputes
		// render_forward.
		last_helidir = -1;

	    enemies.Clear();
	}

	public void SetTarget(Transform t)
	{
		// Rescued soldiers, rescued cargo and flares are never taken as targets.
		if (t.CompareTag ("Saved")) {
			return;
		}
		if (t.CompareTag ("SavedCargo")) {
			return;
		}
		if (t.CompareTag ("Flare")) {
			return;
		}

		// A candidate nearer in x than the current target is dropped.
		if (target) {//ANY POSSIBLE TARGET
			float dist = Mathf.Abs(hR.position.x-t.position.x);
			if(dist < Mathf.Abs(hR.position.x-target.position.x)) {//CLOSER?
				return;
			}
		}

		// An existing target is replaced only when it is not a soldier and the candidate is; an
		// empty slot takes any candidate.
		if (target) {
			if(!target.CompareTag("Soldier")){
				if (t.CompareTag ("Soldier")) {
					target = t;
				}
			}
		} else {
			target = t;
		}
	}

	public void ResetTarget()
	{
		target = null;
	}
}
