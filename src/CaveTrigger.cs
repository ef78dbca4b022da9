/*
 * Gives each cave trigger a distinct id from a shared static counter at Start, then writes that id
 * into the caveID of the helicopter, an enemy or a jeep convoy entering it, and 0 when it leaves.
 */
using UnityEngine;

public class CaveTrigger : MonoBehaviour
{
	public int id;
	public static int IDs = 0; //0 = none

	private void Start()
	{
		// Pre-increment makes the first id 1, so 0 stays free to mean outside any cave.
		id = ++IDs;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == CGame.gameManager.helicopter.playable.gameObject)
		{
			CGame.gameManager.helicopter.caveID = id;
		}
		else
		{
			EnemyController e = other.GetComponent<EnemyController>();
			if (e)
			{
				e.caveID = id;
			}
			else
			{
				JeepConvoy j = other.GetComponent<JeepConvoy>();
				if (j)
				{
					j.caveID = id;
				}
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject == CGame.gameManager.helicopter.playable.gameObject)
		{
			CGame.gameManager.helicopter.caveID = 0;
		}
		else
		{
			EnemyController e = other.GetComponent<EnemyController>();
			if (e)
			{
				e.caveID = 0;
			}
			else
			{
				JeepConvoy j = other.GetComponent<JeepConvoy>();
				if (j)
				{
					j.caveID = 0;
				}
			}
		}
	}
}
