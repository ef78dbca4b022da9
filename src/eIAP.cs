[System.Serializable]
public enum eIAP
{
    Hind,
    NoAds,
    Checkpoint,
    CoinPack1,
    CoinPack2,
    CoinPack3,
    CoinPack4,
    Fuel,
    HindFullCPFuel,
    CheckpoinSave,
    /// <summary>
    /// Being last, None's value equals the count of real products, 10.
    /// </summary>
    None, // This is not an actual product; it must stay the last member.
};
