/*
 * Sets the parent JeepConvoy's target to any Soldier-tagged collider staying inside this trigger,
 * when it is not already that target.
 */
using UnityEngine;

public class SoldierCapturer : MonoBehaviour
{
    private JeepConvoy jc;
    private Transform lastTarget;

    private void Start()
    {
        jc = transform.parent.GetComponent<JeepConvoy>();
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Soldier")
        {
            if (other.transform != jc.target)
                jc.target = other.gameObject.transform;
        }
    }
}
