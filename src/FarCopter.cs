/*
 * A background helicopter that spins its two rotors in opposite directions every frame and plays a
 * random animation clip after a random 5 to 10 second delay. It picks the next clip once that clip
 * has finished and the delay has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FarCopter : MonoBehaviour
{
    public Transform rotorMain;
    public Transform rotorSecondary;
    public AnimationClip[] animations;

    Animation an;
    string animName;

    float t;

    float lastT;
    /// Use this for initialization
    void Start()
    {
        an = GetComponent<Animation>();
        lastT = 0;
        StartCoroutine(SetNewAnim());
    }

    void Update()
    {
        rotorMain.Rotate(Vector3.up * (Time.deltaTime * 1000));
        rotorSecondary.Rotate(Vector3.up * (Time.deltaTime * -1000));
    }

    void LateUpdate()
    {
        // lastT + t is when the pending delay ends. During the delay no clip plays, but this time
        // check stops a second SetNewAnim from starting.
        if (!an.IsPlaying(animName) && Time.time > lastT + t)
        {
            StartCoroutine(SetNewAnim());
        }
    }

    IEnumerator SetNewAnim()
    {
        lastT = Time.time;

        // Random.value is in 0..1, so t is 5 to 10 seconds.
        t = UnityEngine.Random.value * 5 + 5;
        animName = animations[UnityEngine.Random.Range(0, animations.Length)].name;
        yield return new WaitForSeconds(t);
        an.Play(animName);
    }
}
