/*
 * Shows a text message in a popup; the OK button, registered through the inherited InitOkButtons,
 * plays a tap sound and asks the game's popup layer to close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InfoPopupGUI : GUIPopup
{
	public Button btn_ok;
	
	public Text lbl_text	;
	public Text lbl_title;
	
	private string _text;
	
	public void Init(string text)
	{	
		_text = text;
		lbl_text.text = _text;
		
		InitButtons();
	
		List<Button> btns = new List<Button>();
		btns.Add(btn_ok);
		InitOkButtons(btns, OnOk);
	}
	
	void InitButtons ()
	{
	}
	
	void OnOk()
	{
		SoundManager.Instance.PlayGUITap();
		CGame.popupLayer.CloseInfoPopupGUI();
	}
}
