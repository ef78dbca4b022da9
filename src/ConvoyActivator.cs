/*
 * Keeps the linked object hidden until something enters this trigger, then lets it stay shown;
 * when enabled during a game in progress it also detaches from its parent.
 */
using UnityEngine;

public class ConvoyActivator : MonoBehaviour
{
    public GameObject objectToActivate;
    bool hit = false;

    void Update()
    {
        if (objectToActivate && objectToActivate.activeInHierarchy && hit == false)
            objectToActivate.SetActive(false);
    }

	void OnEnable() {
        if (CGame.gameManager != null && CGame.gameManager.State == GameManager.eState.inprogress)
            transform.SetParent(null);
    }

    void OnTriggerEnter(Collider other)
    {
        if (objectToActivate && !objectToActivate.activeInHierarchy)
        {
            objectToActivate.SetActive(true);
            hit = true;
        }
    }
}
