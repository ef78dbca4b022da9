/*
 * Defines the serializable per-weapon record with display stats, ammo capacity, unlock and price
 * values, plus the eType enum that identifies each weapon. The obsolete static lookups scan
 * WeaponInfos and return the first entry that matches the unlock level or type, or null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class WeaponInfo {
    /// <summary>
    /// None, Enemy_Shot and Enemy_Rocket have no case in HeliWeapon.InitVoices, so a weapon of
    /// these types gets no shoot sound.
    /// </summary>
    public enum eType {
        None,
        M60,
        Rocket,
        Minigun,
        Enemy_Shot,
        Enemy_Rocket,
        TOW,
        M60DoorMounted,
        MinigunDoorMounted,
        MinimiDoorMounted,
        GrenadeLauncherNose,
        Gunpod,
        GunpodGatling,
        GrenadeLauncherDoorMounted
    }
    
    [Obsolete("GameSettings.Weapons-t használjuk helyette.")]
    public static List<WeaponInfo> WeaponInfos { get { return _weaponInfos; } }
    private static List<WeaponInfo> _weaponInfos = null;

    public eType Type;
    public string _name;
    public string Name { get { return _name; } }
    public float GUI_Damage;
    /// <summary>
    /// Magazine size; HeliWeapon.Start copies it into MaxAmmo and, outside the tutorial, into
    /// CurrentAmmo.
    /// </summary>
    public int Ammo;
    public float GUI_FireRate;
    public int UnlockLevel;
    public int UnlockPrice;
    
    public int EquipPrice;
    [Space(4)]
    public int Price;

    /// <summary>
    /// Ammo, UnlockPrice and EquipPrice are not set here and stay 0 until assigned.
    /// </summary>
    public WeaponInfo(WeaponInfo.eType type, string name, float firerate, float damage
                      , float aoe, float accuracy, int unlocklevel, int price = 0) {
        Type = type;
        _name = name;
        GUI_Damage = damage;
        // accuracy and aoe are not stored.
        GUI_FireRate = firerate;
        UnlockLevel = unlocklevel;
        Price = price;
    }

    [Obsolete("Gamesettings.GetWeaponInfoByUnlockLevel-t használjuk helyette.")]
    public static WeaponInfo GetWeaponInfoByUnlockLevel(int level) {
        foreach(WeaponInfo w in WeaponInfos) {
            if(w.UnlockLevel == level) {
                return w;
            }
        }
        return null;
    }
    
    [Obsolete("Gamesettings.GetWeaponInfo-t használjuk helyette.")]
    public static WeaponInfo GetWeaponInfo(WeaponInfo.eType type) {
        foreach(WeaponInfo w in WeaponInfos) {
            if(w.Type == type) {
                return w;
            }
        }
        return null;
    }
}
