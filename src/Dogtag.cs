/*
 * Collects this dog tag when a layer 8 collider enters: it shows the HUD prompt, plays the dog tag
 * sound and destroys the object.
 */
using UnityEngine;

public class Dogtag : MonoBehaviour
{
    public int placeIndex;
    public int levelIndex;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            if (CGame.gameManager != null && CGame.gameManager.hud != null)
            {
                // The coroutine runs on the game manager, so it keeps going after this object is
                // destroyed.
                CGame.gameManager.StartCoroutine(CGame.gameManager.hud.ShowDogTagGUI());
            }
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayGUIDogTag();
            Destroy(gameObject);
        }
    }
}
