/*
 * Mission selection map. Init binds each child item to a mission and scrolls the map to the item
 * before the last played level; Update then glides the scroll to a target near that level.
 * Choosing an item opens mission details when the level is reached and enough stars are owned;
 * otherwise it shows a locked dialog saying what is missing. Back closes this menu and returns to
 * the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SelectMissionGUI : GUIMenu {
	public Image MissionItemHolder;

	public Button btn_back;
	public Text ownedStarsLabel;

	
	[Space(8)]
	public ScrollRect mapScrollRect;
	public RectTransform mapRect;
	/// <summary>
	/// Item widgets in child hierarchy order; the item at index i is bound to mission i+1.
	/// </summary>
	List<SelectMissionItemGUI> selectMissionItemGUIs = new List<SelectMissionItemGUI>();


	private Mission SelectedMission;
	private RectTransform nextMission;
	private float x,y;
	bool there;

	public void Init() {
		SelectedMission = GameSettings.GetMission(User.LastLevelPlayed);
		if (SelectedMission==null) {
			//if level doesn't exists, set it to the first
			SelectedMission = GameSettings.GetMission(1);
		}
		InitMissions();

		// Caps the last played level to the item count: with 20 items, level 5 gives index 4 and
		// level 25 gives index 19.
		int actlevel = User.LastLevelPlayed-1<selectMissionItemGUIs.Count?
				  User.LastLevelPlayed-1: selectMissionItemGUIs.Count-1;
		
		RectTransform rAhead = selectMissionItemGUIs[actlevel].GetComponent<RectTransform>();
		// The starting scroll uses the item before that one (or the first item), which leaves the
		// glide in Update room to move.
		RectTransform r = selectMissionItemGUIs[Mathf.Max(actlevel-1,0)].GetComponent<RectTransform>();


		// Target scroll is the item's x over the map width, shifted by fixed offsets. For example,
		// x 500, width 5000 and index 4 give 0.1 - 0.06 + 0.00414*3 = 0.05242.
		x = rAhead.anchoredPosition.x/mapRect.sizeDelta.x-0.06f+0.00414f*(actlevel-1);
		y = rAhead.anchoredPosition.y/mapRect.sizeDelta.y;
		mapScrollRect.horizontalNormalizedPosition = r.anchoredPosition.x/mapRect.sizeDelta.x;

		ownedStarsLabel.text = User.CollectedStars.ToString() ;
		InitOkButtons(null, delegate() {
			OnBack() ;});
	}
	
	void InitMissions() {
		selectMissionItemGUIs.Clear();
		selectMissionItemGUIs.AddRange(gameObject.GetComponentsInChildren<SelectMissionItemGUI>());
		for( int i=0; i<selectMissionItemGUIs.Count; i++) {
			Mission m = GameSettings.GetMission(i+1);
			if(m==null) {
				Logger.Log("mission null! "+i);
			}else {
				selectMissionItemGUIs[i].Init(m);
			}			
		}
	}

	public void OnSelectMission(int id) {
		SoundManager.Instance.PlayGUITap();
		SelectedMission = GameSettings.GetMission(id);

		// Three outcomes. A reached level with enough stars opens details. A reached level short
		// of stars shows a locked dialog whose title gets the shortfall (12 needed with 9 owned
		// gives 3). A level beyond ActLevel asks the player to unlock the previous level.
		if(id<=User.ActLevel && SelectedMission.unlockCondition.stars<= User.CollectedStars)
		{
			CGame.popupLayer.ShowMissionDetailsGUI(id);
		}
		else if(id<= User.ActLevel && SelectedMission.unlockCondition.stars> User.CollectedStars)
		{
			CGame.popupLayer.ShowDialogGUI(string.Format(Localization.Localize("NEED_MORE_STAR_TITLE"),SelectedMission.unlockCondition.stars-User.CollectedStars),
			                               Localization.Localize("NEED_MORE_STARS_DESCRIPTION"),
			                               ()=>{},
			                               null,
			                               Localization.Localize("OK"),
			                               string.Empty,
			                               DialogGUI.eDialogType.Locked);


		}
		else
		{
			CGame.popupLayer.ShowDialogGUI(Localization.Localize("UNLOCK_PREV_LEVEL_TITLE"),
			                               Localization.Localize("UNLOCK_PREV_LEVEL_DESCRIPTION"),
			                               ()=>{},
			                               null,
			                               Localization.Localize("OK"),
			                               string.Empty,
			                               DialogGUI.eDialogType.Locked);


		}
	}

	public void OnBack() {
		SoundManager.Instance.PlayGUIBack();
		CGame.menuLayer.CloseSelectMissionGUI();
		CGame.menuLayer.ShowMainMenuGUI();
	}

	public void OnAchievements() {
		SoundManager.Instance.PlayGUITap();
		if(PluginManager.social != null)
		{
			PluginManager.social.ShowAchievements();
		}
	}
	
	public void OnLeaderboards() {
		SoundManager.Instance.PlayGUITap();
		if(PluginManager.social != null)
		{
			PluginManager.social.ShowLeaderboards();
		}
	}

	void Update()
	{
		base.Update();
		// Moves the scroll toward x by 0.1 per unscaled second, clamped so it never passes x. It
		// snaps once within 0.001 and sets there, which stops the glide so the player can scroll
		// freely.
		if(x!=mapScrollRect.horizontalNormalizedPosition && !there)
		{
			if(x> mapScrollRect.horizontalNormalizedPosition)
			{
				mapScrollRect.horizontalNormalizedPosition= Mathf.Clamp(mapScrollRect.horizontalNormalizedPosition+ Time.unscaledDeltaTime/10, mapScrollRect.horizontalNormalizedPosition , x);
			}
			else if(x< mapScrollRect.horizontalNormalizedPosition)
			{
				mapScrollRect.horizontalNormalizedPosition= Mathf.Clamp(mapScrollRect.horizontalNormalizedPosition- Time.unscaledDeltaTime/10, x , mapScrollRect.horizontalNormalizedPosition);
			}
			if(Mathf.Abs(x - mapScrollRect.horizontalNormalizedPosition) <0.001f)
			{
				mapScrollRect.horizontalNormalizedPosition = x;
				there = true;
			}
		}
	}
}
