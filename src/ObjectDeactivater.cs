/*
 * Deactivates any object entering the trigger whose tag matches one of the configured tags.
 */
using UnityEngine;

public class ObjectDeactivater : MonoBehaviour
{
    public string[] tag;
    void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < tag.Length; i++)
        {
            if (other.CompareTag(tag[i]))
            {
                other.gameObject.SetActive(false);
            }
        }
    }
}
