/*
 * Destroys its object at start on slow devices, or, when isRewerse is set, on other devices.
 */
using UnityEngine;

public class DestroyOnSlowDevice : MonoBehaviour
{
	public bool isRewerse = false;

	void Start()
	{
		if(CGame.IsSlowDevice() && isRewerse == false)
		{
			DestroyImmediate(gameObject);
		}
		else if(CGame.IsSlowDevice() == false && isRewerse)
		{
			DestroyImmediate(gameObject);
		}
	}

}
