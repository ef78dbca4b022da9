/*
 * Keeps the game's tuning tables for helicopters, weapons, missions and in-app purchase items on
 * one scene component and exposes them through static members. The constructor fills default
 * lists, Unity's serializer may replace them with saved inspector data, and Awake publishes the
 * component as the shared static instance. Each lookup scans its list in order and returns the
 * first hit, with its own fallback on a miss. Lookups other than the properties read the instance
 * without a null check, so they need Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets the iapItems list be stored and edited as part of the GameSettings component.
/// </summary>
[System.Serializable]
public class IAPItem
{
    /// <summary>
    /// GetIAPItem(string) matches this field with exact string equality, so it must equal the full
    /// id that callers pass.
    /// </summary>
    public string   id = "com.zalderex.dustoff2.";
    /// <summary>
    /// GetIAPItem(eIAP) returns the first item with this value, so a duplicate eid hides every
    /// later entry.
    /// </summary>
    public eIAP     eid = eIAP.NoAds;
    public int      ammount;
    public bool     checkpoint;
    public bool     noads;
    public bool     hind;
    public bool     fuel;
}

/// <summary>
/// Each Awake overwrites the static instance, so with two active copies every static member reads
/// whichever copy woke last.
/// </summary>
public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// SerializeField exposes these private lists to Unity's serializer; Space only adds inspector
    /// padding.
    /// </summary>
    [SerializeField]
    [Space(4)]
    List<HelicopterInfo> helicopters;

    [SerializeField]
    [Space(8)]
    List<WeaponInfo> weapons;

    [SerializeField]
    [Space(8)]
    List<Mission> missions;

    [SerializeField]
    [Space(8)]
    List<IAPItem> iapItems;
    
    /// <summary>
    /// The static accessor falls back to the same 20 when no instance exists, so the two defaults
    /// should change together.
    /// </summary>
    public float waterDamagePerSecond = 20;

    /// <summary>
    /// Unity runs this constructor when it creates the component and then overwrites serialized
    /// fields with saved scene or prefab data. These lists therefore act as defaults for a newly
    /// added component, and edits here do not reach instances that are already saved.
    /// </summary>
    public GameSettings()
    {
        // WARNING: when adding new aircraft or weapon types, make sure to update GetHelicopterInfo and GetWeaponInfo!
        helicopters = new List<HelicopterInfo>();
        // The first three entries pass 0 as the fifth argument, while the later ones pass
        // HelicopterInfo.requiredPostMissions.
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.Sokol, "Sokol", 4, 0.8f, 2, 0, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.Ninja, "Ninja", 2, 0.8f, 2.5f, 0, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.Cobra, "Cobra", 3, 1, 2.8f, 0, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.NH90, "NH90", 8, 1, 2.5f, HelicopterInfo.requiredPostMissions, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.WZ10, "WZ10", 5, 1.1f, 3f, HelicopterInfo.requiredPostMissions, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.Stallion, "Stallion", 12, 0.9f, 3.5f, HelicopterInfo.requiredPostMissions, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.Apache, "Apache", 5, 1.0f, 4f, HelicopterInfo.requiredPostMissions, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.Halo, "Halo", 16, 0.9f, 4, HelicopterInfo.requiredPostMissions, 0));
        helicopters.Add(new HelicopterInfo(HelicopterInfo.eType.Hind, "Hind", 7, 1.2f, 5f, HelicopterInfo.requiredPostMissions, 0));

        weapons = new List<WeaponInfo>();
        // GetWeaponInfo returns the first entry per eType, so each type should appear only once in
        // this list.
        weapons.Add(new WeaponInfo(WeaponInfo.eType.MinimiDoorMounted, "WEAPON_name_1", 1, 7, 0, 1.0f, 2, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.M60DoorMounted, "WEAPON_name_2", 1, 10, 0, 0.75f, 2, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.MinigunDoorMounted, "WEAPON_name_3", 1.5f, 20, 0, 0.5f, 4, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.M60, "WEAPON_name_4", 1, 10, 0, 1.0f, 2, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.Minigun, "WEAPON_name_5", 1.5f, 20, 0,0.5f, 4, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.GrenadeLauncherNose, "WEAPON_name_6", 1, 30, 0, 0.5f, 4, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.Rocket, "WEAPON_name_7", 0.1f, 200, 1, 2f, 12, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.TOW, "WEAPON_name_8", 0.1f, 400, 1, 2f,18, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.Gunpod, "WEAPON_name_9", 1.5f, 20, 0, 0.5f, 4, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.GunpodGatling, "WEAPON_name_10", 1.2f, 40, 0, 0.5f, 4, 0));
        weapons.Add(new WeaponInfo(WeaponInfo.eType.GrenadeLauncherDoorMounted, "WEAPON_name_11", 1, 30, 0, 0.5f, 4, 0));

        // GetMission searches by the Level property and, on a miss, falls back to a Test-mode
        // mission, which none of these defaults use.
        missions = new List<Mission>();
        //                    ix  Level                          Text                 Mode                                   num objective time obj op  time amb distr.  npa tD  uc fc
        missions.Add(new Mission(0,  CGame.eApplicationLevel.tutorial,          "MISSION_name_0",  Mission.eMissionMode.Soldier,          4,  float.MaxValue,  float.MaxValue,  float.MaxValue,  Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));

        missions.Add(new Mission(1,  CGame.eApplicationLevel.mission1,  "MISSION_name_1",  Mission.eMissionMode.Soldier,          4,  60,  90,   150, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(2,  CGame.eApplicationLevel.mission2,  "MISSION_name_2",  Mission.eMissionMode.Soldier,          8,  100, 120,  180, Mission.eAmbient.Day,    40,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(3,  CGame.eApplicationLevel.mission3,  "MISSION_name_3",  Mission.eMissionMode.Cargo,            2,  80,  120,  150, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(4,  CGame.eApplicationLevel.mission4,  "MISSION_name_4",  Mission.eMissionMode.SearchAndDestroy, 12, 135, 165,  195, Mission.eAmbient.Sunset, 65,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(5,  CGame.eApplicationLevel.mission5,  "MISSION_name_5",  Mission.eMissionMode.Soldier,          12, 130, 155,  180, Mission.eAmbient.Day,    65,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        
        missions.Add(new Mission(6,  CGame.eApplicationLevel.mission6,  "MISSION_name_6",  Mission.eMissionMode.Convoj,           6,  60,  90,   120, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(7,  CGame.eApplicationLevel.mission7,  "MISSION_name_7",  Mission.eMissionMode.Convoj,           12, 140, 200,  260, Mission.eAmbient.Sunset, 90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(8,  CGame.eApplicationLevel.mission8,  "MISSION_name_8",  Mission.eMissionMode.Soldier,          18, 255, 310,  365, Mission.eAmbient.Storm,  15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(9,  CGame.eApplicationLevel.mission9,  "MISSION_name_9",  Mission.eMissionMode.Cargo,            3,  150, 195,  240, Mission.eAmbient.Day,    40,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        
        missions.Add(new Mission(10, CGame.eApplicationLevel.mission10, "MISSION_name_10", Mission.eMissionMode.Convoj,           12, 130, 190,  250, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(11, CGame.eApplicationLevel.mission11, "MISSION_name_11", Mission.eMissionMode.Cargo,            3,  180, 240,  300, Mission.eAmbient.Sunset, 90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(12, CGame.eApplicationLevel.mission12, "MISSION_name_12", Mission.eMissionMode.Soldier,          24, 300, 360,  420, Mission.eAmbient.Storm,  65,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(13, CGame.eApplicationLevel.mission13, "MISSION_name_13", Mission.eMissionMode.Soldier,          18, 360, 420,  480, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(14, CGame.eApplicationLevel.mission14, "MISSION_name_14", Mission.eMissionMode.Cargo,            4,  240, 300,  360, Mission.eAmbient.Day,    40,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(15, CGame.eApplicationLevel.mission15, "MISSION_name_15", Mission.eMissionMode.Convoj,           12, 150, 240,  330, Mission.eAmbient.Storm,  90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));

        missions.Add(new Mission(16, CGame.eApplicationLevel.mission16, "MISSION_name_16", Mission.eMissionMode.Soldier,          30, 570, 630,  690, Mission.eAmbient.Sunset, 90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(17, CGame.eApplicationLevel.mission17, "MISSION_name_17", Mission.eMissionMode.Soldier,          14, 90 , 120,  150, Mission.eAmbient.Day,    90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(18, CGame.eApplicationLevel.mission18, "MISSION_name_18", Mission.eMissionMode.Soldier,          16, 290, 330,  360, Mission.eAmbient.Day,    90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(19, CGame.eApplicationLevel.mission19, "MISSION_name_19", Mission.eMissionMode.Soldier,          13, 180, 210,  240, Mission.eAmbient.Day,    90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(20, CGame.eApplicationLevel.mission20, "MISSION_name_20", Mission.eMissionMode.Soldier,          19, 240, 270,  300, Mission.eAmbient.Sunset, 90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(21, CGame.eApplicationLevel.mission21, "MISSION_name_21", Mission.eMissionMode.Cargo,            5,  240, 270,  300, Mission.eAmbient.Storm,  90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(22, CGame.eApplicationLevel.mission22, "MISSION_name_22", Mission.eMissionMode.Soldier,          20, 470, 510,  540, Mission.eAmbient.Day,    90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(23, CGame.eApplicationLevel.mission23, "MISSION_name_23", Mission.eMissionMode.Soldier,          24, 340, 370,  400, Mission.eAmbient.Day,    90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(24, CGame.eApplicationLevel.mission24, "MISSION_name_24", Mission.eMissionMode.Soldier,          6,  570, 600,  630, Mission.eAmbient.Sunset, 90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(25, CGame.eApplicationLevel.mission25, "MISSION_name_25", Mission.eMissionMode.PrecisionStrike,     4,  230, 260,  290, Mission.eAmbient.Day,    90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(26, CGame.eApplicationLevel.mission26, "MISSION_name_26", Mission.eMissionMode.CloseAirSupport,    4,  230, 260,  290, Mission.eAmbient.Day,    90,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(27, CGame.eApplicationLevel.mission27, "MISSION_name_27", Mission.eMissionMode.Escort,             6,  60 , 90,   120, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(28, CGame.eApplicationLevel.mission28, "MISSION_name_28", Mission.eMissionMode.AttackSupply,        6,  60 , 90,   120, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));

        missions.Add(new Mission(29, CGame.eApplicationLevel.mission29, "MISSION_name_29", Mission.eMissionMode.Deploy,             8,  100, 120,  180, Mission.eAmbient.Day,    40,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(30, CGame.eApplicationLevel.mission30, "MISSION_name_30", Mission.eMissionMode.Build,              2,  80 , 120,  150, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));
        missions.Add(new Mission(31, CGame.eApplicationLevel.mission31, "MISSION_name_31", Mission.eMissionMode.Soldier,            2,  80 , 120,  150, Mission.eAmbient.Day,    15,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue),  0));
        missions.Add(new Mission(32, CGame.eApplicationLevel.mission32, "MISSION_name_32", Mission.eMissionMode.DeployFastRope,      8,  100, 120,  180, Mission.eAmbient.Day,    40,  5,  new Mission.UnlockCondition (Mission.Unlock.INITIAL, float.MaxValue), 0f));

        // Starts empty, so items come only from serialized inspector data, and both GetIAPItem
        // overloads return null until such data exists.
        iapItems = new List<IAPItem>();
    }

    /// <summary>
    /// These properties return null, or the default 20, rather than throwing when no instance has
    /// woken, so callers must handle a null list.
    /// </summary>
    public static List<HelicopterInfo> Helicopters  { get { return _instance == null? null : _instance.helicopters; } }
    public static List<WeaponInfo> Weapons          { get { return _instance == null? null : _instance.weapons; } }
    public static List<Mission> Missions            { get { return _instance == null ? null : _instance.missions; } }
    public static List<IAPItem> IAPItems            { get { return _instance == null ? null : _instance.iapItems; } }
    public static float WaterDamagePerSecond            { get { return _instance == null ? 20 : _instance.waterDamagePerSecond; } }

    /// <summary>
    /// Set only in Awake and never reset in this class.
    /// </summary>
    static GameSettings _instance = null;

    /// <summary>
    /// Awake runs before any Start, so scripts that read settings in Start find the instance. Reads
    /// from another script's Awake depend on execution order.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Linear, case-sensitive exact match on id that returns the first hit or null. It throws if
    /// called before Awake, because _instance is dereferenced directly.
    /// </summary>
    public static IAPItem GetIAPItem(string id)
    {
        foreach (IAPItem item in _instance.iapItems)
        {
            if (item.id == id)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan keyed on the enum value; the first match wins, and a miss returns null.
    /// </summary>
    public static IAPItem GetIAPItem(eIAP eid)
    {
        foreach (IAPItem item in _instance.iapItems)
        {
            if (item.eid == eid)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Works in two passes: the mission whose Level equals the argument, otherwise the first
    /// Test-mode mission, and null only if both fail. For example, a level with no entry returns
    /// the Test mission if the serialized data contains one.
    /// </summary>
    public static Mission GetMission(int level)
    {
        foreach (Mission mission in _instance.missions)
        {
            if (mission.Level == level)
            {
                return mission;
            }
        }
        foreach (Mission mission in _instance.missions)
        {
            if (mission.Mode == Mission.eMissionMode.Test)
            {
                return mission;
            }
        }

        return null;
    }
    /// <summary>
    /// The obsolete message directs callers to GetMission.
    /// </summary>
    [System.ObsoleteAttribute("GetMissiont használd, thx, bai.")]
    public static Mission GetMissionByApplevel(int applevel)
    {
        foreach (Mission mission in _instance.missions)
        {
            // Compares the enum cast to int, so the argument must be the numeric eApplicationLevel
            // value.
            if ((int)mission.AppLevel == applevel)
            {
                return mission;
            }
        }

        // A miss never returns null here. A fresh debug mission is built on each call and is not
        // added to the list, so two misses yield two distinct objects.
        return new Mission(99, CGame.eApplicationLevel.missionDEBUG, "MISSION_name_30", Mission.eMissionMode.SearchAndDestroy, 0, 80, 120, 150, Mission.eAmbient.Day, 15, 5, default(Mission.UnlockCondition), 0);
    }

    /// <summary>
    /// Returns the first weapon whose UnlockLevel equals level, or null. If several weapons share a
    /// level, only the earliest in list order is found.
    /// </summary>
    public static WeaponInfo GetWeaponInfoByUnlockLevel(int level)
    {
        foreach (WeaponInfo weapon in _instance.weapons)
        {
            if (weapon.UnlockLevel == level)
            {
                return weapon;
            }
        }
        return null;
    }

    ///<summary>Get the specified weapon info from the GameSettings.</summary>
    public static WeaponInfo GetWeaponInfo(WeaponInfo.eType type)
    {
        // A type absent from the list yields null rather than a default weapon, so callers must
        // check the result.
        foreach (WeaponInfo weapon in _instance.weapons)
        {
            if (weapon.Type == type)
            {
                return weapon;
            }
        }
        return null;
    }

    // Selects the last unlocked helicopter of type
    public static HelicopterInfo SelectLastUnlockedHeliOfType(HelicopterInfo.ePurpose purpose)
    {
        // Starts from the Sokol entry as the fallback when nothing qualifies, so the result is
        // non-null only if a Sokol entry exists.
        HelicopterInfo ret = GetHelicopterInfo(HelicopterInfo.eType.Sokol);
        // Walks the whole list without breaking, so the last qualifying entry in list order wins,
        // not the first.
        for (int i = 0; i < _instance.helicopters.Count; i++)
        {
            // && binds tighter than ||. An entry qualifies if its purpose matches, or if it is
            // Multi and the user owns the premium helicopter purchase. For example, a request for
            // another purpose made with that purchase can still end on an unlocked Multi entry
            // placed later in the list.
            if (_instance.helicopters[i].Purpose == purpose || 
                _instance.helicopters[i].Purpose == HelicopterInfo.ePurpose.Multi && User.hasIAP_PremiumHelicopter)
            {
                // Only unlocked entries replace the running result; locked matches are skipped.
                if (User.IsHelicopterUnlocked(_instance.helicopters[i].Type))
                {
                    ret = _instance.helicopters[i];
                }
            }
        }
        return ret;
    }

    /// <summary> debug helper </summary>
    public static void writeWeaponNames()
    {
        // Logs each weapon's Name in list order.
        foreach (WeaponInfo weapon in _instance.weapons)
        {
            Logger.Log(weapon.Name);
        }
    }

    /// <summary>
    /// Same first-match scan as the weapon version, returning null on a miss.
    /// </summary>
    public static HelicopterInfo GetHelicopterInfoByUnlockLevel(int level)
    {
        foreach (HelicopterInfo helicopter in _instance.helicopters)
        {
            if (helicopter.UnlockLevel == level)
            {
                return helicopter;
            }
        }
        return null;
    }

    public static HelicopterInfo GetHelicopterInfo(HelicopterInfo.eType type)
    {
        // None is remapped to Sokol and logged as a warning, so a caller passing None still gets a
        // helicopter when a Sokol entry exists.
        if (type == HelicopterInfo.eType.None)
        {
            type = HelicopterInfo.eType.Sokol; // never

            Logger.LogWarning("WHAT!");
        }

        // A type missing from the list returns null. SelectLastUnlockedHeliOfType depends on this
        // lookup finding the Sokol entry for its fallback.
        foreach (HelicopterInfo helicopter in _instance.helicopters)
        {
            if (helicopter.Type == type)
            {
                return helicopter;
            }
        }
        return null;
    }
}
