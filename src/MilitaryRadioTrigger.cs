/*
 * Plays its radio when a Player-tagged collider enters. oneShot plays only the first time; always
 * replays on entry, at most once every 30 seconds of time counted in Update.
 */
using UnityEngine;

public class MilitaryRadioTrigger : MonoBehaviour
{
    public MilitaryRadio.eType RadioType;
    public eType PlayType;
    private float elapsedPlayTime;
    private float lastPlayTime;
    private bool played;
    // Use this for initialization
    void Awake()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (PlayType == eType.oneShot)
            {
                if (!played)
                {
                    played = true;
                    MilitaryRadio.PlayMilitaryRadio(RadioType);
                }
            }
            if (PlayType == eType.always)
            {
                // lastPlayTime 0 stands for "not yet played". After a play, a new entry needs
                // elapsed time more than 30 seconds past it.
                if (lastPlayTime == 0 || lastPlayTime + 30.0f < elapsedPlayTime)
                {
                    lastPlayTime = elapsedPlayTime;
                    MilitaryRadio.PlayMilitaryRadio(RadioType);
                }
            }
        }
    }

    void Update()
    {
        if (PlayType == eType.always)
        {
            // Counts only in always mode and only while the component updates. Time.deltaTime
            // follows the time scale.
            elapsedPlayTime += Time.deltaTime;
        }
    }

    public enum eType
    {
        oneShot,
        always
    }
}
