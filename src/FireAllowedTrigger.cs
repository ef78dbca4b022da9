/*
 * Keeps listed enemies from firing until each of them enters this trigger while alive, which then
 * lets that enemy fire; with no enemies listed the trigger deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireAllowedTrigger : MonoBehaviour
{
    [HideInInspector]
    public List<EnemyController> objectsToActivate;

    public void Init()
    {
        // Both Start and the convoy's Init call this, and each call takes firing permission away
        // from every listed enemy again.
        if (objectsToActivate.Count == 0)
            this.gameObject.SetActive(false);
        else
            for (int i = 0; i < objectsToActivate.Count; i++)       
                objectsToActivate[i].SetFireAllowed(false);
    }

    void Start()
    {
        Init();
    }

    void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < objectsToActivate.Count; i++)
            if (objectsToActivate[i].life > 0 && objectsToActivate[i].gameObject == other.gameObject)
                objectsToActivate[i].SetFireAllowed(true);
    }
}
