/*
 * Runs the popup shown when a mission is lost. Init shows the checkpoint button only when a
 * checkpoint was saved outside the tutorial, localizes the texts, closes an open tutorial popup,
 * registers the OK/back handling with OnMenu as the fallback, and sets the death-reason label from
 * the result. Restart asks for confirmation when a checkpoint save exists. Menu and restart both
 * save and change level, while the checkpoint path reloads in place and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

#pragma warning disable 618       

public class MissionFailedGUI : GUIPopup
{
	public LocalizedData[] LocalizableTexts;
	public Button btn_restart;
	public Button btn_menu;
	public Button btn_checkpoint;

	public Text lbl_deathType;
	private Result _result;
	
	public void Init(Result result)
	{
		// Both conditions must hold: a saved checkpoint, and a mission that is not the tutorial.
		btn_checkpoint.gameObject.SetActive(SaveableObject.Saved && CGame.gameManager.mission.AppLevel != CGame.eApplicationLevel.tutorial);
		
		var texts = GetComponentsInChildren<Text>(true);
		for(int i=0; i<texts.Length; i++)
		{
			texts[i].font = Localization.GetFont();
			texts[i].font.material.mainTexture.filterMode = FilterMode.Point;
			texts[i].font.material.mainTexture.anisoLevel = 0;
		}
		foreach(var data in LocalizableTexts)
		{
			data.textObject.text = Localization.Localize(data.ID);
		}
		
		if(CGame.popupLayer.IsTutorialOpen())
		{
			CGame.popupLayer.CloseTutorialGUI();
		}
		_result = result;
		InitOkButtons(null,()=>{
			OnMenu();
		});

		InitDogTagGUI(_result.mission);
		SoundManager.Instance.PlayGUIMissionFailed();

		List<Button> buttons = new List<Button>();
		buttons.Add(btn_restart);
		buttons.Add(btn_menu);

		InitOkButtons(buttons, OnMenu);

		// The key is built from the string form of the result's death type.
		lbl_deathType.text = Localization.Localize("MISSION_FAILED_"+_result.deathType);

		CGame.gameManager.ShowInterstitial(false);
	}

	private void InitDogTagGUI(Mission mission)
	{
	}
	
	/// <summary>
	/// The popup is closed and progress saved before the current scene is reloaded by its build
	/// index.
	/// </summary>
	private void restart()
	{
		SaveableObject.Init();
		CGame.popupLayer.CloseMissionFailedGUI();
		User.Save(true);
		CGame.Instance.ChangeApplicationLevel((CGame.eApplicationLevel)SceneManager.GetActiveScene().buildIndex);
	}

	public void OnRestart()
	{
		SoundManager.Instance.PlayGUITap();
		if(CGame.gameManager.HasSavedOnCheckpoint)
		{
			// Confirmation is asked only when a checkpoint save exists; the restart-labelled
			// callback restarts, and back does nothing.
			CGame.popupLayer.ShowDialogGUI(Localization.Localize("RESTART_TITLE"), Localization.Localize("RESTART_DESC_CP"), () =>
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
		// Setting ShowMissionSelect before the level change marks that mission select should be
		// shown in the menu.
		User.ShowMissionSelect = true;
		SaveableObject.Init();
		SoundManager.Instance.PlayGUIBack();
		CGame.popupLayer.CloseMissionFailedGUI();
		User.Save(true);
		CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.menu);
	}

	private void ContinueGame()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.gameManager.ContinueGame();
		CGame.popupLayer.CloseMissionFailedGUI();
	}

	public void OnLastCheckPoint()
	{
		SoundManager.Instance.PlayGUITap();
		// The checkpoint is loaded before the saveable objects are reset, and the popup closes
		// last.
		CGame.gameManager.LoadCheckpoint();
		SaveableObject.ResetObjects();
		CGame.popupLayer.CloseMissionFailedGUI();
	}

}
