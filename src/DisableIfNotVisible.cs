/*
 * Pauses another behaviour while this object's renderer is off-screen. On becoming invisible, the
 * target's Rigidbody is put to sleep, playing animation states are frozen by zeroing their speed,
 * and the target is disabled. On becoming visible, these steps are reversed.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class DisableIfNotVisible : MonoBehaviour
{
    public MonoBehaviour objectToDisable;
    bool lastRigidbodyState;
    bool lastAnimState;
    public void OnBecameInvisible()
    {
        if(objectToDisable.GetComponent<Rigidbody>() != null)
            objectToDisable.GetComponent<Rigidbody>().Sleep();

        if(objectToDisable.GetComponent<Animation>() != null)
        {
            // Records whether the animation was playing when the object was hidden, so the visible
            // callback knows whether it froze anything.
            lastAnimState = objectToDisable.GetComponent<Animation>().isPlaying;
            if (lastAnimState)
            {
                foreach (AnimationState aState in objectToDisable.GetComponent<Animation>())
                {
                    aState.speed = 0;
                }
            }
        }

        objectToDisable.enabled = false;
    }

    public void OnBecameVisible()
    {
        if (objectToDisable.GetComponent<Rigidbody>() != null)
            objectToDisable.GetComponent<Rigidbody>().WakeUp();

        // Speeds are set back to 1 only when this script froze them. An animation that was idle
        // when hidden keeps its state speeds untouched.
        if (objectToDisable.GetComponent<Animation>() != null && lastAnimState)
        {
            foreach (AnimationState aState in objectToDisable.GetComponent<Animation>())
            {
                aState.speed = 1;
            }
        }

        objectToDisable.enabled = true;
    }
}
