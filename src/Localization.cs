/*
 * Localization is a scene singleton that picks a language at startup, keeps it as the current
 * Language, and serves string and font lookups. Awake calls SetAutomatic. SetAutomatic takes the
 * saved "Lang" PlayerPrefs value or maps the device language, then falls back to English when that
 * entry is missing or disabled. The static Localize and GetFont read the current language through
 * Instance. The font is cached in a static field that ResetFont clears, and ChangeNextLanguage
 * clears it before switching so the next GetFont loads the right font.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    public string layerName;

	public List<Language> languages = new List<Language>();

    public Language.eLanguage defaultLanguageId;

    [NonSerialized]
    public Language defaultLanguage;

    /// <summary>
    /// Set in Awake, or located lazily by Localize when a lookup arrives before Awake has run.
    /// </summary>
    public static Localization Instance = null;

    Language.eLanguage currentLanguageId;

    Language currentLanguage;

    /// <summary>
    /// Shared cache filled by GetFont on first use. SetLanguage does not clear it; only ResetFont
    /// does, so callers switching language must reset it first.
    /// </summary>
    static Font general_font = null;

    void Awake()
    {
        Localization.Instance = this;       
        SetAutomatic();
    }

    void SetAutomatic()
    {     
        // A value of -1 means no language has been saved yet, so the device language is used.
        int automaticLanguageId = PlayerPrefs.GetInt("Lang", -1);

        if (automaticLanguageId == -1)
        {
            // Device languages map to their Language.eLanguage ids. Both Chinese variants share
            // SimplifiedChinese; Hungarian, which has no entry, and any unlisted language get 0.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    {
                        automaticLanguageId = (int)Language.eLanguage.English;
                        break;
                    }
                case SystemLanguage.Spanish:
                    {
                        automaticLanguageId = (int)Language.eLanguage.Spanish;
                        break;
                    }
                case SystemLanguage.Portuguese:
                    {
                        automaticLanguageId = (int)Language.eLanguage.Portugal;
                        break;
                    }
                case SystemLanguage.French:
                    {
                        automaticLanguageId = (int)Language.eLanguage.French;
                        break;
                    }
                case SystemLanguage.Russian:
                    {
                        automaticLanguageId = (int)Language.eLanguage.Russian;
                        break;
                    }
                case SystemLanguage.Italian:
                    {
                        automaticLanguageId = (int)Language.eLanguage.Italian;
                        break;
                    }
                case SystemLanguage.German:
                    {
                        automaticLanguageId = (int)Language.eLanguage.German;
                        break;
                    }
                case SystemLanguage.Japanese:
                    {
                        automaticLanguageId = (int)Language.eLanguage.Japanese;
                        break;
                    }
                case SystemLanguage.ChineseSimplified:
                    {
                        automaticLanguageId = (int)Language.eLanguage.SimplifiedChinese;
                        break;
                    }
                case SystemLanguage.Chinese:
                    {
                        automaticLanguageId = (int)Language.eLanguage.SimplifiedChinese;
                        break;
                    }
                case SystemLanguage.Korean:
                    {
                        automaticLanguageId = (int)Language.eLanguage.Korean;
                        break;
                    }
                case SystemLanguage.Hungarian:
                    {
                        automaticLanguageId = (int)Language.eLanguage.English;
                        break;
                    }
                default:
                    {
                        automaticLanguageId = (int)Language.eLanguage.English;
                        break;
                    }
            }
        }
        
        // Both a saved id and a detected id are checked here. For example, a French device with
        // the French entry absent or disabled ends up on English. The languages list therefore
        // needs an English entry, because SetLanguage calls Init on whatever the lookup returns.
        Language candidateLanguage = GetLanguage((Language.eLanguage)automaticLanguageId);
        if (candidateLanguage == null || !candidateLanguage.Enabled)
        {
            automaticLanguageId = (int)Language.eLanguage.English;
        }
        
        // This saves the choice, so the device language is only consulted on the first run.
        PlayerPrefs.SetInt("Lang", automaticLanguageId);
        SetLanguage((Language.eLanguage)automaticLanguageId);

        // The default language is looked up and initialised separately from the current one, so
        // defaultLanguageId must also match an entry in the list.
        defaultLanguage = GetLanguage(defaultLanguageId);
        defaultLanguage.Init();
    }

    public Language.eLanguage CurrentLanguageId
    {
        get { return currentLanguageId; }
        // The setter changes only the id. currentLanguage and the saved preference stay as they
        // were until SetLanguage is called.
        set { currentLanguageId = value; }
    }

    public void SetLanguage(Language.eLanguage language)
    {
        currentLanguageId = language;
        currentLanguage = GetLanguage(currentLanguageId);
        currentLanguage.Init();
        
        PlayerPrefs.SetInt("Lang", ((int)currentLanguageId));
    }

    /// <summary>
    /// Linear scan of the list. With duplicate ids the first entry wins, and an id with no entry
    /// returns null.
    /// </summary>
    Language GetLanguage(Language.eLanguage langId)
    {
        foreach (var language in languages)
        {
            if (language.language == langId)
            {
                return language;
            }
        }

        return null;
    }

    /// <summary>
    /// Steps through the enum values after the current one, wrapping from MAX back to English, and
    /// stops at the first id that has an enabled entry. For example, starting from Japanese with
    /// Korean disabled, it skips Korean. The loop only ends if at least one entry is enabled.
    /// </summary>
    public void ChangeNextLanguage()
    {
        while (true)
        {
            // Enum arithmetic: the id moves to the next underlying integer value.
            currentLanguageId = currentLanguageId + 1;
            if (currentLanguageId >= Language.eLanguage.MAX)
            {
                currentLanguageId = Language.eLanguage.English;
            }
            
            Language candidateLanguage = GetLanguage(currentLanguageId);
            if (candidateLanguage != null && candidateLanguage.Enabled)
            {
                break;
            }
        }

        // The cached font is cleared before the switch, so the next GetFont call loads the font
        // for the new language.
        ResetFont();
        this.SetLanguage(currentLanguageId);
    }

    /// <summary>
    /// Returns the current language's word for key, or "N/A" when no Localization exists in the
    /// scene or the word is empty. If Awake has not run yet, the found instance is initialised here
    /// through SetAutomatic.
    /// </summary>
    public static string Localize(string key)
    {
        if (Localization.Instance == null)
        {
            Localization.Instance = (Localization)FindObjectOfType(typeof(Localization));
            
            if (Localization.Instance != null)
            {
                Localization.Instance.SetAutomatic();
            }
            else
            {
                return "N/A";
            }
        }

        if (Localization.Instance.currentLanguage.GetWord(key) != string.Empty)
        {
            return Localization.Instance.currentLanguage.GetWord(key);
        }
        else
        {
            return "N/A";
        }
    }

    public static void ResetFont()
    {
        general_font = null;
    }

    /// <summary>
    /// Korean, SimplifiedChinese, TraditionalChinese and Japanese load the "Dustoff2_east"
    /// resource, and every other language loads "Dustoff2_font". The load happens only while the
    /// cache is empty, so after a language change without ResetFont the previous font is returned.
    /// Instance must already be set.
    /// </summary>
    public static Font GetFont()
    {
        switch (Localization.Instance.CurrentLanguageId)
        {
            case Language.eLanguage.Korean:
            {
                    if (general_font == null)
                    {
                        general_font = Resources.Load<Font>("Dustoff2_east");
                    }
                break;
            }
            case Language.eLanguage.SimplifiedChinese:
            {
                    if (general_font == null)
                    {
                        general_font = Resources.Load<Font>("Dustoff2_east");
                    }
                break;
            }
            case Language.eLanguage.TraditionalChinese:
            {
                    if (general_font == null)
                    {
                        general_font = Resources.Load<Font>("Dustoff2_east");
                    }
                break;
            }
            case Language.eLanguage.Japanese:
            {
                    if (general_font == null)
                    {
                        general_font = Resources.Load<Font>("Dustoff2_east");
                    }
                break;
            }
            default:
            {
                    if (general_font == null)
                    {
				        general_font = Resources.Load<Font>("Dustoff2_font");
                    }
                break;
            }
        }

        return general_font;
    }

}
