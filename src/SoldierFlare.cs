using UnityEngine;

/// <summary>
/// A stranded soldier's signal flare, fired once when the helicopter comes near.
/// </summary>
public class SoldierFlare : MonoBehaviour
{
    bool shot;

    public void Shoot()
    {
        if (shot)
            return;
        shot = true;
        ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
        if (ps != null)
            ps.Play();
    }
}
