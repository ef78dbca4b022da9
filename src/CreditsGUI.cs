/*
 * Scrolling credits popup. Init builds a fixed list of credit entries and turns it into one
 * rich-text string for the content label. The first Update then starts a coroutine that scrolls
 * the ScrollRect from top to bottom. When a scroll ends, the coroutine reports the credits
 * achievement if a social plugin exists and clears the running flag. The end flag passed to Init
 * slows the scroll and makes closing return to the main menu instead of the options popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One credits block: a heading key, which may be empty or the literal END marker, and the lines
/// shown beneath it.
/// </summary>
internal class OwnGameCredits
{
	public string title;
	public List<string> names;

	public OwnGameCredits(string _title, List<string> _names)
	{
		this.title = _title;
		this.names = _names;
	}
}

public class CreditsGUI : GUIPopup
{
	public Button btn_close;
	
	public Text windowtitle;
	
	public ScrollRect scrollable;
	public Text content;
	/// <summary>
	/// Scroll position fed to the ScrollRect, with 1 at the top and 0 at the bottom.
	/// </summary>
	private float normalizedPosition = 0f; 
	private float startDelay = 0.001f; 
	/// <summary>
	/// Fraction of the full scroll covered per second. At 0.5 a pass takes about 2 seconds; at the
	/// end-game value 0.05 it takes about 20.
	/// </summary>
	private float scrollSpeed = 0.5f; 
	/// <summary>
	/// Set when Update starts the scroll coroutine and cleared when the coroutine finishes, so a
	/// finished scroll starts again on the next frame.
	/// </summary>
	private bool creditsrun;

	private List<OwnGameCredits> owncredits= new List<OwnGameCredits>();
	private bool end;

	public void Init(bool endb = false)
	{
		end = endb;
		if (end)
		{
			scrollSpeed = 0.05f;
		}
		// InitList must run before InitScrollContent, which reads owncredits.
		InitOkButtons(null, () => OnClose());
		InitList();
		InitScrollContent();
	}

	public void OnClose()
	{
		if (end)
		{
			StopCoroutine(ScrollCredits());
			SoundManager.Instance.PlayGUIBack();
			CGame.popupLayer.CloseCreditsGUI();
			CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.menu);
		}
		else 
		{
			StopCoroutine(ScrollCredits());
			SoundManager.Instance.PlayGUIBack();
			CGame.popupLayer.CloseCreditsGUI();
			CGame.popupLayer.ShowOptionsGUI();
		}
	}

	protected virtual void Start()
	{
		windowtitle.text = Localization.Localize("credits");
	}
	
	protected new void Update()
	{
		base.Update();
		if (!creditsrun)
		{
			creditsrun = true;
			StartCoroutine(ScrollCredits());
		}
	}

	private void InitScrollContent()
	{
		string text = string.Empty;
		// Eight blank lines pad the text before the first entry, matched by eight after the last.
		for (int i = 0; i < 8; i++)
		{
			text += Environment.NewLine;
		}
		foreach (OwnGameCredits item in owncredits)
		{
			if (item != null)
			{
				// Untitled entries print each name inside the colored rich-text tag. A first name
				// that is empty emits one blank line as a spacer instead, so these entries need at
				// least one name because names[0] is read.
				if (item.title == string.Empty)
				{
					if (item.names[0] == string.Empty)
					{
						text += Environment.NewLine;
					}
					else
					{
						foreach (string name in item.names)
						{
							text = text + "<color=#FFDF2EFF>"+name+"</color>";
							text += Environment.NewLine;
						}
					}
				}
				else if (item.title == "END")
				{
					// The END entry prints its names uncolored, with no heading and no trailing
					// blank line.
					if (item.names[0] == string.Empty)
					{
						text += Environment.NewLine;
					}
					else
					{
						foreach (string name in item.names)
						{
							text += name;
							text += Environment.NewLine;
						}
					}
				}
				else
				{
					// Any other title is a localization key shown as a colored heading. Its names
					// follow, then one blank line separates it from the next block.
					text = text + "<color=#FFDF2EFF>"+Localization.Localize(item.title)+"</color>";
					text += Environment.NewLine;
					foreach (string name in item.names)
					{
						text += name;
						text += Environment.NewLine;
					}
					text += Environment.NewLine;
				}
			}
		}
		for (int j = 0; j < 8; j++)
		{
			text += Environment.NewLine;
		}
		content.text = text;
	}

	
	private void InitList()
	{
		// Replaced on each Init so repeated opens do not duplicate entries; the order added is the
		// display order.
		owncredits = new List<OwnGameCredits>();
		owncredits.Add(new OwnGameCredits(string.Empty, new List<string> { "Dustoff II" }));
		owncredits.Add(new OwnGameCredits(string.Empty, new List<string> { string.Empty }));
		owncredits.Add(new OwnGameCredits("CREDITS_Designed_developed_and_published_by", new List<string> { "Zalderex" }));
		owncredits.Add(new OwnGameCredits("CREDITS_Producer", new List<string> { "Alex Morgan" }));
		owncredits.Add(new OwnGameCredits("CREDITS_Project_manager", new List<string> { "Ben Carter" }));
		owncredits.Add(new OwnGameCredits("CREDITS_Designer", new List<string> { "Chris Dalton" }));
		owncredits.Add(new OwnGameCredits("CREDITS_Programmers", new List<string> { "Ben Carter", "Dan Ellis", "Evan Foster", "Frank Green", "Greg Hall" }));
		owncredits.Add(new OwnGameCredits("CREDITS_Artists", new List<string> { "Henry Irwin", "Ian James", "Jack Keller", "Kyle Lewis" }));
		owncredits.Add(new OwnGameCredits("CREDITS_Sounds", new List<string> { "Liam Moore" }));
		owncredits.Add(new OwnGameCredits("CREDITS_QA", new List<string> { "Mark Nolan", "Nick Owens", "Oscar Price" }));
		owncredits.Add(new OwnGameCredits("CREDITS_Special_thanks", new List<string> { "Paula Quinn" }));
		owncredits.Add(new OwnGameCredits(string.Empty, new List<string> { string.Empty }));
		owncredits.Add(new OwnGameCredits("END", new List<string> { "Zalderex Games Ltd.", "All rights reserved. (c) 2016." }));
	}

	/// <summary>
	/// Waits startDelay, jumps to the top, then each frame lowers the position by scrollSpeed times
	/// the frame time until it reaches 0. At 0.5 and 60 fps that is about 0.0083 per frame. The
	/// clamp makes the position land on exactly 0, which ends the loop.
	/// </summary>
	private IEnumerator ScrollCredits()
	{                                     
		yield return new WaitForSeconds(startDelay);          
		normalizedPosition = 1f;
		while (!Mathf.Approximately(normalizedPosition, 0f))
		{
			normalizedPosition -= scrollSpeed * Time.deltaTime;
			normalizedPosition = Mathf.Clamp01(normalizedPosition);
			scrollable.verticalNormalizedPosition = normalizedPosition;
			yield return null;
		}
		// The achievement is reported only when a social plugin is present.
		if (PluginManager.social != null)
			PluginManager.social.ReportAchievement(eAchievement.WatchCredits, 100f);
		creditsrun = false;
	}



}
