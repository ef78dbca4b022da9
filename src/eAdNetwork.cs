/// <summary>
/// Identifies ad networks, with Test at value 0 and the rest following in order.
/// </summary>
public enum eAdNetwork
{
    Test,
	Playhaven,
	Chartboost,
	Vungle,
	AdColony,
	Tapjoy,
	Metaps,
    AdMob,
	SuperSonic
};
