/*
 * Keeps the player's progress, purchases, loadout and settings in static fields, and persists most
 * of them as one JSON string under the PlayerPrefs key "saveData". Save encodes ToHashtable() into
 * that key, and Load decodes it (or, if nothing is saved yet, round-trips the current in-memory
 * values) through LoadFromHashtable and then normalizes level and helicopter defaults. A few
 * values skip the JSON and live in their own PlayerPrefs keys through properties.
 * playerprefsvalues mirrors one PlayerPrefs int per ePlayerPrefsValueNames member: ToHashtable
 * refreshes it from PlayerPrefs, and LoadFromHashtable writes it back. Reset wipes PlayerPrefs,
 * restores defaults, then calls Save and Load in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// User data model
/// </summary>
public class User
{

	/// <summary>
	/// These runtime flags are held only in memory; ToHashtable does not write them, so they start
	/// from these initializers on every launch.
	/// </summary>
	public static bool initinter = false;
	public static bool rewardvideoavailable = false;
	public static bool interstitialvailable = false;
	
	public static bool started = false;

	public static bool debugEnabled = true;

	/// <summary>
	/// Upper bound that the Lifes setter compares against to start the regeneration timer.
	/// </summary>
	public const int MaxLifes = 10;
	public static int LifePrice = 5000;

	public static bool gamestartend = true;

	public static bool openfromoof = false;

	/// <summary>
	/// Both ask flags are persisted as "1"/"0" under "asknotif" and "askrate".
	/// </summary>
	public static bool askedForNotification = true;
	public static bool askForRate = true;
  

	public static int nextRateAsk = 4;

	/// <summary>
	/// Read and written directly in PlayerPrefs rather than inside saveData, and flushed right away
	/// by PlayerPrefs.Save().
	/// </summary>
	public static int rateasktimes
	{
		get
		{
			return PlayerPrefs.GetInt("RateAskTimes",0);
		}
		set
		{
			PlayerPrefs.SetInt("RateAskTimes",value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Achievement progress counters; saved in saveData and set back to 0 by Reset.
	/// </summary>
	public static int Desrtoy50OfEveryEnemy = 0;
	public static int Transport200Soldiers = 0;
	public static int BuyAllHelis = 0;
	public static int GetAllWeapons = 0;

	public static bool ShowMissionSelect = false;

	/// <summary>
	/// Reward ad
	/// </summary>
	public static bool watchingvideo = false;
	public static bool watchedAdToRevive = false;
	public static bool hasAdloaded = false;

	public static bool firstStartHint = false;

	public static bool IsMusicEnabled = true;
	public static bool IsSoundEnabled = true;

	
	public static string Version = string.Empty;
	/// <summary>
	/// Both dates use local time from DateTime.Now and are saved as strings under "TIM" and "TIW".
	/// </summary>
	public static DateTime NextLifeDate;
	public static DateTime NextWeaponUnlocked;

	/// <summary>
	/// Load raises any value below 2 to 2, so 2 is the lowest level ever held after loading.
	/// </summary>
	public static int ActLevel = 2;

	public static int LastLevelPlayed = 2;

	public static HelicopterInfo.eType ActHelicopterType = HelicopterInfo.eType.None;
	
	/// <summary>
	/// The five slot types are saved as their int values under "AWT", "ADT", "AWI", "AWM" and
	/// "AWO".
	/// </summary>
	private static WeaponInfo.eType actDoorWeaponType = WeaponInfo.eType.None;
	private static WeaponInfo.eType actMainWeaponType = WeaponInfo.eType.None;
	private static WeaponInfo.eType actWingInnerWeaponType = WeaponInfo.eType.None; // wing inner
	private static WeaponInfo.eType actWingMiddleWeaponType = WeaponInfo.eType.None; // wing middle
	private static WeaponInfo.eType actWingOuterWeaponType = WeaponInfo.eType.None; // wing outer

	public static WeaponInfo.eType ActDoorWeaponType { get { return actDoorWeaponType; } set { actDoorWeaponType = value; } }
	public static WeaponInfo.eType ActMainWeaponType { get { return actMainWeaponType; } set { actMainWeaponType = value; } }
	public static WeaponInfo.eType ActWingInnerWeaponType { get { return actWingInnerWeaponType; } set { actWingInnerWeaponType = value; } }
	public static WeaponInfo.eType ActWingMiddleWeaponType { get { return actWingMiddleWeaponType; } set { actWingMiddleWeaponType = value; } }
	public static WeaponInfo.eType ActWingOuterWeaponType { get { return actWingOuterWeaponType; } set { actWingOuterWeaponType = value; } }

  
	///////////////////////////////////////////////////////////////////////////////
	public static bool hasIAP_noads = false;
	public static bool hasIAP_PremiumHelicopter = false;
	public static bool hasIAP_HindCPFuel = false;
	public static bool HasIAP_UnlockCheckpoints = false;
	public static bool HasIAP_FreeSave = false;
	public static bool HasIAP_fuel = false;
	///////////////////////////////////////////////////////////////////////////////

	private static int lifes = MaxLifes;
	/// <summary>
	/// Changing lives does not save; a caller must call Save() to persist them.
	/// </summary>
	public static int Lifes
	{
		get { return lifes; }
		set
		{
			// The timer starts only when lives drop from full: with 10 lives, setting 9 sets
			// NextLifeDate to now plus LifeRegenerationTime, while dropping from 9 to 8 leaves the
			// existing timer unchanged.
			if (lifes == MaxLifes && value < lifes)
			{
				NextLifeDate = DateTime.Now.AddSeconds(TimeManager.Instance.LifeRegenerationTime);
			}
			else if (value < 0)
			{
				// A negative value is ignored in this branch, so lifes keeps its old value.
				return;
			}
			lifes = value;
			Logger.Log("new lifes: " + lifes);
		}
	}

	/// <summary>
	/// Linear scan over the owned IDs, compared as the enum's int value.
	/// </summary>
	public static bool isHelicopterOwned(HelicopterInfo.eType type)
	{
		int t = (int)type;
		for (int i = 0; i < OwnedHelicopters.Count; i++)
		{
			if (OwnedHelicopters[i] == t)
				return true;
		}
		return false;
	}

	public static bool isWeaponOwned(WeaponInfo.eType type)
	{
		int t = (int)type;
		for (int i = 0; i < OwnedWeapons.Count; i++)
		{
			if (OwnedWeapons[i] == t)
				return true;
		}
		return false;
	}

	public static void BuyHelicopter(HelicopterInfo.eType type)
	{
		// Buying an already owned helicopter does nothing, so no duplicate ID is stored and no
		// achievement is reported again.
		if (!OwnedHelicopters.Contains((int)type))
		{
			OwnedHelicopters.Add((int)type);

			// Buying the NH90 also opens the rate popup while askForRate is set.
			if (type == HelicopterInfo.eType.NH90 && askForRate)
			{
				CGame.popupLayer.ShowRateGUI(string.Empty);
			}

			// Reports progress toward the all-helicopters achievement only when a social plugin is
			// present; the purchase itself is not saved here.
			if (PluginManager.social != null)
			{
				PluginManager.social.ReportAchievement(eAchievement.BuyAllHelis, 1f);
			}
		}
	}

	public static void BuyWeapon(WeaponInfo.eType type)
	{
		// Like BuyHelicopter, repeats are ignored and the new ownership is held in memory until
		// Save().
		if (!OwnedWeapons.Contains((int)type))
		{
			Logger.Log("Weapon bought: " + type.ToString());
			OwnedWeapons.Add((int)type);

			if (PluginManager.social != null)
			{
				PluginManager.social.ReportAchievement(eAchievement.GetAllWeapons, 1f);
			}
			
		}
	}

	/// <summary>
	/// Best mission times by level.
	/// </summary>
	public static List<float> MissionTimes = new List<float>();

	/// <summary>
	/// Missionrewards. Each star is a bit flag: 1 - first star, 2 - second star, 4 - third star.
	/// </summary>
	public static List<int> Missionrewards = new List<int>();
	
	/// <summary>
	/// Held only in memory; it is not part of the saved data.
	/// </summary>
	public static int CurrentMissionrewards = 0;

	/// <summary>
	/// List of owned helicopters ID's.
	/// </summary>
	private static List<int> OwnedHelicopters = new List<int>();
	/// <summary>
	/// List of owned Weapons ID's.
	/// </summary>
	
	private static List<int> OwnedWeapons = new List<int>();
	/// <summary>
	/// List of allcheckpoints per mission.
	/// </summary>
	/// 
	public static List<bool> allcheckpoints = new List<bool>();

  /// <summary>
  /// One slot per ePlayerPrefsValueNames value below max; LoadFromHashtable indexes into it, so it
  /// must be sized before that runs.
  /// </summary>
  private static List<int> playerprefsvalues = new List<int>();

	public static int CollectedStars
	{
		get
		{
			int collectedStars = 0;
			// Counts the three low bits of each level's flags: a value of 5 (first and third star)
			// adds 2, and a value of 7 adds 3.
			for (int i = 0; i < Missionrewards.Count; i++)
			{
				int val = 0;
				val += ((Missionrewards[i] & 0x01) == 0x01) ? 1 : 0;
				val += ((Missionrewards[i] & 0x02) == 0x02) ? 1 : 0;
				val += ((Missionrewards[i] & 0x04) == 0x04) ? 1 : 0;
				collectedStars += val;
			}
			return collectedStars;
		}
	}

	/// <summary>
	/// Star count captured by Load; CheckStarAchi reports only stars gained above this baseline.
	/// </summary>
	private static int initialstars = 0;

	public static void CheckStarAchi()
	{
		int stars = CollectedStars;
		// With a baseline of 12 and 15 stars now, 3 new stars are posted and the baseline moves to
		// 15, so a repeat call posts nothing.
		if (stars > initialstars)
		{
			SocialAdapterPlayServices.PostAndRevealAchi(stars - initialstars);
			initialstars = stars;
		}
	}

	// iOS
	private static void iOSStarAchi(int difference)
	{
		if (PluginManager.social != null)
		{
			// Handles one new star per pass, choosing the ten-star tier achievement by the current
			// running count and then advancing that count.
			for (int i = 0; i < difference; i++)
			{
				if (initialstars >= 0 && initialstars < 11)
				{
					// For initialstars 10 the value is 10 * (10 % 10) = 0; any other count from 0
					// to 9 passes 100.
					PluginManager.social.ReportAchievement(eAchievement.stars10, initialstars == 10 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 11 && initialstars < 21)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars20, initialstars == 20 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 21 && initialstars < 31)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars30, initialstars == 30 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 31 && initialstars < 41)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars40, initialstars == 40 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 41 && initialstars < 51)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars50, initialstars == 50 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 51 && initialstars < 61)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars60, initialstars == 60 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 61 && initialstars < 71)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars70, initialstars == 70 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 71 && initialstars < 81)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars80, initialstars == 80 ? 10 * (initialstars % 10) : 100);
				}
				else if (initialstars >= 81 && initialstars < 91)
				{
					PluginManager.social.ReportAchievement(eAchievement.stars90, initialstars == 90 ? 10 * (initialstars % 10) : 100);
				}
				// Counts above 90 match no tier and report nothing, but the running count still
				// advances.
				initialstars++;
			}
		}
	}


	public static bool UsesSocial
	{
		// Kept in its own PlayerPrefs key as 1 or 0 and flushed on every set.
		get { return PlayerPrefs.GetInt("UsesSocial",0) != 0; }
		set { PlayerPrefs.SetInt("UsesSocial",value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool IsJustLevelUp = false;

	public static bool IsFreeDownloadUser = true;

	public static eQuality Quality = eQuality.mid;
	public static eControl ControlDifficulty = eControl.amateur;

	public static bool IsPremium()
	{
		// True as soon as any one purchase flag is set.
		return HasIAP_FreeSave || hasIAP_noads || HasIAP_fuel || hasIAP_HindCPFuel || hasIAP_PremiumHelicopter || HasIAP_UnlockCheckpoints;
	}

	public static bool IsHelicopterUnlockedOnLevel(HelicopterInfo.eType type, int level)
	{
		// The comparison is strict: with an unlock level of 3 the helicopter is locked on level 3
		// and unlocked from level 4.
		return GameSettings.GetHelicopterInfo(type).UnlockLevel < level;
	}

	public static bool IsHelicopterUnlocked(HelicopterInfo.eType type)
	{
		return GameSettings.GetHelicopterInfo(type).UnlockLevel < ActLevel;
	}

	public static bool IsWeaponUnlockedOnLevel(WeaponInfo.eType type, int level)
	{
		return GameSettings.GetWeaponInfo(type).UnlockLevel < level;
	}

	public static bool IsWeaponUnlocked(WeaponInfo.eType type)
	{
		return GameSettings.GetWeaponInfo(type).UnlockLevel < ActLevel;
	}

	public static bool IsMissionUnlocked(int missionLevel)
	{
		// Unlike the item checks this is inclusive, so the mission at ActLevel itself is playable.
		return ActLevel >= missionLevel;
	}

	/// <summary>
	/// Stores the mission time if it is the best one so far and saves.
	/// </summary>
	/// <param name="level">Mission level</param>
	/// <param name="time">Completion time</param>
	public static void CompleteMission(int level, float time)
	{
		// Fills slots lazily if no times exist yet; float.MaxValue marks an unplayed level, so any
		// real time beats it.
		if (MissionTimes.Count == 0) 
		{
			MissionTimes = new List<float>( GameSettings.Missions.Count + 1 );
			for (int i = 0; i < GameSettings.Missions.Count + 1; i++)
			{
				MissionTimes.Add(float.MaxValue);
			}
		}
		// A stored 0 is also treated as unset, so the next completion replaces it; only an
		// improvement triggers a save, and a level past the list's end makes the indexer throw.
		if (MissionTimes[level] == 0f || MissionTimes[level] > time)
		{
			MissionTimes[level] = time;
			Save();
		}
	}

  /// <summary>
  /// Register cIoins ro user.
  /// </summary>
  /// <param name="add">Number of added coins.</param>
  public static void RegisterCoin(int add) {
    // Unlike SpendCoins this saves immediately, and a negative add lowers the balance.
    coins += add;
    Save();
  }


  public static int GetFoundDogtags(int levelIndex)
  {
    // Returns the place count of the first entry for that level, or 0 when the level has none.
    for(int i = 0; i < dogtagData.Count; i++)
    {
      if (dogtagData[i].level == levelIndex)
        return dogtagData[i].places.Count;
    }
    return 0;
  }

  public static int GetAllFoundDogtags()
  {
    int places = 0;
    for (int i = 0; i < dogtagData.Count; i++)
    {
      // Entries with level 0 or below are left out of the total.
      if (dogtagData[i].level > 0)
        places += dogtagData[i].places.Count;
    }
    return places;
  }

	public static float GetMissionTime(int level)
	{
		// Level 99 always reports 0, as does any level without a slot; a level with a slot but no
		// completion returns float.MaxValue.
		if (level == 99)
			return 0f;
		else if (MissionTimes.Count > level)
			return MissionTimes[level];
		else
      return 0f;
	}

	public static Mission.eMedal GetMedal(int level)
	{
		// Feeds the stored time, including float.MaxValue or 0 from GetMissionTime, into the
		// mission's own medal rules.
		return GameSettings.GetMission(level).GetMedalType(GetMissionTime(level));
	}

	public static bool IsAllMissionCompleted()
	{
		return ActLevel >= CGame.LEVELCOUNT;
	}

  public static List<DogtagData> dogtagData = new List<DogtagData>() ;

  /// <summary>
  /// Initial balance for a fresh start: with no save, Load round-trips this value through
  /// ToHashtable, while a save lacking "MON" loads 0.
  /// </summary>
  public static int coins = 1000;

	/// <summary>
	/// Clears all stored data and restores the default user.
	/// </summary>
	public static void Reset()
	{
		// Deleting every key first also resets the PlayerPrefs-backed properties such as
		// rateasktimes, UsesSocial and the soldier counters.
		PlayerPrefs.DeleteAll();
		askedForNotification = true;
		askForRate = true;
		nextRateAsk = 4;
		Desrtoy50OfEveryEnemy = 0;
		Transport200Soldiers = 0;
		BuyAllHelis = 0;
		GetAllWeapons = 0;
		NextLifeDate = DateTime.Now;
		NextWeaponUnlocked = DateTime.Now;
		lifes = MaxLifes;
		coins = 1000;
		firstStartHint = false;
		ActLevel = 2;
		LastLevelPlayed = 2;
		ActHelicopterType = HelicopterInfo.eType.None;
		actMainWeaponType = WeaponInfo.eType.None;
		actDoorWeaponType = WeaponInfo.eType.None;
		actWingOuterWeaponType = WeaponInfo.eType.None;
		actWingMiddleWeaponType = WeaponInfo.eType.None;
		actWingInnerWeaponType = WeaponInfo.eType.None;
		IsMusicEnabled = true;
		IsSoundEnabled = true;
		IsJustLevelUp = false;

		OwnedHelicopters.Clear();
		// Re-adds the starting helicopter through BuyHelicopter, which may report achievement
		// progress but never opens the rate popup for this type.
		BuyHelicopter(HelicopterInfo.eType.Sokol);
		OwnedWeapons.Clear();

		// All three per-level lists get one slot more than the mission count, matching the sizes
		// LoadFromHashtable builds.
		int missionSlots = GameSettings.Missions.Count + 1;
		MissionTimes.Clear();
		for (int i = 0; i < missionSlots; i++)
		{
			MissionTimes.Add(float.MaxValue);
		}
		Missionrewards.Clear();
		for (int i = 0; i < missionSlots; i++)
		{
			Missionrewards.Add(0);
		}
		allcheckpoints.Clear();
		for (int i = 0; i < missionSlots; i++)
		{
			allcheckpoints.Add(false);
		}
		playerprefsvalues.Clear();
		for (int i = 0; i < (int)ePlayerPrefsValueNames.max; i++)
		{
			playerprefsvalues.Add(0);
		}

		// Writes straight to PlayerPrefs, so this key comes back after DeleteAll with the value 0.
		SavedSoldiers = 0;
		Version = CGame.VERSION;
		hasIAP_noads = false;
		hasIAP_PremiumHelicopter = false;
		hasIAP_HindCPFuel = false;
		HasIAP_FreeSave = false;
		HasIAP_UnlockCheckpoints = false;
		HasIAP_fuel = false;
		// Reset picks high quality, while the field initializer is mid.
		Quality = eQuality.high;
		ControlDifficulty = eControl.amateur;
		ControlHintShowed = false;
		Tutorial.goBackToMenu = false;
		PlayerPrefs.SetInt("TUTORIAL_PLAYED", 0);
		dogtagData = new List<DogtagData>();
		// Saving first and then loading runs the stored state through the same normalization as a
		// normal start; the ToHashtable inside Save reads the just-cleared PlayerPrefs, so every
		// mirrored value becomes 0.
		Save(true);
		Load(false);
	}

	/// <summary>
	/// Load the user data.
	/// </summary>
	public static void Load(bool cloud = false)
	{
		string saveData = PlayerPrefs.GetString("saveData", "nodata");
		Hashtable data;
		// With no save yet, the current in-memory values are encoded and loaded back, so field
		// initializers act as the first-run state.
		if (saveData == "nodata")
		{
			data = ToHashtable();
		}
		else
		{
			data = MiniJSON_Old.JsonDecode(saveData) as Hashtable;
		}

		// LoadFromHashtable appends to these lists without clearing them, so they are emptied here
		// to avoid duplicate entries.
		MissionTimes.Clear();
		Missionrewards.Clear();
		allcheckpoints.Clear();
		dogtagData.Clear();
		playerprefsvalues.Clear();
		for (int i = 0; i < (int)ePlayerPrefsValueNames.max; i++)
		{
			playerprefsvalues.Add(0);
		}

		LoadFromHashtable(data);
		// Sets the baseline for CheckStarAchi so that stars already earned are not reported again.
		initialstars = CollectedStars;

		if (ActLevel <= 2)
		{
			ActLevel = 2;
		}
		if (LastLevelPlayed <= 2)
		{
			LastLevelPlayed = 2;
		}
		// A saved or default helicopter type of None falls back to Sokol, which is then made owned
		// so the selection is always one the player has.
		if (ActHelicopterType == HelicopterInfo.eType.None)
		{
			ActHelicopterType = HelicopterInfo.eType.Sokol;
		}
		if (!isHelicopterOwned(HelicopterInfo.eType.Sokol))
		{
			BuyHelicopter(HelicopterInfo.eType.Sokol);
		}
	}

	/// <summary>
	/// Serialize and save the user data.
	/// </summary>
	public static void Save(bool overwritecloud = true)
	{
		// The whole state is rewritten on every call; building it also refreshes playerprefsvalues
		// from PlayerPrefs through LoadPlayerPrefs.
		string saveData = MiniJSON_Old.JsonEncode(ToHashtable());
		PlayerPrefs.SetString("saveData", saveData);
		PlayerPrefs.Save();
	}

	private static int ReadInt(Hashtable data, string key, int defaultValue)
	{
		// Values are stored as strings but parsed through ToString, so numeric JSON values work
		// too; text that isn't an integer makes int.Parse throw.
		return data[key] != null ? int.Parse(data[key].ToString()) : defaultValue;
	}

	private static bool ReadBool(Hashtable data, string key, bool defaultValue)
	{
		// Only a stored 1 reads as true; any other integer reads as false.
		return data[key] != null ? int.Parse(data[key].ToString()) == 1 : defaultValue;
	}

	private static void LoadFromHashtable(Hashtable data)
	{
		askedForNotification = ReadBool(data, "asknotif", true);
		askForRate = ReadBool(data, "askrate", true);
		nextRateAsk = ReadInt(data, "nextrate", 4);
		Desrtoy50OfEveryEnemy = ReadInt(data, "destroyenemy", 0);
		Transport200Soldiers = ReadInt(data, "transportsoldier", 0);
		BuyAllHelis = ReadInt(data, "buyallhelis", 0);
		GetAllWeapons = ReadInt(data, "getallweapons", 0);

		try
		{
			// Dates are written with DateTime.ToString(), and the catch keeps a string that fails
			// to parse from stopping the load, falling back to now.
			NextWeaponUnlocked = data["TIW"] != null ? DateTime.Parse(data["TIW"].ToString()) : DateTime.Now;
		}
		catch
		{
			NextWeaponUnlocked = DateTime.Now;
			Logger.LogWarning("Invalid datetime format on load!");
		}
		try
		{
			NextLifeDate = data["TIM"] != null ? DateTime.Parse(data["TIM"].ToString()) : DateTime.Now;
		}
		catch
		{
			NextLifeDate = DateTime.Now;
			Logger.LogWarning("Invalid datetime format on load!");
		}

		lifes = ReadInt(data, "LIV", MaxLifes);
		coins = ReadInt(data, "MON", 0);
		firstStartHint = ReadBool(data, "FSH", false);
		ActLevel = ReadInt(data, "AL", 2);
		IsMusicEnabled = ReadBool(data, "ISE", true);
		IsSoundEnabled = ReadBool(data, "IVE", true);
		Version = data["Ver"] != null ? data["Ver"].ToString() : CGame.VERSION;
		// A missing key loads as enum value 0; Load later replaces a None helicopter with Sokol.
		ActHelicopterType = (HelicopterInfo.eType)ReadInt(data, "AHT", 0);
		actMainWeaponType = (WeaponInfo.eType)ReadInt(data, "AWT", 0);
		actDoorWeaponType = (WeaponInfo.eType)ReadInt(data, "ADT", 0);
		actWingInnerWeaponType = (WeaponInfo.eType)ReadInt(data, "AWI", 0);
		actWingMiddleWeaponType = (WeaponInfo.eType)ReadInt(data, "AWM", 0);
		actWingOuterWeaponType = (WeaponInfo.eType)ReadInt(data, "AWO", 0);
		IsJustLevelUp = ReadBool(data, "IJL", false);
		hasIAP_noads = ReadBool(data, "HIF", false);
		hasIAP_HindCPFuel = ReadBool(data, "hcpf", false);
		hasIAP_PremiumHelicopter = ReadBool(data, "HIR", false);
		HasIAP_UnlockCheckpoints = ReadBool(data, "HIC", false);
		HasIAP_fuel = ReadBool(data, "fuel", false);
		HasIAP_FreeSave = ReadBool(data, "freesave", false);
		// Older saves without this key take the build's CGame.IsFree value.
		IsFreeDownloadUser = ReadBool(data, "IFr", CGame.IsFree);
		Quality = (eQuality)ReadInt(data, "QTY", 1);
		ControlDifficulty = (eControl)ReadInt(data, "CDY", 1);
		ControlHintShowed = ReadBool(data, "CHS", false);

		OwnedHelicopters.Clear();
		ArrayList helis = data["OWH"] as ArrayList;
		if (helis != null)
		{
			foreach (object heli in helis)
			{
				OwnedHelicopters.Add(int.Parse(heli.ToString()));
			}
		}

		OwnedWeapons.Clear();
		ArrayList weapons = data["OWW"] as ArrayList;
		if (weapons != null)
		{
			foreach (object weapon in weapons)
			{
				OwnedWeapons.Add(int.Parse(weapon.ToString()));
			}
		}

		// The lists are sized from the current mission count, and saved entries are copied only up
		// to the shorter length: extra saved levels are dropped, and missing ones stay
		// float.MaxValue, 0 or false.
		for (int i = 0; i < GameSettings.Missions.Count + 1; i++)
		{
			MissionTimes.Add(float.MaxValue);
		}
		ArrayList times = data["MT"] as ArrayList;
		if (times != null)
		{
			for (int i = 0; i < times.Count && i < MissionTimes.Count; i++)
			{
				MissionTimes[i] = float.Parse(times[i].ToString());
			}
		}

		for (int i = 0; i < GameSettings.Missions.Count + 1; i++)
		{
			Missionrewards.Add(0);
		}
		ArrayList rewards = data["MR"] as ArrayList;
		if (rewards != null)
		{
			for (int i = 0; i < rewards.Count && i < Missionrewards.Count; i++)
			{
				Missionrewards[i] = int.Parse(rewards[i].ToString());
			}
		}

		ArrayList dogtags = data["DTD"] as ArrayList;
		if (dogtags != null)
		{
			foreach (object entry in dogtags)
			{
				// places is created before FromString so that parsing can add to it.
				DogtagData dogtag = new DogtagData();
				dogtag.places = new List<int>();
				dogtag.FromString(entry.ToString());
				dogtagData.Add(dogtag);
			}
		}

		for (int i = 0; i < GameSettings.Missions.Count + 1; i++)
		{
			allcheckpoints.Add(false);
		}
		ArrayList checkpoints = data["ACP"] as ArrayList;
		if (checkpoints != null)
		{
			for (int i = 0; i < checkpoints.Count && i < allcheckpoints.Count; i++)
			{
				allcheckpoints[i] = bool.Parse(checkpoints[i].ToString());
			}
		}

		ArrayList prefs = data["PPS"] as ArrayList;
		if (prefs != null)
		{
			for (int i = 0; i < prefs.Count && i < playerprefsvalues.Count; i++)
			{
				// Fills the pre-sized mirror; values beyond its length are ignored.
				playerprefsvalues[i] = Convert.ToInt32(prefs[i].ToString());
			}
		}

		// Read after ActLevel so that ActLevel can serve as its default.
		LastLevelPlayed = ReadInt(data, "LLP", ActLevel);
		// Writes the loaded mirror values back to their own PlayerPrefs keys, which restores them
		// after Reset's DeleteAll.
		SavePlayerPrefs();
	}

	private static Hashtable ToHashtable()
	{
		Hashtable data = new Hashtable();
		// Bools are written as "1"/"0" to match ReadBool, and numbers as strings to match ReadInt.
		data["asknotif"] = askedForNotification ? "1" : "0";
		data["askrate"] = askForRate ? "1" : "0";
		data["nextrate"] = nextRateAsk.ToString();
		data["destroyenemy"] = Desrtoy50OfEveryEnemy.ToString();
		data["transportsoldier"] = Transport200Soldiers.ToString();
		data["buyallhelis"] = BuyAllHelis.ToString();
		data["getallweapons"] = GetAllWeapons.ToString();
		data["TIW"] = NextWeaponUnlocked.ToString();
		data["TIM"] = NextLifeDate.ToString();

		ArrayList helis = new ArrayList();
		foreach (int heli in OwnedHelicopters)
		{
			helis.Add(heli.ToString());
		}
		data["OWH"] = helis;

		ArrayList weapons = new ArrayList();
		foreach (int weapon in OwnedWeapons)
		{
			weapons.Add(weapon.ToString());
		}
		data["OWW"] = weapons;

		data["MON"] = coins.ToString();
		data["LIV"] = lifes.ToString();
		data["FSH"] = firstStartHint ? "1" : "0";
		data["AL"] = ActLevel.ToString();
		data["ISE"] = IsMusicEnabled ? "1" : "0";
		data["IVE"] = IsSoundEnabled ? "1" : "0";
		data["Ver"] = Version;
		data["AHT"] = ((int)ActHelicopterType).ToString();
		data["AWT"] = ((int)actMainWeaponType).ToString();
		data["ADT"] = ((int)actDoorWeaponType).ToString();
		data["AWI"] = ((int)actWingInnerWeaponType).ToString();
		data["AWM"] = ((int)actWingMiddleWeaponType).ToString();
		data["AWO"] = ((int)actWingOuterWeaponType).ToString();
		data["IJL"] = IsJustLevelUp ? "1" : "0";
		data["HIF"] = hasIAP_noads ? "1" : "0";
		data["hcpf"] = hasIAP_HindCPFuel ? "1" : "0";
		data["HIR"] = hasIAP_PremiumHelicopter ? "1" : "0";
		data["fuel"] = HasIAP_fuel ? "1" : "0";
		data["HIC"] = HasIAP_UnlockCheckpoints ? "1" : "0";
		data["freesave"] = HasIAP_FreeSave ? "1" : "0";
		data["IFr"] = IsFreeDownloadUser ? "1" : "0";
		data["QTY"] = ((int)Quality).ToString();
		data["CDY"] = ((int)ControlDifficulty).ToString();
		data["CHS"] = ControlHintShowed ? "1" : "0";

		ArrayList times = new ArrayList();
		foreach (float time in MissionTimes)
		{
			times.Add(time.ToString());
		}
		data["MT"] = times;

		ArrayList rewards = new ArrayList();
		foreach (int reward in Missionrewards)
		{
			rewards.Add(reward.ToString());
		}
		data["MR"] = rewards;

		ArrayList dogtags = new ArrayList();
		foreach (DogtagData dogtag in dogtagData)
		{
			dogtags.Add(dogtag.ToString());
		}
		data["DTD"] = dogtags;

		ArrayList checkpoints = new ArrayList();
		foreach (bool checkpoint in allcheckpoints)
		{
			// bool.ToString gives "True"/"False", which bool.Parse in LoadFromHashtable accepts.
			checkpoints.Add(checkpoint.ToString());
		}
		data["ACP"] = checkpoints;

		// Reading PlayerPrefs here overwrites the in-memory mirror, so the saved "PPS" list always
		// reflects the current PlayerPrefs keys.
		LoadPlayerPrefs();
		ArrayList prefs = new ArrayList();
		foreach (int value in playerprefsvalues)
		{
			prefs.Add(value.ToString());
		}
		data["PPS"] = prefs;

		data["LLP"] = LastLevelPlayed.ToString();
		return data;
	}

  /// <summary>
  /// Each key is the enum member's name, and a missing key reads as 0.
  /// </summary>
  private static void LoadPlayerPrefs()
  {
    playerprefsvalues.Clear();
    for (int i = 0; i < (int)ePlayerPrefsValueNames.max; i++)
    {
      playerprefsvalues.Add(0);
    }
    for (int i = 0; i < (int)ePlayerPrefsValueNames.max; i++)
    {
      Logger.Log("loading " + Enum.GetName(typeof(ePlayerPrefsValueNames), (ePlayerPrefsValueNames)i) + " " + playerprefsvalues[i]);
      playerprefsvalues[i] = (PlayerPrefs.GetInt(Enum.GetName(typeof(ePlayerPrefsValueNames), (ePlayerPrefsValueNames)i), 0));
    }
  }

  /// <summary>
  /// index picks the list: 1 helicopters, 2 weapons, 3 checkpoints, 4 mission rewards; any other
  /// index yields 0.
  /// </summary>
  private static int CheckIntList(Hashtable temp, string name, int index, bool overwrite = false)
  {
    int result = 0;
    int starresult = 0;
    List<int> loadints = new List<int>();
    List<bool> loadcp = new List<bool>();

		if (index == 1 || index == 2 || index == 4)
		{
			if (temp[name] != null)
			{
				ArrayList intarray = temp[name] as ArrayList;
				if (intarray != null)
				{
					foreach (object item in intarray)
					{
						loadints.Add(Int32.Parse(item.ToString()));
					}
				}
			}
			// For 1 and 2 the result is the number of parsed entries.
			result = loadints.Count;
		}
		if (index == 4)
		{
			// For 4 the entries are counted as stars: ["3","4"] gives 2 + 1 = 3.
			for (int i = 0; i < loadints.Count; i++)
			{
				int val = 0;
				val += ((loadints[i] & 0x01) == 0x01) ? 1 : 0;
				val += ((loadints[i] & 0x02) == 0x02) ? 1 : 0;
				val += ((loadints[i] & 0x04) == 0x04) ? 1 : 0;
				starresult += val;
			}
			result = starresult;
		}
		if (index == 3)
		{
			if (temp[name] != null)
			{
				ArrayList cparray = temp[name] as ArrayList;
				if (cparray != null)
				{
					foreach (object cp in cparray)
					{
						loadcp.Add(Boolean.Parse(cp.ToString()));
					}
				}
				// For 3 the result counts only the true checkpoints.
				foreach (bool cp in loadcp)
				{
					if (cp)
					{
						result++;
					}
				}
			}
		}

		if (overwrite)
    {
      switch (index)
      {
        // With overwrite the static list is replaced by the new parsed list and 0 is returned
        // instead of the count.
        case 1:  OwnedHelicopters.Clear(); OwnedHelicopters = loadints; break;
        case 2:  OwnedWeapons.Clear(); OwnedWeapons = loadints; break;
        case 3:  allcheckpoints.Clear(); allcheckpoints = loadcp; break;
        case 4:  Missionrewards.Clear(); Missionrewards = loadints; break;
        default: break;
      }
      return 0;
    }
		return result;
  }

	/// <summary>
	/// Stored only in its own PlayerPrefs key with default 0, and no PlayerPrefs.Save() follows, so
	/// the write depends on a later flush such as the one in Save().
	/// </summary>
	public static int SavedSoldiers {
		get {
			return PlayerPrefs.GetInt("hr_saved_soldiers");
		}
		set {
			PlayerPrefs.SetInt("hr_saved_soldiers", value);
		}
	}

	public static int PickedUpSoldiersWithoutLanding
	{
		get
		{
			return PlayerPrefs.GetInt("hr_pickedup_soldiers_wl");
		}
		set
		{
			PlayerPrefs.SetInt("hr_pickedup_soldiers_wl", value);
		}
	}

	/// <summary>
	/// True only when the stored int is exactly 1.
	/// </summary>
	public static bool GetCongratPopup {
		get {
			return PlayerPrefs.GetInt ("hr_user_get_congrat_poup") == 1;
		}
		set {
			PlayerPrefs.SetInt ("hr_user_get_congrat_poup", value ? 1 : 0);
		}
	}

  public static bool SpendCoins(int ammount) {
    // Fails without changing the balance when funds are short: 1000 coins and a cost of 1200
    // returns false. On success nothing is saved, so the caller must call Save().
    if (coins >= ammount) {
      coins -= ammount;
      return true;
    }
    else {
      return false;
    }
  }

  private static void SavePlayerPrefs()
  {
    // Writes every mirror slot to the PlayerPrefs key named after its enum member, without calling
    // PlayerPrefs.Save().
    for (int i = 0; i < (int)ePlayerPrefsValueNames.max; i++)
    {
      Logger.Log("saving " + Enum.GetName(typeof(ePlayerPrefsValueNames), (ePlayerPrefsValueNames)i) + " " + playerprefsvalues[i]);
      PlayerPrefs.SetInt(Enum.GetName(typeof(ePlayerPrefsValueNames), (ePlayerPrefsValueNames)i), playerprefsvalues[i]);
    }
  }

  /// <summary>
  /// Persisted under "CHS" and cleared by Reset.
  /// </summary>
  public static bool ControlHintShowed = false;

}
