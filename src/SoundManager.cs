/*
 * Central FMOD sound front end: it turns an eSoundType into an event path, filters out types by
 * device class and user settings, and offers one-call helpers that create, configure, start and
 * release event instances. Most helpers release the handle right after start, so FMOD frees the
 * instance when playback ends. The low-health and out-of-ammo sounds keep their handles in fields
 * so that later calls can query or stop them. Update drives two countdowns, a shared cooldown for
 * the soldier voice lines and a repeat delay for the no-ammo sound, and freezes both while sound
 * is off or the game is paused.
 */
using System;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Each value except None has a case in GetEventName; None has no case and yields an empty
	/// path.
	/// </summary>
	public enum eSoundType
	{
		None = 0,
		Chopper_01 = 1,
		Chopper_02 = 2,
		Chopper_03 = 3,
		Chopper_04 = 4,
		Explosions = 5,
		M60_Shoot = 6,
		Minigun_Shoot = 7,
		Rocket_Shoot = 8,
		AMB_JungleDay = 9,
		AMB_JungleSunset = 10,
		AMB_JungleRain = 11,
		AMB_Warfare = 12,
		BulletHit = 13,
		Vehicle_Movement_01 = 14,
		Vehicle_Movement_02 = 15,
		Vehicle_Movement_03 = 16,
		MilitaryRadio = 17,
		MilitaryRadioBG = 18,
		Alarm = 19,
		GUI = 20,
		Music_Ingame = 21,
		Music_Ingame_2 = 22,
		Music_Ingame_Desert = 23,
		Music_Ingame_Skandinav = 24,
		Music_Ingame_Tajga = 25,
		Music_Menu = 26,
		Music_Menu_2 = 27,
		Music_End = 28,
		Enemy_Shot = 29,
		Enemy_Rocket = 30,
		HUD_low_health = 31,
		HUD_no_ammo = 32,
		Incoming = 33,
		SoldierOnTheGround = 34,
		SoldierCollision = 35,
		SoldierSafe = 36,
		SoldierOnTheRope = 37,
		SoldierSuccess = 38,
		GrenadeLaunch = 39,
		MissileLaunch = 40
	}

	public static SoundManager Instance;

	/// <summary>
	/// Decides the path prefix and suffix, and which types IsSoundDisabled filters out.
	/// </summary>
	private bool isLowDevice;

	public bool successPlayed;

	private EventInstance audio_hp_low;

	private EventInstance audio_no_ammo;

	/// <summary>
	/// Scratch field reused by GetEventName; each call overwrites it, so only the returned string
	/// should be relied on.
	/// </summary>
	private string built = string.Empty;

	private string strPerformance = string.Empty;

	private string strPerformance_low = string.Empty;

	/// <summary>
	/// Shared by all five soldier voice helpers; starting at 5 keeps them silent for the first five
	/// seconds of unpaused play.
	/// </summary>
	private float soldierTimeout = 5f;

	/// <summary>
	/// Delay before PlayOutOfAmmo may fire again; Update counts it down.
	/// </summary>
	private float outofammotimeout = 3f;

	public string GetEventName(eSoundType type)
	{
		// The path is "event:/" plus prefix, name and suffix; with the low settings from Awake,
		// Chopper_01 gives "event:/LowPerformance/Chopper_01_low". Some event names differ from
		// the enum names, such as Minigun_Shoot giving "Minigun_Burst". A type without a case,
		// such as None, returns an empty string.
		built = string.Empty;
		switch (type)
		{
		case eSoundType.Chopper_01:
			built = "event:/" + strPerformance + "Chopper_01" + strPerformance_low;
			break;
		case eSoundType.Chopper_02:
			built = "event:/" + strPerformance + "Chopper_02" + strPerformance_low;
			break;
		case eSoundType.Chopper_03:
			built = "event:/" + strPerformance + "Chopper_03" + strPerformance_low;
			break;
		case eSoundType.Chopper_04:
			built = "event:/" + strPerformance + "Chopper_04" + strPerformance_low;
			break;
		case eSoundType.Explosions:
			built = "event:/" + strPerformance + "Explosions" + strPerformance_low;
			break;
		case eSoundType.M60_Shoot:
			built = "event:/" + strPerformance + "M60_Shoot" + strPerformance_low;
			break;
		case eSoundType.Minigun_Shoot:
			built = "event:/" + strPerformance + "Minigun_Burst" + strPerformance_low;
			break;
		case eSoundType.Rocket_Shoot:
			built = "event:/" + strPerformance + "Rocket_Launch" + strPerformance_low;
			break;
		case eSoundType.AMB_JungleDay:
			built = "event:/" + strPerformance + "AMB_Jungle_Day" + strPerformance_low;
			break;
		case eSoundType.AMB_JungleSunset:
			built = "event:/" + strPerformance + "AMB_Jungle_Sunset" + strPerformance_low;
			break;
		case eSoundType.AMB_JungleRain:
			built = "event:/" + strPerformance + "AMB_Jungle_Rain" + strPerformance_low;
			break;
		case eSoundType.AMB_Warfare:
			built = "event:/" + strPerformance + "AMB_Warfare" + strPerformance_low;
			break;
		case eSoundType.BulletHit:
			built = "event:/" + strPerformance + "Bullet_hit" + strPerformance_low;
			break;
		case eSoundType.Vehicle_Movement_01:
			built = "event:/" + strPerformance + "Vehicle_Movement_01" + strPerformance_low;
			break;
		case eSoundType.Vehicle_Movement_02:
			built = "event:/" + strPerformance + "Vehicle_Movement_02" + strPerformance_low;
			break;
		case eSoundType.Vehicle_Movement_03:
			built = "event:/" + strPerformance + "Vehicle_Movement_03" + strPerformance_low;
			break;
		case eSoundType.MilitaryRadio:
			built = "event:/" + strPerformance + "Military_Radio" + strPerformance_low;
			break;
		case eSoundType.MilitaryRadioBG:
			built = "event:/" + strPerformance + "Military_Radio_BG" + strPerformance_low;
			break;
		case eSoundType.Alarm:
			built = "event:/" + strPerformance + "Alarm" + strPerformance_low;
			break;
		case eSoundType.GUI:
			built = "event:/" + strPerformance + "GUI" + strPerformance_low;
			break;
		case eSoundType.Music_Ingame:
			built = "event:/" + strPerformance + "Music_Ingame" + strPerformance_low;
			break;
		case eSoundType.Music_Ingame_2:
			built = "event:/" + strPerformance + "Music_Ingame_2" + strPerformance_low;
			break;
		case eSoundType.Music_Ingame_Desert:
			built = "event:/" + strPerformance + "Music_Ingame_Desert" + strPerformance_low;
			break;
		case eSoundType.Music_Ingame_Skandinav:
			built = "event:/" + strPerformance + "Music_Ingame_Skandinav" + strPerformance_low;
			break;
		case eSoundType.Music_Ingame_Tajga:
			built = "event:/" + strPerformance + "Music_Ingame_Tajga" + strPerformance_low;
			break;
		case eSoundType.Music_Menu:
			built = "event:/" + strPerformance + "Music_Menu" + strPerformance_low;
			break;
		case eSoundType.Music_Menu_2:
			built = "event:/" + strPerformance + "Music_Menu_2" + strPerformance_low;
			break;
		case eSoundType.Music_End:
			built = "event:/" + strPerformance + "Music_End" + strPerformance_low;
			break;
		case eSoundType.Enemy_Shot:
			built = "event:/" + strPerformance + "Enemy_Shot" + strPerformance_low;
			break;
		case eSoundType.Enemy_Rocket:
			built = "event:/" + strPerformance + "Enemy_Rocket" + strPerformance_low;
			break;
		case eSoundType.HUD_no_ammo:
			built = "event:/" + strPerformance + "NO_Ammo" + strPerformance_low;
			break;
		case eSoundType.HUD_low_health:
			built = "event:/" + strPerformance + "Low_HP" + strPerformance_low;
			break;
		case eSoundType.Incoming:
			built = "event:/" + strPerformance + "Incoming" + strPerformance_low;
			break;
		case eSoundType.SoldierCollision:
			built = "event:/" + strPerformance + "SoldierCollision" + strPerformance_low;
			break;
		case eSoundType.SoldierOnTheGround:
			built = "event:/" + strPerformance + "SoldierOnTheGround" + strPerformance_low;
			break;
		case eSoundType.SoldierOnTheRope:
			built = "event:/" + strPerformance + "SoldierOnTheRope" + strPerformance_low;
			break;
		case eSoundType.SoldierSafe:
			built = "event:/" + strPerformance + "SoldierSafe" + strPerformance_low;
			break;
		case eSoundType.SoldierSuccess:
			built = "event:/" + strPerformance + "SoldierSuccess" + strPerformance_low;
			break;
		case eSoundType.GrenadeLaunch:
			built = "event:/" + strPerformance + "GranadeLaunch" + strPerformance_low;
			break;
		case eSoundType.MissileLaunch:
			built = "event:/" + strPerformance + "MissileLaunch" + strPerformance_low;
			break;
		}
		return built;
	}

	private void Awake()
	{
		// Instance is overwritten by whichever SoundManager wakes last, and every helper below
		// goes through it.
		Instance = this;
		isLowDevice = true;
		// isLowDevice is set just before this line, so these give the prefix "LowPerformance/" and
		// the suffix "_low".
		strPerformance = ((!isLowDevice) ? "MidPerformance/" : "LowPerformance/");
		strPerformance_low = ((!isLowDevice) ? string.Empty : "_low");
	}

	public EventInstance GetEvent(eSoundType type)
	{
		if (IsSoundDisabled(type))
		{
			return null;
		}
		// Only these four music types follow the music setting; every other type, including the
		// remaining Music_ entries, follows the sound setting.
		if (type == eSoundType.Music_Ingame_Desert || type == eSoundType.Music_Ingame_Skandinav || type == eSoundType.Music_Ingame_Tajga || type == eSoundType.Music_Menu_2)
		{
			if (!User.IsMusicEnabled)
			{
				return null;
			}
		}
		else if (!User.IsSoundEnabled)
		{
			return null;
		}
		// The caller owns the new instance and must start and release it.
		return RuntimeManager.CreateInstance(GetEventName(type));
	}

	public void PlayOneShot(eSoundType type, Vector3 position)
	{
		if (IsSoundDisabled(type))
		{
			return;
		}
		// Same filtering as GetEvent, so a one-shot and an instance of the same type are muted
		// under the same conditions.
		if (type == eSoundType.Music_Ingame_Desert || type == eSoundType.Music_Ingame_Skandinav || type == eSoundType.Music_Ingame_Tajga || type == eSoundType.Music_Menu_2)
		{
			if (!User.IsMusicEnabled)
			{
				return;
			}
		}
		else if (!User.IsSoundEnabled)
		{
			return;
		}
		RuntimeManager.PlayOneShot(GetEventName(type), position);
	}

	private bool IsSoundDisabled(eSoundType type)
	{
		// On a low device, ambience, alarm, bullet-hit, radio background and vehicle sounds are
		// never created.
		if (isLowDevice)
		{
			return type == eSoundType.Alarm || type == eSoundType.AMB_JungleDay || type == eSoundType.AMB_JungleRain || type == eSoundType.AMB_JungleSunset || type == eSoundType.AMB_Warfare || type == eSoundType.BulletHit || type == eSoundType.MilitaryRadioBG || type == eSoundType.Vehicle_Movement_01 || type == eSoundType.Vehicle_Movement_02 || type == eSoundType.Vehicle_Movement_03;
		}
		return false;
	}

	public void PlayExplosion(Transform parent, float pExplosion)
	{
		EventInstance @event = Instance.GetEvent(eSoundType.Explosions);
		if (@event != null)
		{
			ATTRIBUTES_3D attributes = RuntimeUtils.To3DAttributes(parent.position);
			@event.set3DAttributes(attributes);
			ParameterInstance explosionParam;
			ParameterInstance distanceParam;
			ParameterInstance reverbParam;
			@event.getParameter("Explosion", out explosionParam);
			@event.getParameter("Distance", out distanceParam);
			@event.getParameter("Reverb", out reverbParam);
			explosionParam.setValue(pExplosion);
			// Distance to the main camera is capped at 20, so an explosion 35 units away sets the
			// parameter to 20, the same as one 20 units away.
			float distance = Vector3.Distance(parent.position, CGame.mainCamera.transform.position);
			distanceParam.setValue(Mathf.Clamp(distance, 0f, 20f));
			// Only the reverb parameter is checked before use; it is set to 1 when the game
			// manager reports a cave and to 0 otherwise.
			if (reverbParam != null)
			{
				reverbParam.setValue((CGame.gameManager != null && CGame.gameManager.isInCave) ? 1 : 0);
			}
			@event.start();
			@event.release();
		}
	}

	public void PlayMilitaryRadio(Transform parent, float pParam)
	{
		EventInstance @event = Instance.GetEvent(eSoundType.MilitaryRadio);
		if (@event != null)
		{
			ParameterInstance radioParam;
			@event.getParameter("RadioEvent", out radioParam);
			radioParam.setValue(pParam);
			@event.start();
			@event.release();
		}
	}

	public void PlayGUITap()
	{
		PlayGUISound(1f);
	}

	public void PlayGUIBack()
	{
		PlayGUISound(3f);
	}

	public void PlayGUIStart()
	{
		PlayGUISound(5f);
	}

	public void PlayGUIMissionCompleted()
	{
		PlayGUISound(7f);
	}

	public void PlayGUIMissionFailed()
	{
		PlayGUISound(9f);
	}

	public void PlayGUIDogTag()
	{
		PlayGUISound(11f);
	}

	public void PlayGUISoldierPickUp()
	{
		PlayGUISound(17f);
	}

	private void PlayGUISound(float pParam)
	{
		// Every GUI sound is the same event with a different GUI_Event value, placed at the camera
		// so it plays at the listener.
		EventInstance @event = Instance.GetEvent(eSoundType.GUI);
		if (@event != null)
		{
			ParameterInstance guiParam;
			@event.getParameter("GUI_Event", out guiParam);
			guiParam.setValue(pParam);
			@event.set3DAttributes(RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position));
			@event.start();
			@event.release();
		}
	}

	public void PlaySoldierCollision()
	{
		// Soldier lines play only while the game is in progress and the shared cooldown has run
		// out.
		if (CGame.gameManager.State != GameManager.eState.inprogress)
		{
			return;
		}
		if (soldierTimeout > 0f)
		{
			return;
		}
		EventInstance @event = Instance.GetEvent(eSoundType.SoldierCollision);
		if (@event != null)
		{
			@event.set3DAttributes(RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position));
			@event.start();
			@event.release();
		}
		// The cooldown restarts even when GetEvent returned null, so a muted call still holds off
		// the next line for 3 to 5 seconds.
		soldierTimeout = UnityEngine.Random.Range(3f, 5f);
	}

	public void PlaySoldierOnTheRope()
	{
		if (CGame.gameManager.State != GameManager.eState.inprogress)
		{
			return;
		}
		if (soldierTimeout > 0f)
		{
			return;
		}
		EventInstance @event = Instance.GetEvent(eSoundType.SoldierOnTheRope);
		if (@event != null)
		{
			@event.set3DAttributes(RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position));
			@event.start();
			@event.release();
		}
		soldierTimeout = UnityEngine.Random.Range(3f, 5f);
	}

	public void PlaySoldierSafe()
	{
		if (CGame.gameManager.State != GameManager.eState.inprogress)
		{
			return;
		}
		if (soldierTimeout > 0f)
		{
			return;
		}
		EventInstance @event = Instance.GetEvent(eSoundType.SoldierSafe);
		if (@event != null)
		{
			@event.set3DAttributes(RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position));
			@event.start();
			@event.release();
		}
		soldierTimeout = UnityEngine.Random.Range(3f, 5f);
	}

	public void PlaySoldierSuccess()
	{
		if (CGame.gameManager.State != GameManager.eState.inprogress)
		{
			return;
		}
		if (soldierTimeout > 0f)
		{
			return;
		}
		// successPlayed is public and nothing in this class clears it, so this line plays once
		// until other code resets the flag.
		if (successPlayed)
		{
			return;
		}
		successPlayed = true;
		EventInstance @event = Instance.GetEvent(eSoundType.SoldierSuccess);
		if (@event != null)
		{
			@event.set3DAttributes(RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position));
			@event.start();
			@event.release();
		}
		soldierTimeout = UnityEngine.Random.Range(3f, 5f);
	}

	public void SoldierOnTheGround()
	{
		if (CGame.gameManager.State != GameManager.eState.inprogress)
		{
			return;
		}
		if (soldierTimeout > 0f)
		{
			return;
		}
		EventInstance @event = Instance.GetEvent(eSoundType.SoldierOnTheGround);
		if (@event != null)
		{
			@event.set3DAttributes(RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position));
			@event.start();
			@event.release();
		}
		soldierTimeout = UnityEngine.Random.Range(3f, 5f);
	}

	public void PlayAlarm()
	{
		// While isLowDevice is set, IsSoundDisabled drops Alarm, so only the Incoming event plays.
		EventInstance @event = Instance.GetEvent(eSoundType.Alarm);
		if (@event != null)
		{
			@event.start();
			@event.release();
		}
		EventInstance incoming = Instance.GetEvent(eSoundType.Incoming);
		if (incoming != null)
		{
			incoming.start();
			incoming.release();
		}
	}

	public void PlayHPLow()
	{
		// The handle is released straight after start and kept, so IsPlayingHPLow and StopHPLow
		// reach this sound until it has stopped.
		audio_hp_low = Instance.GetEvent(eSoundType.HUD_low_health);
		if (audio_hp_low != null)
		{
			ATTRIBUTES_3D attributes = RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position);
			audio_hp_low.set3DAttributes(attributes);
			audio_hp_low.start();
			audio_hp_low.release();
		}
	}

	public void StopHPLow()
	{
		if (audio_hp_low != null)
		{
			// Stops without a fade and drops the handle, so IsPlayingHPLow reports false
			// afterwards.
			audio_hp_low.stop(STOP_MODE.IMMEDIATE);
			audio_hp_low.release();
		}
		audio_hp_low = null;
	}

	public bool IsPlayingHPLow()
	{
		FMOD.Studio.PLAYBACK_STATE pbState;
		// A failed state query counts as not playing; STOPPING still counts as playing here,
		// unlike in IsPlayingOutOfAmmo.
		return audio_hp_low != null && audio_hp_low.getPlaybackState(out pbState) == RESULT.OK && pbState != FMOD.Studio.PLAYBACK_STATE.STOPPED;
	}

	public void PlayOutOfAmmo()
	{
		// The 3 second delay is armed before the null check, so a muted call still waits the full
		// delay before the next try.
		if (outofammotimeout <= 0f)
		{
			outofammotimeout = 3f;
			// The handle is created once and kept unreleased, so each later call restarts the same
			// instance instead of making a new one.
			if (audio_no_ammo == null)
			{
				audio_no_ammo = Instance.GetEvent(eSoundType.HUD_no_ammo);
			}
			if (audio_no_ammo != null)
			{
				ATTRIBUTES_3D attributes = RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position);
				audio_no_ammo.set3DAttributes(attributes);
				audio_no_ammo.start();
			}
		}
	}

	public bool IsPlayingOutOfAmmo()
	{
		FMOD.Studio.PLAYBACK_STATE pbState = FMOD.Studio.PLAYBACK_STATE.PLAYING;
		if (audio_no_ammo != null)
		{
			// Any query result other than OK counts as not playing.
			RESULT playbackState = audio_no_ammo.getPlaybackState(out pbState);
			if (playbackState != RESULT.OK)
			{
				return false;
			}
			return pbState != FMOD.Studio.PLAYBACK_STATE.STOPPED && pbState != FMOD.Studio.PLAYBACK_STATE.STOPPING;
		}
		return false;
	}

	public EventInstance PlayMusicEnd()
	{
		// The handle is returned even after release so the caller can still stop it; it is null
		// when the sound setting mutes this type.
		EventInstance @event = Instance.GetEvent(eSoundType.Music_End);
		if (@event != null)
		{
			@event.start();
			@event.release();
		}
		return @event;
	}

	private void Update()
	{
		if (CGame.gameManager == null)
		{
			return;
		}
		// While sound is off or a pause popup is open, a playing no-ammo sound is faded out and
		// its handle dropped, so the next PlayOutOfAmmo makes a fresh instance; both countdowns
		// also stop.
		if (!User.IsSoundEnabled || CGame.popupLayer.HasPauseGUI())
		{
			if (IsPlayingOutOfAmmo())
			{
				audio_no_ammo.stop(STOP_MODE.ALLOWFADEOUT);
				audio_no_ammo.release();
				audio_no_ammo = null;
			}
			return;
		}
		outofammotimeout -= Time.deltaTime;
		// The kept no-ammo instance is moved to the camera each frame so it follows the listener.
		if (audio_no_ammo != null)
		{
			audio_no_ammo.set3DAttributes(RuntimeUtils.To3DAttributes(CGame.mainCamera.transform.position));
		}
		soldierTimeout -= Time.deltaTime;
	}

	private void OnDestroy()
	{
		// Only the kept no-ammo handle is cleaned up here; the low-health handle was already
		// released when it started.
		if (audio_no_ammo != null)
		{
			audio_no_ammo.stop(STOP_MODE.ALLOWFADEOUT);
			audio_no_ammo.release();
			audio_no_ammo = null;
		}
	}
}
