using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InfoPopupGUI : GUIPopup
{
	public UnityEngine.UI.Button btn_ok;
	
	public UnityEngine.UI.Text lbl_text	;
	public UnityEngine.UI.Text lbl_title;
	
	private string _text;
	
	public InfoPopupGUI()
	{}
	
	public void Init(string text)
	{	
		_text = text;
		lbl_text.text = _text;
		
		InitButtons();
	
		List<Button> btns = new List<Button>();
		btns.Add(btn_ok);
		// Every button in this list gets OnOk, so pressing any of them plays the tap sound and
		// closes this popup.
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
