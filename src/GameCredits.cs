using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each entry holds a raw title key and its names. Localization happens each time Title is read.
/// </summary>
public class GameCredits
{
	private string title;

	public List<string> Names;
	
	/// <summary>
	/// An empty title goes through Localize as well, so callers get whatever that returns for an
	/// empty key.
	/// </summary>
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
	/// Builds a new list on every call, so callers may change the result freely. Unlike the list in
	/// CreditsGUI, this one has no "END" marker: the closing line is an untitled entry, so it is
	/// treated as a highlighted name row.
	/// </summary>
	public static List<GameCredits> GetGameCredits()
	{
		List<GameCredits> list = new List<GameCredits>();
		List <GameCredits> list2 = list;
		string empty = string.Empty;
		List<string> list3 = new List<string>();
		list3.Add("Dustoff II");
		list2.Add(new GameCredits(empty, list3));
		List <GameCredits> list4 = list;
		string empty2 = string.Empty;
		list3 = new List<string>();
		list3.Add(string.Empty);
		list4.Add(new GameCredits(empty2, list3));
		List <GameCredits> list5 = list;
		// This key is spelled differently from the one in CreditsGUI. The localization table must
		// hold this exact spelling for the heading to translate.
		string text = "CREDITS_Desgined_developed_and_published_by";
		list3 = new List<string>();
		list3.Add("Zalderex");
		list5.Add(new GameCredits(text, list3));
		List <GameCredits> list6 = list;
		string text2 = "CREDITS_Producer";
		list3 = new List<string>();
		list3.Add("Alex Morgan");
		list6.Add(new GameCredits(text2, list3));
		List <GameCredits> list7 = list;
		string text3 = "CREDITS_Project_manager";
		list3 = new List<string>();
		list3.Add("Ben Carter");
		list7.Add(new GameCredits(text3, list3));
		List <GameCredits> list8 = list;
		string text4 = "CREDITS_Designer";
		list3 = new List<string>();
		list3.Add("Chris Dalton");
		list8.Add(new GameCredits(text4, list3));
		List <GameCredits> list9 = list;
		string text5 = "CREDITS_Programmers";
		list3 = new List<string>();
		list3.Add("Ben Carter");
		list3.Add("Dan Ellis");
		list3.Add("Evan Foster");
		list3.Add("Frank Green");
		list9.Add(new GameCredits(text5, list3));
		List <GameCredits> list10 = list;
		string text6 = "CREDITS_Artists";
		list3 = new List<string>();
		list3.Add("Henry Irwin");
		list3.Add("Ian James");
		list3.Add("Jack Keller");
		list3.Add("Kyle Lewis");
		list10.Add(new GameCredits(text6, list3));
		List <GameCredits> list11 = list;
		string text7 = "CREDITS_Sounds";
		list3 = new List<string>();
		list3.Add("Liam Moore");
		list11.Add(new GameCredits(text7, list3));
		List <GameCredits> list12 = list;
		string text8 = "CREDITS_QA";
		list3 = new List<string>();
		list3.Add("Mark Nolan");
		list3.Add("Nick Owens");
		list3.Add("Oscar Price");
		list12.Add(new GameCredits(text8, list3));
		List <GameCredits> list13 = list;
		string text9 = "CREDITS_Special_thanks";
		list3 = new List<string>();
		list3.Add("Paula Quinn");
		list13.Add(new GameCredits(text9, list3));
		List <GameCredits> list14 = list;
		string empty3 = string.Empty;
		list3 = new List<string>();
		list3.Add(string.Empty);
		list14.Add(new GameCredits(empty3, list3));
		List <GameCredits> list15 = list;
		string empty4 = string.Empty;
		list3 = new List<string>();
		list3.Add("Zalderex Games Ltd. All rights reserved. (c) 2016.");
		list15.Add(new GameCredits(empty4, list3));
		return list;
	}
}
