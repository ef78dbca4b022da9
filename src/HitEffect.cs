/*
 * A hit particle effect. When played, it detaches from its parent at the parent's position so it
 * stays where the hit happened, then reattaches to the parent after 1.5 seconds.
 */
using UnityEngine;

public class HitEffect : MonoBehaviour
{
    Transform tr;
    Transform ptr;
    ParticleSystem ptc;
    float timer;
    // Use this for initialization
    void Start()
    {
        timer = 0;
        tr = transform;
        ptr = tr.parent;
        ptc = gameObject.GetComponent<ParticleSystem>();
    }

    public void Play()
    {
        tr.position = ptr.position;
        tr.parent = null;
        ptc.Play();
        timer = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > timer + 1.5f)
        {
            tr.parent = ptr;
        }
    }
}
