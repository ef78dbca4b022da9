/// <summary>
/// Relation between two factions.
/// </summary>
public enum eRelation
{
	/// <summary>
	/// eR_Enemy is fixed at zero, so a default-initialized relation reads as enemy.
	/// </summary>
	eR_Enemy = 0, 
	eR_Neutral,
	eR_Friendly,
	eR_WantedEnemy,
	eR_Protect
}
