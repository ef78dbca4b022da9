using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helikopter leiróján gyűjtünk itt össze.
/// </summary>
[Serializable]
public class HelicopterInfo
{
    public enum eType
    {
        None, Sokol, Ninja, Cobra, NH90, WZ10,Stallion,Apache,Halo,Hind
    }

    public enum ePurpose
    {
        Cargo, Attack, Multi
    }
	
	public eType Type;
    public ePurpose Purpose;
    /// <summary>
    /// Heli név.
    /// </summary>    
	public string Name;
    /// <summary>
    /// Lőszertárak száma
    /// </summary>    
	public int Slots;
    /// <summary>
    /// Irányíthatóság.
    /// </summary>
    /// <remarks> 
    /// Álljon meg a heli ha nincs nyomva semmilyen nyíl gomb?  1: igen 0: nem 
    /// </remarks>    
    public float Handling;
    /// <summary>
    /// Erősebb a páncélzata?
    /// <remarks> 
    /// 0. Nincs -n bármennyi lövéssel lelő   
    /// 1. Van mennyivel erősebb?
    /// </remarks>
    /// </summary>
	public float Health;
    /// <summary>
    /// Mikor lehet használni?
    /// </summary>
	public int UnlockLevel;
    /// <summary>
    /// Ingyenes vagy melyik levelen mennyibe kerül. Arénában nem használt.
    /// </summary>    
    [Space(4f)]
	public int Price;

    /// <summary>
    /// The unlock level of the helicopters earned after the missions: with UnlockLevel &lt; ActLevel
    /// they open once every mission is done, or earlier for three times the price.
    /// </summary>
    public const int requiredPostMissions = CGame.LEVELCOUNT;
	
	public HelicopterInfo(eType type, string name, int slots, float handling, float health, int unlocklevel, int price = 0 )
	{
        Type = type;
		Name = name;
		Slots = slots;
		Handling = handling;
		Health = health;
		UnlockLevel = unlocklevel;
		Price = price;
	}

    private static List<HelicopterInfo> _helicopterInfos = null;
    /// <summary>
    /// Összes heli.
    /// </summary>
    [Obsolete("GameSettings.Helicopters-t használjuk helyette.")]
    public static List<HelicopterInfo> HelicopterInfos
    {
        get { return _helicopterInfos; }
    }

    /// <summary>
    /// Az első heli, aminek az UnlockLevel-je pontosan @level.
    /// </summary>
    [Obsolete("Gamesettings.GetHelicopterInfoByUnlockLevel használjuk helyette.")]
    public static HelicopterInfo GetHelicopterInfoByUnlockLevel(int level)
    {
        foreach (HelicopterInfo item in HelicopterInfos)
	    {
            if (item.UnlockLevel == level)
            {
                return item;
            }
	    }
        return null;
    }

    [Obsolete("Gamesettings.GetHelicopterInfo használjuk helyette.")]
    public static HelicopterInfo GetHelicopterInfo(eType type)
    {
        foreach (HelicopterInfo item in HelicopterInfos)
        {
            if (item.Type == type)
            {
                return item;
            }
        }
        return null;
    }
}
