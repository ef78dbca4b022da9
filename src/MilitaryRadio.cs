/*
 * Maps a radio enum value to a number and passes it to the sound manager's military radio
 * playback. none, or any unlisted value, plays nothing.
 */
using UnityEngine;

public class MilitaryRadio
{

    public static void PlayMilitaryRadio(eType type)
    {
        // 0 means no mapping. Each radio_n maps to 10n - 5, for example radio_3 gives 25.
        int pluginNumber = 0;
        switch (type)
        {
            case eType.radio_1:
                pluginNumber = 5;
                break;
            case eType.radio_2:
                pluginNumber = 15;
                break;
            case eType.radio_3:
                pluginNumber = 25;
                break;
            case eType.radio_4:
                pluginNumber = 35;
                break;
            case eType.radio_5:
                pluginNumber = 45;
                break;
            case eType.radio_6:
                pluginNumber = 55;
                break;
            case eType.radio_7:
                pluginNumber = 65;
                break;
            case eType.radio_8:
                pluginNumber = 75;
                break;
            case eType.radio_9:
                pluginNumber = 85;
                break;
            case eType.radio_10:
                pluginNumber = 95;
                break;
        }
        if (pluginNumber != 0)
        {
            SoundManager.Instance.PlayMilitaryRadio(null, pluginNumber);
        }
    }

    /// <summary>
    /// none is the first value and so the default, leaving an unset field silent.
    /// </summary>
    public enum eType
    {
        none,
        radio_1,
        radio_2,
        radio_3,
        radio_4,
        radio_5,
        radio_6,
        radio_7,
        radio_8,
        radio_9,
        radio_10
    }
}
