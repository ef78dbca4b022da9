/*
 * Congratulation popup whose OK plays a tap, closes it and opens the credits with the end flag
 * set, so leaving the credits returns to the menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CongratPopupGUI : GUIPopup
{
	FMOD.Studio.EventInstance audio_music_end;
	Action _onOk;

	public void Init(Action onOk)
	{
		_onOk = onOk;
		InitOkButtons(null, OnOk);		
	}

	public void OnOk()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.popupLayer.CloseCongratPopupGUI();
		CGame.popupLayer.ShowCreditsGUI(true);
	}
}
