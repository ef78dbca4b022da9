/*
 * On slow devices the shadow object is destroyed at start. Otherwise it turns each frame to face
 * straight down, with its up direction set to the helicopter's negative right axis flattened onto
 * the ground plane.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    Transform tr;
    Transform pTr;
    // Use this for initialization
    void Start()
    {
        if (CGame.IsSlowDevice())
        {
            Destroy(gameObject);
            return;
        }
        tr = transform;
        pTr = CGame.gameManager.helicopter.playable.transform;
    }

    void Update()
    {
        // If the helicopter transform is gone, the shadow's own transform is used instead.
        if (pTr == null)
        {
            pTr = tr;
        }
        if (tr != null)
        {
            Vector3 back = -pTr.transform.right;
            back.y = 0;
            tr.rotation = Quaternion.LookRotation(-Vector3.up, back);
        }
    }
}
