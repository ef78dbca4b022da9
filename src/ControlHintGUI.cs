/*
 * Control hint popup with an OK button and a control-difficulty button. OK closes the popup. The
 * difficulty button moves the saved control difficulty to the next value and wraps back to the
 * start after the last one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FMOD.Studio;

public class ControlHintGUI : GUIPopup
{
	public Button btn_ok;
	public Text lbl_text;
	public Text lbl_title;
	public Text lbl_title_1;
	public Text lbl_control_difficulty;
	public Text lbl_control_difficulty_val;
	public Button btn_control_difficulty;
	
	public void Init()
	{
		InitButtons();
		RefreshControlDifficultyButtons();
		List<Button> buttons = new List<Button>();
		buttons.Add(btn_ok);
		buttons.Add(btn_control_difficulty);
		// Both buttons are handed to the shared OK-button setup with OnOk as the back action; the
		// difficulty button steps the control difficulty.
		InitOkButtons(buttons, OnOk);
		btn_control_difficulty.onClick.AddListener(OnControlDifficulty);
	}

	void RefreshControlDifficultyButtons()
	{
	}

	void InitButtons()
	{
	}

	void OnOk()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.popupLayer.CloseControlHintGUI();
	}

	void OnControlDifficulty()
	{
		SoundManager.Instance.PlayGUITap();
		// Steps to the next enum value. Reaching eControl.max wraps to eControl.amateur, so max
		// itself is never kept; the value just before max cycles back to amateur.
		User.ControlDifficulty = User.ControlDifficulty + 1;
		if (User.ControlDifficulty == eControl.max)
			User.ControlDifficulty = eControl.amateur;
		// Persisted at once on each press, then the buttons are refreshed to match the new value.
		User.Save(true);
		RefreshControlDifficultyButtons();
	}
}
