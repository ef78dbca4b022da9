using UnityEngine;
using System;

/// <summary>
/// Egy küldetés leírása. The constructor holds no Unity calls: GameSettings builds the missions in
/// its own constructor, which Unity may run off the main thread.
/// </summary>
[Serializable]
public class Mission
{
    /// <summary>
    /// The names are shown to the player in the briefing; values are stored by number.
    /// </summary>
    public enum eMissionMode
    {
        Soldier, Cargo, SearchAndDestroy, Convoj, PrecisionStrike, CloseAirSupport, Escort, AttackSupply, Deploy, Build, DeployFastRope, Test
    }

    public enum eAmbient
    {
        Day, Sunset, Storm
    }

    public enum eMusicTheme
    {
        Desert, Taiga, Autumn
    }

    public enum eMedal
    {
        Gold, Silver, Bronze, None
    }

    public enum Unlock
    {
        INITIAL
    }

    [Serializable]
    public struct UnlockCondition
    {
        public Unlock type;
        /// <summary>
        /// Stars the player needs; an INITIAL mission needs none.
        /// </summary>
        public int stars;
        public float value;

        public UnlockCondition(Unlock type, float value)
        {
            this.type = type;
            this.value = value;
            stars = 0;
        }
    }

    /// <summary>
    /// The scene index, the same as (int)AppLevel: the tutorial is 1.
    /// </summary>
    public int Level;
    public CGame.eApplicationLevel AppLevel;
    public eMissionMode Mode;
    /// <summary>
    /// Objective count shown by the HUD and the briefing.
    /// </summary>
    public int targetCount;
    /// <summary>
    /// The time for the extra star, and the gold medal threshold.
    /// </summary>
    public float TimeLimit;
    public float SilverTime;
    public float BronzeTime;
    public eAmbient AmbientType;
    public eMusicTheme MusicTheme;
    public float WarfareIntensity;
    public float MilitaryIntensity;
    public int Checkpoints;
    public UnlockCondition unlockCondition;
    public int RewardComplete;

    public Mission(int ix, CGame.eApplicationLevel appLevel, string text, eMissionMode mode, int objectives, float goldTime, float silverTime, float bronzeTime,
                   eAmbient ambient, float warfareIntensity, float militaryIntensity, UnlockCondition unlock, float rewardComplete)
    {
        AppLevel = appLevel;
        Level = (int)appLevel;
        Mode = mode;
        targetCount = objectives;
        TimeLimit = goldTime;
        SilverTime = silverTime;
        BronzeTime = bronzeTime;
        AmbientType = ambient;
        WarfareIntensity = warfareIntensity;
        MilitaryIntensity = militaryIntensity;
        unlockCondition = unlock;
        RewardComplete = (int)rewardComplete;
    }

    public bool IsAttackMission()
    {
        switch (Mode)
        {
            case eMissionMode.SearchAndDestroy:
            case eMissionMode.PrecisionStrike:
            case eMissionMode.CloseAirSupport:
            case eMissionMode.Escort:
            case eMissionMode.AttackSupply:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Within a threshold counts, as for the time star (GameManager: ElapsedTime &lt;= TimeLimit).
    /// </summary>
    public eMedal GetMedalType(float time)
    {
        if (time <= TimeLimit)
            return eMedal.Gold;
        if (time <= SilverTime)
            return eMedal.Silver;
        if (time <= BronzeTime)
            return eMedal.Bronze;
        return eMedal.None;
    }
}
