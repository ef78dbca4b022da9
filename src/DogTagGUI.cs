/*
 * Shows a mission's found dog tags one after another. Init stores the mission and the menu flag,
 * then starts a coroutine only when a social plugin exists. The coroutine hides every tag, then
 * re-enables and animates the first N, where N is the saved dog-tag count for the mission's level.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DogTagGUI : MonoBehaviour
{
	public List<GameObject> tags;
	
	private Mission _mission;
	private bool _isInMenu;
	
	public void Init(Mission mission, bool isInMenu)
	{
		_mission = mission;
		_isInMenu = isInMenu;
		
		if (PluginManager.social != null)
			StartCoroutine(ShowTags());
	}
	
	IEnumerator ShowTags()
	{
		for (int i = 0; i < tags.Count; i++)
		{
			tags[i].SetActive(false);
		}
		
		if (_mission != null)
		{
			int dogtags = User.GetFoundDogtags(_mission.Level);
			for (int i = 0; i < tags.Count; i++)
			{
				// For example, with 2 found and 3 tags, tags 0 and 1 appear in turn, 0.02 s apart,
				// and tag 2 stays hidden.
				if (dogtags > i)
				{
					tags[i].SetActive(true);
					yield return StartCoroutine(ShowTag(i));
				}
			}
		}
	}
	
	IEnumerator ShowTag(int index)
	{
		// The menu and in-game views play different animation clips.
		tags[index].GetComponent<Animation>().Play(_isInMenu ? "ShowTagMenu" : "ShowTag");
		yield return new WaitForSeconds(0.02f);
	}
}
