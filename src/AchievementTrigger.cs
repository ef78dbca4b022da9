/*
 * Reports the assigned achievement as fully complete (100) when the playable helicopter's collider
 * enters this trigger, but only when a social plugin is present.
 */
using UnityEngine;

public class AchievementTrigger : MonoBehaviour
{
    public eAchievement ID = eAchievement.FindStargate;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == CGame.gameManager.helicopter.playable.gameObject && PluginManager.social != null)
        {
            PluginManager.social.ReportAchievement(ID, 100f);
        }
    }
}
