/*
 * Data for the credits screen. Each entry pairs a title key, localized when read through Title,
 * with the names listed under it. GetGameCredits returns a new list in display order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCredits
{
	/// <summary>
	/// Localization key kept raw; Title localizes it on every read.
	/// </summary>
	private string title;

	public List<string> Names;
	
	public string Title
	{
		get
		{
			return Localization.Localize(title);

		}
	}

	public GameCredits(string _title, List<string> names)
	{
		title = _title;
		Names = names;
	}
	


	/// <summary>
	/// An empty title marks an untitled line, and an entry whose only name is empty acts as a
	/// spacer. The list is rebuilt on each call, so callers may change it without affecting later
	/// calls.
	/// </summary>
	public static List<GameCredits> GetGameCredits()
	{
		List<GameCredits> list = new List<GameCredits>();
		list.Add(new GameCredits(string.Empty, new List<string> { "Dustoff II" }));
		list.Add(new GameCredits(string.Empty, new List<string> { string.Empty }));
		list.Add(new GameCredits("CREDITS_Desgined_developed_and_published_by", new List<string> { "Zalderex" }));
		list.Add(new GameCredits("CREDITS_Producer", new List<string> { "Alex Morgan" }));
		list.Add(new GameCredits("CREDITS_Project_manager", new List<string> { "Ben Carter" }));
		list.Add(new GameCredits("CREDITS_Designer", new List<string> { "Chris Dalton" }));
		list.Add(new GameCredits("CREDITS_Programmers", new List<string> { "Ben Carter", "Dan Ellis", "Evan Foster", "Frank Green" }));
		list.Add(new GameCredits("CREDITS_Artists", new List<string> { "Henry Irwin", "Ian James", "Jack Keller", "Kyle Lewis" }));
		list.Add(new GameCredits("CREDITS_Sounds", new List<string> { "Liam Moore" }));
		list.Add(new GameCredits("CREDITS_QA", new List<string> { "Mark Nolan", "Nick Owens", "Oscar Price" }));
		list.Add(new GameCredits("CREDITS_Special_thanks", new List<string> { "Paula Quinn" }));
		list.Add(new GameCredits(string.Empty, new List<string> { string.Empty }));
		list.Add(new GameCredits(string.Empty, new List<string> { "Zalderex Games Ltd. All rights reserved. (c) 2016." }));
		return list;
	}
}
