using UnityEngine;

/// <summary>
/// A defended building part in close air support: any projectile that touches it takes health.
/// </summary>
public class TargetObject : MonoBehaviour
{
    public float fullHealth = 100f;
    float health = -1f;

    public float Health
    {
        get { return health < 0f ? fullHealth : health; }
    }

    public void AddHealth(float delta)
    {
        health = Mathf.Clamp(Health + delta, 0f, fullHealth);
    }
}
