/*
 * Deactivates the debris once it has stayed out of view for 60 seconds; becoming visible again
 * cancels the pending Hide.
 */
using UnityEngine;

public class DebrisDestroyer : MonoBehaviour
{
    public float lifeTime;

    float startTime;
    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
    }
    void OnBecameInvisible()
    {
        Invoke("Hide", 60f);
    }
    public void OnBecameVisible()
    {
        CancelInvoke("Hide");
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
