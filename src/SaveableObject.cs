/*
 * Keeps a static registry of scene objects that can snapshot their own state and later roll back
 * to it, along with the helicopter's ammo and the game's health. Each instance joins the registry
 * in Awake. SaveObjects calls every registered Save, marks the objects that succeed, and stores
 * ammo and health. ResetObjects acts only after a save: it calls Reset on marked objects and
 * destroys unmarked ones, which covers objects spawned after the save. SavedAmmo writes the stored
 * ammo and health back and needs an earlier SaveObjects with the same weapon layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveableObject : MonoBehaviour
{
	protected Vector3 savedTransformPosition;

	protected Quaternion savedTransformRotation;

	protected Vector3 savedLocalPosition1;

	protected Quaternion savedLocalRotation1;

	protected Vector3 savedLocalPosition2;

	protected Quaternion savedLocalRotation2;

	protected Transform savedParent;

	protected bool savedKilled;

	protected float savedLife;

	/// <summary>
	/// Set on an object only when its Save returned without an exception; ResetObjects restores
	/// objects with this flag and destroys the rest.
	/// </summary>
	protected bool _saved;

	protected bool saved_active;

	private static List<SaveableObject> _objects = new List<SaveableObject>();

	private static bool _Saved;

	private static List<int> savedammo = new List<int>();

	private static float savedhealth;

	public static bool Saved
	{
		get
		{
			return _Saved;
		}
	}

	public static void Init()
	{
		// Clears the registry and the saved flag but leaves the stored ammo list and health as
		// they are.
		_objects.Clear();
		_Saved = false;
	}

	public static void SaveObjects()
	{
		for (int i = 0; i < _objects.Count; i++)
		{
			// An exception from one object's Save is swallowed, so that object stays unmarked and
			// the loop moves on to the next one.
			try
			{
				_objects[i].Save();
				_objects[i]._saved = true;
			}
			catch (Exception)
			{
			}
		}
		// Ammo is stored flat in the order main, inner, outer, middle; SavedAmmo reads it back in
		// that same order, so both must change together.
		savedammo.Clear();
		for (int j = 0; j < CGame.gameManager.helicopter.mainWeapons.Count; j++)
		{
			savedammo.Add(CGame.gameManager.helicopter.mainWeapons[j].CurrentAmmo);
		}
		for (int k = 0; k < CGame.gameManager.helicopter.wingInnerWeapons.Count; k++)
		{
			savedammo.Add(CGame.gameManager.helicopter.wingInnerWeapons[k].CurrentAmmo);
		}
		for (int l = 0; l < CGame.gameManager.helicopter.wingOuterWeapons.Count; l++)
		{
			savedammo.Add(CGame.gameManager.helicopter.wingOuterWeapons[l].CurrentAmmo);
		}
		for (int m = 0; m < CGame.gameManager.helicopter.wingMiddleWeapons.Count; m++)
		{
			savedammo.Add(CGame.gameManager.helicopter.wingMiddleWeapons[m].CurrentAmmo);
		}
		savedhealth = CGame.gameManager.health;
		_Saved = true;
	}

	public static void ResetObjects()
	{
		if (!_Saved)
		{
			return;
		}
		for (int i = 0; i < _objects.Count; i++)
		{
			// Unity's bool check is false for destroyed objects, so such entries are neither reset
			// nor removed and stay in the list.
			if (_objects[i] && _objects[i]._saved)
			{
				_objects[i].Reset();
				continue;
			}
			if (_objects[i])
			{
				CGame.gameManager.radar.Remove(_objects[i].transform);
				UnityEngine.Object.Destroy(_objects[i].gameObject);
				// Removing shifts later entries down by one, so i is stepped back to visit the
				// entry that moved into this slot.
				_objects.Remove(_objects[i]);
				i--;
			}
		}
	}

	public static void SavedAmmo()
	{
		// One running index walks the flat list across all four groups: with 2 main, 1 inner, 0
		// outer and 2 middle weapons it reads entries 0–1, then 2, then 3–4. The list must hold at
		// least as many entries as there are weapons now, or indexing throws.
		int ammoIndex = 0;
		int main = 0;
		while (main < CGame.gameManager.helicopter.mainWeapons.Count)
		{
			CGame.gameManager.helicopter.mainWeapons[main].CurrentAmmo = savedammo[ammoIndex];
			main++;
			ammoIndex++;
		}
		int inner = 0;
		while (inner < CGame.gameManager.helicopter.wingInnerWeapons.Count)
		{
			CGame.gameManager.helicopter.wingInnerWeapons[inner].CurrentAmmo = savedammo[ammoIndex];
			inner++;
			ammoIndex++;
		}
		int outer = 0;
		while (outer < CGame.gameManager.helicopter.wingOuterWeapons.Count)
		{
			CGame.gameManager.helicopter.wingOuterWeapons[outer].CurrentAmmo = savedammo[ammoIndex];
			outer++;
			ammoIndex++;
		}
		int middle = 0;
		while (middle < CGame.gameManager.helicopter.wingMiddleWeapons.Count)
		{
			CGame.gameManager.helicopter.wingMiddleWeapons[middle].CurrentAmmo = savedammo[ammoIndex];
			middle++;
			ammoIndex++;
		}
		CGame.gameManager.health = savedhealth;
	}

	protected virtual void Awake()
	{
		// The check keeps an object from being registered twice if Awake runs again for it.
		if (_objects.IndexOf(this) < 0)
		{
			_objects.Add(this);
		}
	}

	protected virtual void Start()
	{
	}

	protected virtual void Save()
	{
	}

	protected virtual void Reset()
	{
	}
}
