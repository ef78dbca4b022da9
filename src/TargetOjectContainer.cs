using UnityEngine;

/// <summary>
/// The defended buildings: health and full health are the sums over the child TargetObjects.
/// </summary>
public class TargetOjectContainer : MonoBehaviour
{
    public float GetHealth()
    {
        float sum = 0f;
        foreach (TargetObject t in GetComponentsInChildren<TargetObject>(true))
            sum += t.Health;
        return sum;
    }

    public float GetFullHealth()
    {
        float sum = 0f;
        foreach (TargetObject t in GetComponentsInChildren<TargetObject>(true))
            sum += t.fullHealth;
        return sum;
    }
}
