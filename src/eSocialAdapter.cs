/// <summary>
/// Identifies social and platform services, with Test as value 0.
/// </summary>
public enum eSocialAdapter
{
	Test,
	Facebook,
	Twitter,
	LINE,
	WeChat,
	GameCenter,
	GooglePlayServices,
	GameCircle,
};
