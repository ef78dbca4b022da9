/*
 * Runs the results popup for a completed mission. Init takes a Result, subscribes to
 * rewarded-video events, localizes the texts, lights the stars and bonus markers, queues any
 * helicopter or weapon unlocked at this level, and formats the elapsed, best and target times.
 * Update alternates the unlock display every second when two items unlocked, and counts the reward
 * label up toward targetCoins; a finished video doubles that target. Menu and restart go through
 * AskUser, which may show a rate or notification popup instead, and every level change goes
 * through OpenCompletedGUI so the congratulation popup can take over after the last mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



#pragma warning disable 618       

public class MissionCompletedGUI : GUIPopup
{
	public LocalizedData[] LocalizableTexts;
	public Button btn_next;
	public Button btn_restart;
	public Button btn_menu;
	public Button btn_double;
	public GameObject[] stars;
	public GameObject TimeLimit;
	public GameObject NoDeath;
	public GameObject Completed;
	public Text reward;
	public Text time;
	public Text bestTime;
	public Text targetTime;
	private Result _result;
	[Space(8f)]
	public GameObject UnlockPanel;
	public Image UnlockImage;
	public Text UnlockName;

	private float timer;
	private int index;
	[Space(8f)]
	public Sprite[] Helicopters;
	public Sprite[] Weapons;

	/// <summary>
	/// Parallel lists in which entry i of the sprites matches entry i of the names; they hold at
	/// most two entries, the helicopter first and then the weapon.
	/// </summary>
	List<Sprite> UnlockedSprite = new List<Sprite>();
	List<string> UnLockedText   = new List<string>();
	/// <summary>
	/// coins is the value currently displayed, and Update raises it toward targetCoins.
	/// </summary>
	private float coins = 0;
	private float targetCoins = 0;

	public void Init(Result result)
	{
		_result = result;

		// Events are subscribed only when ads exist; OnDestroy checks the same condition before
		// unsubscribing.
		if(PluginManager.ads != null)
		{
			PluginManager.ads.OnVideoFinished += this.OnVideoFinished;
			PluginManager.ads.OnVideoCancelled+= this.OnVideoCancelled;
			PluginManager.ads.OnVirtualCurrencyEarned+=this.OnVirtualCurrencyEarned;
		}
		// Inactive children are included. The filter settings go on the font's material texture,
		// so they reach every Text that uses that font.
		var texts = GetComponentsInChildren<Text>(true);
		for(int i=0; i<texts.Length; i++)
		{
			texts[i].font = Localization.GetFont();
			texts[i].font.material.mainTexture.filterMode = FilterMode.Point;
			texts[i].font.material.mainTexture.anisoLevel = 0;
		}

		foreach(var data in LocalizableTexts)
		{
			// When the mission was completed before, the REWARD entry shows the REPLAY_REWARD text
			// instead.
			data.textObject.text = Localization.Localize( data.ID == "REWARD" && _result.completedBefore ? "REPLAY_REWARD" : data.ID);
		}

		btn_double.gameObject.SetActive(true);
		// The reward bits work as flags: value 2 lights the second star and value 4 the third,
		// while the first star is always on. For example, 6 lights all three and 2 lights the
		// first two.
		stars[1].SetActive((User.CurrentMissionrewards & 2) == 2);
		stars[0].SetActive(true);
		stars[2].SetActive((User.CurrentMissionrewards & 4) == 4);
		// The limit must be beaten strictly, so an elapsed time equal to the limit does not light
		// the marker.
		TimeLimit.SetActive(CGame.gameManager.mission.TimeLimit > result.ElapsedTime);
		NoDeath.SetActive(CGame.gameManager.continues == 0);
		Completed.SetActive(true);
		SoundManager.Instance.PlayGUIMissionCompleted();

		HelicopterInfo helicopterInfo = GameSettings.GetHelicopterInfoByUnlockLevel(result.mission.Level);
		WeaponInfo weaponInfo 		  = GameSettings.GetWeaponInfoByUnlockLevel(result.mission.Level);

		// The panel appears only on a first completion, but the lists are filled and IsJustLevelUp
		// is set regardless.
		UnlockPanel.gameObject.SetActive((helicopterInfo != null || weaponInfo != null) && !_result.completedBefore);

		if(helicopterInfo != null)
		{
			UnLockedText.Add(Localization.Localize(helicopterInfo.Name));
			UnlockedSprite.Add(Helicopters[(int)helicopterInfo.Type]);
		}

		if(weaponInfo != null)
		{
			UnLockedText.Add(Localization.Localize(weaponInfo.Name));
			UnlockedSprite.Add(Weapons[(int)weaponInfo.Type]);
		}

		if( helicopterInfo != null || weaponInfo != null  )
		{
			// index starts at 0, so the helicopter is shown first when there is one, and otherwise
			// the weapon.
			UnlockImage.sprite = UnlockedSprite[index];
			UnlockName.text = UnLockedText[index];
		}

		User.IsJustLevelUp = helicopterInfo != null || weaponInfo != null;
		
		reward.text = "0";
		// The label starts at 0 and Update counts it up to this target.
		targetCoins = _result.coins;

		btn_next.gameObject.SetActive(true);

		InitOkButtons(null,()=>{
			OnMenu();
		});
		// The cast happens before the division; for example 95.4 seconds gives min 1 and sec 35
		// for the localized format.
		var min = ((int) _result.ElapsedTime)/60;
		var sec = (int)_result.ElapsedTime%60;
		time.text = string.Format(Localization.Localize("CURRENT_TIME_FORMAT"), min,sec);
		
		min = ((int) _result.BestTime)/60;
		sec = (int)_result.BestTime%60;
		bestTime.text = string.Format(Localization.Localize("BEST_TIME_FORMAT"), min,sec);
		
		min = ((int) _result.mission.TimeLimit)/60;
		sec = (int)_result.mission.TimeLimit%60;
		targetTime.text = string.Format(Localization.Localize("TARGET_TIME_FORMAT"), min,sec);

		CGame.gameManager.ShowInterstitial(false);
	}
	/// <summary>
	/// After the last mission, when every mission is done and the popup has not been shown, the
	/// flag is set and the congratulation popup replaces this one, and the action is not run.
	/// Otherwise the action runs when it is not null.
	/// </summary>
	private void OpenCompletedGUI(Action action)
	{
		if(User.IsAllMissionCompleted() && _result.mission.Level == CGame.LEVELCOUNT && !User.GetCongratPopup)
		{
			User.GetCongratPopup = true;
			CGame.popupLayer.CloseMissionCompletedGUI();
			CGame.popupLayer.ShowCongratPopupGUI(null);
		}
		else if(action != null)
		{
			action();
		}
	}
	/// <summary>
	/// The current scene is reloaded by casting its build index to eApplicationLevel, so the enum
	/// values must match the build indexes.
	/// </summary>
	private void restart()
	{
		SaveableObject.Init();
		CGame.popupLayer.CloseMissionFailedGUI();
		User.Save(true);
		SaveableObject.Init();

		OpenCompletedGUI(()=>{
			
		CGame.Instance.ChangeApplicationLevel((CGame.eApplicationLevel)SceneManager.GetActiveScene().buildIndex);
		});
	}
	public void OnRestart()
	{
		SoundManager.Instance.PlayGUITap();
		User.watchingvideo = false;
		AskUser("restart");
	}

	public void GoRestart()
	{
		// Without the fuel purchase the player must confirm; the callback paired with the back
		// label does nothing, and the one paired with the restart label restarts.
		if(!User.HasIAP_fuel)
		{
			CGame.popupLayer.ShowDialogGUI(Localization.Localize("RESTART_TITLE"), Localization.Localize("RESTART_DESC"), () =>
				{
				}, () =>
				{
					restart();
				}, Localization.Localize("back"), Localization.Localize("restart"));
		}else
		{
			restart();
		}
	}

	public void OnMenu()
	{
		SoundManager.Instance.PlayGUIBack();
		User.watchingvideo = false;
		AskUser("menu");
	}

	public void GoMenu()
	{
		User.ShowMissionSelect = true;
		SaveableObject.Init();

		OpenCompletedGUI(()=>{
			CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.menu);
		});
	}

	/// <summary>
	/// Checked in order: a rate prompt when nextRateAsk is 0 and asking is on, then a notification
	/// prompt when already asked and out of lives, then a rate prompt on every fifth rateasktimes
	/// past level 4, and only then navigation. For example, rateasktimes 10 with ActLevel 5 shows
	/// the rate prompt. Only the rate prompt receives the button name.
	/// </summary>
	private void AskUser(string button)
	{
		if(User.nextRateAsk == 0 && User.askForRate)
		{
			CGame.popupLayer.ShowRateGUI(button);
		}else if(User.askedForNotification && User.Lifes < 1)
		{
			CGame.popupLayer.ShowNotificationGUI();
		}else if(User.askForRate && User.rateasktimes%5 == 0 && User.ActLevel > 4)
		{
			CGame.popupLayer.ShowRateGUI(button);
		}else if(button == "menu")
		{
			GoMenu();
		}else if(button == "restart")
		{
			GoRestart();
		}
	}

	public void OnRewardDouble()
	{
		SoundManager.Instance.PlayGUITap();

		// The watchingvideo guard stops a second request while a video is already playing.
		if(PluginManager.ads != null && 
			PluginManager.ads.IsVideoAdAvailable() && 
			!User.watchingvideo )
		{
			User.watchingvideo = true;
			PluginManager.ads.ShowVideoAd();
		}
	}

	private void OnVirtualCurrencyEarned(int ammount)
	{
		Logger.Log("results virtual currency earned");
	}

	private void OnVideoFinished()
	{
		Logger.Log("results reward callback");

		// The target doubles, and one more base reward is registered; for example a 500 reward
		// raises the target to 1000 and adds 500 coins, and the counter goes on from its current
		// value.
		targetCoins = _result.coins*2;
		User.RegisterCoin(_result.coins);
		User.watchingvideo = false;
		User.Save(true);
		btn_double.gameObject.SetActive(false);
	}
	
	private void OnVideoCancelled()
	{
		User.watchingvideo = false;
		// Cancelling also hides the double button, so the player gets a single attempt.
		btn_double.gameObject.SetActive(false);
	}

	public void OnNext()
	{
		User.watchingvideo = false;
		SaveableObject.Init();
		SoundManager.Instance.PlayGUITap();
		// The next mission is looked up by level plus one, and the change goes ahead only if that
		// mission exists and is unlocked.
		Mission mission = GameSettings.GetMission(_result.mission.Level+1);
		if(mission!=null)
		{
			if(User.IsMissionUnlocked(mission.Level))
			{
				OpenCompletedGUI(()=>{
					CGame.Instance.ChangeApplicationLevel(mission.AppLevel);
				});
			}else
			{
				Logger.Log("not locked");
			}
		}else
		{
			Logger.Log("no more missions");
		}
	}

	private void Update ()
	{
		base.Update();

		if(UnLockedText.Count > 1)
		{
			// Unscaled time keeps the switching going even when the time scale is changed.
			timer += Time.unscaledDeltaTime;
			if(timer >= 1)
			{
				timer = 0;
				// Abs(index - 1) flips index between 0 and 1.
				index = Mathf.Abs(index - 1);
				UnlockImage.sprite = UnlockedSprite[index];
				UnlockName.text = UnLockedText[index];
			}
		}

		btn_double.interactable = (PluginManager.ads != null && User.rewardvideoavailable);

		if(coins != targetCoins)
		{
			// The count rate depends on the target: below 1000 it is 400 per second, below 10000
			// it is 4000, and otherwise 20000. For example, a target of 2500 takes about 0.625 s,
			// and the clamp's lower bound keeps the value from ever going down.
			int missionReward = targetCoins < 1000? 400 : targetCoins < 10000? 4000 : 20000;
			coins = Mathf.Clamp(coins+Time.unscaledDeltaTime*missionReward,coins,targetCoins);
			reward.text = ((int)coins).ToString();
		}
	}

	private void OnDestroy()
	{
		base.OnDestroy();
		if(PluginManager.ads != null)
		{
			PluginManager.ads.OnVideoFinished -= this.OnVideoFinished;
			PluginManager.ads.OnVideoCancelled-= this.OnVideoCancelled;
			PluginManager.ads.OnVirtualCurrencyEarned-=this.OnVirtualCurrencyEarned;
		}
	}
}
