/// <summary>
/// Control scheme and radar mode enums, both numbered from 1 rather than 0.
/// </summary>
public enum eControl
{
    amateur = 1,
    pro,
    max
};

public enum eRadarMode
{
	eRM_ShowLandingZone = 1, 

	eRM_ShowTargets, 

	eRM_Alternating
}
