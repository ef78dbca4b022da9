/*
 * Reduces Unity's runtime platform to three kinds: Android, the iPhone player, and Desktop for
 * everything else, the editor and other players included.
 */
using UnityEngine;

public enum PlatformTypes
{
    Android, iOS, Desktop
}

/// <summary>
/// Which kind of device runs the game, from Application.platform.
/// </summary>
public static class PlatformChecker
{
    public static PlatformTypes PlatformType
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return PlatformTypes.Android;
                case RuntimePlatform.IPhonePlayer:
                    return PlatformTypes.iOS;
                default:
                    return PlatformTypes.Desktop;
            }
        }
    }
}
