/*
 * Gives the default clip a random playback speed between minSpeed and maxSpeed once, then removes
 * itself.
 */
using UnityEngine;

public class RandomAnimationSpeed : MonoBehaviour
{
	public float minSpeed;
	public float maxSpeed;

	void Start()
	{
		Animation anim = GetComponent< Animation >();
		anim[anim.clip.name].speed = Random.Range( minSpeed, maxSpeed );
		Destroy( GetComponent< RandomAnimationSpeed >() );
	}
}
