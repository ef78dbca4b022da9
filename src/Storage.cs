/*
 * Holds inspector-assigned prefabs and sprites, and finds helicopter and weapon prefabs by type.
 */
using System.Collections.Generic;
using UnityEngine;

public class Storage : MonoBehaviour
{
	public static Storage Instance;

	public GameObject go_controller_arrow;

	public List<Helicopter> p_helicopters;

	public List<HeliWeapon> p_weapons;

	public List<Sprite> p_sprites;

	public Dogtag p_dogtag;

	public Vietcong p_enemy_soldier;

	public Coin p_coin;

	/// <summary>
	/// This is not a Unity message, so Instance is set only when other code calls it.
	/// </summary>
	public void Awaken()
	{
		Instance = this;
	}

	/// <summary>
	/// A linear search returns the first prefab whose Type matches, or null when none does;
	/// GetWeaponPrefab works the same way.
	/// </summary>
	public Helicopter GetHelicopterPrefab(HelicopterInfo.eType type)
	{
		foreach (Helicopter p_helicopter in p_helicopters)
		{
			if (p_helicopter.Type == type)
			{
				return p_helicopter;
			}
		}
		return null;
	}

	public HeliWeapon GetWeaponPrefab(WeaponInfo.eType type)
	{
		foreach (HeliWeapon p_weapon in p_weapons)
		{
			if (p_weapon.Type == type)
			{
				return p_weapon;
			}
		}
		return null;
	}
}
