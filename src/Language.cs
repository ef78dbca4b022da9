/*
 * Holds one language's words. Init copies the serialized list into a key-indexed table and, with
 * PreloadTextures set, loads each picture entry's texture from Resources at the enum name, a slash
 * and the entry's value. GetWord and GetPic read only those tables, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Language{


	public enum eLanguage
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Portugal,
		Russian,
		Korean,
		SimplifiedChinese,
		TraditionalChinese,
		Japanese,
		MAX
		
	}

	public	eLanguage	language;
	public bool PreloadTextures;
	public bool Enabled = true;

	public	List<Word>	dictionary;

	Dictionary<string,Texture2D> textures = new Dictionary <string, Texture2D>();
	Dictionary<string,Word> dict_fast = new Dictionary <string, Word>();
	[System.Serializable]
	public class Word{

		public Word(string key, string val, bool isPic, string fontName)
		{
			this.key = key;
			this.val = val;
			this.isPic = isPic;
			this.fontName = fontName;
		}

		public Word(string key, string val, bool isPic)
		{
			this.key = key;
			this.val = val;
			this.isPic = isPic;
			this.fontName = "default";
		}

		public string key;
		public string val;//language
		public bool isPic;
		public string fontName;
	}

	public Language(){
		dictionary = new List<Word>();
	}

	public void Init(){
		
		foreach(Word w in dictionary)
		{
			if(!dict_fast.ContainsKey(w.key))
				dict_fast.Add(w.key,w);
		}

		if(PreloadTextures)
		{
			foreach(Word w in dictionary)
			{
				if(w.isPic)
				{
					Texture2D t = (Texture2D)Resources.Load(language.ToString()+"/"+w.val, typeof(Texture2D));
					// As in the lookup table above, the first picture for a key wins, so a second
					// Init keeps the textures. Textures exist only when PreloadTextures is set.
					if(!textures.ContainsKey(w.key))
						textures.Add(w.key,t);
				}
			}
		}
	}

	/// <summary>
	/// Returns the stored text with each literal backslash-n made a newline and '¡ ' joined to '¡'.
	/// A null or missing key, or an empty value, defers to Localization's default language unless
	/// this is it, where a missing key gives an empty string.
	/// </summary>
	public string GetWord(string key)
	{
		if(key != null && dict_fast.ContainsKey(key))
		{
			if( dict_fast[key].val == "" && language != Localization.Instance.defaultLanguageId ) {
				return Localization.Instance.defaultLanguage.GetWord( key );
			}
			else {
				return dict_fast[ key ].val.Replace( "\\n","\n" ).Replace( "¡ ","¡" );
			}
		}
		else
		{
			if(language != Localization.Instance.defaultLanguageId)
				return Localization.Instance.defaultLanguage.GetWord( key );
			else
				return "";
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException unless Init loaded this key, which needs PreloadTextures.
	/// </summary>
	public Texture2D GetPic(string key)
	{
		return this.textures[key];
	}

}
