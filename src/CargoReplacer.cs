/*
 * Once the parent is tagged Saved, lifts it 3 units and levels its rotation if it stays off-screen
 * for 3 seconds. Becoming visible again cancels the pending move, and the move happens at most
 * once.
 */
using UnityEngine;

public class CargoReplacer : MonoBehaviour
{
    Transform ptr;
    bool saved;
    void Start()
    {
        saved = false;
        ptr = transform.parent;
    }

    void OnBecameInvisible()
    {
        if (ptr.CompareTag("Saved") && !saved)
        {
            Invoke("Replace", 3f);
        }
    }
    void OnBecameVisible()
    {
        if (ptr.CompareTag("Saved") && !saved)
        {
            CancelInvoke("Replace");
        }
    }
    void Replace()
    {
        ptr.position = ptr.position + (Vector3.up * 3);
        ptr.eulerAngles = Vector3.zero;
        saved = true;
    }
}
