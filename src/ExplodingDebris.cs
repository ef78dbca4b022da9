/*
 * On each enable, scatters child rigidbodies with random impulses and spins, and gives
 * Saved-tagged children a random yaw instead. It also runs the first child particle system named
 * smoke for 10 seconds, then stops it and hides it 5 seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplodingDebris : MonoBehaviour
{
    void OnEnable()
    {
        foreach (Transform child in transform)
        {
            // Coin-tagged children are left untouched.
            if (child.tag == "Coin")
            {
                continue;
            }
            Rigidbody rb = child.GetComponent<Rigidbody>();

            if (rb && child.gameObject.tag != "Saved")
            {
                rb.AddForce(new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(0f, 10f), UnityEngine.Random.Range(-10f, 10f)), ForceMode.Impulse);
                rb.AddTorque(new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f)), ForceMode.Impulse);
            }
            else
            {
                if (child.gameObject.tag == "Saved")
                {
                    child.eulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0);
                }
            }
        }

        ParticleSystem ps = null;
        foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
        {
            if (p.name == "smoke")
            {
                ps = p;
                break;
            }
        }

        if (ps != null)
        {
            ps.gameObject.SetActive(true);
            StopCoroutine(DisableSmoke(ps));
            StartCoroutine(DisableSmoke(ps));
        }
    }

    IEnumerator DisableSmoke(ParticleSystem ps)
    {
        yield return new WaitForSeconds(10f);
        // Stop(true) also stops emission in child systems; existing particles get 5 seconds to
        // fade before the object is hidden.
        ps.Stop(true);
        yield return new WaitForSeconds(5f);
        ps.gameObject.SetActive(false);
    }
}
