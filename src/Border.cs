/*
 * Pushes rigidbodies inside the trigger toward -right with a force proportional to their mass,
 * giving them all equal acceleration.
 */
using UnityEngine;

public class Border : MonoBehaviour
{
    Transform tr;

    void Start()
    {
        tr = transform;
    }
    void OnTriggerStay(Collider other)
    {
        other.GetComponent<Rigidbody>().AddForce(-tr.right * 40 * other.GetComponent<Rigidbody>().mass);
    }
}
