/*
 * Runs the popup that describes one mission before it starts. Init looks the mission up by level
 * and fills the title, description, mode, photo, objective icon, target count, time limit,
 * checkpoints, reward and the transport or attack hint; level 1 is shown as the tutorial, with its
 * reward and time entries hidden. OnStart shows the loading popup and switches to the mission's
 * application level after 0.1 s, while OnBack and the OK/back handler close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

#pragma warning disable 618 

public class MissionDetailsGUI : GUILayer {

	public Text Title;
	public Text Description;
	public Text Type;

	public Text RewardText;

	[Space(8f)]
	public GameObject BunkerIcon;
	public GameObject JeepIcon;
	public GameObject TankIcon;
	public GameObject BoatIcon;
	public GameObject ArtilleryIcon;

	[Space(8f)]
	public GameObject TransportPreferredIcon;
	public GameObject AttackPreferredIcon;

	[Space(8f)]
	public Text timeLimit;
	public Text CheckpointAmmount;
	public Text RewardAmmount;

	[Space(8f)]
	public Image Photo;
	public Text TargetCount;
	public Sprite[] photos;

	Mission mission;

	[Space(8f)]
	public GameObject icon_soldier;
	public GameObject icon_cargo;
	public GameObject icon_enemy;
	public GameObject icon_convoy;

	public void Init(int level)
	{
		// The level must resolve to a mission, because the result is dereferenced on the next
		// line.
		mission = GameSettings.GetMission(level); 

		RewardText.text = Localization.Localize(User.ActLevel > mission.Level ? "REPLAY_REWARD" : "REWARD");

		if(mission.Level != 1)
		{
			// Level 1 is the tutorial, so the displayed number is Level - 1; level 3 shows as
			// mission 2, and its description key is MISSION_2.
			Title.text = string.Format(Localization.Localize("MISSION_TITLE"),mission.Level - 1);
		}else
		{
			Title.text = Localization.Localize("TUTORIAL");
		}
		Description.text = Localization.Localize("MISSION_" + (mission.Level - 1));
		Type.text = mission.Mode.ToString();

		// All four icons are cleared first so that only the icon for the chosen mode stays on.
		icon_soldier.SetActive(false);
		icon_cargo.SetActive(false);
		icon_enemy.SetActive(false);
		icon_convoy.SetActive(false);

		// The photo indices used here run from 0 to 7, so photos needs eight sprites.
		switch(mission.Mode)
		{
		case Mission.eMissionMode.Build:
			Photo.sprite = photos[0] ; 
			icon_cargo.SetActive(true);
			break;
		case Mission.eMissionMode.Cargo:
			Photo.sprite = photos[1] ;
			icon_cargo.SetActive(true);
			break;
		case Mission.eMissionMode.Soldier:
		case Mission.eMissionMode.Deploy:
			Photo.sprite = photos[2] ;
			icon_soldier.SetActive(true);
			break;
		case Mission.eMissionMode.DeployFastRope:
			Photo.sprite = photos[6] ;
			icon_soldier.SetActive(true);
			break;
		case Mission.eMissionMode.CloseAirSupport:
			icon_convoy.SetActive(true);
			Photo.sprite = photos[7] ;
			break;
		case Mission.eMissionMode.Convoj:
		case Mission.eMissionMode.AttackSupply:
			Photo.sprite = photos[5] ;
			icon_enemy.SetActive(true);
			break;
		case Mission.eMissionMode.Escort:
			icon_convoy.SetActive(true);
			Photo.sprite = photos[3] ;
			break;
		default:
			Photo.sprite = photos[4] ;
			icon_enemy.SetActive(true);
			break;
		}
		// TargetCount is optional and is skipped when it is not assigned.
		if(TargetCount!=null)		
			TargetCount.text = "x" + mission.targetCount;
		

		
		var min = ((int) mission.TimeLimit)/60;
		var sec = (int)mission.TimeLimit%60;
		timeLimit.text = string.Format("{0:00}:{1:00}", min,sec);

		CheckpointAmmount.text = mission.Checkpoints.ToString();
		
		// The replay reward is RewardComplete times the multiplier, truncated; for example 1000
		// with a multiplier of 0.5 gives 500.
		RewardAmmount.text = User.ActLevel > mission.Level ? ((int)(mission.RewardComplete*CGame.Instance.MissionRewardMultiplier)).ToString() : mission.RewardComplete.ToString();

		// These transport modes show the transport hint, and every other mode shows the attack
		// hint.
		switch(mission.Mode)
		{
			case Mission.eMissionMode.Soldier:
			case Mission.eMissionMode.Cargo:
			case Mission.eMissionMode.Convoj:
			case Mission.eMissionMode.Deploy:
			case Mission.eMissionMode.Build:
			case Mission.eMissionMode.DeployFastRope:
			TransportPreferredIcon.SetActive(true);
			AttackPreferredIcon.SetActive(false);
		break;
			default:
			TransportPreferredIcon.SetActive(false);
			AttackPreferredIcon.SetActive(true);
		break;
		}

		if(mission.Level == 1)
		{
			// The objects are found by an absolute hierarchy path, so this depends on the clone
			// names and the folder layout.
			GameObject moneyIcon = GameObject.Find("PopupLayer(Clone)/MissionDetailsGUI(Clone)/Folder/Reward");
			moneyIcon.SetActive(false);
			GameObject timeIcon = GameObject.Find("PopupLayer(Clone)/MissionDetailsGUI(Clone)/Folder/Time");
			timeIcon.SetActive(false);
		}
		
		InitOkButtons(null,()=>{
			OnBack();
		});
	}

	public void OnBack()
	{ 
		SoundManager.Instance.PlayGUIBack();
		CGame.popupLayer.CloseMissionDetailsGUI();
	}

	public void OnStart()
	{
		// Nothing happens before Init has set a mission; the 0.1 s delay comes after the loading
		// popup is requested.
		if(mission != null)
		{
			SoundManager.Instance.PlayGUITap();
			CGame.popupLayer.ShowLoadingGUI();
			Util.CallWithDelay(()=>{
				CGame.Instance.ChangeApplicationLevel(mission.AppLevel);
			},0.1f);
		}

	}

}
